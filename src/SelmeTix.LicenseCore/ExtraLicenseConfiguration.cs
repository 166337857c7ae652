/*
 * Builds a license configuration from the JSON license file when one exists, otherwise from the
 * registry trial record.
 */
namespace SelmeTix.LicenseCore;

public class ExtraLicenseConfiguration : LicenseConfiguration
{
    private string _licenseFile = "App.config.lic";

    public ExtraLicenseConfiguration()
    {
        if (!ReadFormFile(_licenseFile))
        {
            ReadFormRegister();
        }
    }
}
