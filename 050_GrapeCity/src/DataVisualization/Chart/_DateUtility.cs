/*
 * Date arithmetic helpers that copy the input instant through getTime and shift one calendar field
 * of the copy, so the argument itself is not changed. A last-day-of-month check compares a date
 * with the following day.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Drawing.Internal;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateUtility
    {
        /// <summary>
        /// Negative counts subtract. The other _add methods follow the same copy-then-set pattern
        /// on their own field.
        /// </summary>
        public static Date _addDays(Date value, int days)
        {
            var dt = new Date(value.getTime()); dt.setDate(dt.getDate() + days);
            return dt;
        }

        public static Date _addMonths(Date value, int months)
        {
            var dt = new Date(value.getTime()); dt.setMonth(dt.getMonth() + months);
            return dt;
        }

        public static Date _addYears(Date value, int years)
        {
            var dt = new Date(value.getTime()); dt.setFullYear(dt.getFullYear() + years);
            return dt;
        }

        public static Date _addHours(Date value, int hours)
        {
            var dt = new Date(value.getTime()); dt.setHours(dt.getHours() + hours);
            return dt;
        }

        public static Date _addMinutes(Date value, int minutes)
        {
            var dt = new Date(value.getTime()); dt.setMinutes(dt.getMinutes() + minutes);
            return dt;
        }

        public static Date _addSeconds(Date value, int seconds)
        {
            var dt = new Date(value.getTime()); dt.setSeconds(dt.getSeconds() + seconds);
            return dt;
        }

        /// <summary>
        /// The check is true when the day after the given date falls in a different month. For
        /// example, on January 31 the next day is in February, so the result is true.
        /// </summary>
        public static bool _isMonthLastDay(Date date)
        {
            var temp = new Date(date.getTime());
            temp.setDate(temp.getDate() + 1);
            return (temp.getMonth() != date.getMonth());
        }
    }
}
