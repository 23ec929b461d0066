/*
 * Builds the numeric range and tick positions for a date/time axis, where values are millisecond
 * timestamps turned into Date objects. The min/max helpers build a _DataDomain from optional
 * bounds, custom overrides and an origin. calculateTicks walks from min to max in calendar steps
 * picked by DateMode, with the step size taken from unit. _TimeAxisScalePolicy adds a shared
 * instance that hands itself out as the policy for Date scales, and both classes answer
 * queryInterface by interface-name string.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseTimeAxisScalePolicy : ITimeAxisScalePolicy
    {
        #region IAxisScalePolicy

        /// <summary>
        /// A null bound becomes 0, so calculateMinMax(null, 500) yields the domain (0, 500).
        /// </summary>
        public IDataDomain calculateMinMax(double? min, double? max)
        {
            return new _DataDomain(
                min != null ? (double)min : 0,
                max != null ? (double)max : 0);
        }

        /// <summary>
        /// Custom bounds are set after the defaults, so each non-null custom value replaces the
        /// data bound regardless of which is larger.
        /// </summary>
        public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax)
        {
            IDataDomain res = calculateMinMax(min, max);

            if (customMin != null)
            {
                res._min = customMin;
            }

            if (customMax != null)
            {
                res._max = customMax;
            }

            return res;
        }

        /// <summary>
        /// Widens the range just enough to include origin; for min 10, max 20, origin 0 the result
        /// is (0, 20). A NaN origin leaves the range unchanged.
        /// </summary>
        public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
        {
            if (!Functions.isNaN(origin))
            {
                if (origin < min)
                {
                    min = origin;
                }
                else if (origin > max)
                {
                    max = origin;
                }
            }

            return new _DataDomain(min, max);
        }

        public List<double> calculateTicks(double min, double max, double unit, DateMode? dateMode, double? avaiableMaxTickCount = null)
        {
            var rawTicks = new List<double>();
            var d1 = new Date(min, null);
            var d2 = new Date(max, null);
            // unit is scaled by 10,000 into the span; the MilliSecond case divides Ticks by 10000
            // to undo this. Each per-mode offset below is rounded from this span and raised to 1
            // when it rounds to 0 or less, so a short unit in Year mode still steps one year.
            var span = new _TimeSpan(0.001 * unit * 1e+07);
            var totalYears = Math.round(span.TotalDays / 365);
            var totalMonth = Math.round(span.TotalDays / 30);
            var totalWeeks = Math.round(span.TotalDays / 7);
            var totalDays = Math.round(span.TotalDays);

            Action<Action<Date>> fillTicks = step =>
            {
                // d is the same object as d1, and each step mutates it in place, so d1 advances
                // along with the loop.
                var d = d1;
                while (d <= d2)
                {
                    ArrayExtension.push(rawTicks, d.valueOf());

                    // A tick is pushed before the cap is checked, so with a cap of 5 the loop
                    // stops after the sixth tick, and the check after the switch then returns
                    // null.
                    if (avaiableMaxTickCount != null && rawTicks.Count > avaiableMaxTickCount)
                    {
                        return;
                    }

                    step(d);
                }
            };

            if (dateMode != null)
            {
                switch (dateMode.Value)
                {
                    case DateMode.Year:
                        var joffset = totalYears <= 0 ? 1 : totalYears;
                        fillTicks(_ => _.setFullYear(_.getFullYear() + joffset));
                        break;
                    case DateMode.Month:
                        var moffset = totalMonth <= 0 ? 1 : totalMonth;
                        fillTicks(_ =>
                        {
                            var mdate = new Date(_.valueOf(), null);
                            mdate.setMonth(_.getMonth() + moffset);

                            // The month is advanced in place only when the trial date did not roll
                            // into a later month and the current date is not the last day of its
                            // month. Otherwise the date snaps to the target month's last day.
                            if (mdate.getMonth() == (_.getMonth() + moffset) % 12 && !_DateUtility._isMonthLastDay(_))
                            {
                                _.setMonth(_.getMonth() + moffset);
                            }
                            else
                            {
                                // Under JavaScript Date rules, day 0 is the last day of the
                                // previous month. Jan 31 plus one month would overflow to March,
                                // so this sets day 1, moves to March, then day 0 gives the last
                                // day of February.
                                _.setDate(1);
                                _.setMonth(_.getMonth() + moffset + 1);
                                _.setDate(0);
                            }
                        });
                        break;
                    case DateMode.Week:
                        var woffset = totalWeeks <= 0 ? 1 : totalWeeks;
                        fillTicks(_ => _.setDate(_.getDate() + woffset * 7));
                        break;
                    case DateMode.Day:
                        var doffset = totalDays <= 0 ? 1 : totalDays;
                        fillTicks(_ => _.setDate(_.getDate() + doffset));
                        break;
                    case DateMode.Hour:
                        var spantoHour = Math.round(span.TotalSeconds / 3600);
                        var hoffset = spantoHour <= 0 ? 1 : spantoHour;
                        fillTicks(_ => _.setHours(_.getHours() + hoffset));
                        break;
                    case DateMode.Minute:
                        var spantoMinutes = Math.round(span.TotalSeconds / 60);
                        var minoffset = spantoMinutes <= 0 ? 1 : spantoMinutes;
                        fillTicks(_ => _.setMinutes(_.getMinutes() + minoffset));
                        break;
                    case DateMode.Second:
                        var spanToSeconds = Math.round(span.TotalSeconds);
                        var secoffset = spanToSeconds <= 0 ? 1 : spanToSeconds;
                        fillTicks(_ => _.setSeconds(_.getSeconds() + secoffset));
                        break;
                    case DateMode.MilliSecond:
                        var spanToMilliseconds = Math.round(span.Ticks / 10000d);
                        var msecoffset = spanToMilliseconds <= 0 ? 1 : spanToMilliseconds;
                        fillTicks(_ => _.setMilliseconds(_.getMilliseconds() + msecoffset));
                        break;
                    // A null or unhandled dateMode produces no ticks, so an empty list is
                    // returned.
                    default:
                        break;
                }
            }

            if (avaiableMaxTickCount != null && rawTicks.Count > avaiableMaxTickCount)
            {
                return null;
            }

            return rawTicks;
        }

        public IDataDomain calculateValueRange(double min, double max)
        {
            return new _DataDomain(min, max);
        }

        /// <summary>
        /// Resolves a capability by interface-name string and returns null for any name it does not
        /// recognise; overrides add names and defer to this method.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ITimeAxisScalePolicy":
                    return this;
                default:
                    break;
            }

            return null;
        }

        #endregion
    }

    public class _TimeAxisScalePolicy : _BaseTimeAxisScalePolicy, IAxisScalePolicyBuilder
    {
        /// <summary>
        /// One shared instance, which buildAxisScalePolicy returns as the policy itself.
        /// </summary>
        public static readonly _TimeAxisScalePolicy _timeAxisScalePolicy = new _TimeAxisScalePolicy();

        #region IAxisScalePolicyBuilder

        /// <summary>
        /// Only ValueScaleType.Date gets a policy, and it is this same instance; every other scale
        /// type gets null, and owner is not used.
        /// </summary>
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
        {
            switch (scaleType)
            {
                case ValueScaleType.Date:
                    return this;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Answers the builder interface itself and passes other names to the base, so one object
        /// serves both roles.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisScalePolicyBuilder":
                    return this;
                default:
                    break;
            }

            return base.queryInterface(name);
        }

        #endregion
    }
}
