using System;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.JpCalendar;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.JpCalendar
{
	public static class CultureInfoExtension
	{
		static CultureInfoExtension()
		{
			// Era settings are read once per AppDomain, because the static constructor runs only
			// once.
			var config = new EraSettingsReader();
			if (!config.TryReadingCommonEraSettings(out var ex) || !config.IsValid)
			{
				if (ex != null)
				{
					DateTimeFormat.CustomJpCalendar = new JapaneseCalendarEx(ex);
				}
			}
			else
			{
				// This assignment runs only when the settings were read and are valid, so the
				// exception-based calendar set above is kept otherwise.
				DateTimeFormat.CustomJpCalendar = config.IsValid ? JpCalendarConfigurator.ConfigureJpCalendar(config) : null;
			}
		}

		/// <summary>
		/// Calling this method runs the static constructor that loads the Japanese era configuration. 
		/// </summary>
		public static void InitJpCalendar() { }

		/// <summary>
		/// Gets Japanese Era or Japanese Imperial calendar.
		/// </summary>
		/// <param name="culture">An instance of the culture information.</param>
		/// <param name="date">A <see cref="DateTime" />.</param>
		/// <param name="format">Date formatting as <see cref="string" />.</param>
		public static string FormatJpDate(this CultureInfo culture, DateTime date, string format)
		{
			return DateTimeFormat.Format(format, date, culture);
		}
	}
}
