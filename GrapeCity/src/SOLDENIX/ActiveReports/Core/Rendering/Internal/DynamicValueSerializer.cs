/*
 * Stores loosely typed values in JSON so their CLR type comes back on reading. WriteObject writes
 * null, primitives and strings bare. It wraps every other value in an object: a "type" property
 * names the type and a "value" property holds the serialized value. decimal and float get the
 * fixed names "decimal" and "float"; DateTime and DataVisualizerInfo get short names from
 * ReflectionTypeRegistry; other types get their assembly-qualified name. ReadObject undoes the
 * wrapper and maps bare tokens to null, bool, int, double or string.
 */
using System;
using System.Text.Json;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class DynamicValueSerializer
    {
        /// <summary>
        /// Non-primitive types a wrapper may name on reading. Primitive and enum types are accepted
        /// without being listed, and so are arrays of any accepted type.
        /// </summary>
        private static readonly Type[] PlainTypes = { typeof(string), typeof(object), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(DateTimeOffset), typeof(Guid) };

        public static object ReadObject(ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            // Arrays are read as object[]. How each element is turned into an object depends on
            // the converters carried by options.
            if (reader.TokenType == JsonTokenType.StartArray)
            {
                return JsonSerializer.Deserialize<object[]>(ref reader, options);
            }
            object value = null;
            if (reader.TokenType == JsonTokenType.StartObject)
            {
                string valueType = null;
                // Reads the wrapper up to its closing brace. "type" must come before "value",
                // because the value is decoded with whatever type name has been seen so far.
                while (reader.Read())
                {
                    if (reader.TokenType == JsonTokenType.EndObject)
                        break;
                    if (reader.TokenType != JsonTokenType.PropertyName)
                        continue;
                    var propertyName = reader.GetString();
                    // Moves from the property name onto its value token.
                    reader.Read();
                    switch (propertyName)
                    {
                        case "type":
                            valueType = reader.GetString();
                            break;
                        case "value":
                            if (valueType == null)
                            {
                                // With no preceding "type", the value is read as an untyped value,
                                // which may itself be a nested wrapper or array.
                                value = ReadObject(ref reader, options);
                                break;
                            }
                            switch (valueType)
                            {
                                case "decimal":
                                    value = reader.GetDecimal();
                                    break;
                                case "float":
                                    value = reader.GetSingle();
                                    break;
                                default:
                                {
                                    // ReflectionTypeRegistry maps DateTime to "datetime" and
                                    // DataVisualizerInfo to "dataVisualizerInfo", the same names
                                    // WriteObject emits for them.
                                    if (valueType == ReflectionTypeRegistry.GetTypeName(typeof(DateTime)))
                                    {
                                        value = JsonSerializer.Deserialize<DateTime>(ref reader, options);
                                    }
                                    else if (valueType == ReflectionTypeRegistry.GetTypeName(typeof(DataVisualizerInfo)))
                                    {
                                        value = JsonSerializer.Deserialize<DataVisualizerInfo>(ref reader, options);
                                    }
                                    else
                                    {
                                        // Only plain values and arrays of them are built from the type the JSON names.
                                        var newType = Type.GetType(valueType);
                                        // For array types the element type is what gets checked,
                                        // so "System.Int32[]" passes while an array of a class
                                        // type is rejected. A name that Type.GetType cannot
                                        // resolve gives null and is rejected as well.
                                        var itemType = newType != null && newType.IsArray ? newType.GetElementType() : newType;
                                        if (itemType == null || !(itemType.IsPrimitive || itemType.IsEnum || Array.IndexOf(PlainTypes, itemType) >= 0))
                                            throw new JsonException($"Type '{valueType}' is not a plain value type.");
                                        value = JsonSerializer.Deserialize(ref reader, newType, options);
                                    }
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Stays null when the object had no "value" property.
                return value;
            }
            switch (reader.TokenType)

                {
                    case JsonTokenType.Null:
                        return null;
                    case JsonTokenType.True:
                        return true;
                    case JsonTokenType.False:
                        return false;
                    case JsonTokenType.Number:
                        // Whole numbers that fit in int come back as int, and all others as
                        // double. For example, a long 5 written bare reads back as int 5, while
                        // 3000000000 reads back as double.
                        if (reader.TryGetInt32(out int intValue))
                            return intValue;
                        return reader.GetDouble();
                    default:
                        // Any remaining token is read as a string. GetString throws
                        // InvalidOperationException for tokens that are not strings or null.
                        return reader.GetString();
                }
                
        }

        public static void WriteObject(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            if (value == null)

            {
                writer.WriteNullValue();
                return;
            }

            // A bare number would come back as int or double, so decimal and float carry a type
            // tag that keeps their exact type.
            if (value is decimal)
            {
                writer.WriteStartObject();
                writer.WriteString("type", "decimal");
                writer.WritePropertyName("value");
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
                writer.WriteEndObject();
                return;
            }

            if (value is float)
            {
                writer.WriteStartObject();
                writer.WriteString("type", "float");
                writer.WritePropertyName("value");
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
                writer.WriteEndObject();
                return;
            }

            // The value is serialized with options, so its JSON form depends on the DateTime
            // converter registered there. ReadObject reads it back with the same options.
            if (value is DateTime)
            {
                writer.WriteStartObject();
                writer.WriteString("type", ReflectionTypeRegistry.GetTypeName(value.GetType()));
                writer.WritePropertyName("value");
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
                writer.WriteEndObject();
                return;
            }

            if (value is DataVisualizerInfo)
            {
                writer.WriteStartObject();
                writer.WriteString("type", ReflectionTypeRegistry.GetTypeName(value.GetType()));
                writer.WritePropertyName("value");
                JsonSerializer.Serialize(writer, value, typeof(DataVisualizerInfo), options);
                writer.WriteEndObject();
                return;
            }

            // Dynamic objects are not stored and read back as null.
            if (value is IDynamicObject)
            {
                writer.WriteNullValue();
                return;
            }

            // Primitives and strings are written without a wrapper. A char becomes a JSON string
            // and so reads back as string.
            if (value.GetType().IsPrimitive || value.GetType() == typeof(string))
            {
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
                return;
            }

            writer.WriteStartObject();
            // The assembly-qualified name lets Type.GetType resolve the type in ReadObject.
            // Reading accepts only plain types and arrays of them, so a wrapper naming any other
            // type throws JsonException when read back.
            writer.WriteString("type", value.GetType().AssemblyQualifiedName);
            writer.WritePropertyName("value");
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
            writer.WriteEndObject();
        }
    }
}
