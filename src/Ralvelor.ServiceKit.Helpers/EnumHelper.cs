/*
 * Reads metadata attributes from an enum value by reflecting on the member whose name equals the
 * value's ToString. When nothing matches, it falls back to that name, or to null.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Ralvelor.ServiceKit.Helpers
{

    public static class EnumHelper
    {
        public static string GetDescription(this Enum enumElement)
        {
            Type type = enumElement.GetType();

            // A combined flags value or an undefined number has no single member name, so the
            // lookup finds nothing and the plain ToString text is returned.
            MemberInfo[] memInfo = type.GetMember(enumElement.ToString());
            if (null != memInfo && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (null != attrs && attrs.Length > 0)
                    return ((DescriptionAttribute)attrs[0]).Description;
            }
            return enumElement.ToString();
        }

        public static TAttribute? GetAttribute<TAttribute>(this Enum enumValue) where TAttribute : Attribute
        {
            try
            {
                // First throws when no member matches, and GetCustomAttribute throws on duplicate
                // attributes; the catch turns both into null.
                return enumValue.GetType().GetMember(enumValue.ToString())
                                ?.First()
                                ?.GetCustomAttribute<TAttribute>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns DisplayAttribute.Name exactly as stored, with no resource lookup, or null when
        /// the attribute is absent.
        /// </summary>
        public static string? DisplayName(this Enum enumValue)
                        => enumValue.GetAttribute<DisplayAttribute>()?.Name;
    }
}
