/*
 * Computes value domains and tick positions for a date axis. calculateTicks turns the tick unit
 * into a whole step count for the chosen DateMode. It wraps the matching step class's method in a
 * delegate and hands it to TickCollector. The collector walks a Date from min to max and records
 * each millisecond value. The collector and the final check share MaxTickCount, so an over-full
 * tick list gives null rather than a cut-short list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseTimeAxisScalePolicy : ITimeAxisScalePolicy
    {
        public IDataDomain calculateMinMax(double? min, double? max)
        {
            // Missing bounds default to 0, so calculateMinMax(null, 5) gives the domain [0, 5].
            return new _DataDomain(new double?(!min.HasValue ? 0.0 : min.Value), new double?(!max.HasValue ? 0.0 : max.Value));
        }

        public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax)
        {
            // Custom values override the computed bounds one by one; a null custom bound keeps the
            // data bound, or 0 when that was null too.
            IDataDomain minMax = this.calculateMinMax(min, max);
            if (customMin != null)
                minMax._min = customMin;
            if (customMax != null)
                minMax._max = customMax;
            return minMax;
        }

        public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
        {
            // A NaN origin leaves the range as it is; otherwise the range only grows to include
            // the origin, e.g. min 10, max 20, origin 0 gives [0, 20].
            if (!Functions.isNaN(origin))
            {
                if (origin > max)
                    max = origin;
                else if (origin < min)
                    min = origin;
            }
            return new _DataDomain(new double?(min), new double?(max));
        }

        public List<double> calculateTicks(
          double min,
          double max,
          double unit,
          DateMode? dateMode,
          double? avaiableMaxTickCount = null)
        {
            TickCollector collector = new TickCollector();
            collector.MaxTickCount = avaiableMaxTickCount;
            collector.Ticks = new List<double>();
            collector.StartDate = new Date(new double?(min), (System.TimeZoneInfo)null);
            collector.EndDate = new Date(new double?(max), (System.TimeZoneInfo)null);
            // unit is read as milliseconds and converted to 100-nanosecond ticks, so unit 86400000
            // gives a one-day span: days 1, weeks round(1/7) = 0, months 0, years 0.
            _TimeSpan span = new _TimeSpan(0.001 * unit * 10000000.0);
            double years = Math.round(new double?(span.TotalDays / 365.0));
            double months = Math.round(new double?(span.TotalDays / 30.0));
            double weeks = Math.round(new double?(span.TotalDays / 7.0));
            double days = Math.round(new double?(span.TotalDays));
            NestedDateAction collect = new NestedDateAction(collector.Collect);
            // A null or unlisted dateMode collects nothing, so an empty list is returned.
            if (dateMode.HasValue)
            {
                switch (dateMode.GetValueOrDefault())
                {
                    case DateMode.MilliSecond:
                        MillisecondStep millisecondStep = new MillisecondStep();
                        // One millisecond is 10000 ticks.
                        double milliseconds = Math.round(new double?(span.Ticks / 10000.0));
                        // Each mode rounds the span to a whole count of its own unit and turns a
                        // zero or negative count into 1, so the date always moves forward and the
                        // collecting loop ends; in the one-day example, Week mode steps by one
                        // week.
                        millisecondStep.Amount = milliseconds <= 0.0 ? 1.0 : milliseconds;
                        collect(new DateAction(millisecondStep.AddMilliseconds));
                        break;
                    case DateMode.Second:
                        SecondStep secondStep = new SecondStep();
                        double seconds = Math.round(new double?(span.TotalSeconds));
                        secondStep.Amount = seconds <= 0.0 ? 1.0 : seconds;
                        collect(new DateAction(secondStep.AddSeconds));
                        break;
                    case DateMode.Minute:
                        MinuteStep minuteStep = new MinuteStep();
                        double minutes = Math.round(new double?(span.TotalSeconds / 60.0));
                        minuteStep.Amount = minutes <= 0.0 ? 1.0 : minutes;
                        collect(new DateAction(minuteStep.AddMinutes));
                        break;
                    case DateMode.Hour:
                        HourStep hourStep = new HourStep();
                        double hours = Math.round(new double?(span.TotalSeconds / 3600.0));
                        hourStep.Amount = hours <= 0.0 ? 1.0 : hours;
                        collect(new DateAction(hourStep.AddHours));
                        break;
                    case DateMode.Day:
                        DayStep dayStep = new DayStep();
                        dayStep.Amount = days <= 0.0 ? 1.0 : days;
                        collect(new DateAction(dayStep.AddDays));
                        break;
                    case DateMode.Week:
                        WeekStep weekStep = new WeekStep();
                        weekStep.Amount = weeks <= 0.0 ? 1.0 : weeks;
                        collect(new DateAction(weekStep.AddWeeks));
                        break;
                    case DateMode.Month:
                        MonthStep monthStep = new MonthStep();
                        monthStep.Amount = months <= 0.0 ? 1.0 : months;
                        collect(new DateAction(monthStep.AddMonths));
                        break;
                    case DateMode.Year:
                        YearStep yearStep = new YearStep();
                        yearStep.Amount = years <= 0.0 ? 1.0 : years;
                        collect(new DateAction(yearStep.AddYears));
                        break;
                }
            }
            // Collect stops one tick past the limit, so a count above MaxTickCount means the unit
            // is too fine for the range, and null is returned instead of a partial list.
            if (collector.MaxTickCount.HasValue && collector.Ticks.Count > collector.MaxTickCount.Value)
                return null;
            return collector.Ticks;
        }

        /// <summary>
        /// Answers only for the time-policy interface name; it is virtual so subclasses can add
        /// names and defer the rest here.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "ITimeAxisScalePolicy")
                return (IQueryInterface)this;
            return (IQueryInterface)null;
        }

        /// <summary>
        /// Returns the bounds unchanged, unlike calculateMinMax, which also fills in missing
        /// values.
        /// </summary>
        public IDataDomain calculateValueRange(double min, double max)
        {
            return new _DataDomain(new double?(min), new double?(max));
        }

        private sealed class TickCollector
        {
            public Date StartDate;
            public List<double> Ticks;
            public double? MaxTickCount;
            public Date EndDate;

            /// <summary>
            /// Records the start and every stepped date up to EndDate inclusive; step changes date
            /// in place, which is what moves the loop on. When min is after max, nothing is
            /// recorded.
            /// </summary>
            internal void Collect(DateAction step)
            {
                Date date = StartDate;
                while (date <= this.EndDate)
                {
                    this.Ticks.push(date.valueOf());
                    // The check runs after the push, so an over-limit list ends with MaxTickCount
                    // + 1 entries, which calculateTicks detects.
                    if (this.MaxTickCount.HasValue && this.Ticks.Count > this.MaxTickCount.Value)
                        return;
                    step(date);
                }
            }
        }

        private sealed class YearStep
        {
            public double Amount;

            internal void AddYears(Date a)
            {
                double? year = a.getFullYear();
                // Adds Amount to the year field in place and leaves the month and day fields as
                // given.
                a.setFullYear((year + this.Amount).GetValueOrDefault());
            }
        }

        private sealed class MonthStep
        {
            public double Amount;

            internal void AddMonths(Date a)
            {
                // The step is first tried on a copy, so a day overflow can be detected without
                // changing a.
                Date probe = new Date(new double?(a.valueOf()), (System.TimeZoneInfo)null);
                double? month = a.getMonth();
                probe.setMonth((month + this.Amount).GetValueOrDefault());
                double? probeMonth = probe.getMonth();
                // The month lands where expected only when the day fits in the target month; e.g.
                // Jan 31 + 1 on the copy becomes Mar 3 (month 2, not 1). Last days of a month also
                // take the fallback, so month ends stay month ends.
                if (probeMonth == (month + this.Amount) % 12.0 && !_DateUtility._isMonthLastDay(a))
                {
                    a.setMonth((month + this.Amount).GetValueOrDefault());
                    return;
                }
                // Fallback: move to day 1, go one month past the target, then day 0 rolls back to
                // the target month's last day; Jan 31 + 1 goes to Jan 1, then Mar 1, then Feb 28
                // or 29.
                a.setDate(1.0);
                double? currentMonth = a.getMonth();
                a.setMonth((currentMonth + this.Amount + 1.0).GetValueOrDefault());
                a.setDate(0.0);
            }
        }

        private sealed class WeekStep
        {
            public double Amount;

            internal void AddWeeks(Date a)
            {
                double? day = a.getDate();
                // Weeks are added as 7 × Amount days through setDate, which carries any overflow
                // into later months.
                a.setDate((day + this.Amount * 7.0).GetValueOrDefault());
            }
        }

        private sealed class DayStep
        {
            public double Amount;

            internal void AddDays(Date a)
            {
                double? day = a.getDate();
                a.setDate((day + this.Amount).GetValueOrDefault());
            }
        }

        private sealed class HourStep
        {
            public double Amount;

            internal void AddHours(Date a)
            {
                double? hours = a.getHours();
                // Adding to the field and setting it back lets values past 23 carry into later
                // days; the minute, second and millisecond steps work the same way.
                a.setHours((hours + this.Amount).GetValueOrDefault());
            }
        }

        private sealed class MinuteStep
        {
            public double Amount;

            internal void AddMinutes(Date a)
            {
                double? minutes = a.getMinutes();
                a.setMinutes((minutes + this.Amount).GetValueOrDefault());
            }
        }

        private sealed class SecondStep
        {
            public double Amount;

            internal void AddSeconds(Date a)
            {
                double? seconds = a.getSeconds();
                a.setSeconds((seconds + this.Amount).GetValueOrDefault());
            }
        }

        private sealed class MillisecondStep
        {
            public double Amount;

            internal void AddMilliseconds(Date a)
            {
                double? milliseconds = a.getMilliseconds();
                a.setMilliseconds((milliseconds + this.Amount).GetValueOrDefault());
            }
        }
    }
}
