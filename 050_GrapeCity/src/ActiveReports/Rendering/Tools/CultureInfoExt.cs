using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Provides static methods for managing culture-specific information
    /// </summary>
    public static class CultureInfoExt
    {
        /// <summary>
        /// Returns the input culture with the date and time calendar set to the specified calendar.
        /// </summary>
        /// <param name="culture">A culture to spcecify the calendar for.</param>
        /// <param name="calendarName">The name of the calendar to use.</param>
        /// <returns>A <see cref="CultureInfo"/> instance representing the input cultire with the date and time calendar set to the specified calendar..</returns>
        /// <exception cref="System.ArgumentException">
        /// The current culture specified by the <c>culture</c> parameter does not support the specified calendar.
        /// </exception>
        public static CultureInfo SetCalendar(this CultureInfo culture, string calendarName)
        {
            // A null or empty name leaves the culture as it is and returns the same instance.
            if (string.IsNullOrEmpty(calendarName))
                return culture;
            bool isCurrentCalendar;
            var newCalendar = GetOptionalCalendar(culture, calendarName, out isCurrentCalendar);
            if (newCalendar != null)
            {
                // A read-only culture is cloned as well, since the clone is writable; the input
                // culture comes back as it was only when the requested calendar is already current.
                if (!isCurrentCalendar)
                {
                    // Cloning keeps the caller's culture unchanged; only the returned copy gets
                    // the new calendar.
                    culture = (CultureInfo) culture.Clone();
                    culture.DateTimeFormat.Calendar = newCalendar;
                }
            }
            return culture;
        }

        /// <summary>
        /// Looks only among the culture's optional calendars, so a name the culture does not
        /// support yields null. isCurrentCalendar reports whether the match already is the
        /// culture's calendar, letting the caller skip a clone.
        /// </summary>
        private static Calendar GetOptionalCalendar(CultureInfo culture, string calendarName, out bool isCurrentCalendar)
        {
            isCurrentCalendar = false;
            if (string.IsNullOrEmpty(calendarName))
                return null;
            foreach (var calendar in culture.OptionalCalendars)
            {
                // A name starting with "Gregorian" is tested only against GregorianCalendar
                // entries; if no subtype below matches, the loop moves to the next optional
                // calendar.
                if (calendarName.StartsWith("Gregorian", StringComparison.InvariantCultureIgnoreCase) &&
                    calendar is GregorianCalendar)
                {
                    var greg = calendar as GregorianCalendar;
                    // Plain "Gregorian" selects the Localized subtype; each suffixed name selects
                    // exactly one other subtype. Names compare ignoring case.
                    if (calendarName.Length == "Gregorian".Length &&
                        greg.CalendarType == GregorianCalendarTypes.Localized ||
                        string.Equals(calendarName, "Gregorian Arabic", StringComparison.InvariantCultureIgnoreCase) &&
                        greg.CalendarType == GregorianCalendarTypes.Arabic ||
                        string.Equals(calendarName, "Gregorian Middle East French", StringComparison.InvariantCultureIgnoreCase) &&
                        greg.CalendarType == GregorianCalendarTypes.MiddleEastFrench ||
                        string.Equals(calendarName, "Gregorian Transliterated English", StringComparison.InvariantCultureIgnoreCase) &&
                        greg.CalendarType == GregorianCalendarTypes.TransliteratedEnglish ||
                        string.Equals(calendarName, "Gregorian Transliterated French", StringComparison.InvariantCultureIgnoreCase) &&
                        greg.CalendarType == GregorianCalendarTypes.TransliteratedFrench ||
                        string.Equals(calendarName, "Gregorian US English", StringComparison.InvariantCultureIgnoreCase) &&
                        greg.CalendarType == GregorianCalendarTypes.USEnglish)
                    {
                        // For Gregorian both the type and the subtype must match to count as
                        // current; Arabic and USEnglish are different calendars here.
                        if (culture.Calendar is GregorianCalendar && ((GregorianCalendar) culture.Calendar).CalendarType == greg.CalendarType)
                            isCurrentCalendar = true;
                        return greg;
                    }
                }
                else if (string.Equals(calendarName, "Hebrew", StringComparison.InvariantCultureIgnoreCase) && calendar is HebrewCalendar)
                {
                    // For the other calendars the type alone decides whether it is current.
                    if (culture.Calendar is HebrewCalendar)
                        isCurrentCalendar = true;
                    return calendar;
                }
                else if (string.Equals(calendarName, "Hijri", StringComparison.InvariantCultureIgnoreCase) && calendar is HijriCalendar)
                {
                    if (culture.Calendar is HijriCalendar)
                        isCurrentCalendar = true;
                    return calendar;
                }
                else if (string.Equals(calendarName, "Japanese", StringComparison.InvariantCultureIgnoreCase) && calendar is JapaneseCalendar)
                {
                    if (culture.Calendar is JapaneseCalendar)
                        isCurrentCalendar = true;
                    return calendar;
                }
                else if (string.Equals(calendarName, "Korea", StringComparison.InvariantCultureIgnoreCase) && calendar is KoreanCalendar)
                {
                    if (culture.Calendar is KoreanCalendar)
                        isCurrentCalendar = true;
                    return calendar;
                }
                else if (string.Equals(calendarName, "Taiwan", StringComparison.InvariantCultureIgnoreCase) && calendar is TaiwanCalendar)
                {
                    if (culture.Calendar is TaiwanCalendar)
                        isCurrentCalendar = true;
                    return calendar;
                }
                else if (string.Equals(calendarName, "Thai Buddhist", StringComparison.InvariantCultureIgnoreCase) && calendar is ThaiBuddhistCalendar)
                {
                    if (culture.Calendar is ThaiBuddhistCalendar)
                        isCurrentCalendar = true;
                    return calendar;
                }
            }
            return null;
        }
    }
}
