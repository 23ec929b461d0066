/*
 * Turns a ValueRange into text by replacing the #FROMVALUE, #TOVALUE and #VALUE keywords, each
 * optionally followed by a braced .NET format. An empty format falls back to a start–end pattern
 * with N0. A non-scalar range given the default format shows only its middle value.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using System;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
#pragma warning disable CA1812
	/// <summary>
	/// Internal class used to format values.
	/// </summary>
	internal static class MapValueRangeFormatter
	{
		private const string FromValueKeyword = "#FROMVALUE";
		private const string ToValueKeyword = "#TOVALUE";
		private const string ValueKeyword = "#VALUE";

		private const string DefaultFormat = FromValueKeyword + "{N0} - " + ToValueKeyword + "{N0}";
		private const string NullValue = "(null)";

		/// <summary>
		/// Braces are doubled so that string.Format emits literal regex braces, and the optional
		/// format group captures everything up to the closing brace.
		/// </summary>
		private static readonly Regex Regex = new Regex(
			string.Format(@"(?<keyword>({0}|{1}|{2}))(\{{(?<format>([^\}}]*))\}})?", FromValueKeyword, ToValueKeyword, ValueKeyword),
			RegexOptions.Compiled);

		public static string Format<T>(string format, ValueRange<T> mapValueRange)
		{
			if (string.IsNullOrEmpty(format)) // empty, assigned default value
			{
				format = DefaultFormat;
			}

			// A caller who passes exactly the default pattern also gets the single-value output
			// here.
			if (!mapValueRange.IsScalar && format == DefaultFormat) // non-scalar range shows a single value by default
			{
				format = ValueKeyword;
			}

			return Regex.Replace(format, match =>
				{
					object value; // actual object - range start, range end or middle

					var formatStr = match.Groups["format"].Value;
					var keyword = match.Groups["keyword"].Value;

					switch (keyword)
					{
						case FromValueKeyword:
							value = mapValueRange.Start;
							break;

						case ToValueKeyword:
							value = mapValueRange.End;
							break;

						default:
							value = mapValueRange.Middle;
							break;
					}

					if (value == null)
					{
						return NullValue;
					}

					// Shapes become well-known text, so any format is then applied to that string.
					if (value is GeoShape geoShape)
					{
						value = WkCoder.ToString(geoShape);
					}

					if (string.IsNullOrEmpty(formatStr))
					{
						return value.ToString();
					}

					try
					{
						// For example, "#VALUE{N2}" with a middle value of 1234.5 gives "1,234.50"
						// under en-US, because the current culture is used. An invalid format
						// falls back to ToString.
						keyword = string.Format(@"{0:" + formatStr + "}", value);
					}
					catch (FormatException)
					{
						keyword = value.ToString(); // default format if failed
					}

					return keyword;
				});
		}
	}
#pragma warning restore CA1812
}
