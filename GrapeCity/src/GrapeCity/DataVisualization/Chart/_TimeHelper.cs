/*
 * Picks a rounded time interval that covers a given span, starting from an optional DateMode unit.
 * NiceTimeSpan turns the mode into a base unit in seconds through toNumber. It then climbs a
 * ladder of units from seconds to years, using TimeRound at each step to find the smallest
 * candidate multiple of the current unit that reaches the span. Millisecond mode with spans under
 * ten seconds is handled apart in ticks, with fromNumber giving the starting power of ten.
 * _TimeSpan stores durations as double ticks at ten million per second, and _Margin holds four
 * edge distances.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TimeHelper
    {
        private static readonly double topLimit = double.MaxValue;
        /// <summary>
        /// Only the MilliSecond mode yields this value; fromNumber reads it as a power-of-ten
        /// exponent rather than a count of seconds.
        /// </summary>
        private static readonly int bottomLimit = -3;
        private const int second = 1;
        private static readonly int minute = 60;
        private static readonly int hour = minute * 60;
        private static readonly int day = hour * 24;
        /// <summary>
        /// Month and year are fixed lengths of 31 and 365 days, so interval candidates at these
        /// levels are approximate calendar units.
        /// </summary>
        private static readonly int month = day * 31;
        private static readonly int year = day * 365;

        /// <summary>
        /// The mode sets the smallest unit tried, so the result is at least one unit of that mode.
        /// The result covers the span except when the span is 100 years or more, where it is capped
        /// at 100 years.
        /// </summary>
        public static _TimeSpan NiceTimeSpan(_TimeSpan ts, DateMode? dateMode)
        {
            double max, niceMax, interval;
            var divider = 1d;

            if (dateMode.HasValue)
                divider = toNumber(dateMode);

            // Example: a 0.35 s span is 3,500,000 ticks, and niceMax starts at 10,000 and grows to
            // 1,000,000. The candidates then go from 1,000,000 through 2,000,000 to 5,000,000
            // ticks, giving 0.5 s.
            if (divider < 1 && ts.TotalSeconds < 10)
            {
                max = ts.Ticks;
                niceMax = fromNumber(divider).Ticks;
                while (max > 10 * niceMax)
                    niceMax *= 10;

                interval = niceMax;
                if (max > interval)
                    interval *= 2;
                if (max > interval)
                    interval = 5 * niceMax;
                if (max > interval)
                    interval = 10 * niceMax;

                return new _TimeSpan(interval);
            }

            // The span is rounded up to whole seconds, so every later comparison works on integer
            // second counts.
            max = Math.ceil(new double?(ts.TotalSeconds));

            // A zero span yields one unit of the mode, for example one second when no mode is
            // given.
            if (max == 0)
                return fromNumber(divider);

            // Sub-second modes step in whole seconds here, so the candidates below stay positive.
            if (divider < second)
                divider = second;

            if (divider < minute)
            {
                // Example: a 40 s span with no mode finds no candidate up to 30 s, so TimeRound
                // returns 0 and the minute level answers with 60 s.
                if (max < minute && (niceMax = TimeRound(new List<double> { 1, 2, 5, 10, 15, 30 }, max, (int)divider)) != 0)
                    return _TimeSpan.fromSeconds(niceMax);
                divider = minute;
            }

            if (divider < hour)
            {
                if (max < hour && (niceMax = TimeRound(new List<double> { 1, 2, 5, 10, 15, 30 }, max, (int)divider)) != 0)
                    return _TimeSpan.fromSeconds(niceMax);
                divider = hour;
            }

            if (divider < day)
            {
                // This level uses multiples of the hour divider, so the candidates are 1, 3, 6 and
                // 12 hours.
                if (max < day && (niceMax = TimeRound(new List<double> { 1, 3, 6, 12 }, max, (int)divider)) != 0)
                    return _TimeSpan.fromSeconds(niceMax);
                divider = day;
            }

            if (divider < month)
            {
                if (max < month && (niceMax = TimeRound(new List<double> { 1, 2, 7, 14 }, max, (int)divider)) != 0)
                    return _TimeSpan.fromSeconds(niceMax);
                divider = month;
            }

            if (divider < year)
            {
                if (max < year && (niceMax = TimeRound(new List<double> { 1, 2, 3, 4, 6 }, max, (int)divider)) != 0)
                    return _TimeSpan.fromSeconds(niceMax);
                divider = year;
            }

            // If the span is below 100 years but even 50 years is too short, TimeRound gives 0 and
            // the result falls back to 100 years.
            niceMax = 100d * year;
            if (max < niceMax && (niceMax = TimeRound(new List<double> { 1, 2, 5, 10, 20, 50 }, max, (int)divider)) == 0)
                niceMax = 100d * year;

            return _TimeSpan.fromSeconds(niceMax);
        }

        private static _TimeSpan fromNumber(double a)
        {
            if (a == topLimit)
                return _TimeSpan.fromSeconds(1);

            // Non-negative modes are already second counts; the cast truncates any fraction.
            if (a > -1)
                return _TimeSpan.fromSeconds((int)a);

            // For an exponent a the result is 10^(a+7) ticks, which is 10^a seconds. For example,
            // -3 gives 10^4 ticks, one millisecond, and a+7 at or below zero gives a single tick.
            var result = 1d;
            var multiplicator = a + 7;
            while (multiplicator > 0)
            {
                result *= 10;
                multiplicator--;
            }
            return new _TimeSpan(result);
        }

        /// <summary>
        /// Any mode not listed maps to one second.
        /// </summary>
        private static double toNumber(DateMode? a)
        {
            switch (a)
            {
                case DateMode.MilliSecond:
                    return bottomLimit;
                case DateMode.Second:
                    return second;
                case DateMode.Minute:
                    return minute;
                case DateMode.Hour:
                    return hour;
                case DateMode.Day:
                    return day;
                case DateMode.Month:
                    return month;
                case DateMode.Year:
                    return year;
            }

            return 1;
        }

        /// <summary>
        /// Returns the first product arr[i]*level that is at least v, so the list must be ascending
        /// for this to be the smallest. A return of 0 means no candidate fits and tells the caller
        /// to move to the next unit.
        /// </summary>
        private static double TimeRound(List<double> arr, double v, double level)
        {
            for (var i = 0; i < arr.Count; i++ )
            {
                var timespan = arr[i] * level;
                if (v <= timespan)
                    return timespan;
            }

            return 0;
        }
    }

    public class _TimeSpan
    {
        /// <summary>
        /// Ticks are kept as a double, so fractional ticks and very long spans are stored without
        /// integer overflow.
        /// </summary>
        private readonly double _ticks;

        public const double TicksPerSecond = 10000000;

        public _TimeSpan(double ticks)
        {
            this._ticks = ticks;
        }

        public double Ticks
        {
            get
            {
                return _ticks;
            }
        }

        public double TotalSeconds
        {
            get
            {
                return _ticks / _TimeSpan.TicksPerSecond;
            }
        }

        public double TotalDays
        {
            get
            {
                return _ticks / _TimeSpan.TicksPerSecond / (60 * 60 * 24);
            }
        }

        public static _TimeSpan fromSeconds(double seconds)
        {
            return new _TimeSpan(seconds * _TimeSpan.TicksPerSecond);
        }

        public static _TimeSpan fromDays(double days)
        {
            return new _TimeSpan(days * _TimeSpan.TicksPerSecond * 24 * 60 * 60);
        }
    }

    /// <summary>
    /// Plain holder for the left, top, right and bottom distances, set once through the constructor
    /// or later through the properties.
    /// </summary>
    public class _Margin : IMargin
    {
        private double _left;
        private double _top;
        private double _right;
        private double _bottom;
        public double left
        {
            get
            {
                return _left;
            }

            set
            {
                _left = value;
            }
        }
        public double top
        {
            get
            {
                return _top;
            }

            set
            {
                _top = value;
            }
        }
        public double right
        {
            get
            {
                return _right;
            }

            set
            {
                _right = value;
            }
        }
        public double bottom
        {
            get
            {
                return _bottom;
            }

            set
            {
                _bottom = value;
            }
        }

        public _Margin(double left, double top, double right, double bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }
}
