/*
 * Provides the in-memory JSON tree used by the coders: each node type is a JsonValue subclass
 * holding a public value, and JsonValue's static members create the nodes. JsonMissing marks an
 * absent property and is distinct from an explicit JsonNull; JsonObject's indexer returns it for
 * unknown keys.
 */
using MivoVia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal abstract class JsonValue
    {
        public static JsonString String(string str) => new JsonString(str);

        public static JsonNumber<T> Number<T>(T val) => new JsonNumber<T>(val);

        /// <summary>
        /// A null sequence gives an empty object.
        /// </summary>
        public static JsonObject Object(IEnumerable<Tuple<string, JsonValue>> properties = null) => new JsonObject(properties ?? Enumerable.Empty<Tuple<string, JsonValue>>());

        public static JsonBool Bool(bool b) => new JsonBool(b);

        public static JsonValue Array(IEnumerable<JsonValue> items) => new JsonArray(items.ToArray());

        /// <summary>
        /// Null and Nothing are shared single instances, so checks such as "is JsonMissing"
        /// identify them; EmptyArray, in contrast, builds a new array on each access.
        /// </summary>
        public static readonly JsonNull Null = new JsonNull();

        public static readonly JsonMissing Nothing = new JsonMissing();

        public static JsonValue EmptyArray => new JsonArray(System.Array.Empty<JsonValue>());
    }

    internal sealed class JsonNull : JsonValue
    {
    }

    internal sealed class JsonArray : JsonValue
    {
        public JsonValue[] Value;

        public JsonArray(JsonValue[] val)
        {
            Value = val;
        }

        /// <summary>
        /// Indexes the stored array directly, so an index out of range throws.
        /// </summary>
        public JsonValue this[int index] => Value[index];
    }

    internal sealed class JsonObject : JsonValue
    {
        public JsonObject(IEnumerable<Tuple<string, JsonValue>> props)
        {
            // ToDictionary throws if two entries share a name.
            Props = props.ToDictionary(b => b.Item1, b => b.Item2);
        }

        public Dictionary<string, JsonValue> Props { get; }

        /// <summary>
        /// Unknown keys give JsonMissing, whereas Props[key] would throw.
        /// </summary>
        public JsonValue this[string propertyName] => Props.TryGetValue(propertyName, out var val)
            ? val
            : JsonValue.Nothing;
    }

    internal sealed class JsonString : JsonValue
    {
        public string Value;

        public JsonString(string val)
        {
            Value = val;
        }
    }

    internal sealed class JsonNumber<T> : JsonValue
    {
        public T Value;

        public JsonNumber(T val)
        {
            Value = val;
        }
    }

    internal sealed class JsonFloat : JsonValue
    {
        public float Value;

        public JsonFloat(float val)
        {
            Value = val;
        }
    }

    internal sealed class JsonBool : JsonValue
    {
        public bool Value;

        public JsonBool(bool val)
        {
            Value = val;
        }
    }

    internal sealed class JsonMissing : JsonValue
    {
    }
}
