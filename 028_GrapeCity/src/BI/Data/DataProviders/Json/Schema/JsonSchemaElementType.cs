/*
 * Lists the element types a JSON schema can name, serialized through a custom converter.
 */
using System.Text.Json.Serialization;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Json.Schema;

[JsonConverter(typeof(JsonSchemaElementTypeConverter))]
internal enum JsonSchemaElementType
{
    Null = 0,
    Object,
    Array,
    Boolean,
    Integer,
    Number,
    String,
    /// <summary>
    /// EnumMember gives Datetime the serialized name "date-time".
    /// </summary>
    [EnumMember(Value = "date-time")] Datetime
}
