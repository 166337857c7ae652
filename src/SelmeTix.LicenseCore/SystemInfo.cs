/*
 * Reports this assembly's version as three parts, for example "2.4.1" from 2.4.1.0.
 */
namespace SelmeTix.Common;

public static class SystemInfo
{
    public static string SystemVersion => typeof(SystemInfo).Assembly.GetName().Version!.ToString(3);
}
