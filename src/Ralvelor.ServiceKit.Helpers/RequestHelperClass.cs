/*
 * Copies posted form fields into an object's properties. Only keys of the form
 * "<TypeName>.<Property>" are used. For example, "SourceQueryAttr.Name" on a SourceQueryAttr sets
 * Name. Each matching field goes through PropertyHelper.SetPropertyValue for type conversion.
 */
using Microsoft.AspNetCore.Http;
using System.Reflection;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class RequestHelperClass
    {
        public static void FillFromRequest<T>(this T entity, HttpRequest request)
        {
            string prefix = entity.GetType().Name;

            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in request.Form)
            {
                SetPropertyFromRequest(entity, field, prefix);
            }
        }

        public static void FillFromRequest<T>(this T entity, HttpRequest request, params string[] excludedFields)
        {
            string prefix = entity.GetType().Name;

            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in request.Form)
            {
                // Exclusions are compared with the full posted key, prefix included, for example
                // "SourceQueryAttr.Id".
                if (excludedFields.Contains(field.Key))
                    continue;

                SetPropertyFromRequest(entity, field, prefix);
            }
        }

        public static void SetPropertyFromRequest<T>(T entity, KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field, string prefix)
        {
            string name = field.Key;

            // Keys without "<prefix>." are ignored. The prefix from FillFromRequest is a type
            // name, so it is never empty there.
            if (prefix != "" && !name.Contains(prefix + ".")) return;

            // Contains and Replace act anywhere in the key, not only at its start, and every
            // occurrence is removed.
            if (name.Contains(prefix + "."))
                name = name.Replace(prefix + ".", "");

            var prop = entity.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);

            if (prop != null)
            {
                entity.SetPropertyValue(new KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>(name, field.Value));
            }
        }
    }
}
