// To learn more about Windows Forms, visit https://go.microsoft.com/fwlink/?LinkID=288890

namespace SelmeTix.WinAgent
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration
            ApplicationConfiguration.Initialize();
            // This blocks until Application.Exit from the Exit menu. The form stays hidden, so
            // only the tray icon appears. It is no main form: Mono ticks the status timer only
            // once a main form has loaded, and this one never shows before a double-click. The
            // form, and with it the tray icon, is disposed when the loop ends.
            using (new SelmeTixManager()) Application.Run();
        }
    }
}
