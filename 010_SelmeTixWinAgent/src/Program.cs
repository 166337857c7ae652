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
            // only the tray icon appears.
            Application.Run(new SelmeTixManager());
        }
    }
}
