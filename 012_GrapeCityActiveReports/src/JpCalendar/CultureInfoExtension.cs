using System.Globalization;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering;
using JpCore = GrapeCity.ActiveReports.Core.Rendering.JpCalendar;

namespace GrapeCity.ActiveReports.JpCalendar
{
    /// <summary>
    /// Adds functionality for JP calendar formatting to the CultureInfo class.
    /// </summary>
    public static class CultureInfoExtension
    {
        /// <summary>
        /// Runs once, before the first use of this class. When reading the settings produces an
        /// exception, CustomJpCalendar keeps the exception-carrying calendar; otherwise it is
        /// assigned from the settings.
        /// </summary>
        static CultureInfoExtension()
        {
            var reader = new JapaneseEraSettings();
            if (!reader.TryReadingCommonEraSettings(out var exception) || !reader.IsValid)
            {
                if (exception != null)
                {
                    JpCore.DateTimeFormat.CustomJpCalendar = new JpCore.JapaneseCalendarEx(exception);
                    return;
                }
            }
            // A valid reader configures the calendar from its settings. Otherwise, with no
            // exception to carry, the custom calendar is cleared.
            JpCore.DateTimeFormat.CustomJpCalendar = reader.IsValid ? JapaneseCalendarExtensions.ConfigureJpCalendar(reader) : null;
        }

        /// <summary>
        /// Initializes the JP calendar.
        /// Initialization is normally done differently from the run mode.
        /// This api provides a feature to behave the same as the run mode in the designer.
        /// </summary>
        public static void InitJpCalendar()
        {
            // Nothing to do.
        }

        /// <summary>
        /// Converts the value of the current <see cref="System.DateTime"/> object to its equivalent string representation using the specified format and the <see cref="CultureInfo"/>.
        /// </summary>
        /// <param name="culture">New target <see cref="CultureInfo"/>.</param>
        /// <param name="date">The value of the current instance.</param>
        /// <param name="format">A format string.</param>
        /// <returns>A string representation.</returns>
        public static string FormatJpDate(this CultureInfo culture, System.DateTime date, string format)
        {
            // Formatting is delegated to the JP date formatter using the calendar configured in
            // the static constructor.
            return JpCore.DateTimeFormat.Format(format, date, culture);
        }
    }
}
