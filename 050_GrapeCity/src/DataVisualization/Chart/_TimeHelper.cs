/*
 * Rounds a time span up to a tidy chart step, starting at the granularity of an optional DateMode.
 * NiceTimeSpan gets a base unit in seconds from GetUnit, handles short millisecond spans with
 * power-of-ten tick counts, and otherwise climbs second, minute, hour, day, month and year bands,
 * asking niceNum for the smallest covering multiple of the current unit.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TimeHelper
    {
        private static readonly double _maxUnit = double.MaxValue;
        /// <summary>
        /// Not a number of seconds: GetUnit returns this for milliseconds, and FromUnit reads it as
        /// a power of ten of seconds.
        /// </summary>
        private static readonly int _msExponent = -3;
        private const int _s = 1;
        private static readonly int _m = 60;
        private static readonly int _h = _m * 60;
        private static readonly int _d = _h * 24;
        /// <summary>
        /// A month is counted as 31 days and a year as 365 days, all in seconds.
        /// </summary>
        private static readonly int _month = _d * 31;
        private static readonly int _y = _d * 365;

        public static _TimeSpan NiceTimeSpan(_TimeSpan ts, DateMode? dateMode)
        {
            var unit = 1d;
            if (dateMode.HasValue)
                unit = GetUnit(dateMode);

            double expr;
            double ynew;

            // Only MilliSecond mode gives a unit below 1; here the step is 1, 2, 5 or 10 times a
            // power-of-ten tick count, e.g. 35 ms = 350000 ticks grows ynew from 10000 to 100000,
            // then step goes 200000, 500000, giving 50 ms.
            if (unit < 1d && ts.TotalSeconds < 10d)
            {
                expr = ts.Ticks;
                ynew = FromUnit(unit).Ticks;
                while (expr > 10d * ynew)
                    ynew *= 10d;

                var step = ynew;
                if (expr > step)
                    step *= 2d;
                if (expr > step)
                    step = 5d * ynew;
                if (expr > step)
                    step = 10d * ynew;
                return new _TimeSpan(step);
            }

            expr = GrapeCity.DataVisualization.TypeScript.Math.ceil(ts.TotalSeconds);
            // A span whose seconds round up to zero yields exactly one unit.
            if (expr == 0d)
                return FromUnit(unit);

            if (unit < _s)
                unit = _s;
            // Each band tries multiples of the current unit while the span is below the next unit,
            // else promotes the unit; e.g. 40 s exceeds 30 × 1 s, so unit becomes 60 and the next
            // band returns 1 minute.
            if (unit < _m)
            {
                if (expr < _m)
                {
                    ynew = niceNum(new List<double> { 1, 2, 5, 10, 15, 30 }, expr, (int)unit);
                    if (ynew != 0d) return _TimeSpan.fromSeconds(ynew);
                }
                unit = _m;
            }

            if (unit < _h)
            {
                if (expr < _h)
                {
                    ynew = niceNum(new List<double> { 1, 2, 5, 10, 15, 30 }, expr, (int)unit);
                    if (ynew != 0d) return _TimeSpan.fromSeconds(ynew);
                }
                unit = _h;
            }

            if (unit < _d)
            {
                if (expr < _d)
                {
                    ynew = niceNum(new List<double> { 1, 3, 6, 12 }, expr, (int)unit);
                    if (ynew != 0d) return _TimeSpan.fromSeconds(ynew);
                }
                unit = _d;
            }

            if (unit < _month)
            {
                if (expr < _month)
                {
                    ynew = niceNum(new List<double> { 1, 2, 7, 14 }, expr, (int)unit);
                    if (ynew != 0d) return _TimeSpan.fromSeconds(ynew);
                }
                unit = _month;
            }

            if (unit < _y)
            {
                if (expr < _y)
                {
                    ynew = niceNum(new List<double> { 1, 2, 3, 4, 6 }, expr, (int)unit);
                    if (ynew != 0d) return _TimeSpan.fromSeconds(ynew);
                }
                unit = _y;
            }

            double maxSpan = 100L * _y;
            if (!(expr < maxSpan))
                return _TimeSpan.fromSeconds(maxSpan);

            ynew = niceNum(new List<double> { 1, 2, 5, 10, 20, 50 }, expr, (int)unit);
            if (ynew != 0d) return _TimeSpan.fromSeconds(ynew);

            // Reached when the span is over 50 years, so the 100-year cap is used.
            return _TimeSpan.fromSeconds(maxSpan);
        }

        private static _TimeSpan FromUnit(double unit)
        {
            if (unit == _maxUnit)
                return _TimeSpan.fromSeconds(1d);

            if (unit > -1d)
                return _TimeSpan.fromSeconds((int)unit);

            // For a negative unit, 10^(unit+7) ticks equals 10^unit seconds; -3 gives 10000 ticks,
            // one millisecond.
            var exponent = unit + 7d;
            var ticks = 1d;
            while (exponent > 0d)
            {
                ticks *= 10d;
                exponent--;
            }
            return new _TimeSpan(ticks);
        }

        private static double GetUnit(DateMode? dateMode)
        {
            if (!dateMode.HasValue)
                return 1d;

            switch (dateMode.GetValueOrDefault())
            {
                case DateMode.MilliSecond:
                    return _msExponent;
                case DateMode.Second:
                    return 1d;
                case DateMode.Minute:
                    return _m;
                case DateMode.Hour:
                    return _h;
                case DateMode.Day:
                    return _d;
                case DateMode.Month:
                    return _month;
                case DateMode.Year:
                    return _y;
                default:
                    return 1d;
            }
        }

        /// <summary>
        /// Returns the first values[i] * unit that is at least value, so an ascending list gives
        /// the smallest fit; 0 means none fit and the caller moves up a unit.
        /// </summary>
        private static double niceNum(List<double> values, double value, double unit)
        {
            for (var i = 0; i < values.Count; i++)
            {
                var candidate = values[i] * unit;
                if (value <= candidate)
                    return candidate;
            }

            return 0d;
        }
    }
}
