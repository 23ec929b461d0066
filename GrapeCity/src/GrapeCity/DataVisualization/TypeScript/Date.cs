using System;
using System.Diagnostics;

namespace GrapeCity.DataVisualization.TypeScript
{
    /// <summary>
    /// Mirrors a JavaScript Date: the value is milliseconds since 1970-01-01 UTC, kept alongside a
    /// local DateTime. Both are always written together through SetLocalDateTime or
    /// SetEpochMilliseconds, so they stay in step.
    /// </summary>
    public class Date
    {
        /*
         * Description: Returns the number of milliseconds between the current date and midnight, January 1, 1970 (UTC).
         * @returns double
         */
        public static double now()
        {
            // Truncates to whole milliseconds, so two calls within the same millisecond return
            // equal values.
            return new Date(System.DateTime.Now).epochMilliseconds;
        }

        /// <summary>
        /// Compares by epoch milliseconds, so dates with different time zones still order by the
        /// instant they name. A null operand throws NullReferenceException.
        /// </summary>
        public static bool operator <(Date date1, Date date2)
        {
            return date1.epochMilliseconds < date2.epochMilliseconds;
        }

        public static bool operator >(Date date1, Date date2)
        {
            return date1.epochMilliseconds > date2.epochMilliseconds;
        }

        public static bool operator <=(Date date1, Date date2)
        {
            return date1.epochMilliseconds <= date2.epochMilliseconds;
        }

        public static bool operator >=(Date date1, Date date2)
        {
            return date1.epochMilliseconds >= date2.epochMilliseconds;
        }

        /// <summary>
        /// Stored but not consulted by any conversion here; ToLocal and the setters use the
        /// machine's local zone.
        /// </summary>
        public readonly TimeZoneInfo localTimeZone;

        /// <summary>
        /// Ticks of 1970-01-01 UTC, set once in the static constructor. Dividing (ticks -
        /// epochTicks) by 10000 gives milliseconds.
        /// </summary>
        private static readonly long epochTicks;

        private long epochMilliseconds;

        private DateTime localDateTimeValue;

        // local time
        public DateTime localDateTime
        {
            get
            {
                return localDateTimeValue;
            }
            private set
            {
                localDateTimeValue = value;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Date(double year, double month, double day, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, 0, 0, 0, 0, localTimeZone)
        {
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Date(double year, double month, double day, double hour, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, hour, 0, 0, 0, localTimeZone)
        {
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Date(double year, double month, double day, double hour, double minute, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, hour, minute, 0, 0, localTimeZone)
        {
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Date(double year, double month, double day, double hour, double minute, double second, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, hour, minute, second, 0, localTimeZone)
        {
        }

        /*
        Parameter year - A full year designation, such as 1976.

        Parameter month - An integer between 0 and 11 representing the month, such as 0 for January, 1 for February, and so forth.

        parameter day - An integer between 1 and 31 representing the day of the month.
 
        Parameter hour - An integer between 0 and 23 representing hours.

        Parameter minute - An integer between 0 and 59 representing minutes.

        parameter second - An integer between 0 and 59 representing seconds.

        Parameter millisecond - A number between 0 and 999 representing milliseconds.
         */
        [System.Diagnostics.DebuggerStepThrough]
        public Date(double year, double month, double day, double hour, double minute, double second, double millisecond, TimeZoneInfo localTimeZone = null)
        {
            this.localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
            // The month is converted from the JavaScript 0-11 range to the .NET 1-12 range, so
            // passing 0 gives January. Convert.ToInt32 rounds half to even, so 2.5 becomes 2.
            // Values out of range throw ArgumentOutOfRangeException rather than rolling over as in
            // JavaScript.
            DateTime localDateTime_ = CreateLocalDateTime(
                System.Convert.ToInt32(year),
                System.Convert.ToInt32(month + 1),
                System.Convert.ToInt32(day),
                System.Convert.ToInt32(hour),
                System.Convert.ToInt32(minute),
                System.Convert.ToInt32(second),
                System.Convert.ToInt32(millisecond));
            SetLocalDateTime(localDateTime_);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Date(DateTime dateTime, TimeZoneInfo localTimeZone = null)
        {
            this.localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
            // Only Utc values are converted; Local and Unspecified values are taken as local wall
            // time as they stand, and are marked Local so the getters do not shift them.
            SetLocalDateTime(dateTime.Kind == DateTimeKind.Utc ? ToLocal(dateTime) : DateTime.SpecifyKind(dateTime, DateTimeKind.Local));
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Date(double? jsTime, TimeZoneInfo localTimeZone = null)
        {
            this.localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
            // A null time means the epoch itself, 0 ms, and not the current time.
            SetEpochMilliseconds(jsTime != null ? System.Convert.ToInt64(jsTime) : 0);
        }

        ///*Description: Returns the year of this DateTime */
        public double getFullYear()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Year;
        }

        ///*Description: Sets the year of this DateTime */
        public void setFullYear(double year)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            int day = time.Day;
            // AddYears clamps the day to the end of a short month, for example Feb 29 2020 plus 1
            // year gives Feb 28 2021.
            time = time.AddYears(System.Convert.ToInt32(year - time.Year));
            var day1 = time.Day;
            // This restores the lost day difference, so Feb 29 becomes Mar 1. That matches
            // JavaScript overflow.
            if (day != day1)
                time = time.AddDays(day - day1);
            SetLocalDateTime(time);
        }

        ///*Description: Returns the month of this DateTime */
        public double getMonth()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Month - 1;
        }

        ///*Description: Sets the month of this DateTime */
        public void setMonth(double month)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            int day = time.Day;
            // The target is 0-based and the current month is shifted to 0-based, so the difference
            // is in whole months. Setting 12 moves into January of the next year.
            time = time.AddMonths(System.Convert.ToInt32(month - (time.Month - 1)));
            var day1 = time.Day;
            // This restores days clamped by AddMonths, for example Jan 31 set to month 1 gives Feb
            // 28 (or 29), then moves ahead to early March.
            if (day != day1)
                time = time.AddDays(day - day1);
            
            SetLocalDateTime(time);
        }

        ///*Description: Returns the day-of-month component of this DateTime */
        public double getDate()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Day;
        }

        ///*Description: Sets the day of this DateTime */
        public void setDate(double date)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            // Moves by a difference, so 0 gives the last day of the previous month and 32
            // overflows into the next month, as in JavaScript.
            SetLocalDateTime(time.AddDays(date - getDate()));
        }

        ///*Description: Returns the hour of this DateTime */
        public double getHours()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Hour;
        }

        ///*Description: Sets the hour of this DateTime */
        public void setHours(double hour)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            // Adds whole hours, so across a daylight-saving change the resulting wall-clock hour
            // can differ from the one asked for.
            SetLocalDateTime(time.AddHours(hour - getHours()));
        }

        ///*Description: Returns the minutes of this DateTime */
        public double getMinutes()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Minute;
        }

        ///*Description: Sets the minute of this DateTime */
        public void setMinutes(double minute)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            SetLocalDateTime(time.AddMinutes(minute - getMinutes()));
        }

        ///*Description: Returns the seconds of this DateTime */
        public double getSeconds()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Second;
        }

        ///*Description: Sets the second of this DateTime */
        public void setSeconds(double second)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            SetLocalDateTime(time.AddSeconds(second - getSeconds()));
        }

        ///*Description: Returns the milliseconds of this DateTime */
        public double getMilliseconds()
        {
            DateTime time = ToLocal(localDateTime);
            return time.Millisecond;
        }

        ///*Description: Sets the millisecond of this DateTime */
        public void setMilliseconds(double millisecond)
        {
            DateTime d = localDateTime;
            DateTime time = new DateTime(d.Ticks, d.Kind);
            SetLocalDateTime(time.AddMilliseconds(millisecond - getMilliseconds()));
        }

        ///*Description: Returns the day of the week of this DateTime */
        public double getDay()
        {
            DateTime time = ToLocal(localDateTime);
            // Sunday is 0 through Saturday 6, the same numbering as JavaScript's getDay.
            return (int)time.DayOfWeek;
        }

        ///*Description: Returns the milliseconds since midnight, January 1, 1970 (UTC) */
        public double getTime()
        {
            return epochMilliseconds;
        }

        ///*Description: Returns the milliseconds since midnight, January 1, 1970 (UTC) */
        public double valueOf()
        {
            return epochMilliseconds;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var dt = obj as Date;
            if (dt == null)
            {
                return false;
            }

            // Equality uses only the millisecond instant and ignores the time zone, which keeps it
            // consistent with GetHashCode.
            return this.epochMilliseconds == dt.epochMilliseconds;
        }

        public override int GetHashCode()
        {
            return epochMilliseconds.GetHashCode();
        }

        //*Description: Returns this DateTime as a local time string */
        public override string ToString()
        {
            DateTime time = localDateTime;
            return time.ToLocalTime().toString();
        }

        public string ToString(string format)
        {
            switch (format)
            {
                case "u":
                case "U":
                    {
                        var localDateTime_ = localDateTime;

                        // "u" and "U" are universal-time formats, so they are rendered from UTC
                        // rather than local time.
                        localDateTime_ = localDateTime_.ToUniversalTime();
                        return localDateTime_.ToString(format);
                    }
            }

            return ToLocal(localDateTime).ToString(format);
        }

        private void SetLocalDateTime(DateTime value)
        {
            localDateTime = value;
            // Sub-millisecond ticks are dropped by integer division. Times before 1970 round
            // toward zero, for example -5000 ticks gives 0 ms.
            epochMilliseconds = (value.ToUniversalTime().Ticks - epochTicks) / 10000;
        }

        private void SetEpochMilliseconds(long value)
        {
            epochMilliseconds = value;
            // The instant is rebuilt as UTC and then shown in the machine's local zone; 1 ms
            // equals 10000 ticks.
            localDateTime = new DateTime(epochMilliseconds * 10000 + epochTicks, DateTimeKind.Utc).ToLocalTime();
        }

        private DateTime CreateLocalDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            return new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Local);
        }

        private DateTime ToLocal(DateTime value)
        {
            return value.ToLocalTime();
        }

        static Date()
        {
            epochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        }
    }
}
