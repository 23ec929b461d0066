/*
 * Turns an IDvOption tree into a JSON string by walking values recursively with Utf8JsonWriter.
 * Serialize writes into an in-memory UTF-8 buffer and reads it back as text. WriteValue picks one
 * JSON form per value: a primitive, stored JSON, an array, a string-keyed object, or an object
 * built from public properties. WriteProperty and ExcludeAttr decide which properties appear, and
 * WriteProperty calls back into WriteValue for nested values.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

class OptionJsonSerializer
{
    public string Serialize(IDvOption value)
    {
        // The writer is flushed inside its own using block before the stream is read, so all
        // buffered bytes are in the MemoryStream by then.
        using (var stream = new System.IO.MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream))
            {
                WriteValue(writer, value);
                writer.Flush();
            }
            // Writing leaves the stream position at the end, so it must be rewound or ReadToEnd
            // would return an empty string.
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            using (var sreader = new System.IO.StreamReader(stream, Encoding.UTF8))
            {
                var json = sreader.ReadToEnd();
                return json;
            }
        }
    }

    protected void WriteValue(Utf8JsonWriter writer, object source)
    {
        // The switch value is always true, so every bool pattern matches and only the when guards
        // choose a case; the first true guard wins, which makes the order of cases significant.
        switch (true)
        {
            // Null is tested first because every later guard that calls GetType would throw on a
            // null source.
            case bool _ when source == null:
                writer.WriteNullValue();
                break;
            // An enum is written as its ToString text, which is the member name for a defined
            // value, not its number.
            case bool _ when source.GetType().IsEnum:
                {
                    writer.WriteStringValue($"{source}");
                    break;
                }
            case bool _ when source is bool:
                writer.WriteBooleanValue((bool)source); break;
            case bool _ when source is System.String:
                writer.WriteStringValue((System.String)source); break;
            case bool _ when source is double:
                writer.WriteNumberValue((double)source); break;
            case bool _ when source is float:
                writer.WriteNumberValue((float)source); break;
            case bool _ when source is decimal:
                writer.WriteNumberValue((decimal)source); break;
            case bool _ when source is int:
                writer.WriteNumberValue((int)source); break;
            case bool _ when source is short:
                writer.WriteNumberValue((short)source); break;
            case bool _ when source is sbyte:
                writer.WriteNumberValue((sbyte)source); break;
            case bool _ when source is uint:
                writer.WriteNumberValue((uint)source); break;
            case bool _ when source is ushort:
                writer.WriteNumberValue((ushort)source); break;
            case bool _ when source is byte:
                writer.WriteNumberValue((byte)source); break;
            case bool _ when source is long:
                writer.WriteNumberValue((long)source); break;
            case bool _ when source is ulong:
                writer.WriteNumberValue((ulong)source); break;
            // IOption is checked before the array, list, dictionary and default cases, so an
            // option object that is also a collection is still serialized as an option.
            case bool _ when source is IOption:
                {
                    var option = source as IOption;
                    var type = option.GetType();
                    var props = type.GetProperties();
                    var writableProps = props.Where(n => n.CanWrite);
                    var cond = option.option();
                    bool useJson;
                    // If option() has no value, the object is built from its properties. If it has
                    // a value and the type has no settable properties, the stored JSON is written
                    // as is. Otherwise the stored JSON is used only for _OverlayOption.
                    if (!cond.HasValue)
                    {
                        useJson = false;
                    }
                    else if (writableProps.Count() == 0)
                    {
                        // null, string, numberなどへ変換
                        useJson = true;
                    }
                    else
                    {
                        useJson = type == typeof(_OverlayOption);
                    }
                    if (useJson)
                    {
                        option.option().Value.WriteTo(writer);
                        break;
                    }
                    writer.WriteStartObject();
                    // All properties are iterated, not just the writable ones; ExcludeAttr keeps
                    // readable properties that lack JsonIgnoreAttribute.
                    foreach (var prop in props)
                    {
                        if (ExcludeAttr(prop))
                        {
                            WriteProperty(writer, option, prop);
                        }
                    }
                    writer.WriteEndObject();
                    break;
                }
            // Arrays are handled before IList, so a T[] never reaches the generic-list case.
            case bool _ when source.GetType().IsArray:
                {
                    writer.WriteStartArray();
                    foreach (var item in source.asArray<object>())
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                }
            // Only generic lists become JSON arrays; a non-generic IList falls through to the
            // default case and is written as an object of its properties.
            case bool _ when source.GetType().IsGenericType && source is IList:
                {
                    var list = source as IList;
                    writer.WriteStartArray();
                    foreach (var item in list)
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                }
            case bool _ when source.GetType().IsGenericType && source is IDictionary:
                {
                    var dict = source as IDictionary;
                    writer.WriteStartObject();
                    foreach (var key in dict.Keys)
                    {
                        // Each key must be a string, because JSON property names are strings. A
                        // key of any other type throws RuntimeError after the earlier entries have
                        // already been written.
                        if (key is string keyString)
                        {
                            writer.WritePropertyName(keyString);
                            WriteValue(writer, dict[key]);
                        }
                        else
                        {
                            throw new RuntimeError(ErrorCode.Unknown);
                        }
                    }
                    writer.WriteEndObject();
                    break;
                }
            case bool _ when source is DateTime:
                var dt = (DateTime)source;
                // The "u" format gives yyyy-MM-dd HH:mm:ssZ and does not convert the value to UTC
                // first.
                writer.WriteStringValue(dt.ToString("u")); break;
            case bool _ when source is DataValueType:
                {
                    var value = source as DataValueType;
                    // Type chooses the unboxing cast, so Value must hold exactly that boxed type;
                    // a boxed int with Type "number" would throw InvalidCastException at the
                    // double cast.
                    if (value.Type == "string")
                    {
                        writer.WriteStringValue(value.Value as string);
                    }
                    else if (value.Type == "number")
                    {
                        writer.WriteNumberValue((double)value.Value);
                    }
                    else if (value.Type == "boolean")
                    {
                        writer.WriteBooleanValue((bool)value.Value);
                    }
                    else if (value.Type == "date")
                    {
                        var date = (DateTime)value.Value;
                        writer.WriteStringValue(date.ToString("u"));
                    }
                    else
                    {
                        throw new RuntimeError(ErrorCode.Unknown);
                    }
                    break;
                }
            case bool _ when source is System.Text.Json.JsonElement:
                var je = (System.Text.Json.JsonElement)source;
                // A JsonElement is copied into the output verbatim.
                je.WriteTo(writer); break;
            default:
                {
                    // Any other object becomes a JSON object made from its readable public
                    // properties that are not marked ignored.
                    writer.WriteStartObject();
                    var props = source.GetType().GetProperties();
                    foreach (var prop in props)
                    {
                        if (ExcludeAttr(prop))
                        {
                            WriteProperty(writer, source, prop);
                        }
                    }
                    writer.WriteEndObject();
                    break;
                }
        }
    }

    /// <summary>
    /// The property name is written unchanged, with no naming policy applied.
    /// </summary>
    protected void WriteProperty(Utf8JsonWriter writer, object source, PropertyInfo prop)
    {
        var key = prop.Name;
        var value = prop.GetValue(source);
        // A null property is left out entirely rather than written as null, so a missing key and a
        // null value look the same in the output.
        if (value == null)
        {
            return;
        }

        writer.WritePropertyName(key);
        WriteValue(writer, value);
    }

    /// <summary>
    /// Returns true when the property should be written: it must lack JsonIgnoreAttribute and have
    /// a getter.
    /// </summary>
    private bool ExcludeAttr(PropertyInfo prop)
    {
        if (Attribute.IsDefined(prop, typeof(JsonIgnoreAttribute)))
        {
            return false;
        }
        return prop.CanRead;
    }
}
