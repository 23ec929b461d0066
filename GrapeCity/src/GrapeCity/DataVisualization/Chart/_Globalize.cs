/*
 * Turns values into display text and text into dates. `_format` picks a path by the runtime kind
 * of the value. Strings pass through unchanged, numbers use .NET numeric format strings, dates use
 * date format strings, any other non-null object uses ToString, and null gives an empty string.
 * `_parseDate` tries an exact parse with the given format and then a lenient invariant-culture
 * parse, returning null when neither succeeds. For the "u" format it returns null straight away,
 * without the fallback.
 */
using System;
using System.Globalization;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Globalize
    {
        public static string _format(object value, string format, bool autoAdjust = false)
        {
            if (_AnyTypeExtension._isString(value))
            {
                return _AnyTypeExtension._toString(value);
            }
            if (_AnyTypeExtension._isNumber(value))
            {
                var num = _AnyTypeExtension._toNumber(value);
                if (string.IsNullOrEmpty(format))
                {
                    format = "n";
                }
                // With autoAdjust, a plain "n" gives 3 → "n0" → "3" but 3.5 → "n2" → "3.50"
                // (current culture separators); "p" is handled the same way.
                if (autoAdjust)
                {
                    if ((format == "P") || (format == "p"))
                    {
                        format = _Utility._isInteger(num) ? "p0" : "p2";
                    }
                    else if ((format == "N") || (format == "n"))
                    {
                        format = _Utility._isInteger(num) ? "n0" : "n2";
                    }
                }
                // Safe to index because an empty format was replaced by "n" above.
                var kind = format[0];
                // These specifiers work only on integral types, so the double is converted to a
                // long first; Convert.ToInt64 rounds to nearest even, so 2.5 formats as 2.
                if ((kind == 'B') || (kind == 'b') || (kind == 'D') || (kind == 'd') || (kind == 'X') || (kind == 'x'))
                {
                    // NaN, infinities and values beyond the long range cannot be converted, so
                    // they fall back to default double text.
                    if (double.IsNaN(num) || (num > 9.223372036854776e+18) || (num < -9.223372036854776e+18))
                    {
                        return num.ToString();
                    }
                    var i = Convert.ToInt64(num);
                    return i.ToString(format);
                }
                return num.ToString(format);
            }
            if (_AnyTypeExtension._isDate(value))
            {
                var date = _AnyTypeExtension._toDate(value);
                return date.ToString(format);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return "";
        }
        public static Date _parseDate(string value, string format)
        {
            if (format.Equals("u"))
            {
                DateTime u;
                if (!DateTime.TryParseExact(value, format, null, DateTimeStyles.RoundtripKind, out u))
                {
                    return null;
                }
                // The ticks are relabelled as UTC without shifting, because "u" text is universal
                // time.
                if (u.Kind != DateTimeKind.Utc)
                {
                    u = new DateTime(u.Ticks, DateTimeKind.Utc);
                }
                return new Date(u, null);
            }
            DateTime d;
            if (DateTime.TryParseExact(value, format, null, DateTimeStyles.RoundtripKind, out d))
            {
                // An "o" string ending in Z, or an RFC1123 ("r") string, which is GMT, is likewise
                // marked UTC.
                var endsWithZ = ((format == "o") || (format == "O")) ? value.EndsWith("Z") : false;
                var isRfc = (format == "r") || (format == "R");
                if ((d.Kind != DateTimeKind.Utc) && (endsWithZ || isRfc))
                {
                    d = new DateTime(d.Ticks, DateTimeKind.Utc);
                }
                return new Date(d, null);
            }
            // Lenient fallback for text that does not match the format exactly.
            DateTime d1;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d1))
            {
                return new Date(d1, null);
            }
            return null;
        }
    }
}
