/*
 * Reads and writes public instance properties by name through reflection. SetPropertyValue
 * converts a form field's text according to the property's type, using ConvertHelper for numbers
 * and flags. A property name that matches nothing is skipped silently. GetDisplayName supplies the
 * DisplayAttribute name for error messages and labels.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class PropertyHelper
    {
        public static object? GetPropertyValue<T>(this T obj, string key)
        {
            var prop = obj.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);
            // Gives null when no property has that exact name.
            return prop?.GetValue(obj);
        }

        /// <summary>
        /// Wraps the value's ToString() as a one-value form field and sends it through the same
        /// type conversion as posted data.
        /// </summary>
        public static void SetPropertyValue<T>(this T obj, string key, object value) => SetPropertyValue(obj, new KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>(key, value.ToString()));

        public static void SetPropertyValue<T>(this T obj, KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field)
        {
            // An unknown key does nothing, so extra form fields are harmless.
            var prop = obj.GetType().GetProperty(field.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);
            if (prop != null)
            {
                // Empty text clears the date. Otherwise ru-RU parsing is tried first, for example
                // "31.12.2023 10:00". If that fails, Convert.ToDateTime uses the current culture
                // and throws on unparsable text.
                if (prop.PropertyType == typeof(DateTime) || prop.PropertyType == typeof(DateTime?))
                {
                    if (string.IsNullOrEmpty(field.Value.ToString()))
                        prop.SetValue(obj, null);
                    else
                        if (DateTime.TryParse(field.Value, CultureInfo.CreateSpecificCulture("ru-RU"), DateTimeStyles.None, out DateTime valueTime))
                            prop.SetValue(obj, valueTime);
                        else
                            prop.SetValue(obj, Convert.ToDateTime(field.Value));
                }
                else
                if (prop.PropertyType == typeof(Double) || prop.PropertyType == typeof(Double?))
                {
                    // Text that no culture can parse stores null, not an error.
                    prop.SetValue(obj, ConvertHelper.getDouble(field.Value.ToString()));
                }
                else
                if (prop.PropertyType == typeof(Decimal) || prop.PropertyType == typeof(Decimal?))
                {
                    prop.SetValue(obj, ConvertHelper.getDecimal(field.Value.ToString()));
                }
                else
                if (prop.PropertyType == typeof(int) || prop.PropertyType == typeof(int?))
                {
                    // Empty text clears the value. Non-numeric text throws an exception whose
                    // message includes the property's display name, so the user can see which
                    // field failed.
                    if (string.IsNullOrEmpty(field.Value.ToString()))
                        prop.SetValue(obj, null);
                    else
                        if (Int32.TryParse(field.Value, out int valueInt))
                        prop.SetValue(obj, valueInt);
                    else
                        throw new Exception("Ошибка сохранения значения в поле " + GetDisplayName(prop));
                }
                else
                if (prop.PropertyType == typeof(long) || prop.PropertyType == typeof(long?))
                {
                    // Unlike int, empty or invalid text silently stores null.
                    if (Int64.TryParse(field.Value, out long valueLong))
                        prop.SetValue(obj, valueLong);
                    else
                        prop.SetValue(obj, null);
                }
                else
                if (prop.PropertyType == typeof(Boolean) | prop.PropertyType == typeof(Boolean?))
                {
                    prop.SetValue(obj, ConvertHelper.getBoolean(field));
                }
                else
                if (prop.PropertyType == typeof(Enum) || (Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType).BaseType == typeof(Enum))
                {
                    // Handles both plain and nullable enums by unwrapping Nullable first.
                    var enumType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    if (enumType.IsEnum)
                    {
                        if (string.IsNullOrEmpty(field.Value.ToString()))
                            prop.SetValue(obj, null);
                        else
                        if (field.Value.Count > 0)
                            prop.SetValue(obj, Enum.Parse(enumType, field.Value[0]));
                        else
                            prop.SetValue(obj, Enum.Parse(enumType, field.Value));
                    }
                }
                else
                if (prop.PropertyType == typeof(Guid) || prop.PropertyType.BaseType == typeof(Guid))
                {
                    // For a non-nullable Guid, text that fails to parse leaves the old value in
                    // place.
                    if (Guid.TryParse(field.Value, out Guid uid))
                        prop.SetValue(obj, uid);
                }
                else
                if (prop.PropertyType == typeof(Guid?) || prop.PropertyType.BaseType == typeof(Guid?) )
                {
                    // With several submitted values, the first one is tried. A single value is
                    // parsed whole. Text that fails to parse, including empty text, clears the
                    // property.
                    if (field.Value.Count > 1 && Guid.TryParse(field.Value[0], out Guid uid))
                        prop.SetValue(obj, uid);
                    else
                        {
                        if (Guid.TryParse(field.Value, out Guid uid2))
                            prop.SetValue(obj, uid2);
                        else
                            prop.SetValue(obj, null);
                    }
                }
                else
                if (prop.PropertyType == typeof(string))
                {
                    // Empty strings on properties marked with ForeignKeyAttribute become null, so
                    // they are not stored as an empty key. Other string properties keep "".
                    if (prop.CustomAttributes.Any(r => r.AttributeType.Name == "ForeignKeyAttribute") && field.Value.ToString() == "")
                        prop.SetValue(obj, null);
                    else
                        prop.SetValue(obj, field.Value.ToString());
                }
                else
                    prop.SetValue(obj, field.Value.ToString());
            }
        }


        /// <summary>
        /// Falls back to the key itself when no property matches, so a label can always be shown.
        /// </summary>
        public static object? GetPropertyDisplayName<T>(this T obj, string key)
        {
            var prop = obj.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);

            if (prop == null)
                return key;
            else
                return GetDisplayName(prop);
        }

        /// <summary>
        /// Returns the Name of the first DisplayAttribute, inherited ones included, or the
        /// property's own name when there is none.
        /// </summary>
        private static String GetDisplayName(PropertyInfo piShared)
        {
            foreach (object attr in piShared.GetCustomAttributes(true))
                if (attr is DisplayAttribute)
                    return (attr as DisplayAttribute).Name;

            return piShared.Name;
        }

    }
}
