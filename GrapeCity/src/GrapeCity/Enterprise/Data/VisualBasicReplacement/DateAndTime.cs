using System;
using VB = Microsoft.VisualBasic;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The date and time functions of Visual Basic (DateAdd ... Year) as expressions call them,
    /// with the rules of the Visual Basic runtime, to which each one hands on. Written from its
    /// callers.
    /// </summary>
    public static class DateAndTime
    {
        public static DateTime DateAdd(DateInterval Interval, double Number, DateTime DateValue)
            => VB.DateAndTime.DateAdd((VB.DateInterval)Interval, Number, DateValue);

        public static DateTime DateAdd(string Interval, double Number, object DateValue)
            => VB.DateAndTime.DateAdd(Interval, Number, DateValue);

        public static long DateDiff(DateInterval Interval, DateTime Date1, DateTime Date2, FirstDayOfWeek DayOfWeek = FirstDayOfWeek.Sunday, FirstWeekOfYear WeekOfYear = FirstWeekOfYear.Jan1)
            => VB.DateAndTime.DateDiff((VB.DateInterval)Interval, Date1, Date2, (VB.FirstDayOfWeek)DayOfWeek, (VB.FirstWeekOfYear)WeekOfYear);

        public static long DateDiff(string Interval, object Date1, object Date2, FirstDayOfWeek DayOfWeek = FirstDayOfWeek.Sunday, FirstWeekOfYear WeekOfYear = FirstWeekOfYear.Jan1)
            => VB.DateAndTime.DateDiff(Interval, Date1, Date2, (VB.FirstDayOfWeek)DayOfWeek, (VB.FirstWeekOfYear)WeekOfYear);

        public static int DatePart(DateInterval Interval, DateTime DateValue, FirstDayOfWeek FirstDayOfWeekValue = FirstDayOfWeek.Sunday, FirstWeekOfYear FirstWeekOfYearValue = FirstWeekOfYear.Jan1)
            => VB.DateAndTime.DatePart((VB.DateInterval)Interval, DateValue, (VB.FirstDayOfWeek)FirstDayOfWeekValue, (VB.FirstWeekOfYear)FirstWeekOfYearValue);

        public static int DatePart(string Interval, object DateValue, FirstDayOfWeek DayOfWeek = FirstDayOfWeek.Sunday, FirstWeekOfYear WeekOfYear = FirstWeekOfYear.Jan1)
            => VB.DateAndTime.DatePart(Interval, DateValue, (VB.FirstDayOfWeek)DayOfWeek, (VB.FirstWeekOfYear)WeekOfYear);

        public static DateTime DateSerial(int Year, int Month, int Day) => VB.DateAndTime.DateSerial(Year, Month, Day);

        public static string DateString => VB.DateAndTime.DateString;

        public static DateTime DateValue(string StringDate) => VB.DateAndTime.DateValue(StringDate);

        public static int Day(DateTime DateValue) => VB.DateAndTime.Day(DateValue);

        public static int Hour(DateTime TimeValue) => VB.DateAndTime.Hour(TimeValue);

        public static int Minute(DateTime TimeValue) => VB.DateAndTime.Minute(TimeValue);

        public static int Month(DateTime DateValue) => VB.DateAndTime.Month(DateValue);

        public static string MonthName(int Month, bool Abbreviate = false) => VB.DateAndTime.MonthName(Month, Abbreviate);

        public static DateTime Now => VB.DateAndTime.Now;

        public static int Second(DateTime TimeValue) => VB.DateAndTime.Second(TimeValue);

        public static DateTime TimeOfDay => VB.DateAndTime.TimeOfDay;

        public static double Timer => VB.DateAndTime.Timer;

        public static DateTime TimeSerial(int Hour, int Minute, int Second) => VB.DateAndTime.TimeSerial(Hour, Minute, Second);

        public static string TimeString => VB.DateAndTime.TimeString;

        public static DateTime TimeValue(string StringTime) => VB.DateAndTime.TimeValue(StringTime);

        public static DateTime Today => VB.DateAndTime.Today;

        public static int Weekday(DateTime DateValue, FirstDayOfWeek DayOfWeek = FirstDayOfWeek.Sunday)
            => VB.DateAndTime.Weekday(DateValue, (VB.FirstDayOfWeek)DayOfWeek);

        public static string WeekdayName(int Weekday, bool Abbreviate = false, FirstDayOfWeek FirstDayOfWeekValue = FirstDayOfWeek.System)
            => VB.DateAndTime.WeekdayName(Weekday, Abbreviate, (VB.FirstDayOfWeek)FirstDayOfWeekValue);

        public static int Year(DateTime DateValue) => VB.DateAndTime.Year(DateValue);
    }
}
