/*
 * Holds one slicer change (target name, change type, value) and converts it to and from a
 * query-like action key. GenerateActionKey writes the type, the name and a value that WrapValue
 * encodes with a type marker. DecodeSlicerInfo splits such a query string back into pairs, and
 * ParseValue reads the marker to rebuild the value's type.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Represents the combination target slicer name and filter value to be updated.
    /// </summary>
    public sealed class SlicerActionValue
    {
        internal SlicerActionValue(string name, SliceActionType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Name of the filter expression group.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Filter value type (None, Set or Reset),
        /// </summary>
        public SliceActionType Type { get; }

        /// <summary>
        /// Value of the associated parameter.
        /// </summary>
        public object Value { get; }
    }

    /// <summary>
    /// Represents extension methods for <see cref="SlicerActionValue"/>.
    /// </summary>
    public static class SlicerActionValueExtension
    {
        /// <summary>
        /// Generates slicer action key.
        /// </summary>
        /// <param name="x">An instance of <see cref="SlicerActionValue"/>.</param>
        /// <returns>slicer action key.</returns>
        public static ActionKey GenerateActionKey(this SlicerActionValue x)
        {
            // The value pair is left out when Value is null, and decoding then yields a null
            // value. Example: type Set, name Region and value "a b" give
            // /slice?type=Set&name=Region&value="a%20b".
            return x.Value != null
                ? (ActionKey)string.Format("/slice?type={0}&name={1}&value={2}", x.Type, x.Name, WrapValue(x.Value))
                : (ActionKey)string.Format("/slice?type={0}&name={1}", x.Type, x.Name);
        }

        /// <summary>
        /// Each type gets a marker that ParseValue recognizes. Strings are quoted and escaped;
        /// decimal, double, float, long and DateTime take the suffixes m, d, f, l and t; int and
        /// bool are bare. Escaping keeps '&amp;', ';' and '=' out of the text, so the decoder's
        /// splitting still works. Example: 1.5 as a double becomes 1.5d.
        /// </summary>
        private static string WrapValue(object a)
        {
            var str = a as string;
            if (str != null)
                return "\"" + Uri.EscapeDataString(str) + "\"";
            if (a is bool)
                return (bool)a ? "true" : "false";
            if (a is decimal)
                return ((decimal)a).ToString(CultureInfo.InvariantCulture) + "m";
            if (a is double)
                return ((double)a).ToString(CultureInfo.InvariantCulture) + "d";
            if (a is int)
                return ((int)a).ToString(CultureInfo.InvariantCulture);
            // The R format gives float text that parses back to the same value.
            if (a is float)
                return ((float)a).ToString("R", CultureInfo.InvariantCulture) + "f";
            if (a is long)
                return ((long)a).ToString(CultureInfo.InvariantCulture) + "l";
            if (a is DateTime)
                return Uri.EscapeDataString(((DateTime)a).ToString("o", CultureInfo.InvariantCulture)) + "t";
            return Uri.EscapeDataString(a.ToString());
        }

        internal static SlicerActionValue DecodeSlicerInfo(string a)
        {
            SliceActionType type = default(SliceActionType);
            // Segments are split on '&' or ';', then each on '='; extra '=' parts are joined back,
            // so value=x=y keeps x=y. Repeated keys are joined with commas, so name=a&name=b gives
            // a,b. Keys are used verbatim, so the input must begin at the pairs themselves: given
            // /slice?type=Set, the key would be /slice?type and the type lookup would fail.
            var q = from ch in a.Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    let pair = ch.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)
                    group (pair.Length > 2 ? string.Join("=", pair, 1, pair.Length - 1) : pair.Length > 1 ? pair[1] : "") by pair[0] into g
                    select g;
            var query = q.ToDictionary(
                    ch => ch.Key,
                    ch => string.Join(",", ch));
            // type and name are required, and a missing key makes the dictionary indexer throw.
            // The type match ignores case.
            var typeStr = query["type"].ToUpperInvariant();
            var name = query["name"];

            string valueStr;
            var value = query.TryGetValue("value", out valueStr) ? ParseValue(valueStr) : null;

            switch (typeStr)
            {
                case "RESET":
                    type = SliceActionType.Reset;
                    break;
                case "SET":
                    type = SliceActionType.Set;
                    break;
                case "TOGGLE":
                    type = SliceActionType.Toggle;
                    break;
                default:
                    ThrowHelper.ThrowInvalidOperation();
                    break;
            }

            return new SlicerActionValue(name, type, value);
        }

        private static object ParseValue(string str)
        {
            // Checks run in order. The quote test comes first, so a string ending in a marker
            // letter stays a string. Suffix markers come before the bare int and decimal attempts,
            // and text that matches no form yields null.
            if (str.StartsWith("\"") && str.EndsWith("\""))
                return Uri.UnescapeDataString(str.Substring(1, str.Length - 2));
            if (str.Equals("true"))
                return true;
            if (str.Equals("false"))
                return false;
            if (str.EndsWith("m"))
                return decimal.Parse(str.Substring(0, str.Length - 1), CultureInfo.InvariantCulture);
            if (str.EndsWith("d"))
                return double.Parse(str.Substring(0, str.Length - 1), CultureInfo.InvariantCulture);
            if (str.EndsWith("f"))
                return float.Parse(str.Substring(0, str.Length - 1), CultureInfo.InvariantCulture);
            if (str.EndsWith("l"))
                return long.Parse(str.Substring(0, str.Length - 1), CultureInfo.InvariantCulture);
            if (str.EndsWith("t"))
                return DateTime.Parse(Uri.UnescapeDataString(str.Substring(0, str.Length - 1)), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            var i = 0;
            if (int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out i))
                return i;
            var d = 0m;
            if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                return d;
            return null;
        }
    }
}
