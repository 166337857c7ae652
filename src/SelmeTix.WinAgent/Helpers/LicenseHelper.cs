using SelmeTix.LicenseCore;

namespace SelmeTix.WinAgent.Helpers
{
    /// <summary>
    /// Reads a web app's licence file from its folder and turns it into the status label of the tray menu.
    /// </summary>
    internal static class LicenseHelper
    {
        internal static LicenseConfiguration ReadConfiguration(string basePath, SelmeTixApplication app)
        {
            var config = new LicenseConfiguration();
            config.ReadFormFile(Path.Combine(basePath, app.Folder, LicenseManager.LicenseFile));
            return config;
        }

        internal static SelmeTixApplicationStatus GetAppStatus(ILicenseConfiguration config)
        {
            var licenseManager = new LicenseManager(config);
            var status = licenseManager.GetStatus();
            return new SelmeTixApplicationStatus()
            {
                Status = licenseManager.GetStatusText(),
                ForeColor = status == LicenseStatus.Registered ? Color.Green : status == LicenseStatus.Trial ? Color.DarkOrange : Color.Red
            };
        }
    }
}
