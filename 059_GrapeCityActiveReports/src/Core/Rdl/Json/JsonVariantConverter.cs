/*
 * Converts parsed System.Text.Json elements into an immutable tree of IJsonVariant values and
 * writes such a tree back out as JSON text. Reading goes ToVariant → coder.Decode: Read<T> first
 * turns the whole element tree into variants, then hands the root to a JsonCoder to build the
 * typed result. Writing walks the variant tree recursively into a Utf8JsonWriter, and the string
 * overload wraps that in an indented in-memory buffer. Each JSON kind has its own readonly struct
 * with value-based equality; objects and arrays compare their collections by reference.
 * JsonProperty2 pairs a name with a variant inside an object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using GrapeCity.ActiveReports.Rdl.Json.Common;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Json;

namespace GrapeCity.ActiveReports.Core.Rdl.Json
{
    internal static class JsonVariantConverter
    {
        /// <summary>
        /// Recursively maps each JSON value kind to its variant struct, so the returned tree holds
        /// no reference to the JsonDocument and stays valid after it is disposed.
        /// </summary>
        private static IJsonVariant ToVariant(JsonElement element)
        {
            IJsonVariant result;
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    result = new JsonVariantString(element.GetString());
                    break;
                // Numbers are read as single-precision float, so integers above 2^24 lose
                // precision; for example 16777217 is stored and later written as 16777216.
                case JsonValueKind.Number:
                    result = new JsonVariantNumber(element.GetSingle());
                    break;
                // Properties keep document order, and repeated names stay as separate entries
                // because EnumerateObject yields every property; the list is wrapped read-only so
                // the object cannot be changed after construction.
                case JsonValueKind.Object:
                    result = new JsonVariantObject(element.EnumerateObject().Select(property => new JsonProperty2(property.Name, ToVariant(property.Value))).ToList().AsReadOnly());
                    break;
                case JsonValueKind.False:
                    result = JsonVariantFactory.False;
                    break;
                case JsonValueKind.True:
                    result = JsonVariantFactory.True;
                    break;
                case JsonValueKind.Undefined:
                    result = JsonVariantFactory.Undefined;
                    break;
                case JsonValueKind.Null:
                    result = JsonVariantFactory.Null;
                    break;
                case JsonValueKind.Array:
                    result = new JsonVariantArray(element.EnumerateArray().Select(ToVariant).ToArray());
                    break;
                // Every JsonValueKind member has a case above, so this is reached only for a value
                // outside the enum.
                default:
                    throw new ArgumentException("Unknown json value kind: " + element.ValueKind.ToString());
            }
            return result;
        }
        /// <summary>
        /// The element is converted in full before decoding, so a value kind ToVariant cannot map
        /// throws here, before the coder sees anything.
        /// </summary>
        public static T Read<T>(this JsonElement jsonDocElt, JsonCoder<T> coder)
        {
            IJsonVariant variant = ToVariant(jsonDocElt);
            return coder.Decode(variant);
        }
        /// <summary>
        /// Produces indented UTF-8 JSON text for a variant tree through the writer overload below.
        /// </summary>
        public static string Write(this IJsonVariant variant)
        {
            using MemoryStream stream = new MemoryStream();
            // The writer sits in its own using block so that disposing it flushes its buffered
            // bytes into the stream before ToArray reads them; reading inside the block could
            // return partial output.
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions
            {
                Indented = true
            }))
            {
                Write(variant, writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
        /// <summary>
        /// Dispatches on the concrete variant type and recurses into object properties and array
        /// items. A variant matching none of the branches, such as Undefined passed directly or as
        /// an array item, writes nothing.
        /// </summary>
        public static void Write(this IJsonVariant variant, Utf8JsonWriter writer)
        {
            if (variant is JsonVariantObject)
            {
                var obj = (JsonVariantObject)variant;
                writer.WriteStartObject();
                foreach (JsonProperty2 property in obj.Properties)
                {
                    // Undefined-valued properties are dropped whole: the name is written only when
                    // the value will be written too, which keeps the writer from holding a name
                    // with no value.
                    if (!(property.Value is JsonVariantUndefined))
                    {
                        writer.WritePropertyName(property.Name);
                        // Each nesting level wraps the inner failure, so an error deep in the tree
                        // surfaces as a chain of exceptions naming every enclosing property from
                        // outer to inner.
                        try
                        {
                            Write(property.Value, writer);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Cannot write the '" + property.Name + "' property.", ex);
                        }
                    }
                }
                writer.WriteEndObject();
                return;
            }
            if (variant is JsonVariantString)
            {
                var str = (JsonVariantString)variant;
                writer.WriteStringValue(str.Value);
                return;
            }
            if (variant is JsonVariantNumber)
            {
                var number = (JsonVariantNumber)variant;
                writer.WriteNumberValue(number.Value);
                return;
            }
            if (variant is JsonVariantTrue)
            {
                writer.WriteBooleanValue(true);
                return;
            }
            if (variant is JsonVariantFalse)
            {
                writer.WriteBooleanValue(false);
                return;
            }
            if (variant is JsonVariantNull)
            {
                writer.WriteNullValue();
                return;
            }
            if (variant is JsonVariantArray)
            {
                var array = (JsonVariantArray)variant;
                writer.WriteStartArray();
                foreach (IJsonVariant item in array.Items)
                {
                    Write(item, writer);
                }
                writer.WriteEndArray();
            }
        }
    }
    /// <summary>
    /// Shared instances for the four fieldless kinds. They are never assigned, so they hold the
    /// structs' default values, which is sufficient because every instance of each fieldless struct
    /// compares equal to every other.
    /// </summary>
    internal static class JsonVariantFactory
    {
        public static JsonVariantUndefined Undefined;
        public static JsonVariantFalse False;
        public static JsonVariantTrue True;
        public static JsonVariantNull Null;

        public static JsonVariantString String(string str) => new JsonVariantString(str);
    }
    /// <summary>
    /// A JSON string value; equality and hashing follow the string's default comparer, so two
    /// instances holding the same text are equal.
    /// </summary>
    internal readonly struct JsonVariantString : IJsonVariant, IEquatable<JsonVariantString>
    {
        public readonly string Value;

        public JsonVariantString(string Value)
        {
            this.Value = Value;
        }
        /// <summary>
        /// Builds text such as "JsonVariantString { Value = abc }"; the trailing space is added
        /// only when PrintMembers reports that it wrote members.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantString");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Value = ");
            builder.Append(this.Value);
            return true;
        }

        public static bool operator !=(JsonVariantString left, JsonVariantString right) => !(left == right);

        public static bool operator ==(JsonVariantString left, JsonVariantString right) => left.Equals(right);

        public override int GetHashCode() => EqualityComparer<string>.Default.GetHashCode(Value);

        public override bool Equals(object obj) => obj is JsonVariantString && Equals((JsonVariantString)obj);

        public bool Equals(JsonVariantString other) => EqualityComparer<string>.Default.Equals(Value, other.Value);

        public void Deconstruct(out string Value)
        {
            Value = this.Value;
        }
    }
    /// <summary>
    /// A JSON object as an ordered property list. Equality and hashing use the list reference, so
    /// two separately read objects with identical content are not equal.
    /// </summary>
    internal readonly struct JsonVariantObject : IJsonVariant, IEquatable<JsonVariantObject>
    {
        public readonly System.Collections.Generic.IReadOnlyList<JsonProperty2> Properties;

        public JsonVariantObject(System.Collections.Generic.IReadOnlyList<JsonProperty2> Properties)
        {
            this.Properties = Properties;
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantObject");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        /// <summary>
        /// Appends the list object itself, so the text shows the collection's own ToString rather
        /// than the individual properties.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Properties = ");
            builder.Append(this.Properties);
            return true;
        }

        public static bool operator !=(JsonVariantObject left, JsonVariantObject right) => !(left == right);

        public static bool operator ==(JsonVariantObject left, JsonVariantObject right) => left.Equals(right);

        public override int GetHashCode() => EqualityComparer<System.Collections.Generic.IReadOnlyList<JsonProperty2>>.Default.GetHashCode(Properties);

        public override bool Equals(object obj) => obj is JsonVariantObject && Equals((JsonVariantObject)obj);

        public bool Equals(JsonVariantObject other) => EqualityComparer<System.Collections.Generic.IReadOnlyList<JsonProperty2>>.Default.Equals(Properties, other.Properties);

        public void Deconstruct(out System.Collections.Generic.IReadOnlyList<JsonProperty2> Properties)
        {
            Properties = this.Properties;
        }
    }
    /// <summary>
    /// A JSON number held as float; equality uses float's default comparer, under which NaN equals
    /// NaN.
    /// </summary>
    internal readonly struct JsonVariantNumber : IJsonVariant, IEquatable<JsonVariantNumber>
    {
        public readonly float Value;

        public JsonVariantNumber(float Value)
        {
            this.Value = Value;
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantNumber");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Value = ");
            builder.Append(Value.ToString());
            return true;
        }

        public static bool operator !=(JsonVariantNumber left, JsonVariantNumber right) => !(left == right);

        public static bool operator ==(JsonVariantNumber left, JsonVariantNumber right) => left.Equals(right);

        public override int GetHashCode() => EqualityComparer<float>.Default.GetHashCode(Value);

        public override bool Equals(object obj) => obj is JsonVariantNumber && Equals((JsonVariantNumber)obj);

        public bool Equals(JsonVariantNumber other) => EqualityComparer<float>.Default.Equals(Value, other.Value);

        public void Deconstruct(out float Value)
        {
            Value = this.Value;
        }
    }
    /// <summary>
    /// A JSON array; like objects, equality and hashing use the array reference, not its items.
    /// </summary>
    internal readonly struct JsonVariantArray : IJsonVariant, IEquatable<JsonVariantArray>
    {
        public readonly IJsonVariant[] Items;

        public JsonVariantArray(IJsonVariant[] Items)
        {
            this.Items = Items;
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantArray");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Items = ");
            builder.Append(this.Items);
            return true;
        }

        public static bool operator !=(JsonVariantArray left, JsonVariantArray right) => !(left == right);

        public static bool operator ==(JsonVariantArray left, JsonVariantArray right) => left.Equals(right);

        public override int GetHashCode() => EqualityComparer<IJsonVariant[]>.Default.GetHashCode(Items);

        public override bool Equals(object obj) => obj is JsonVariantArray && Equals((JsonVariantArray)obj);

        public bool Equals(JsonVariantArray other) => EqualityComparer<IJsonVariant[]>.Default.Equals(Items, other.Items);

        public void Deconstruct(out IJsonVariant[] Items)
        {
            Items = this.Items;
        }
    }
    /// <summary>
    /// Marks a value that is absent; when it is a property's value, that property is skipped on
    /// write.
    /// </summary>
    internal readonly struct JsonVariantUndefined : IJsonVariant, IEquatable<JsonVariantUndefined>
    {
        /// <summary>
        /// With PrintMembers returning false no extra space is added, giving "JsonVariantUndefined
        /// { }".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantUndefined");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            return false;
        }

        public static bool operator !=(JsonVariantUndefined left, JsonVariantUndefined right) => !(left == right);

        public static bool operator ==(JsonVariantUndefined left, JsonVariantUndefined right) => left.Equals(right);

        /// <summary>
        /// All instances are interchangeable, so a constant hash and an always-true Equals keep the
        /// equality contract.
        /// </summary>
        public override int GetHashCode() => 0;

        public override bool Equals(object obj) => obj is JsonVariantUndefined && Equals((JsonVariantUndefined)obj);

        public bool Equals(JsonVariantUndefined other) => true;
    }
    internal readonly struct JsonVariantTrue : IJsonVariant, IEquatable<JsonVariantTrue>
    {
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantTrue");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            return false;
        }

        public static bool operator !=(JsonVariantTrue left, JsonVariantTrue right) => !(left == right);

        public static bool operator ==(JsonVariantTrue left, JsonVariantTrue right) => left.Equals(right);

        public override int GetHashCode() => 0;

        public override bool Equals(object obj) => obj is JsonVariantTrue && Equals((JsonVariantTrue)obj);

        public bool Equals(JsonVariantTrue other) => true;
    }
    internal readonly struct JsonVariantFalse : IJsonVariant, IEquatable<JsonVariantFalse>
    {
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantFalse");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            return false;
        }

        public static bool operator !=(JsonVariantFalse left, JsonVariantFalse right) => !(left == right);

        public static bool operator ==(JsonVariantFalse left, JsonVariantFalse right) => left.Equals(right);

        public override int GetHashCode() => 0;

        public override bool Equals(object obj) => obj is JsonVariantFalse && Equals((JsonVariantFalse)obj);

        public bool Equals(JsonVariantFalse other) => true;
    }
    internal readonly struct JsonVariantNull : IJsonVariant, IEquatable<JsonVariantNull>
    {
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("JsonVariantNull");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            return false;
        }

        public static bool operator !=(JsonVariantNull left, JsonVariantNull right) => !(left == right);

        public static bool operator ==(JsonVariantNull left, JsonVariantNull right) => left.Equals(right);

        public override int GetHashCode() => 0;

        public override bool Equals(object obj) => obj is JsonVariantNull && Equals((JsonVariantNull)obj);

        public bool Equals(JsonVariantNull other) => true;
    }
    /// <summary>
    /// A named entry of a JSON object. Unlike the variant structs it is mutable, though its members
    /// that only read are marked readonly.
    /// </summary>
    internal struct JsonProperty2 : IEquatable<JsonProperty2>
    {
        public string Name;
        public IJsonVariant Value;

        public JsonProperty2(string Name, IJsonVariant Value)
        {
            this.Name = Name;
            this.Value = Value;
        }
        public override readonly string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The printed label is "JsonProperty", not the struct's own name.
            builder.Append("JsonProperty");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
        private readonly bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Name = ");
            builder.Append(this.Name);
            builder.Append(", Value = ");
            builder.Append(this.Value);
            return true;
        }

        public static bool operator !=(JsonProperty2 left, JsonProperty2 right) => !(left == right);

        public static bool operator ==(JsonProperty2 left, JsonProperty2 right) => left.Equals(right);

        /// <summary>
        /// Combines the two hashes by multiplying the name hash by a constant before adding the
        /// value hash, so swapping name and value hashes changes the result. The value comparison
        /// goes through the boxed variant's Equals(object), which inherits the by-reference rule
        /// for objects and arrays.
        /// </summary>
        public override readonly int GetHashCode() => ((EqualityComparer<string>.Default.GetHashCode(Name) * -1521134295) + EqualityComparer<IJsonVariant>.Default.GetHashCode(Value));

        public override readonly bool Equals(object obj) => obj is JsonProperty2 && Equals((JsonProperty2)obj);

        public readonly bool Equals(JsonProperty2 other) => (EqualityComparer<string>.Default.Equals(Name, other.Name) && EqualityComparer<IJsonVariant>.Default.Equals(Value, other.Value));

        public readonly void Deconstruct(out string Name, out IJsonVariant Value)
        {
            Name = this.Name;
            Value = this.Value;
        }
    }
}
