/*
 * Holds the license fields and fills them either from a JSON license file or, on Windows, from a
 * per-user registry record that grants a rolling trial window. Both loaders write into the current
 * instance, so derived classes call one of them in their constructor, and LicenseManager then
 * reads the result through ILicenseConfiguration. Date fields stay as strings and are parsed only
 * on demand by GetCreated and GetValidUntil.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Win32;

namespace SelmeTix.LicenseCore;

public class LicenseConfiguration : ILicenseConfiguration
{
    private const string INSTANCE_SALT = "20ED4A03";

    public virtual string? User { get; set; }
    public virtual string? Created { get; set; }
    public virtual string? Plan { get; set; }
    public virtual string? ValidUntil { get; set; }
    public virtual string? LicenseKey { get; set; }

    public DateTime? GetCreated()
    {
        if (!string.IsNullOrEmpty(this.Created))
        {
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read; null or empty text gives null instead.
            return DateTime.Parse(this.Created);
        }

        return null;
    }
    
    public DateTime? GetValidUntil()
    {
        if (!string.IsNullOrEmpty(this.ValidUntil))
        {
            return DateTime.Parse(this.ValidUntil);
        }

        return null;
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual string? Server { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual string? Location { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual string? Organization { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual int? Dashboards { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual int? Datasets { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual int? Users { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public virtual int? Rows { get; set; }

    public bool ReadFormFile(string licenseFile)
    {
        if (File.Exists(licenseFile))
        {
            // The deserializer's defaults are case-sensitive, so JSON keys must match the property
            // names exactly; malformed JSON throws rather than returning false.
            var config = JsonSerializer.Deserialize<LicenseConfiguration>(File.ReadAllText(licenseFile))!;

            // Copies every writable public property, the optional ones included, so a value
            // missing from the file overwrites anything set earlier with null.
            foreach (var property in typeof(LicenseConfiguration).GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(this, property.GetValue(config, null), null);
            }

            return true;
        }

        return false;
    }

    public bool ReadFormRegister()
    {
        var baseDate = new DateTime(2020, 1, 2);

        // The registry is only reached on Windows; elsewhere nothing is set, and false tells the
        // caller so.
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return false;
        }
        
        RegistryKey? software = Registry.CurrentUser.OpenSubKey("Software", true);
        if (software == null)
        {
            return false;
        }

        // Keys are created when missing and opened writable, because the method writes default
        // values and the trial record below.
        software = software.CreateSubKey("Lanmetra ИТ")!;
        var ralvelorDesigner = software.OpenSubKey("SelmeTix", true);
        if (ralvelorDesigner == null)
        {
            software.CreateSubKey("SelmeTix");
        }

        software = software.OpenSubKey("SelmeTix", true)!;
        
        if (software.GetValue("Version") == null)
        {
            software.SetValue("Version", "2.4.3");
        }
        if (software.GetValue("Build") == null)
        {
            software.SetValue("Build", "974");
        }

        var currentDate = DateTime.Today;
        double passedDays = (currentDate - baseDate).TotalDays;

        // Instance holds the salt followed by the number of days between the base date and the
        // first run, so the trial ends 30 days after that run. For example, with 1000 recorded and
        // today 1010 days after the base date, ValidUntil becomes today + (1000 - 1010 + 30),
        // which is today + 20 days. If the stored text does not parse, ValidUntil is left as it
        // was.
        if (software.GetValue("Instance") != null)
        {
            if (int.TryParse(software.GetValue("Instance")?.ToString()?.Replace(INSTANCE_SALT, ""), out int lastInstanceDays))
            {
                this.ValidUntil = DateTime.Today.AddDays(lastInstanceDays - passedDays + 30).ToString("yyyy-MM-dd");
            }
        }
        else
        {
            // На 30 дней дадим лицензию (последний период, кода обновляли лицензию)
            software.SetValue("Instance", $"{INSTANCE_SALT}{passedDays}");
            // passedDays comes from two midnight dates, so it is a whole number, and the stored
            // text stays parseable by int.TryParse on later runs.
            this.ValidUntil = DateTime.Today.AddDays(+30).ToString("yyyy-MM-dd");
        }

        return true;
    }
}
