/*
 * Drops Dashboard values from JSON in both directions: writing always emits null, and reading
 * always yields null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using SelmeTix.Data.Model.DashboardModel;

namespace SelmeTix.Data.Helpers
{
    /// <summary>
    /// Исключает дешбоард из сериализации  
    /// </summary>
    public class JsonConverterDashboardNull : JsonConverter<Dashboard>
    {
        public override Dashboard Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return null;
        }

        public override void Write(Utf8JsonWriter writer, Dashboard value, JsonSerializerOptions options)
        {
            // Writes a literal null where the dashboard would go, so an object that references a
            // dashboard serializes without the dashboard's data.
            writer.WriteNullValue();
        }
    }
}
