/*
 * Builds Encoder<T> delegates that turn .NET values into JsonValue trees, from primitive encoders
 * at the bottom up to object and collection encoders composed from them. Combine adapts an encoder
 * through a projection, Object gathers name/value pairs built with Prop, and Default or the Option
 * encoders give JsonValue.Nothing in place of a value. The encoders hold no state, so they can be
 * kept in static fields and reused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class Encoders
    {
        /// <summary>
        /// Projects first, then encodes: Combine(p =&gt; p.Name, String) gives an encoder for the
        /// whole object that writes only its Name as a string.
        /// </summary>
        public static Encoder<T1> Combine<T1, T2>(Func<T1, T2> c1, Encoder<T2> c2)
        {
            return new Encoder<T1>(v => c2.Invoke(c1(v)));
        }

        public static Encoder<T> Object<T>(Func<T, IEnumerable<Tuple<string, JsonValue>>> obj)
        {
            // The pairs are copied to an array, so the property order of the object is the order
            // in which obj yields them.
            return new Encoder<T>(v => JsonValue.Object(obj(v).ToArray()));
        }

        public static Tuple<string, JsonValue> Prop<T>(string name, T value, Encoder<T> encoder)
        {
            return Tuple.Create(name, encoder(value));
        }

        public static Encoder<T> Default<T>(T def, Encoder<T> encoder)
        {
            // Compares with object.Equals, so value types are compared by value after boxing, and
            // a null value counts as equal to a null default.
            return new Encoder<T>(v => Equals(v, def) ? JsonValue.Nothing : encoder(v));
        }

        public static Encoder<System.Collections.IEnumerable> Collection<T>(Encoder<T> itemEncode)
        {

            // OfType<T> drops every item that is null or not a T, so the array can be shorter than
            // the source.
            return new Encoder<System.Collections.IEnumerable>(o => JsonValue.Array(o.OfType<T>().Select(i => itemEncode(i))));
        }

        public static Encoder<IEnumerable<T>> GenericCollection<T>(Encoder<T> itemEncode)
        {

            return new Encoder<IEnumerable<T>>(o => JsonValue.Array(o.Select(i => itemEncode(i))));
        }

        public static Encoder<T> Enum<T>() where T: Enum
        {
            // Enum.ToString gives the member name, a comma-separated list for combined flags, or
            // the number for an undefined value.
            return new Encoder<T>(x => String(x.ToString()));
        }

        public static Encoder<T> Enum<T>(T def) where T: Enum
        {
            return Default(def, new Encoder<T>(x => String(x.ToString())));
        }

        /// <summary>
        /// Converted to double, so only magnitudes up to 2^53 are kept exactly.
        /// </summary>
        public static readonly Encoder<long> Long = x => JsonValue.Number(Convert.ToDouble(x));
        public static readonly Encoder<float> Float = x => JsonValue.Number(Convert.ToSingle(x));
        public static readonly Encoder<double> Double = JsonValue.Number;
        public static readonly Encoder<float?> FloatOption = x => x.HasValue ? JsonValue.Number(Convert.ToSingle(x.Value)) : JsonValue.Nothing;
        /// <summary>
        /// Treats null and empty strings alike, so neither produces a string value.
        /// </summary>
        public static readonly Encoder<string> StringOption = x => string.IsNullOrEmpty(x) ? JsonValue.Nothing : JsonValue.String(x);
        public static readonly Encoder<string> String = JsonValue.String;
        public static readonly Encoder<bool> Bool = JsonValue.Bool;
        public static readonly Encoder<int> Int32 = x => JsonValue.Number(x);
        public static readonly Encoder<byte> UInt8 = x => JsonValue.Number(x);
        /// <summary>
        /// ColorTranslator.ToHtml writes known colors by name and others as #RRGGBB, so the alpha
        /// channel is lost.
        /// </summary>
        public static readonly Encoder<Color> HtmlColor = x => JsonValue.String(ColorTranslator.ToHtml(x));
        public static readonly Encoder<byte[]> Base64String = x => JsonValue.String(Convert.ToBase64String(x));
        public static Encoder<object> ToString = x => JsonValue.String(x?.ToString());
    }
}
