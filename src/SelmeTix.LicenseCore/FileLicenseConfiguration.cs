/*
 * Builds a license configuration only from the JSON file named by LicenseManager.LicenseFile,
 * leaving every value unset when that file is absent.
 */
namespace SelmeTix.LicenseCore;

public class FileLicenseConfiguration : LicenseConfiguration
{
    public FileLicenseConfiguration()
    {
        ReadFormFile(LicenseManager.LicenseFile);
    }
}
