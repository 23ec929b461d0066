/*
 * Converts ExpressionInfo values to and from JSON strings: Read passes the current string token to
 * ExpressionInfo.FromString, and Write emits the value's string conversion or a JSON null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ExpressionInfoConverter : JsonConverter<ExpressionInfo>
    {
        /// <summary>
        /// Accepts ExpressionInfo and any type derived from it.
        /// </summary>
        public override bool CanConvert(System.Type type) => typeof(ExpressionInfo).IsAssignableFrom(type);

        public override ExpressionInfo Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            return ExpressionInfo.FromString(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, ExpressionInfo value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            // Uses ExpressionInfo's explicit conversion to string.
            writer.WriteStringValue((string)value);
        }
    }
}
