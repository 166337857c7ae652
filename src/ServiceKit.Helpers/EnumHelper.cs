/*
 * Uses reflection to read attributes from the enum field whose name matches a value. The lookup
 * uses ToString, so an undefined number or a combination of flags finds no field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace ServiceKit.Helpers
{
    // cast int to enum
    // https://stackoverflow.com/questions/3792296/cast-int-to-enum-in-c-sharp
    public static class EnumHelper
    {
        // Получить описание для значения enum
        // взято c https://stackoverflow.com/questions/3813260/get-description-of-enum-value
        public static string GetDescription(this Enum enumElement)
        {
            Type type = enumElement.GetType();

            MemberInfo[] memInfo = type.GetMember(enumElement.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                // Inherited attributes are not searched, and the first DescriptionAttribute wins.
                // If there is none, the value's name text is returned.
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return enumElement.ToString();
        }

        // Чтение пользовательских атрибутов для enum
        // https://stackoverflow.com/questions/1333661/easiest-way-to-read-from-a-enums-description-attribute
        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue) where TAttribute : Attribute
        {
            // First throws InvalidOperationException when no member has the value's name. If the
            // member lacks the attribute, the result is null.
            return enumValue.GetType()
                .GetMember(enumValue.ToString())
                .First()
                .GetCustomAttribute<TAttribute>();
        }

        // Display (DisplayName) for enums
        public static string DisplayName(this Enum enumValue)
        {
            // Returns null when there is no DisplayAttribute or its Name is unset. Unlike
            // GetDescription, it does not fall back to the enum name.
            return enumValue.GetAttribute<DisplayAttribute>()?.Name;
        }
    }
}
