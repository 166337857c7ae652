/*
 * License details held as nullable strings. GetValidUntil gives the expiry as an optional date.
 */
namespace SelmeTix.LicenseCore;

public interface ILicenseConfiguration
{
    string? User { get; set; }
    string? Plan { get; set; }
    string? Organization { get; set; }
    string? ValidUntil { get; set; }
    string? LicenseKey { get; set; }

    DateTime? GetValidUntil();
}
