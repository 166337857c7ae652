/*
 * Picks the first non-empty string from a list and capitalizes a string's first character.
 */
namespace Ralvelor.ServiceKit.Helpers
{
    public static class StringHelper
    {
        public static string IfNull(params string?[] args)
        {
            foreach (var item in args)
                if (!string.IsNullOrEmpty(item))
                    return item;
            return "";
        }


        /// <summary>
        /// The receiver is checked first, then args in order; empty strings count as null, and if
        /// all are empty the result is an empty string.
        /// </summary>
        public static string IfNull(this string? str, params string?[] args)
        {
            if (!string.IsNullOrEmpty(str))
                return str;
            else
                return IfNull(args);
        }

        /// <summary>
        /// Only the first character is uppercased, with the current culture, so "hello World" gives
        /// "Hello World".
        /// </summary>
        public static string ToTitleCase(this string? str) => string.IsNullOrEmpty(str) ? "" : str.Substring(0, 1).ToUpper() + str.Substring(1);
    }
}
