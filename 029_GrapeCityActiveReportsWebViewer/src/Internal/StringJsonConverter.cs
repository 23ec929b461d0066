using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal;

/// <summary>
/// Provides a possibility to convert Boolean and Number values in Json body to String
/// </summary>
class StringJsonConverter : JsonConverter<string>
{
    /// <summary>
    /// Lets numbers and booleans bind to string properties; other token types go to GetString.
    /// </summary>
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Number:
                // The number is kept as written, so fractions and large values bind too.
                using (var document = JsonDocument.ParseValue(ref reader)) return document.RootElement.GetRawText();
            case JsonTokenType.False:
            case JsonTokenType.True:
                // Booleans become "True" or "False" with capital letters.
                return reader.GetBoolean().ToString();
        }

        return reader.GetString();
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value);
    }
}
