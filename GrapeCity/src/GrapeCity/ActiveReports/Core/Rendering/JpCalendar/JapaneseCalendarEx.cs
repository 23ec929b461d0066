/*
 * Implements a Calendar whose eras come from a supplied list of EraInfo, so era names and
 * boundaries are data rather than fixed. Era and era-year lookups pick the first entry whose
 * inclusive range contains the date, while month, day, week and leap calculations go to a
 * GregorianCalendar after an era year is turned back into a Gregorian year. The constructor taking
 * an exception only records it in Error; DateTimeFormat.Format throws it, and such an instance has
 * no eras or Gregorian calendar behind it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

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

    public JapaneseCalendarEx(Exception ex)
    {
      Error = ex;
    }

    public JapaneseCalendarEx(EraInfo[] erasInfo)
    {
      _erasInfo = erasInfo ?? throw new ArgumentNullException("erasInfo");
      _prototypeCalendar = new GregorianCalendar();
      var dateTime1 = DateTime.MinValue;
      var dateTime2 = DateTime.MaxValue;
      // The supported range spans the earliest start and latest end of all non-zero eras; when
      // there are none, the full DateTime range is used.
      foreach (var eraInfo in erasInfo)
      {
        if (eraInfo.Era != 0)
        {
          if (eraInfo.StartTime < dateTime2)
            dateTime2 = eraInfo.StartTime;
          if (eraInfo.EndTime > dateTime1)
            dateTime1 = eraInfo.EndTime;
        }
      }
      _maxSupportedDateTime = dateTime1 == DateTime.MinValue ? DateTime.MaxValue : dateTime1;
      _minSupportedDateTime = dateTime2 == DateTime.MaxValue ? DateTime.MinValue : dateTime2;
      // Eras lists era numbers in the order of the supplied array, duplicates included.
      _eras = erasInfo.Select(info => info.Era).ToArray();
    }

    public override int[] Eras => _eras;

    internal EraInfo GetEraInfo(int era)
    {
      int era0 = era;
      return _erasInfo.FirstOrDefault(info => info.Era == era0);
    }

    private EraInfo GetEraInfo(DateTime time)
    {
      DateTime dateTime = time;
      // Overlapping ranges resolve to the earlier entry in the array; null when no era covers the
      // instant.
      return _erasInfo.FirstOrDefault(info => info.IsValid(dateTime));
    }

    private int GetGregorianYear(int year, int era, bool validateEraRange)
    {
      var eraInfo = GetEraInfo(era);
      if (eraInfo != null)
      {
        if (validateEraRange && (year < GetMinEraYear(era) || year > GetMaxEraYear(era)))
          throw new ArgumentOutOfRangeException(nameof (year));
        // Era year n maps to the era's starting Gregorian year plus n-1, so year 3 of an era
        // starting in Gregorian year Y is Y+2.
        return eraInfo.StartTime.Year + year - 1;
      }
      // An unknown era throws when validation is on, and otherwise the year passes through
      // unchanged.
      if (validateEraRange)
        throw new ArgumentOutOfRangeException(nameof (era));
      return year;
    }

    private int GetGregorianYear(int year, int era) => GetGregorianYear(year, era, true);

    private int GetMaxEraYear(int era)
    {
      // Era 0 is measured with era 1's range.
      if (era == 0)
        era = 1;
      var eraInfo = GetEraInfo(era);
      if (eraInfo == null)
        throw new ArgumentOutOfRangeException(nameof(era));
      // Counts the Gregorian years touched, both ends included, so an era that starts and ends in
      // the same year has one year.
      return eraInfo.EndTime.Year - eraInfo.StartTime.Year + 1;
    }

    private int GetMinEraYear(int era)
    {
      if (era == 0)
        era = 1;
      if (GetEraInfo(era) == null)
        throw new ArgumentOutOfRangeException(nameof (era));
      return 1;
    }

    public override int TwoDigitYearMax
    {
      // Stored on the Gregorian calendar, so setting it here changes that calendar's setting.
      get => _prototypeCalendar.TwoDigitYearMax;
      set => _prototypeCalendar.TwoDigitYearMax = value;
    }

    [ComVisible(false)]
    public override CalendarAlgorithmType AlgorithmType => CalendarAlgorithmType.SolarCalendar;

    [ComVisible(false)]
    public override DateTime MaxSupportedDateTime => _maxSupportedDateTime;

    [ComVisible(false)]
    public override DateTime MinSupportedDateTime => _minSupportedDateTime;

    public override DateTime AddMonths(DateTime time, int months) => _prototypeCalendar.AddMonths(time, months);

    public override DateTime AddYears(DateTime time, int years) => _prototypeCalendar.AddYears(time, years);

    public override int GetDayOfMonth(DateTime time) => _prototypeCalendar.GetDayOfMonth(time);

    public override DayOfWeek GetDayOfWeek(DateTime time) => _prototypeCalendar.GetDayOfWeek(time);

    public override int GetDayOfYear(DateTime time) => _prototypeCalendar.GetDayOfYear(time);

    public override int GetDaysInMonth(int year, int month, int era) => _prototypeCalendar.GetDaysInMonth(GetGregorianYear(year, era), month);

    public override int GetDaysInYear(int year, int era) => _prototypeCalendar.GetDaysInYear(GetGregorianYear(year, era));

    /// <summary>
    /// -1 when no era contains the date.
    /// </summary>
    public override int GetEra(DateTime dateTime) => GetEraInfo(dateTime)?.Era ?? -1;

    [ComVisible(false)]
    public override int GetLeapMonth(int year, int era) => _prototypeCalendar.GetLeapMonth(GetGregorianYear(year, era));

    public override int GetMonth(DateTime time) => _prototypeCalendar.GetMonth(time);

    public override int GetMonthsInYear(int year, int era) => _prototypeCalendar.GetMonthsInYear(GetGregorianYear(year, era));

    [ComVisible(false)]
    public override int GetWeekOfYear(DateTime time, CalendarWeekRule rule, DayOfWeek firstDayOfWeek) => _prototypeCalendar.GetWeekOfYear(time, rule, firstDayOfWeek);

    public override int GetYear(DateTime dateTime)
    {
      var eraInfo = GetEraInfo(dateTime);
      // Era year 1 runs from the era start to the end of that Gregorian year, so any date in the
      // start's Gregorian year gives 1; dates outside every era, or in era 0, give -1.
      return eraInfo == null || eraInfo.Era == 0
        ? -1
        : dateTime.Year - eraInfo.StartTime.Year + 1;
    }

    public override bool IsLeapDay(int year, int month, int day, int era) => _prototypeCalendar.IsLeapDay(GetGregorianYear(year, era), month, day);

    public override bool IsLeapMonth(int year, int month, int era) => _prototypeCalendar.IsLeapMonth(GetGregorianYear(year, era), month);

    public override bool IsLeapYear(int year, int era) => _prototypeCalendar.IsLeapYear(GetGregorianYear(year, era));

    public override DateTime ToDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int era) => _prototypeCalendar.ToDateTime(GetGregorianYear(year, era), month, day, hour, minute, second, millisecond);
  }
}
