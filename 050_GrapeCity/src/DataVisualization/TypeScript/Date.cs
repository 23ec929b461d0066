/*
 * Models a JavaScript-style date on top of DateTime. Each instance keeps a local-kind DateTime and
 * the matching count of milliseconds since 1970-01-01 UTC, and only the two updateState overloads
 * write both together. Constructors and setters build or shift a DateTime and hand it to
 * updateState. Getters read fields from the stored local value, while comparison, equality,
 * hashing, getTime and valueOf use the millisecond count. Months are zero-based at the public
 * surface.
 */
using System;

namespace GrapeCity.DataVisualization.TypeScript
{
    public class Date
    {
        /// <summary>
        /// Ticks of 1970-01-01 00:00 UTC, set once by the static constructor; subtracted from or
        /// added to UTC ticks to convert between DateTime and epoch milliseconds.
        /// </summary>
        private static readonly long epochTicks;

        /// <summary>
        /// Milliseconds since the epoch, negative for earlier dates; kept in step with
        /// localDateTimeValue by updateState.
        /// </summary>
        private long epochMilliseconds;

        private DateTime localDateTimeValue;

        /// <summary>
        /// Gets or sets underlying date represented in local time zone.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> value representing underlying
        /// date represented in local time time zone.
        /// </value>
        /// <remarks>Use this property to access/modify raw representation
        /// of underlying date.</remarks>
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

        /// <summary>
        /// Becomes TimeZoneInfo.Local when a constructor receives null, and cannot change
        /// afterwards.
        /// </summary>
        public readonly TimeZoneInfo localTimeZone;

        /// <summary>
        /// Wraps the current local time so the result goes through the same epoch conversion as any
        /// other Date.
        /// </summary>
        public static double now()
        {
            return new Date(DateTime.Now).epochMilliseconds;
        }

        #region comparison operators

        /// <summary>
        /// All four operators compare epoch milliseconds, so DateTime kind plays no part; a null
        /// operand throws a NullReferenceException.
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

        #endregion

        #region constructors

        /// <summary>
        /// The shorter overloads fill the missing time parts with zero and chain to the full
        /// constructor.
        /// </summary>
        public Date(double year, double month, double day, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, 0, 0, 0, 0, localTimeZone)
        { }

        public Date(double year, double month, double day, double hour, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, hour, 0, 0, 0, localTimeZone)
        { }

        public Date(double year, double month, double day, double hour, double minute, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, hour, minute, 0, 0, localTimeZone)
        { }

        public Date(double year, double month, double day, double hour, double minute, double second, TimeZoneInfo localTimeZone = null)
            : this(year, month, day, hour, minute, second, 0, localTimeZone )
        { }

        public Date(double year, double month, double day, double hour, double minute, double second, double millisecond, TimeZoneInfo localTimeZone = null)
        {
            this.localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
            // month is zero-based, so 1 is added before DateTime sees it (0 gives January).
            // Convert.ToInt32 rounds halves to even (2.5 gives 2), and DateTime throws
            // ArgumentOutOfRangeException for parts such as month 12 or day 32 rather than rolling
            // over.
            var dt = localDate_from(Convert.ToInt32(year), Convert.ToInt32(month + 1), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), Convert.ToInt32(second), Convert.ToInt32(millisecond));
            updateState(dt);
        }

        public Date(DateTime dateTime, TimeZoneInfo localTimeZone = null)
        {
            this.localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
            // UTC input is converted so the stored value is always local; Local and Unspecified
            // kinds are taken as local time.
            updateState(dateTime.Kind == DateTimeKind.Utc ? toLocalTime(dateTime) : DateTime.SpecifyKind(dateTime, DateTimeKind.Local));
        }

        /// <summary>
        /// jsTime is epoch milliseconds; null gives the epoch itself, and Convert.ToInt64 rounds
        /// fractional values.
        /// </summary>
        public Date(double? jsTime, TimeZoneInfo localTimeZone = null)
        {
            this.localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
            updateState(jsTime != null ? Convert.ToInt64(jsTime) : 0);
        }

        #endregion

        #region getters/setters

        public double getFullYear()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Year;
        }

        /// <summary>
        /// AddYears clamps a day that does not exist in the target year, and adding back the lost
        /// days rolls over instead: 2024-02-29 with setFullYear(2023) becomes 2023-02-28, then
        /// 2023-03-01.
        /// </summary>
        public void setFullYear(double year)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            var day = dt.Day;
            dt = dt.AddYears(Convert.ToInt32(year - dt.Year));
            var newDay = dt.Day;
            if (newDay != day)
                dt = dt.AddDays(day - newDay);
            updateState(dt);
        }

        public double getMonth()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Month - 1;
        }

        /// <summary>
        /// Moves by the difference from the current zero-based month, so values outside 0..11 carry
        /// into other years. A clamped day rolls forward as in setFullYear: 2023-01-31 with
        /// setMonth(1) lands on 2023-02-28, then 2023-03-03.
        /// </summary>
        public void setMonth(double month)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            var day = dt.Day;
            dt = dt.AddMonths(Convert.ToInt32(month - (dt.Month - 1)));
            var newDay = dt.Day;
            if (newDay != day)
                dt = dt.AddDays(day - newDay);
            updateState(dt);
        }

        public double getDate()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Day;
        }

        /// <summary>
        /// Shifts by the difference from the current day of month, so out-of-range values roll
        /// over: from the 15th, setDate(0) subtracts 15 days and yields the last day of the
        /// previous month.
        /// </summary>
        public void setDate(double date)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            updateState(dt.AddDays(date - getDate()));
        }

        public double getHours()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Hour;
        }

        /// <summary>
        /// Like setMinutes, setSeconds and setMilliseconds, this adds the difference from the
        /// current value, so overflow carries into larger units: setHours(25) gives 01:00 the next
        /// day.
        /// </summary>
        public void setHours(double hour)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            updateState(dt.AddHours(hour - getHours()));
        }

        public double getMinutes()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Minute;
        }

        public void setMinutes(double minute)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            updateState(dt.AddMinutes(minute - getMinutes()));
        }

        public double getSeconds()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Second;
        }

        public void setSeconds(double second)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            updateState(dt.AddSeconds(second - getSeconds()));
        }

        public double getMilliseconds()
        {
            var dt = toLocalTime(localDateTime);
            return dt.Millisecond;
        }

        public void setMilliseconds(double millisecond)
        {
            var localDT = localDateTime;
            var dt = new DateTime(localDT.Ticks, localDT.Kind);
            updateState(dt.AddMilliseconds(millisecond - getMilliseconds()));
        }

        /// <summary>
        /// Day of week with Sunday as 0, using DayOfWeek's numeric values.
        /// </summary>
        public double getDay()
        {
            var dt = toLocalTime(localDateTime);
            return (int)dt.DayOfWeek;
        }

        public double getTime()
        {
            return epochMilliseconds;
        }

        #endregion

        public double valueOf()
        {
            return epochMilliseconds;
        }

        #region .NET 

        public override bool Equals(object obj)
        {
            var date = obj as Date;
            // null and non-Date objects are never equal; otherwise equality is by epoch
            // milliseconds.
            return obj is null ? false : date is null ? false : epochMilliseconds == date.epochMilliseconds;
        }

        public override int GetHashCode()
        {
            // Hash follows the epoch milliseconds, so Equals-equal dates hash alike.
            return epochMilliseconds.GetHashCode();
        }

        public override string ToString()
        {
            var dt = localDateTime;
            return dt.ToLocalTime().toString();
        }

        /// <summary>
        /// The "u" pattern prints the value as it stands with a trailing Z, so it is converted to
        /// UTC first; any other format is applied to the local value.
        /// </summary>
        public string ToString(string format)
        {
            switch (format)
            {
                case "u":
                case "U":
                    var dt = localDateTime;
                    dt = dt.ToUniversalTime();
                    return dt.ToString(format);
                default:
                    var localDT = toLocalTime(localDateTime);
                    return localDT.ToString(format);
            }
        }

        #endregion

        #region inner logic

        /// <summary>
        /// Stores the value and derives epoch milliseconds from its UTC form, with integer division
        /// dropping sub-millisecond ticks. For example, 1970-01-01 00:00:01 UTC is 10,000,000 ticks
        /// past epochTicks, which gives 1000.
        /// </summary>
        private void updateState(DateTime dateTime)
        {
            localDateTime = dateTime;
            epochMilliseconds = (dateTime.ToUniversalTime().Ticks - epochTicks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Reverses the other overload, turning epoch milliseconds back into UTC ticks and then a
        /// local-kind DateTime; values beyond DateTime's range throw from its constructor.
        /// </summary>
        private void updateState(long time)
        {
            this.epochMilliseconds = time;
            this.localDateTime = new DateTime(epochMilliseconds * TimeSpan.TicksPerMillisecond + epochTicks, DateTimeKind.Utc).ToLocalTime();
        }

        private DateTime localDate_from(int year, int month, int day, int hours, int minutes, int seconds, int milliseconds)
        {
            return new DateTime(year, month, day, hours, minutes, seconds, milliseconds, DateTimeKind.Local);
        }

        private DateTime toLocalTime(DateTime dateTime)
        {
            return dateTime.ToLocalTime();
        }

        /// <summary>
        /// Runs before any member is used, so epochTicks is ready for the first conversion.
        /// </summary>
        static Date()
        {
            epochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        }

        #endregion
    }
}
