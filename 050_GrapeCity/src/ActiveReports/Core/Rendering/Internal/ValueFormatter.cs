/*
 * Turns a value into text for a format string and culture. DateTime values go to the
 * Japanese-calendar-aware formatter, other formattables use their own ToString, and failures fall
 * back to Int64 conversion, then to the raw format string or a plain culture conversion.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.JpCalendar;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ValueFormatter
	{
		public static string ApplyFormat(object value, string format, CultureInfo culture)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (string.IsNullOrEmpty(format))
			{
				format = null;
			}
			object obj = value;
			try
			{
				if (value is IFormattable)
				{
					if (value is DateTime dateTime)
					{
						return DateTimeFormat.Format(format, dateTime, culture);
					}
					return ((IFormattable)value).ToString(format, culture);
				}
				if (format == null)
				{
					return Convert.ToString(value, culture);
				}
			}
			catch (FormatException)
			{
				// A rejected format clears obj so the next block retries with the value converted
				// to Int64; if that cast is invalid, the format string itself is returned.
				obj = null;
			}
			try
			{
				if (obj == null)
				{
					obj = Convert.ToInt64(value);
				}
			}
			catch (InvalidCastException)
			{
				return format;
			}
			try
			{
				return string.Format(culture, "{0:" + format + "}", obj);
			}
			catch (FormatException)
			{
				return Convert.ToString(value, culture);
			}
		}
	}
}
