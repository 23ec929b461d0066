/*
 * Builds and combines two-way coders for strings, numbers, booleans, colors, enums, byte arrays
 * and collections. Each one pairs an encoder from Encoders with a decoder from Decoders. The
 * extension methods wrap an existing coder to add defaults, casts or side effects, so a property's
 * full coder is built by chaining them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Decoders;
#nullable disable
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class Coders
    {
        public static Coder<T> Create<T>(Encoder<T> encoder, Projection2<T> decode) => new Coder<T>(encoder, decode);

        public static readonly Coder<string> String = Create(Encoders.String, Decoders.String);

        /// <summary>
        /// Decoding is applied outermost first, so a missing JSON value becomes null from the outer
        /// default before the empty-string default is reached.
        /// </summary>
        public static readonly Coder<string> OptionalString = String.Default(string.Empty).Default(default(string));
        public static readonly Coder<object> AsString = Create<object>(
                o => OptionalString.Encode(o?.ToString()),
                o => OptionalString.Decode(o));

        public static readonly Coder<byte[]> Base64String = Create(Encoders.Base64String, Decoders.Base64String);

        public static Coder<T> Default<T>(this Coder<T> coder, T def) => Create(Encoders.Default(def, coder.Encode), Decoders.Default(coder.Decode, def));
        /// <summary>
        /// An encoded array with no items is written as Nothing. On reading, a missing value is
        /// decoded as an empty array, so both sides see an empty collection the same way.
        /// </summary>
        public static Coder<IEnumerable> DefaultEmpty(this Coder<IEnumerable> coder) => Create(
            value =>
            {
                var encoded = coder.Encode(value);
                return encoded is JsonArray && ((JsonArray)encoded).Value.Length == 0 ? JsonValue.Nothing : encoded;
            },
            json => coder.Decode(json is JsonMissing ? JsonValue.EmptyArray : json));

        /// <summary>
        /// The encoder's cast from T1 to T2 throws InvalidCastException when the value is not a T2.
        /// </summary>
        public static Coder<T1> Cast<T1, T2>(this Coder<T2> coder) where T2 : T1 => Create(
            (T1 value) => coder.Encode((T2)value), 
            json => (T1)coder.Decode(json));

        public static readonly Coder<long> Long = Create(Encoders.Long, Decoders.Long);
        public static readonly Coder<float> Float = Create(Encoders.Float, Decoders.Float);
        public static readonly Coder<double> Double = Create(Encoders.Double, Decoders.Double);
        public static readonly Coder<double> DoubleDefZero = Double.Default(0.0);
        public static readonly Coder<float> FloatDefZero = Float.Default(0);

        public static readonly Coder<bool> Bool = Create(Encoders.Bool, Decoders.Bool);
        /// <summary>
        /// Decoding compares the string with trueVal only. With ("no", "yes"), the input "maybe"
        /// decodes to false, and so does JSON null, because String returns null for it.
        /// </summary>
        public static Coder<bool> BoolAsString(string falseVal, string trueVal) => Create(
            Encoders.Combine<bool, string>(value => value ? trueVal : falseVal, Encoders.String),
            json => Decoders.String(json) == trueVal);

        public static readonly Coder<bool> BoolDefTrue = Bool.Default(true);
        public static readonly Coder<bool> BoolDefFalse = Bool.Default(false);

        public static readonly Coder<int> Int32 = Create(Encoders.Int32, Decoders.Int32);
        public static readonly Coder<int> Int32DefZero = Create(Encoders.Int32, Decoders.Int32).Default(0);

        public static Coder<Color> Color(Color def) => Create(Encoders.HtmlColor, Decoders.HtmlColor).Default(def);
        /// <summary>
        /// Decoding parses the JSON string by enum member name through Enum.Parse.
        /// </summary>
        public static Coder<T> Enum<T>() where T : Enum => new Coder<T>(Encoders.Enum<T>(), Decoders.Enum<T>());
        public static Coder<T> Enum<T>(T def) where T : Enum => Enum<T>().Default(def);

        public static readonly Coder<byte> UInt8 = Create(Encoders.UInt8, Decoders.UInt8);

        public static Coder<IEnumerable> Collection<T>(Coder<T> itemCoder) => Create(Encoders.Collection(itemCoder.Encode), Decoders.Collection(itemCoder.Decode));

        public static Coder<IEnumerable<T>> GenericCollection<T>(Coder<T> itemCoder)
            => Create(Encoders.GenericCollection(itemCoder.Encode), Decoders.GenericCollection(itemCoder.Decode));

        /// <summary>
        /// Both hooks run after the inner coder. The encode hook gets the value and its JSON, and
        /// the decode hook gets the decoded value and the raw JSON, so they can read or change
        /// extra fields.
        /// </summary>
        public static Coder<T> Pipe<T>(this Coder<T> coder, Action<T, JsonValue> encode, Action<T, JsonValue> decode)
            => new Coder<T>(
                value =>
                {
                    var encoded = coder.Encode(value);
                    encode(value, encoded);
                    return encoded;
                },
                json =>
                {
                    var decoded = coder.Decode(json);
                    decode(decoded, json);
                    return decoded;
                });

        /// <summary>
        /// The inner encoder must return a JsonObject, or the cast throws. When every property is
        /// missing, or when there are no properties, the whole object is left out as Nothing. On
        /// reading, a missing value is replaced by JsonValue.Object(null) before decoding.
        /// </summary>
        public static Coder<T> DefaultObject<T>(this Coder<T> coder) => new Coder<T>(
            value =>
            {
                var encoded = (JsonObject)coder.Encode(value);
                return encoded.Props.Values.Any(v => !(v is JsonMissing)) ? encoded : JsonValue.Nothing;
            },
            json =>
            {
                return coder.Decode(json is JsonMissing ? JsonValue.Object(null) : json);
            });

    }
}
