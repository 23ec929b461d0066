/*
 * Computes a time-based axis scale whose values are epoch milliseconds, choosing a date
 * granularity and then the major and minor tick spacing and positions. The date-mode and
 * tick-number setters only mark the scale dirty. The recalculation in _calculate resolves the
 * actual date mode first, then derives the major unit, then the minor unit from it, and finally
 * asks the policy for tick lists and the value range. Domain bounds are snapped to the start of
 * the actual date mode's unit. Tick generation, min/max widening, origin adjustment and value
 * range come from the injected policy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TimeAxisScale : _PaddingAxisScale, ITimeAxisScale, IAxisScale
    {
        /// <summary>
        /// Caps the number of major ticks, both when a unit is stretched within a fixed date mode
        /// and when the requested tick number is applied.
        /// </summary>
        private const double MaxTickNumber = 12d;
        /// <summary>
        /// User-chosen granularities; null means the mode is picked automatically during
        /// calculation.
        /// </summary>
        private DateMode? _baseDateMode;
        private DateMode? _majorDateMode;
        private DateMode? _minorDateMode;
        private double? _tickNumber;
        /// <summary>
        /// Resolved on each calculation from the base mode, or Day when none is set.
        /// </summary>
        private DateMode? _actualDateMode;
        protected readonly ITimeAxisScalePolicy _policy;

        public override ValueScaleType type
        {
            get
            {
                return ValueScaleType.Date;
            }
        }
        public DateMode? _getBaseDateMode()
        {
            return this._baseDateMode;
        }
        /// <summary>
        /// Like the other setters, this marks the scale dirty only when the value actually changes.
        /// </summary>
        public void _setBaseDateMode(DateMode? value)
        {
            if (this._baseDateMode != value)
            {
                this._baseDateMode = value;
                this._onBaseDateModeChanged();
            }
        }
        public DateMode? _getMajorDateMode()
        {
            return this._majorDateMode;
        }
        public void _setMajorDateMode(DateMode? value)
        {
            if (this._majorDateMode != value)
            {
                this._majorDateMode = value;
                this._onMajorDateModeChanged();
            }
        }
        public DateMode? _getMinorDateMode()
        {
            return this._minorDateMode;
        }
        public void _setMinorDateMode(DateMode? value)
        {
            if (this._minorDateMode != value)
            {
                this._minorDateMode = value;
                this._onMinorDateModeChanged();
            }
        }
        public _TimeAxisScale(ITimeAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder) :
            base(majorTickValueModelBuilder)
        {
            // The default tick number equals MaxTickNumber, so the automatic major unit aims for
            // 12 intervals.
            _tickNumber = 12d;
            _policy = policy;
        }
        protected void _onBaseDateModeChanged()
        {
            this._dirty();
        }
        protected void _onMajorDateModeChanged()
        {
            this._dirty();
        }
        protected void _onMinorDateModeChanged()
        {
            this._dirty();
        }
        public override double? _getTickNumber()
        {
            return this._tickNumber;
        }
        public override void _setTickNumber(double? value)
        {
            if (this._tickNumber != value)
            {
                // A new value that is null or not above zero throws, even though the field is left
                // untouched; an equal value returns early without checking.
                if (value == null || value <= 0)
                {
                    throw new OptionError(ErrorCode.PositiveNumberExpected, value);
                }
                else
                {
                    this._tickNumber = value;
                }
                this._dirty();
            }
        }
        protected DateMode? _getActualDateMode()
        {
            return this._actualDateMode;
        }
        /// <summary>
        /// Not marking dirty here matters, because _calculate sets this during recalculation.
        /// </summary>
        protected void _setActualDateMode(DateMode? value)
        {
            if (this._actualDateMode != value)
            {
                this._actualDateMode = value;
            }
        }
        /// <summary>
        /// Refreshes the scale, then truncates the value to the start of its unit in the actual
        /// date mode.
        /// </summary>
        public override double _getActualValue(double value)
        {
            this._refresh();
            return this._getValueByDateMode(value, this._getActualDateMode());
        }
        /// <summary>
        /// Gives the length of one actual-mode unit in milliseconds, e.g. 86,400,000 for Day.
        /// </summary>
        public double _getBaseValue()
        {
            this._refresh();
            return this.___calculateTickUnit(1, this._getActualDateMode());
        }
        /// <summary>
        /// Truncation rebuilds a Date from local-time components. Week truncates only to midnight,
        /// not to a week start. MilliSecond and null return the value unchanged. Example: Month
        /// turns 15 March 10:30 into 1 March 00:00.
        /// </summary>
        protected double _getValueByDateMode(double value, DateMode? dateMode)
        {
            switch (dateMode)
            {
                case DateMode.Hour:
                    {
                        Date date = new Date(value);
                        return new Date(date.getFullYear(), date.getMonth(), date.getDate(), date.getHours()).valueOf();
                    }
                case DateMode.Day:
                case DateMode.Week:
                    {
                        Date date = new Date(value);
                        return new Date(date.getFullYear(), date.getMonth(), date.getDate()).valueOf();
                    }
                case DateMode.Second:
                    {
                        Date date = new Date(value);
                        return new Date(date.getFullYear(), date.getMonth(), date.getDate(), date.getHours(),
                            date.getMinutes(), date.getSeconds()).valueOf();
                    }
                case DateMode.Minute:
                    {
                        Date date = new Date(value);
                        return new Date(date.getFullYear(), date.getMonth(), date.getDate(), date.getHours(),
                            date.getMinutes()).valueOf();
                    }
                case DateMode.Month:
                    {
                        Date date = new Date(value);
                        return new Date(date.getFullYear(), date.getMonth(), 1).valueOf();
                    }
                case DateMode.Year:
                    {
                        Date date = new Date(value);
                        return new Date(date.getFullYear(), 0, 1).valueOf();
                    }
            }
            return value;
        }
        protected override void _calculateDomain()
        {
            base._calculateDomain();
            this._calculateMinMax();
        }
        protected virtual void _calculateMinMax()
        {
            // The policy may widen the raw bounds first; both results are then snapped with the
            // actual date mode.
            var domain = _policy.calculateMinMax(this.___min, this.___max);
            this.___min = _getValueByDateMode(domain._min.Value, _getActualDateMode());
            this.___max = _getValueByDateMode(domain._max.Value, _getActualDateMode());
        }
        protected override void _calculateDomainByOrigin()
        {
            // Unlike _calculateMinMax, the origin-adjusted bounds are stored without snapping.
            var domain = this._policy.adjustMinMaxByOrigin(this.___min, this.___max, this._getOrigin());
            this.___min = domain._min.Value;
            this.___max = domain._max.Value;
        }
        protected void _calculateValueRange()
        {
            this.___valueRange = this._policy.calculateValueRange(this._niceMin(), this._niceMax());
        }
        /// <summary>
        /// The order matters, because later comparisons and unit conversions read the actual date
        /// mode.
        /// </summary>
        protected override void _calculate()
        {
            DateMode? dateMode;
            DateMode? baseDateMode = _getBaseDateMode();
            if (baseDateMode != null)
            {
                dateMode = baseDateMode;
            }
            else
            {
                dateMode = DateMode.Day;
            }

            // This must be set before base._calculate and before any unit math, so that both see
            // the resolved mode.
            this._setActualDateMode(dateMode);

            base._calculate();

            DateMode? majorDateMode = this._getMajorDateMode();

            // An automatic major unit has three paths. With no mode, both unit and mode come from
            // the span. A mode comparing below the actual mode is raised to it with a one-unit
            // step. Otherwise a count-limited unit is taken within the given mode.
            if (Functions.isNaN(this._getMajorUnit()))
            {
                if (majorDateMode == null)
                {
                    var majorTickResult = this.___calculateMajorTick(this.___min, this.___max);
                    this._setActualMajorUnit((double)majorTickResult[0]);
                    majorDateMode = (DateMode?)majorTickResult[1];
                }
                else if (majorDateMode < this._getActualDateMode())
                {
                    majorDateMode = this._getActualDateMode();
                    this._setActualMajorUnit(this.___calculateTickUnit(1, majorDateMode));
                }
                else
                {
                    this._setActualMajorUnit(this.___calculateMajorUnit(this.___min, this.___max, majorDateMode));
                }
            }
            else
            {
                // With an explicit major unit and no mode, the unit is read as a count of
                // actual-mode units.
                if (majorDateMode == null)
                {
                    majorDateMode = this._getActualDateMode();
                }

                // If the mode is below the actual mode, the explicit unit is discarded and a unit
                // is computed from the span instead.
                if (majorDateMode < this._getActualDateMode())
                {
                    majorDateMode = this._getActualDateMode();
                    this._setActualMajorUnit(this.___calculateMajorUnit(this.___min, this.___max, majorDateMode));
                }
                else
                {
                    // The explicit unit is rounded to a whole count of the mode, e.g. 2.4 with Day
                    // gives 2 days, or 172,800,000 ms.
                    this._setActualMajorUnit(this.___calculateTickUnit(Math.round(this._getMajorUnit()), majorDateMode));
                }
            }

            DateMode? minorDateMode = this._getMinorDateMode();

            // An automatic minor unit is half the major unit, in the major date mode.
            if (Functions.isNaN(this._getMinorUnit()))
            {
                var minorTickResult = this.___calculateMinorTick(this._getActualMajorUnit(), majorDateMode);
                this._setActualMinorUnit((double)minorTickResult[0]);
                minorDateMode = (DateMode?)minorTickResult[1];
            }
            else
            {
                if (minorDateMode == null)
                {
                    minorDateMode = this._getActualDateMode();
                }
                // An explicit minor unit is a rounded count of the minor mode, which falls back to
                // the actual mode.
                this._setActualMinorUnit(this.___calculateTickUnit(Math.round(this._getMinorUnit()), minorDateMode));
            }

            // The policy gets 1000 as its last argument. A null result triggers a retry with an
            // automatically chosen major unit and mode, without that argument.
            List<double> axisMajorTickValues = this.___calculateTicks(this.___min, this.___max, this._getActualMajorUnit(), majorDateMode, 1000);
            if (axisMajorTickValues == null)
            {
                var majorTickResult = this.___calculateMajorTick(this.___min, this.___max);
                this._setActualMajorUnit((double)majorTickResult[0]);
                majorDateMode = (DateMode?)majorTickResult[1];
                axisMajorTickValues = this.___calculateTicks(this.___min, this.___max, this._getActualMajorUnit(), majorDateMode);
            }
            // The major tick list is replaced only when its contents differ from the stored one.
            if (!_Util.numberArrayEquals(axisMajorTickValues, this._getMajorTicks()))
            {
                this._setMajorTicks(axisMajorTickValues);
            }

            // The minor attempt passes 2000. On null, the minor unit is re-derived from the
            // current major unit and the call is retried without that argument.
            List<double> axisMinorTickValues = this.___calculateTicks(this.___min, this.___max, this._getActualMinorUnit(), minorDateMode, 2000);
            if (axisMinorTickValues == null)
            {
                var minorTickResult = this.___calculateMinorTick(this._getActualMajorUnit(), majorDateMode);
                this._setActualMinorUnit((double)minorTickResult[0]);
                minorDateMode = (DateMode?)minorTickResult[1];
                axisMinorTickValues = this.___calculateTicks(this.___min, this.___max, this._getActualMinorUnit(), minorDateMode);
            }

            this._setMinorTicks(axisMinorTickValues);
            this._calculateValueRange();
        }

        /// <summary>
        /// Returns a two-element list of unit in ms and date mode; callers cast element 0 to double
        /// and element 1 to DateMode?.
        /// </summary>
        private List<object> ___calculateMajorTick(double min, double max)
        {
            double unit;
            DateMode? dateMode;

            if (this._getBaseDateMode() != null)
            {
                dateMode = this._getBaseDateMode();
                unit = this.___calculateMajorUnit(min, max, dateMode);
            }
            else
            {
                unit = this.___calculateMajorUnit(min, max, null);
                // Without a base mode, the granularity is inferred from the nice unit's length and
                // the start value. It is clamped so it never compares below the actual mode.
                dateMode = this.___recognizeDateModeByTimeSpan(unit, min);
                if (dateMode < this._getActualDateMode())
                {
                    dateMode = this._getActualDateMode();
                    unit = this.___calculateTickUnit(1, dateMode);
                }
            }
            var majorUnitModeModelArray = new List<object>
            {
                unit,
                dateMode
            };
            return majorUnitModeModelArray;
        }

        /// <summary>
        /// If the major unit is an even whole number of its mode's units, the minor unit is half
        /// that count. Example: 4 days gives 2 days, while 3 days gives 1.5 days in raw ms. The
        /// minor mode always equals the major mode.
        /// </summary>
        private List<object> ___calculateMinorTick(double majorUnit, DateMode? majorDateMode)
        {
            DateMode? dateMode = majorDateMode;
            double count = majorUnit / this.___calculateTickUnit(1, dateMode);
            double unit;

            if (_Utility._isInteger(count) && count % 2 == 0)
            {
                unit = this.___calculateTickUnit(count / 2, dateMode);
            }
            else
            {
                unit = majorUnit / 2;
            }
            var minorUnitModeModelArray = new List<object>
            {
                unit,
                dateMode
            };
            return minorUnitModeModelArray;
        }

        private double ___calculateMajorUnit(double min, double max, DateMode? scaleDateMode = null)
        {
            // With a mode, the span is measured in whole units and stretched when it exceeds 12 of
            // them. Example: a 40-day span in Day mode has count 40, ceil(40/12)=4, so the unit is
            // 4 days.
            if (scaleDateMode != null)
            {
                // Milliseconds become 100-ns ticks (×0.001 to seconds, ×10,000,000 per second);
                // Ticks / 10000 converts back to ms.
                var timeSpan = new _TimeSpan(0.001 * (max - min) * 10000000);
                double unit = this.___calculateTickUnit(1, scaleDateMode);
                double count = timeSpan.Ticks / 10000d / unit;
                if (count > MaxTickNumber)
                {
                    return this.___calculateTickUnit(Math.ceil(count / MaxTickNumber), scaleDateMode);
                }
                return unit;
            }

            // Without a mode, the span is divided by the tick number capped at 12. The result is
            // rounded by _TimeHelper.NiceTimeSpan, using the major date mode, and converted back
            // to ms.
            double tickNumber = this._getTickNumber().Value;
            if (tickNumber > MaxTickNumber)
            {
                tickNumber = MaxTickNumber;
            }
            return _TimeHelper.NiceTimeSpan(new _TimeSpan(0.001 * (max - min) / tickNumber * 10000000), this._getMajorDateMode()).TotalSeconds * 1000;
        }

        /// <summary>
        /// The thresholds run from coarsest to finest. A 28–29 day step counts as Month only when
        /// _DateUtility._isMonthLastDay holds for the start date. Hour, Minute and Second need
        /// strictly more than their unit, so exactly 3600 seconds yields Minute.
        /// </summary>
        private DateMode ___recognizeDateModeByTimeSpan(double timeSpan, double start)
        {
            var date = new Date(start);
            var time = new _TimeSpan(0.001 * timeSpan * 10000000);

            if (time.TotalDays >= 365)
            {
                return DateMode.Year;
            }
            bool isMonth;
            if (time.TotalDays >= 30)
            {
                isMonth = true;
            }
            else if (time.TotalDays >= 28)
            {
                isMonth = _DateUtility._isMonthLastDay(date);
            }
            else
            {
                isMonth = false;
            }
            if (isMonth)
            {
                return DateMode.Month;
            }
            if (time.TotalDays >= 7)
            {
                return DateMode.Week;
            }
            if (time.TotalDays >= 1)
            {
                return DateMode.Day;
            }
            if (time.TotalSeconds > 3600)
            {
                return DateMode.Hour;
            }
            if (time.TotalSeconds > 60)
            {
                return DateMode.Minute;
            }
            if (time.TotalSeconds > 1)
            {
                return DateMode.Second;
            }
            return DateMode.MilliSecond;
        }

        /// <summary>
        /// Uses fixed lengths, with a month as 30 days and a year as 365 days. MilliSecond or null
        /// return the count unchanged as ms; e.g. 3 with Week gives 1,814,400,000 ms.
        /// </summary>
        private double ___calculateTickUnit(double unit, DateMode? scaleDateMode)
        {
            switch (scaleDateMode)
            {
                case DateMode.Hour:
                    return unit * 3600 * 1000;
                case DateMode.Day:
                    return unit * 24 * 3600 * 1000;
                case DateMode.Week:
                    return unit * 7 * 24 * 3600 * 1000;
                case DateMode.Second:
                    return unit * 1000;
                case DateMode.Minute:
                    return unit * 60 * 1000;
                case DateMode.Month:
                    return unit * 30 * 24 * 3600 * 1000;
                case DateMode.Year:
                    return unit * 365 * 24 * 3600 * 1000;
            }
            return unit;
        }

        /// <summary>
        /// Arguments are passed through to the policy. A null result is treated by _calculate as a
        /// failed attempt, and _calculate supplies 1000 or 2000 as the last argument on first
        /// tries.
        /// </summary>
        private List<double> ___calculateTicks(double a, double b, double c, DateMode? d, double? e = null)
        {
            return this._policy.calculateTicks(a, b, c, d, e);
        }
    }
}
