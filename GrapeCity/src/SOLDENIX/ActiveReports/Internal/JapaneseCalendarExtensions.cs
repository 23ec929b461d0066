/*
 * Turns the reader's date-sorted eras into numbered EraInfo entries and builds a
 * JapaneseCalendarEx from them. Every era but the last ends one tick before the next one starts.
 * The last era runs for a year span rounded up to all nines, taken from 99 or the longest earlier
 * era if longer, and capped at DateTime.MaxValue.
 */
using System;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.JpCalendar;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class JapaneseCalendarExtensions
	{
		public static JapaneseCalendarEx ConfigureJpCalendar(this EraSettingsReader reader)
		{
			// The reader must hold at least one era, since the last entry is indexed directly.
			var numberOfEras = reader.EraCount;
			var maxAdditionalYears = 99;

			var eraInfos = new GrapeCity.ActiveReports.Core.Rendering.JpCalendar.EraInfo[numberOfEras];
			var startDates = reader.StartDates;
			for (var i = 0; i < numberOfEras - 1; i++)
			{
				// Rebuilding from year, month and day drops any time of day.
				var startDate = new DateTime(startDates[i].Year, startDates[i].Month, startDates[i].Day);
				var dateTime = new DateTime(startDates[i + 1].Year, startDates[i + 1].Month, startDates[i + 1].Day);
				var endDate = dateTime.AddTicks(-1);

				var jpEra = new GrapeCity.ActiveReports.Core.Rendering.JpCalendar.EraInfo(i + 1, startDate, endDate, reader.Names[i], reader.Abbreviations[i],
					reader.Symbols[i], reader.Symbols[i]);
				eraInfos[i] = jpEra;

				// For example 1989-01-08 to 2019-04-30 counts 31 years, so only eras spanning more
				// than 99 years raise the bound.
				var subYears = endDate.Year - startDate.Year + 1;
				if (subYears > maxAdditionalYears)
				{
					maxAdditionalYears = subYears;
				}
			}

			// Keeps the digit count but makes every digit nine: 99 stays 99 and 125 becomes 999.
			maxAdditionalYears = Convert.ToInt32(new string('9', maxAdditionalYears.ToString().Length));
			var maxYearNo = maxAdditionalYears + startDates[numberOfEras - 1].Year - 1;
			if (maxYearNo > DateTime.MaxValue.Year)
			{
				maxAdditionalYears = DateTime.MaxValue.Year - startDates[numberOfEras - 1].Year + 1;
			}

			var startDate1 = startDates[numberOfEras - 1];
			var endDate1 = DateTime.MaxValue;

			// For a last era starting in 2019 with 99 years, the end is 2118-01-01 minus one tick,
			// closing the era at the end of 2117.
			if (startDate1.Year + maxAdditionalYears - 1 != DateTime.MaxValue.Year)
			{
				endDate1 = new DateTime(startDate1.Year + maxAdditionalYears, DateTime.MinValue.Month, DateTime.MinValue.Day)
					.AddTicks(-1);
			}

			var jpEra1 = new GrapeCity.ActiveReports.Core.Rendering.JpCalendar.EraInfo(numberOfEras, startDate1, endDate1, reader.Names[numberOfEras - 1], reader.Abbreviations[numberOfEras - 1], reader.Symbols[numberOfEras - 1],
				reader.Symbols[numberOfEras - 1]);
			eraInfos[numberOfEras - 1] = jpEra1;

			return new JapaneseCalendarEx(eraInfos);
		}
	}
}
