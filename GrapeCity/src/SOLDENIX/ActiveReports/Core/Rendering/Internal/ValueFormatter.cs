/*
 * Turns report values into text. IFormattable values go through their own ToString, and DateTime
 * uses DateTimeFormat. A DataValueType holding a Date is routed to DateTimeFormat. Other values
 * with no format use culture-aware Convert.ToString. A FormatException triggers a retry as a
 * 64-bit integer through string.Format.
 */
using System.Globalization;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.ActiveReports.Core.Rendering.JpCalendar;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Runtime.CompilerServices;

/// <summary>
///   Centralized location for formatting report values.
/// </summary>
internal class ValueFormatter
{
	/// <summary>
	///   Formats the value with the given format and culture.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <param name="format">The format.</param>
	/// <param name="culture">The culture.</param>
	/// <returns>The value of the formatted text.</returns>
	public static string ApplyFormat(object value, string format, CultureInfo culture)
	{
		if(value == null) return string.Empty;
		// An empty format is treated as null, so both mean the culture's general format.
		if(string.IsNullOrEmpty(format)) format = null;

		var tempValue = value;
		try
		{
			if(value is IFormattable fvalue)
			{
				return fvalue is DateTime date ?
					DateTimeFormat.Format(format, date, culture) :
					fvalue.ToString(format, culture);
			}

			try
			{
				if (TryFormatDataValueDate(value, format, culture, out var result)) return result;
			}
			catch
			{
			}
			if (format == null) // culture-specific general-format
			{
				return Convert.ToString(value, culture);
			}
		}
		catch(FormatException)
		{
			// Clearing tempValue requests the Int64 retry below. Example: 12.7 with format "D"
			// throws, Convert.ToInt64 gives 13, and the result is "13".
			tempValue = null;
		}
		try
		{
			if (tempValue == null) tempValue = Convert.ToInt64(value);
		}
		catch(System.InvalidCastException)
		{
			// When the value cannot be converted to Int64, the format string itself is returned as
			// the text.
			return format;
		}
		try
		{
			return string.Format(culture, "{0:" + format + "}", tempValue);
		}
		catch(FormatException)
		{
			// If the composite format still fails, the result falls back to plain culture-aware
			// text.
			return Convert.ToString(value, culture);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool TryFormatDataValueDate(
		object value,
		string format,
		CultureInfo culture,
		out string result
	)
	{
		if(value is DataValueType v)
			if(v.Value is Date date)
			{
				result = DateTimeFormat.Format(format, date.localDateTime, culture);
				return true;
			}

		result = null;
		return false;
	}
}
