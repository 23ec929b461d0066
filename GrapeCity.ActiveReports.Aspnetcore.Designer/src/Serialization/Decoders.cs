/*
 * Decoding functions that read typed values out of the JSON value tree. Each one checks for the
 * expected JSON node type and throws CodecException when it finds another. Combinators such as
 * Default and Collection wrap item decoders, and Coders pairs these functions with matching
 * encoders.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Tools;
#nullable disable
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class Decoders
    {
        /// <summary>
        /// JsonMissing is tested first, so it returns def without calling decode. A null reference
        /// matches neither case and makes the switch throw.
        /// </summary>
        public static Projection2<T> Default<T>(this Projection2<T> decode, T def) => 
            json => json switch
            {
                JsonMissing => def,
                JsonValue value => decode(value)
            };
        /// <summary>
        /// Select is lazy: items are decoded only when the result is enumerated, so an item's error
        /// shows up at that point, and each new enumeration decodes the items again.
        /// </summary>
        public static Projection2<IEnumerable> Collection<T>(Projection2<T> decodeItem) => 
            (JsonValue json) => json is JsonArray array ? array.Value.Select(item => decodeItem(item)) : throw new CodecException("Array expected");
        public static Projection2<IEnumerable<T>> GenericCollection<T>(Projection2<T> decodeItem) => 
            (JsonValue json) => json is JsonArray array ? array.Value.Select(item => decodeItem(item)) : throw new CodecException("Array expected");

        public static readonly Projection2<Color> HtmlColor = (JsonValue json) => json is JsonString str  ? str.Value.ToColor() : throw CodecException.StringExpected;

        /// <summary>
        /// JSON null gives a null string. Any other non-string node throws.
        /// </summary>
        public static readonly Projection2<string> String = (JsonValue json) => json is JsonString str ? str.Value : json is JsonNull ? null : throw CodecException.StringExpected;

        public static readonly Projection2<string> OptionalString = json => json is JsonMissing ? null : String(json);

        public static readonly Projection2<byte[]> Base64String = (JsonValue json) => json is JsonString str ? Convert.FromBase64String(str.Value) : throw CodecException.StringExpected;

        /// <summary>
        /// Missing gives null, but JSON null throws NumberExpected.
        /// </summary>
        public static readonly Projection2<float?> FloatOption = (JsonValue json) =>
            json is JsonNumber<double> number ? new float?((float)number.Value) :
            (json is JsonMissing ? default(float?) :
            throw CodecException.NumberExpected);
        public static readonly Projection2<float> Float = (JsonValue json) => json is JsonNumber<double> number ? (float)number.Value : throw CodecException.NumberExpected;
        public static readonly Projection2<double> Double = (JsonValue json) => json is JsonNumber<double> number ? number.Value : throw CodecException.NumberExpected;
        public static readonly Projection2<long> Long = (JsonValue json) => json is JsonNumber<double> number ? (long)number.Value : throw CodecException.NumberExpected;

        public static readonly Projection2<bool> Bool = (JsonValue json) => json is JsonBool flag ? flag.Value : throw new CodecException("Boolean expected");

        /// <summary>
        /// All JSON numbers are held as double. The cast cuts off the fraction toward zero, so 2.9
        /// gives 2 and -2.9 gives -2.
        /// </summary>
        public static readonly Projection2<int> Int32 = (JsonValue json) => json is JsonNumber<double> number ? (int)number.Value : throw CodecException.NumberExpected;
        public static readonly Projection2<byte> UInt8 = (JsonValue json) => json is JsonNumber<double> number ? (byte)number.Value : throw CodecException.NumberExpected;

        /// <summary>
        /// Enum.Parse takes member names and numeric strings. JSON null passes null to Enum.Parse,
        /// which throws ArgumentNullException.
        /// </summary>
        public static Projection2<T> Enum<T>() where T : Enum => (JsonValue json) => (T)System.Enum.Parse(typeof(T), String(json));
        public static Projection2<T> Enum<T>(T def) where T : Enum => Enum<T>().Default(def);
        /// <summary>
        /// Returns a boxed enum value, or null when the value is missing. Unlike Enum&lt;T&gt;,
        /// JSON null throws StringExpected here.
        /// </summary>
        public static Projection2<object> OptionalEnum<T>() where T : Enum =>
            json => json is JsonMissing ? null :
            (
            json is JsonString ? (object)System.Enum.Parse(typeof(T), ((JsonString)json).Value) :
            throw CodecException.StringExpected
            );

    }
}
