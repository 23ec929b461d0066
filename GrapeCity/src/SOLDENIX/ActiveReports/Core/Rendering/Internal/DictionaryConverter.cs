/*
 * Lets dictionaries with non-string keys pass through JSON object syntax by way of a
 * Dictionary<string, TValue>. Write turns each key into its ToString text. Read deserializes the
 * string-keyed form, then turns each key back into the key type through that type's public static
 * Parse(string).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Custom created generic implementation.
    /// </summary>
    internal sealed class DictionaryConverter<T0, T1> : JsonConverter<IDictionary<T0, T1>>
    {
        public override IDictionary<T0, T1> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The value type comes from the second generic argument of the requested type. The key
            // type is taken as string so the serializer can read the JSON object directly.
            var intermediateType = typeof(Dictionary<,>).MakeGenericType(typeof(string), typeToConvert.GenericTypeArguments[1]);
            var interm = JsonSerializer.Deserialize(ref reader, intermediateType, options);
            // The requested type is built through its public parameterless constructor. It must be
            // Dictionary<T0, T1> or derive from it, or the cast fails.
            var res = (Dictionary<T0, T1>)Activator.CreateInstance(
                typeToConvert,
                BindingFlags.Instance | BindingFlags.Public,
                null,
                null,
                CultureInfo.CurrentCulture);

            var enumerator = ((IEnumerator<KeyValuePair<string, T1>>)intermediateType.GetMethod("GetEnumerator").Invoke(interm, null));
            // With int keys, JSON {"3":"a"} yields key 3. A key type with no public static
            // Parse(string) is rejected before any entry is read.
            var parseMethodInfo = typeof(T0).GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string) }, null);

            if (parseMethodInfo == null)
                throw new NotSupportedException($"{typeof(T0)} as TKey in IDictionary<TKey, TValue> is not supported.");

            while (enumerator.MoveNext())
            {
                KeyValuePair<string, T1> item = enumerator.Current;
                var key = (T0)parseMethodInfo.Invoke(null, new object[] { item.Key });
                // Add throws ArgumentException when two texts parse to the same key, such as "1"
                // and "01" for int.
                res.Add(key, item.Value);
            }

            return res;
        }

        public override void Write(Utf8JsonWriter writer, IDictionary<T0, T1> value, JsonSerializerOptions options)
        {
            var intermediateDict = new Dictionary<string, T1>(value.Count);

            foreach (var item in value)
                intermediateDict[item.Key?.ToString()] = item.Value;

            JsonSerializer.Serialize(writer, intermediateDict, options);

            intermediateDict.Clear();
        }
    }
}
