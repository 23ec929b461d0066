#if allrendering
using System.Globalization;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.JpCalendar;

#nullable enable

namespace GrapeCity.ActiveReports.JpCalendar
{
    /// <summary>
    /// Provides extension methods for <see cref="CultureInfo"/>.
    /// </summary>
    public static class CultureInfoExtension
    {
        static CultureInfoExtension()
        {
            var rule = new GrapeCity.ActiveReports.Internal.EraSettingsReader();
            if(!rule.TryReadingCommonEraSettings(out var ex) || !rule.IsValid)
            {
                if (ex != null)
                {
                    DateTimeFormat.CustomJpCalendar = new JapaneseCalendarEx(ex);
                    return;
                }
            }
            DateTimeFormat.CustomJpCalendar = (rule.IsValid) ? GrapeCity.ActiveReports.Internal.JapaneseCalendarExtensions.ConfigureJpCalendar(rule) : null;
        }

        /// <summary>
        /// This method is require for initialize the static constructor of the class.
        /// Place it within static constructor hide this requirement.
        /// </summary>
        public static void InitJpCalendar() { }

        /// <summary>
        /// Returns the string representation of the specified date according to the specified format.
        /// </summary>
        /// <param name="culture">The formatting culture info.</param>
        /// <param name="date">The date to format.</param>
        /// <param name="format">The format strings.</param>
        /// <returns>Returns the date formatted according to format and culture.</returns>
        public static string FormatJpDate(this CultureInfo culture, System.DateTime date, string format)
        {
            return DateTimeFormat.Format(format, date, culture);
        }
    }
}
#endif
