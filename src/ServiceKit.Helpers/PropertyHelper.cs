/*
 * Reads and writes public instance properties of any object by name through reflection, using the
 * object's runtime type rather than T. The main setter takes a name and StringValues pair and
 * turns the text into the property's type: dates are parsed in ru-RU form, numbers, booleans and
 * enums by type, and anything else is stored as a string. The object-valued setter only turns its
 * value into text and passes it on. A name with no matching property is ignored when setting and
 * gives null when reading. Error messages and the display-name lookup use the property's
 * DisplayAttribute name when one is present.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using Microsoft.Extensions.Primitives;

namespace ServiceKit.Helpers
{
    /// <summary>
    /// Класс для чтения и записи свойств объекта
    /// https://stackoverflow.com/questions/3633435/reflection-get-property-value
    /// </summary>
    public static class PropertyHelper
    {
        /// <summary>
        /// Чтение свойства объекта по имени
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static object GetPropertyValue<T>(this T obj, string key)
        {
            // The lookup runs on obj.GetType(), so properties declared only on a derived class are
            // found too. An unknown key makes the null-conditional give null instead of throwing,
            // but a null obj throws at GetType.
            return obj.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty)?.GetValue(obj);
        }

        /// <summary>
        /// Установка свойства объекта по имени
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <typeparam name="T"></typeparam>
        public static void SetPropertyValue<T>(this T obj, string key, object value)
        {
            // The value is turned into text with ToString before any lookup, so a null value
            // throws here. A number such as 2.5 becomes text in the current culture and is then
            // parsed back by the type rules below.
            SetPropertyValue(obj, new System.Collections.Generic.KeyValuePair<string, StringValues>(key, value.ToString()));
        }

        /// <summary>
        /// Установка свойства объекта по имени.
        /// В качестве параметра используется объект, полученный из параметров REQUEST
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="field"></param>
        /// <typeparam name="T"></typeparam>
        public static void SetPropertyValue<T>(this T obj, System.Collections.Generic.KeyValuePair<string, StringValues> field)
        {
            // The same lookup as the getter, so the getter and setter agree on which names exist.
            PropertyInfo pi = obj.GetType().GetProperty(field.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);
            if (pi != null)
            { // Если свойства с таким именем нет, то ничего делать не надо
                if (pi.PropertyType == typeof(DateTime) || pi.PropertyType == typeof(DateTime?))
                {
                    // A StringValues with no entries also gives an empty string here, so it counts
                    // as an empty field.
                    if (String.IsNullOrEmpty(field.Value.ToString()))
                    {
                        // Reflection stores default(DateTime) when null is passed for a
                        // non-nullable DateTime property, and null for DateTime?.
                        pi.SetValue(obj, null);
                    }
                    else
                    {
                        DateTime dtResult;
                        // ru-RU is day first with dot separators, so "05.03.2023" becomes 5 March
                        // 2023 whatever the server culture is.
                        if (DateTime.TryParse(field.Value, CultureInfo.CreateSpecificCulture("ru-RU"), DateTimeStyles.None, out dtResult))
                        { // В качестве дефолтного разделителя - точка
                            pi.SetValue(obj, dtResult);
                            return;
                        }
                        else
                        { // по каким-то причинам дата не распарсилась - пробрасываем exception
                            // The fallback parses in the current culture; text that still cannot
                            // be read makes Convert throw a FormatException, which reaches the
                            // caller.
                            pi.SetValue(obj, Convert.ToDateTime(field.Value));
                        }
                    }
                }
                else if (pi.PropertyType == typeof(Double) || pi.PropertyType == typeof(Double?))
                {
                    pi.SetValue(obj, ConvertHelper.getDouble(field.Value.ToString()));
                }
                else if (pi.PropertyType == typeof(decimal) || pi.PropertyType == typeof(decimal?))
                {
                    pi.SetValue(obj, ConvertHelper.getDecimal(field.Value.ToString()));
                }
                else if (pi.PropertyType == typeof(Int32) || pi.PropertyType == typeof(Int32?))
                {
                    if (String.IsNullOrEmpty(field.Value.ToString()))
                    {
                        pi.SetValue(obj, null);
                    }
                    else
                    {
                        Int32 iResult;
                        // StringValues converts to one comma-joined string, so a field sent twice
                        // as "1" and "2" arrives as "1,2", fails to parse and throws below.
                        if (Int32.TryParse(field.Value, out iResult))
                        {
                            pi.SetValue(obj, iResult);
                        }
                        else
                        {
                            // The message names the field by its DisplayAttribute name when there
                            // is one, otherwise by the property name.
                            throw new Exception("Ошибка сохранения значения в поле " + GetDisplayName(pi));
                        }
                    }
                }
                else if (pi.PropertyType == typeof(Int64) || pi.PropertyType == typeof(Int64?))
                {
                    Int64 iResult;
                    // Unlike Int32, every unparsable text here, "abc" as well as "", is stored as
                    // null (0 for a non-nullable long) instead of throwing.
                    if (Int64.TryParse(field.Value, out iResult))
                    {
                        pi.SetValue(obj, iResult);
                    }
                    else
                    { // Если строка пустая, то и значение должно быть пустое
                        pi.SetValue(obj, null);
                    }
                }
                else if (pi.PropertyType == typeof(bool) || pi.PropertyType == typeof(bool?))
                {
                    // The whole key and value pair is passed on, not just the text.
                    pi.SetValue(obj, ConvertHelper.getBoolean(field));
                }
                else if (pi.PropertyType == typeof(Enum) || (Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType).BaseType == typeof(Enum))
                {
                    var enumType = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                    if (String.IsNullOrEmpty(field.Value.ToString()))
                    {
                        pi.SetValue(obj, null);
                    }
                    else if (enumType.IsEnum)
                    {
                        // Enum.Parse is case sensitive and also takes numeric text such as "2". An
                        // unknown name throws ArgumentException.
                        pi.SetValue(obj, Enum.Parse(enumType, field.Value));
                    }
                }
                else
                {
                    // Other property types receive the raw text. For a property that is not a
                    // string, such as Guid, reflection cannot convert it and SetValue throws
                    // ArgumentException.
                    pi.SetValue(obj, field.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Возвращает значение свойства DisplayName для свойства объекта
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static object GetPropertyDisplayName<T>(this T obj, string key)
        {
            PropertyInfo pi = obj.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);
            // An unknown property name is returned unchanged, so callers always get something to
            // display.
            return pi == null ? key : GetDisplayName(pi);
        }

        // https://msdn.microsoft.com/ru-ru/library/ff664465%28v=pandp.50%29.aspx
        // взято из EPPLUS
        private static string GetDisplayName(PropertyInfo piShared)
        {
            // Inherited attributes are searched too, and the first DisplayAttribute found wins.
            // One set without a Name gives null.
            foreach (object attr in piShared.GetCustomAttributes(true))
            {
                if (attr is DisplayAttribute)
                {
                    return (attr as DisplayAttribute).Name;
                }
            }

            return piShared.Name;
        }
    }
}
