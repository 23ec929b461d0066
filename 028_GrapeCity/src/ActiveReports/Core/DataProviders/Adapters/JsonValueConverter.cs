using System;
using System.Linq;
using System.Text.Json;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal static class JsonValueConverter
    {
        /// <summary>
        /// Integer becomes Int64 and Float Double; Null, Object, Array, String and any other code
        /// fall back to String.
        /// </summary>
        public static Type ToDotNetType(this JTokenType jsonType)
        {
            switch (jsonType)
            {
                case JTokenType.Boolean:
                    return typeof(Boolean);
                case JTokenType.Integer:
                    return typeof(Int64);
                case JTokenType.Float:
                    return typeof(Double);
                case JTokenType.Date:
                case JTokenType.Datetime:
                    return typeof(DateTime);
                case JTokenType.TimeSpan:
                    return typeof(TimeSpan);
                default:
                    return typeof(String);
            }
        }

        /// <summary>
        /// Schema Number maps to Float, and any schema type not listed becomes String; Date and
        /// TimeSpan are never produced here.
        /// </summary>
        public static JTokenType ToJTokenType(this JsonSchemaElementType schemaType)
        {
            switch (schemaType)
            {
                case JsonSchemaElementType.Null:
                    return JTokenType.Null;
                case JsonSchemaElementType.Array:
                    return JTokenType.Array;
                case JsonSchemaElementType.Object:
                    return JTokenType.Object;
                case JsonSchemaElementType.Number:
                    return JTokenType.Float;
                case JsonSchemaElementType.Integer:
                    return JTokenType.Integer;
                case JsonSchemaElementType.Boolean:
                    return JTokenType.Boolean;
                case JsonSchemaElementType.Datetime:
                    return JTokenType.Datetime;
                default:
                    return JTokenType.String;
            }
        }

        public static object GetValue(this JsonElement jToken, JTokenType jTokenType, JTokenType itemType)
        {
            switch (jToken.ValueKind)
            {
                // The numeric type is chosen by the value, not by jTokenType: 42 gives Int32,
                // 3000000000 exceeds Int32 and gives Int64, and 1.5 gives Double; the raw text is
                // returned only when none of these fit.
                case JsonValueKind.Number:
                {
                    if (jToken.TryGetInt32(out var intResult))
                    {
                        return intResult;
                    }

                    if (jToken.TryGetInt64(out var longResult))
                    {
                        return longResult;
                    }

                    if (jToken.TryGetDouble(out var doubleResult))
                    {
                        return doubleResult;
                    }

                    return jToken.ToString();
                }
                case JsonValueKind.True:
                {
                    return true;
                }
                case JsonValueKind.False:
                {
                    return false;
                }
                case JsonValueKind.String:
                {
                    // Strings become DateTime only for Datetime-typed fields that parse; a
                    // Date-typed field or an unparsable string stays a string.
                    if (jTokenType == JTokenType.Datetime && jToken.TryGetDateTime(out var datetimeValue))
                    {
                        return datetimeValue;
                    }

                    return jToken.GetString();
                }
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;

                case JsonValueKind.Array:
                    // Elements are converted by the schema item type; an element that does not fit
                    // it, such as a string among Integer items, makes the getter throw.
                    switch (itemType)
                    {
                        case JTokenType.Array:
                            throw new NotSupportedException("Nested arrays not supported");
                        case JTokenType.Boolean:
                            // An element counts as true only if it is the JSON literal true;
                            // anything else, including the string "true", gives false.
                            return jToken.EnumerateArray().Select(c => c.ValueKind == JsonValueKind.True).ToArray();
                        case JTokenType.Float:
                            return jToken.EnumerateArray().Select(c => c.GetDouble()).ToArray();
                        case JTokenType.Integer:
                            return jToken.EnumerateArray().Select(c => c.GetInt64()).ToArray();
                        case JTokenType.String:
                            return jToken.EnumerateArray().Select(c => c.GetString()).ToArray();
                        case JTokenType.Date:
                        case JTokenType.Datetime:
                            return jToken.EnumerateArray().Select(c => c.GetDateTime()).ToArray();
                        // Object items and other item types return the array's raw JSON text.
                        default:
                            return jToken.ToString();
                    }

                // Objects and any remaining kinds return their raw JSON text.
                default:
                    return jToken.ToString();
            }
        }
    }
}
