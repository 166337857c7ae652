/*
 * Renders a decimal as text, giving an empty string for any zero value, including 0.00.
 */
using System.Security.Cryptography;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class DecimalHelper
    {
        public static string EmptyIfZero(this decimal value)
        {
            return value == Decimal.Zero ? "" : $"{value}";
        }
    }
}
