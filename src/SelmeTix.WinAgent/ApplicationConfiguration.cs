namespace SelmeTix.WinAgent
{
    /// <summary>
    ///  Bootstrap the application configuration (what the .NET Windows Forms generator writes;
    ///  net48 has no SetHighDpiMode).
    /// </summary>
    internal static partial class ApplicationConfiguration
    {
        public static void Initialize()
        {
            global::System.Windows.Forms.Application.EnableVisualStyles();
            global::System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
