/*
 * Formats strings, numbers and dates with .NET format strings, and parses date text into Date
 * values. Numbers default to "n". With autoAdjust, a bare N or P picks zero decimals for integers
 * and two otherwise. Parsing tries the exact format first and then an invariant-culture parse,
 * returning null when both fail.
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
				var v = _AnyTypeExtension._toNumber(value);
				if (string.IsNullOrEmpty(format))
				{
					format = "n";
				}
				if (autoAdjust)
				{
					if (format == "P" || format == "p")
					{
						// For example, 5 becomes p0, while 0.125 becomes p2.
						format = _Utility._isInteger(v) ? "p0" : "p2";
					}
					else if (format == "N" || format == "n")
					{
						format = _Utility._isInteger(v) ? "n0" : "n2";
					}
				}
				// Integer-only specifiers need a long, so values outside long's range fall back to
				// plain double text instead of going to Convert.ToInt64.
				switch (format[0])
				{
					case 'B':
					case 'b':
					case 'D':
					case 'd':
					case 'X':
					case 'x':
						if (v > long.MaxValue)
						{
							return v.ToString();
						}
						if (v < long.MinValue)
						{
							return v.ToString();
						}
						var vl = Convert.ToInt64(v);
						return vl.ToString(format);
					default:
						return v.ToString(format);
				}
			}
			if (_AnyTypeExtension._isDate(value))
			{
				return _AnyTypeExtension._toDate(value).ToString(format);
			}
			// Null gives an empty string.
			return value == null ? "" : value.ToString();
		}

		public static Date _parseDate(string value, string format)
		{
			if (format.Equals("u"))
			{
				if (DateTime.TryParseExact(value, format, null, DateTimeStyles.RoundtripKind, out var d))
				{
					// The ticks are kept and only the kind is relabelled Utc, so the clock time is
					// not shifted.
					if (d.Kind != DateTimeKind.Utc)
					{
						d = new DateTime(d.Ticks, DateTimeKind.Utc);
					}
					return new Date(d, null);
				}
				else
				{
					return null;
				}
			}
			if (DateTime.TryParseExact(value, format, null, DateTimeStyles.RoundtripKind, out var exact))
			{
				// Round-trip text ending in Z, and RFC1123 text, are relabelled Utc in the same
				// way.
				bool v1 = (format == "o" || format == "O") && value.EndsWith("Z");
				bool v2 = format == "r" || format == "R";
				if (exact.Kind != DateTimeKind.Utc && (v1 || v2))
				{
					exact = new DateTime(exact.Ticks, DateTimeKind.Utc);
				}
				return new Date(exact, null);
			}
			if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dt))
			{
				return new Date(dt, null);
			}
			else
			{
				return null;
			}
		}
	}
}
