/*
 * Converts a latitude/longitude pair to and from one comma-separated string. Output is formatted
 * with the invariant culture, and each half of the input is parsed through
 * ConvertHelper.getDouble.
 */
using System.Globalization;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class GeoHelper
    {
        public static string CordToString(double? Latitude, double? Longitude)
        {
            if (!Latitude.HasValue || !Longitude.HasValue)
                return "";

            // Keeps up to eight decimals and drops trailing zeros, so 55.75 and 37.6175 give
            // "55.75, 37.6175".
            return $"{Latitude?.ToString("0.########", CultureInfo.InvariantCulture)}, {Longitude?.ToString("0.########", CultureInfo.InvariantCulture)}";
        }

        public static double? StringToLatitude(string Coordinates)
        {
            if (string.IsNullOrEmpty(Coordinates))
                return null;

            if (!Coordinates.Contains("," ))
                return null;

            // Only the text before the first comma is parsed as the latitude.
            return ConvertHelper.getDouble(Coordinates.Split(",")[0]);
        }

        public static double? StringToLongitude(string Coordinates)
        {
            if(string.IsNullOrEmpty(Coordinates))
                return null;

            if (!Coordinates.Contains(","))
                return null;

            // The comma check guarantees index 1 exists; with extra commas, only the second
            // segment is used.
            return ConvertHelper.getDouble(Coordinates.Split(",")[1]);
        }
    }
}
