/*
 * A Calendar whose eras come from a supplied EraInfo table, while all day, month and leap-year
 * arithmetic is delegated to a GregorianCalendar. Era-relative years become Gregorian years by
 * counting from each era's start year. A date is mapped to the first table entry whose IsValid
 * accepts it, so table order decides overlaps. An instance built from an exception carries only
 * that exception in Error; its table and inner calendar stay null.
 */
using System;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.JpCalendar
{
    public sealed class JapaneseCalendarEx : Calendar
    {
        public readonly Exception Error;

        private EraInfo[] _erasInfo;
        private readonly Calendar _prototypeCalendar;

        private readonly DateTime _maxSupportedDateTime;

        private readonly DateTime _minSupportedDateTime;

        private int[] _eras;

        /// <summary>
        /// Constructor for error.
        /// </summary>
        /// <param name="ex">exception</param>
        public JapaneseCalendarEx(Exception ex)
        {
            Error = ex;
        }

        /// <summary>
        /// Constructor for default.
        /// </summary>
        public JapaneseCalendarEx(EraInfo[] erasInfo)
        {
            _erasInfo = erasInfo ?? throw new ArgumentNullException(nameof(erasInfo));
            _prototypeCalendar = new GregorianCalendar();

            var minDate = DateTime.MinValue;
            var maxDate = DateTime.MaxValue;
            // Era 0 is skipped. The variable roles are swapped: maxDate ends as the earliest era
            // start and minDate as the latest era end, and these become the supported minimum and
            // maximum below. With no nonzero era, both limits stay fully open.
            foreach (var era in erasInfo)
            {
                if (era.Era == 0)
                {
                    continue;
                }

                if (era.StartTime < maxDate)
                {
                    maxDate = era.StartTime;
                }

                if (era.EndTime > minDate)
                {
                    minDate = era.EndTime;
                }
            }

            _maxSupportedDateTime = minDate == DateTime.MinValue ? DateTime.MaxValue : minDate;
            _minSupportedDateTime = maxDate == DateTime.MaxValue ? DateTime.MinValue : maxDate;

            // Eras lists every entry in table order, including era 0 if the table has one.
            _eras = erasInfo.Select(x => x.Era).ToArray();

        }

        public override int[] Eras => _eras;

        internal EraInfo GetEraInfo(int era)
        {
            return _erasInfo.FirstOrDefault(eraInfo => eraInfo.Era == era);
        }

        private EraInfo GetEraInfo(DateTime dateTime)
        {
            // The first match wins, so an earlier entry shadows a later one that also accepts the
            // date.
            return _erasInfo.FirstOrDefault(eraInfo => eraInfo.IsValid(dateTime));
        }

        /// <summary>
        /// Era year 1 is the era's start year, so with a StartTime.Year of 100, era year 5 maps to
        /// 104. An unknown era throws when throwError is set and otherwise passes the year through
        /// unchanged. Every override that takes an era goes through the throwing overload.
        /// </summary>
        private int GetGregorianYear(int year, int era, bool throwError)
        {
            var eraInfo = GetEraInfo(era);
            if (eraInfo != null)
            {
                if (throwError)
                {
                    // This range check runs only after the era is found, and it rejects any year
                    // outside 1 through the era's length even though the arithmetic below would
                    // still produce a number.
                    if (year < GetMinEraYear(era) || year > GetMaxEraYear(era))
                    {
                        throw new ArgumentOutOfRangeException(nameof(year));
                    }
                }

                return eraInfo.StartTime.Year + year - 1;
            }

            if (throwError)
            {
                throw new ArgumentOutOfRangeException(nameof(era));
            }

            return year;
        }

        private int GetGregorianYear(int year, int era)
        {
            return GetGregorianYear(year, era, true);
        }

        /// <summary>
        /// Counts the calendar years the era touches, both ends included: start year 100 and end
        /// year 130 give 31. Era 0 is read as era 1 here and in GetMinEraYear.
        /// </summary>
        private int GetMaxEraYear(int era)
        {
            if (era == 0)
            {
                era = 1;
            }

            var eraInfo = GetEraInfo(era);
            if (eraInfo == null)
            {
                throw new ArgumentOutOfRangeException(nameof(era));
            }

            return eraInfo.EndTime.Year - eraInfo.StartTime.Year + 1;
        }

        private int GetMinEraYear(int era)
        {
            if (era == 0)
            {
                era = 1;
            }

            // Every known era starts at year 1; an unknown era throws.
            return GetEraInfo(era) == null ? throw new ArgumentOutOfRangeException(nameof(era)) : 1;
        }

        public override int TwoDigitYearMax
        {
            // Two-digit-year handling is shared with the inner calendar, so setting it here
            // changes that instance.
            get => _prototypeCalendar.TwoDigitYearMax;
            set => _prototypeCalendar.TwoDigitYearMax = value;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public override CalendarAlgorithmType AlgorithmType => CalendarAlgorithmType.SolarCalendar;

        [System.Runtime.InteropServices.ComVisible(false)]
        public override DateTime MaxSupportedDateTime => _maxSupportedDateTime;

        [System.Runtime.InteropServices.ComVisible(false)]
        public override DateTime MinSupportedDateTime => _minSupportedDateTime;

        /// <summary>
        /// Adding months or years, and reading the day, weekday, month or day of year, ignore eras
        /// entirely because months and days are the Gregorian ones.
        /// </summary>
        public override DateTime AddMonths(DateTime time, int months)
        {
            return _prototypeCalendar.AddMonths(time, months);
        }

        public override DateTime AddYears(DateTime time, int years)
        {
            return _prototypeCalendar.AddYears(time, years);
        }

        public override int GetDayOfMonth(DateTime time)
        {
            return _prototypeCalendar.GetDayOfMonth(time);
        }

        public override DayOfWeek GetDayOfWeek(DateTime time)
        {
            return _prototypeCalendar.GetDayOfWeek(time);
        }

        public override int GetDayOfYear(DateTime time)
        {
            return _prototypeCalendar.GetDayOfYear(time);
        }

        public override int GetDaysInMonth(int year, int month, int era)
        {
            return _prototypeCalendar.GetDaysInMonth(GetGregorianYear(year, era), month);
        }

        public override int GetDaysInYear(int year, int era)
        {
            return _prototypeCalendar.GetDaysInYear(GetGregorianYear(year, era));
        }

        public override int GetEra(DateTime dateTime)
        {
            // -1 signals that no table entry accepts the date.
            return GetEraInfo(dateTime)?.Era ?? -1;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public override int GetLeapMonth(int year, int era)
        {
            return _prototypeCalendar.GetLeapMonth(GetGregorianYear(year, era));
        }

        public override int GetMonth(DateTime time)
        {
            return _prototypeCalendar.GetMonth(time);
        }

        public override int GetMonthsInYear(int year, int era)
        {
            return _prototypeCalendar.GetMonthsInYear(GetGregorianYear(year, era));
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public override int GetWeekOfYear(DateTime time, CalendarWeekRule rule, DayOfWeek firstDayOfWeek)
        {
            return _prototypeCalendar.GetWeekOfYear(time, rule, firstDayOfWeek);
        }

        /// <summary>
        /// Returns the year within the era, counting the start year as 1. It returns -1 when no
        /// entry accepts the date or when the matching entry is era 0.
        /// </summary>
        public override int GetYear(DateTime dateTime)
        {
            var era = GetEraInfo(dateTime);
            if(era == null)
            {
                return -1;
            }

            if (era.Era == 0)
            {
                return -1;
            }

            return dateTime.Year - era.StartTime.Year + 1;
        }

        public override bool IsLeapDay(int year, int month, int day, int era)
        {
            return _prototypeCalendar.IsLeapDay(GetGregorianYear(year, era), month, day);
        }

        public override bool IsLeapMonth(int year, int month, int era)
        {
            return _prototypeCalendar.IsLeapMonth(GetGregorianYear(year, era), month);
        }

        public override bool IsLeapYear(int year, int era)
        {
            return _prototypeCalendar.IsLeapYear(GetGregorianYear(year, era));
        }

        /// <summary>
        /// Only the year is converted; month, day and time parts go to the Gregorian calendar as
        /// given, and that calendar validates them.
        /// </summary>
        public override DateTime ToDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int era)
        {
            return _prototypeCalendar.ToDateTime(GetGregorianYear(year, era), month, day, hour, minute, second, millisecond);
        }
    }
}
