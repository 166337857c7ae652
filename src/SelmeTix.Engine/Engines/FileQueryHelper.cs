/*
 * Expands path placeholders: $DataDirectory$ becomes a db folder beside the parent of the
 * application's base directory, and $USERPROFILE$ becomes that environment variable, or nothing
 * when it is unset.
 */
namespace SelmeTix.Engine.Engines;

public static class FileQueryHelper
{
    public static string DataDirectory()
    {
        // For a base directory of C:\app\bin\ this gives C:\app\db.
        return Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent!.FullName, "db");
    }

    public static string UserProfileDirectory()
    {
        return Environment.GetEnvironmentVariable("USERPROFILE") ?? "";
    }

    public static string ParsePath(this string filePath)
    {
        if (filePath.Contains("$DataDirectory$"))
            filePath = filePath.Replace("$DataDirectory$", DataDirectory());

        if (filePath.Contains("$USERPROFILE$"))
            filePath = filePath.Replace("$USERPROFILE$", UserProfileDirectory());

        return filePath;
    }
}
