/*
 * Treats Guid.Empty as an empty identifier, and for nullable Guids also null.
 */
using System.Security.Cryptography;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class GuidHelper
    {
        public static bool IsNullOrEmpty(this Guid guid) => guid == Guid.Empty;

        public static bool IsNullOrEmpty(this Guid? guid) => guid == null || guid == Guid.Empty;
    }
}
