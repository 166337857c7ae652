/*
 * Decides license status by comparing a stored license key with a key recomputed from the
 * configuration itself, combined with the expiry date. The key is the AES encryption, with a fixed
 * salt and fixed IV, of the configuration serialized to JSON with LicenseKey blanked, so editing
 * any serialized field changes the expected key. Because this encryption is deterministic, plain
 * string equality is enough for the check, and GetKey produces the value a matching license file
 * must carry.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SelmeTix.LicenseCore;

public enum LicenseStatus
{
    [System.ComponentModel.DataAnnotations.Display(Name = "undefined")]
    None = 0,

    [System.ComponentModel.DataAnnotations.Display(Name = "registered")]
    Registered,

    [System.ComponentModel.DataAnnotations.Display(Name = "not registered")]
    NotRegistered,

    [System.ComponentModel.DataAnnotations.Display(Name = "expired")]
    Expired,

    [System.ComponentModel.DataAnnotations.Display(Name = "trial")]
    Trial
}

public class LicenseManager
{
    private const string LicenseSalt = "LICENSE-KEY-PLACEHOLDER-32CHARS!";
        
    private readonly ILicenseConfiguration _config;
    /// <summary>
    /// Process-wide flags shared by every instance; all three default to true.
    /// </summary>
    public static bool IsLicenseSelfHost { get; set; } = true;
    public static bool IsPersonalEdition { get; set; } = true;
    public static bool IsSQLite { get; set; } = true;

    public const int LimitRowsForInvalidLicense = 1000;
    public const string LicenseFile = "App.config.lic";
    public const int TrialPeriod = 30;
    
    public string? Organization => _config.Organization;
    public string? User => _config.User;
    public string? Plan => _config.Plan;
    public DateTime? ValidUntil => _config.GetValidUntil();

    public LicenseManager(ILicenseConfiguration config)
    {
        _config = config;
    }
        
    
    public bool LicenseKeyExists()
    {
        return EncryptString(LicenseSalt, _getLicensePack()) == _config.LicenseKey;
    }
    
    public bool IsExpired()
    {
        // A missing ValidUntil counts as expired; a date equal to today is still valid because the
        // comparison is strictly less than.
        if (_config.ValidUntil != null)
        {
            return _config.GetValidUntil() < DateTime.Today;
        }
        return true;
    }

    public bool IsRegistered()
    {
        return LicenseKeyExists() && !IsExpired();
    }
    
    public bool IsTrial()
    {
        // Trial means no matching key but an unexpired date, such as the 30-day window written by
        // ReadFormRegister.
        return !LicenseKeyExists() && !IsExpired();
    }

    /// <summary>
    /// Obsolete with the error flag set, so any call from outside other obsolete members fails to
    /// compile.
    /// </summary>
    [Obsolete("Switch to o new lic model", true)]
    public bool IsValid()
    {
        return EncryptString(LicenseSalt, _getLicensePack()) == _config.LicenseKey;
    }

    [Obsolete("Switch to o new lic model", true)]
    public bool IsActive()
    {
        if (IsValid())
        {
            // With a null date the lifted comparison is false, so a missing ValidUntil reads as
            // inactive.
            return _config.GetValidUntil() >= DateTime.Today;
        }

        return false;
    }

    public LicenseStatus GetStatus()
    {
        if (IsRegistered())
        {
            return LicenseStatus.Registered;
        } 
        
        if (IsTrial())
        {
            return LicenseStatus.Trial;
        }
        
        // Past the two checks above, a mismatched key here means the date has also expired, so
        // this case returns NotRegistered rather than Expired; only a matching but expired key
        // reaches Expired.
        if (!LicenseKeyExists())
        {
            return LicenseStatus.NotRegistered;
        }
        
        if (IsExpired())
        {
            return LicenseStatus.Expired;
        }

        // The branches above cover every combination of key match and expiry, so None is reached
        // only if DateTime.Today changes between the calls.
        return LicenseStatus.None;
    }

    /// <summary>
    /// Enum formatting gives the member name, such as Trial, not the Display name.
    /// </summary>
    public string GetStatusText() => $"{this.GetStatus()}";

    public string GetKey()
    {
        return EncryptString(LicenseSalt, _getLicensePack());
    }

    private string _getLicensePack()
    {
        // The key is blanked before serializing so that it is not part of its own input, then
        // restored afterwards; Serialize uses the declared ILicenseConfiguration type, so only
        // that interface's properties enter the pack.
        var key = _config.LicenseKey; // временно вырезаем
        _config.LicenseKey = "";
        
        string filePack = JsonSerializer.Serialize(_config);
        _config.LicenseKey = key;
        
        return filePack;
    }

    public static string DecryptKey(string text)
    {
        return DecryptString(LicenseSalt, text);
    }
    
    public static string EncryptKey(string text)
    {
        return EncryptString(LicenseSalt, text);
    }
    
    private static string EncryptString(string key, string plainText)
    {
        byte[] iv = new byte[16];
        byte[] array;

        using (Aes aes = Aes.Create())
        {
            // The key string's UTF-8 length must be a valid AES key size (16, 24 or 32 bytes), or
            // setting Key throws. The Aes defaults apply: CBC mode with PKCS7 padding.
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = iv;

            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                    {
                        streamWriter.Write(plainText);
                    }

                    // This runs only after the writer is disposed, because disposing it closes the
                    // CryptoStream and flushes the final padded block; MemoryStream.ToArray still
                    // works once the stream is closed.
                    array = memoryStream.ToArray();
                }
            }
        }

        return Convert.ToBase64String(array);
    }
        
    private static string DecryptString(string key, string cipherText)
    {
        byte[] iv = new byte[16];
        // Invalid Base64 throws FormatException here; a wrong key or damaged data throws
        // CryptographicException during reading.
        byte[] buffer = Convert.FromBase64String(cipherText);
 
        using( Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = iv;
            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
 
            using (MemoryStream memoryStream = new MemoryStream(buffer))
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader streamReader = new StreamReader(cryptoStream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
        }
    }
}
