/*
 * Applies a named alternative calendar to a culture. SetCalendar asks GetOptionalCalendar to
 * search the culture's OptionalCalendars for one whose type matches the name. It installs that
 * calendar on a copy only when the culture does not already use it. GetOptionalCalendar reports
 * the match through its return value and, through isEqual, whether the culture's current calendar
 * is already of that kind. Names are compared case-insensitively. A name the culture does not
 * offer yields null, and the culture is returned as passed in.
 */
namespace GrapeCity.ActiveReports.Rendering.Tools
{
	using System;
	using System.Globalization;

	public static class CultureInfoExt
	{
		/// <summary>
		/// Returns the original culture when the name is empty, does not match one of its optional
		/// calendars, or is already the current calendar. Otherwise it returns a clone, also of a
		/// read-only culture, so the caller's culture is never mutated.
		/// </summary>
		public static CultureInfo SetCalendar(this CultureInfo culture, string calendarName)
		{
			if (string.IsNullOrEmpty(calendarName))
				return culture;
			var isEqual = false;
			// isEqual is set only when a match is found, so a null result always comes with false.
			var optionalCalendar = GetOptionalCalendar(culture, calendarName, out isEqual);
			if (optionalCalendar != null)
			{
				if (!isEqual)
				{
					culture = (CultureInfo)culture.Clone();
					// Setting Calendar on a read-only culture throws InvalidOperationException, so
					// the assignment must go to the clone.
					culture.DateTimeFormat.Calendar = optionalCalendar;
				}
			}
			return culture;
		}

		private static Calendar GetOptionalCalendar(CultureInfo culture, string name, out bool isEqual)
		{
			isEqual = false;
			if (string.IsNullOrEmpty(name))
				return null;
			foreach (var optionalCalendar in culture.OptionalCalendars)
			{
				// The "Gregorian" names map to GregorianCalendarTypes: exactly "Gregorian" matches
				// Localized, and "Gregorian Arabic" matches only the Arabic variant. A name like
				// "Gregorian Foo" passes StartsWith but fits no case and no other branch, so the
				// loop moves on and can end in null.
				if (
					name.StartsWith("Gregorian", StringComparison.InvariantCultureIgnoreCase) &&
					optionalCalendar is GregorianCalendar gregCalendarCurr &&
					(
						(name.Length == "Gregorian".Length && gregCalendarCurr.CalendarType == GregorianCalendarTypes.Localized) ||
						(string.Equals(name, "Gregorian Arabic", StringComparison.InvariantCultureIgnoreCase) && gregCalendarCurr.CalendarType == GregorianCalendarTypes.Arabic) ||
						(string.Equals(name, "Gregorian Middle East French", StringComparison.InvariantCultureIgnoreCase) && gregCalendarCurr.CalendarType == GregorianCalendarTypes.MiddleEastFrench) ||
						(string.Equals(name, "Gregorian Transliterated English", StringComparison.InvariantCultureIgnoreCase) && gregCalendarCurr.CalendarType == GregorianCalendarTypes.TransliteratedEnglish) ||
						(string.Equals(name, "Gregorian Transliterated French", StringComparison.InvariantCultureIgnoreCase) && gregCalendarCurr.CalendarType == GregorianCalendarTypes.TransliteratedFrench) ||
						(string.Equals(name, "Gregorian US English", StringComparison.InvariantCultureIgnoreCase) && gregCalendarCurr.CalendarType == GregorianCalendarTypes.USEnglish)
					))
				{
					// Gregorian equality also compares CalendarType, because a culture can offer
					// several GregorianCalendar variants and only the same variant counts as
					// already current.
					if (culture.Calendar is GregorianCalendar gregCalendarInof && gregCalendarInof.CalendarType == gregCalendarCurr.CalendarType)
						isEqual = true;
					// The first matching entry in OptionalCalendars order is returned.
					return gregCalendarCurr;
				}
				else if (string.Equals(name, "Hebrew", StringComparison.InvariantCultureIgnoreCase) && optionalCalendar is HebrewCalendar)
				{
					// The other names must equal one of "Hebrew", "Hijri", "Japanese", "Korea",
					// "Taiwan" or "Thai Buddhist", ignoring case, and isEqual compares only the
					// calendar's type.
					if (culture.Calendar is HebrewCalendar)
						isEqual = true;
					return optionalCalendar;
				}
				else if (string.Equals(name, "Hijri", StringComparison.InvariantCultureIgnoreCase) && optionalCalendar is HijriCalendar)
				{
					if (culture.Calendar is HijriCalendar)
						isEqual = true;
					return optionalCalendar;
				}
				else if (string.Equals(name, "Japanese", StringComparison.InvariantCultureIgnoreCase) && optionalCalendar is JapaneseCalendar)
				{
					if (culture.Calendar is JapaneseCalendar)
						isEqual = true;
					return optionalCalendar;
				}
				else if (string.Equals(name, "Korea", StringComparison.InvariantCultureIgnoreCase) && optionalCalendar is KoreanCalendar)
				{
					if (culture.Calendar is KoreanCalendar)
						isEqual = true;
					return optionalCalendar;
				}
				else if (string.Equals(name, "Taiwan", StringComparison.InvariantCultureIgnoreCase) && optionalCalendar is TaiwanCalendar)
				{
					if (culture.Calendar is TaiwanCalendar)
						isEqual = true;
					return optionalCalendar;
				}
				else if (string.Equals(name, "Thai Buddhist", StringComparison.InvariantCultureIgnoreCase) && optionalCalendar is ThaiBuddhistCalendar)
				{
					if (culture.Calendar is ThaiBuddhistCalendar)
						isEqual = true;
					return optionalCalendar;
				}
			}
			// This is reached when no optional calendar matches the name.
			return null;
		}
	}
}
