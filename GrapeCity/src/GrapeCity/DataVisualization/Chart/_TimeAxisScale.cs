/*
 * Runs a date axis scale over millisecond timestamps, snapping values to calendar boundaries
 * chosen by a date mode. Setting the base, major or minor date mode or the tick number calls
 * _dirty when the value changes. _calculate picks the actual date mode, which is the base mode or
 * Day, and runs the base calculation. It then works out major and minor units in milliseconds with
 * their modes and asks the policy for tick lists capped at 1000 and 2000. If the policy returns
 * null, it retries with automatically derived units and no cap.
 */
#pragma warning disable CS0219, CS0414
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;

    public class _TimeAxisScale : _PaddingAxisScale, ITimeAxisScale, GrapeCity.DataVisualization.Chart.IAxisScale
    {
        public override GrapeCity.DataVisualization.Options.ValueScaleType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ValueScaleType.Date;
            }
        }

        /// <summary>
        /// Starting tick count; _calculateUnit also caps any tick count at this same value of 12.
        /// </summary>
        private const double DefaultTickNumber = 12;
        private DateMode? _baseDateMode = null;
        private DateMode? _majorDateMode = null;
        private DateMode? _minorDateMode = null;
        private double? _tickNumber = DefaultTickNumber;
        /// <summary>
        /// Mode used for snapping and unit sizes; only _calculate writes it, and changing it does
        /// not call _dirty.
        /// </summary>
        private DateMode? _actualDateMode = null;

        public DateMode? _getBaseDateMode()
        {
            return _baseDateMode;
        }

        public void _setBaseDateMode(DateMode? value)
        {
            if (_baseDateMode != value)
            {
                _baseDateMode = value;
                _onBaseDateModeChanged();
            }
        }

        public DateMode? _getMajorDateMode()
        {
            return _majorDateMode;
        }

        public void _setMajorDateMode(DateMode? value)
        {
            if (_majorDateMode != value)
            {
                _majorDateMode = value;
                _onMajorDateModeChanged();
            }
        }

        public DateMode? _getMinorDateMode()
        {
            return _minorDateMode;
        }

        public void _setMinorDateMode(DateMode? value)
        {
            if (_minorDateMode != value)
            {
                _minorDateMode = value;
                _onMinorDateModeChanged();
            }
        }

        protected readonly ITimeAxisScalePolicy _policy;

        public _TimeAxisScale(ITimeAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder) : base(majorTickValueModelBuilder)
        {
            _policy = policy;
        }

        protected void _onBaseDateModeChanged()
        {
            _dirty();
        }

        protected void _onMajorDateModeChanged()
        {
            _dirty();
        }

        protected void _onMinorDateModeChanged()
        {
            _dirty();
        }

        public override double? _getTickNumber()
        {
            return _tickNumber;
        }

        /// <summary>
        /// Equal values are ignored; null or non-positive values throw OptionError, so the tick
        /// number can never become null after construction.
        /// </summary>
        public override void _setTickNumber(double? value)
        {
            if (_tickNumber != value)
            {
                if (!value.HasValue)
                {
                    throw new OptionError(ErrorCode.PositiveNumberExpected, value);
                }

                if (value <= 0)
                {
                    throw new OptionError(ErrorCode.PositiveNumberExpected, value);
                }

                _tickNumber = value;

                _dirty();
            }
        }

        protected DateMode? _getActualDateMode()
        {
            return _actualDateMode;
        }

        protected void _setActualDateMode(DateMode? value)
        {
            if (_actualDateMode != value)
            {
                _actualDateMode = value;
            }
        }

        /// <summary>
        /// Truncates the value down to the start of its unit in the actual date mode.
        /// </summary>
        public override double _getActualValue(double value)
        {
            _refresh();
            return _getValueByDateMode(value, _getActualDateMode());
        }

        /// <summary>
        /// Length of one actual-mode unit in milliseconds; for example, Day gives 86,400,000.
        /// </summary>
        public double _getBaseValue()
        {
            _refresh();
            return _toMilliseconds(1, _getActualDateMode());
        }

        /// <summary>
        /// Rebuilds the date from its own field getters, dropping every smaller field; for example,
        /// 14:35:20 in Hour mode becomes 14:00:00 the same day. Week snaps only to midnight, like
        /// Day, and null or MilliSecond returns the input unchanged.
        /// </summary>
        protected double _getValueByDateMode(double value, DateMode? dateMode)
        {
            var date = (Date)(new Date(value));

            if (dateMode.HasValue)
            {
                switch (dateMode.Value)
                {
                    case DateMode.Hour: return new Date(date.getFullYear(), date.getMonth(), date.getDate(), date.getHours()).valueOf();

                    case DateMode.Day:
                    case DateMode.Week: return new Date(date.getFullYear(), date.getMonth(), date.getDate()).valueOf();

                    case DateMode.Second: return new Date(date.getFullYear(), date.getMonth(), date.getDate(), date.getHours(), date.getMinutes(), date.getSeconds()).valueOf();

                    case DateMode.Minute: return new Date(date.getFullYear(), date.getMonth(), date.getDate(), date.getHours(), date.getMinutes()).valueOf();

                    case DateMode.Month: return new Date(date.getFullYear(), date.getMonth(), 1).valueOf();

                    case DateMode.Year: return new Date(date.getFullYear(), 0, 1).valueOf();

                    case DateMode.MilliSecond:
                    default: return value;
                }
            }

            return value;
        }

        /// <summary>
        /// The base domain runs first, then the policy adjusts the min and max and the actual date
        /// mode snaps them.
        /// </summary>
        protected override void _calculateDomain()
        {
            base._calculateDomain();
            _calculateMinMax();
        }

        protected virtual void _calculateMinMax()
        {
            // Both ends are truncated downward, so the stored max can fall before the max the
            // policy returned.
            var minMax = _policy.calculateMinMax(___min, ___max);
            ___min = _getValueByDateMode((double)minMax._min, _getActualDateMode());
            ___max = _getValueByDateMode((double)minMax._max, _getActualDateMode());
        }

        /// <summary>
        /// Origin-adjusted bounds from the policy are stored without date snapping.
        /// </summary>
        protected override void _calculateDomainByOrigin()
        {
            var minMax = _policy.adjustMinMaxByOrigin(___min, ___max, _getOrigin());
            ___min = (double)minMax._min;
            ___max = (double)minMax._max;
        }

        protected void _calculateValueRange()
        {
            // Uses the nice min and max, so it must run after the ticks have been settled.
            ___valueRange = _policy.calculateValueRange(_niceMin(), _niceMax());
        }

        protected override void _calculate()
        {
            // With no base mode, Day is the default, so finer snapping needs an explicit base
            // mode.
            if (_getBaseDateMode().HasValue)
            {
                _setActualDateMode(_getBaseDateMode());
            }
            else
            {
                _setActualDateMode(DateMode.Day);
            }

            base._calculate();

            DateMode? dateMajorMode = _getMajorDateMode();

            // A NaN major unit means automatic sizing: the unit is derived fully when no major
            // mode is set, fixed at one actual-mode unit when the mode ranks below the actual
            // mode, and otherwise derived from the span in the given mode.
            if (Functions.isNaN(_getMajorUnit()))
            {
                if (!dateMajorMode.HasValue)
                {
                    var majorUnit = _calculateMajorUnit(___min, ___max);
                    _setActualMajorUnit((double)majorUnit[0]);
                    dateMajorMode = (DateMode?)majorUnit[1];
                }
                else if (dateMajorMode < _getActualDateMode())
                {
                    dateMajorMode = _getActualDateMode();
                    _setActualMajorUnit(_toMilliseconds(1, dateMajorMode));
                }
                else
                {
                    _setActualMajorUnit(_calculateUnit(___min, ___max, dateMajorMode));
                }
            }
            else
            {
                // An explicit major unit counts units of the major mode, or of the actual mode if
                // none is set; for example, 2.6 with Day rounds to 3 and gives 259,200,000 ms.
                if (!dateMajorMode.HasValue)
                {
                    dateMajorMode = _getActualDateMode();
                }

                // When the mode ranks below the actual mode, the user's count is dropped and the
                // unit comes from the span instead.
                if (dateMajorMode < _getActualDateMode())
                {
                    dateMajorMode = _getActualDateMode();
                    _setActualMajorUnit(_calculateUnit(___min, ___max, dateMajorMode));
                }
                else
                {
                    _setActualMajorUnit(_toMilliseconds(GrapeCity.DataVisualization.TypeScript.Math.round(_getMajorUnit()), dateMajorMode));
                }
            }

            DateMode? dateMinorMode = _getMinorDateMode();

            // An automatic minor unit is half the major unit and takes the major mode, replacing
            // any minor mode that was set.
            if (Functions.isNaN(_getMinorUnit()))
            {
                var section = _calculateMinorUnit(_getActualMajorUnit(), dateMajorMode);
                _setActualMinorUnit((double)section[0]);
                dateMinorMode = (DateMode?)section[1];
            }
            else
            {
                // An explicit minor unit without a minor mode counts actual-mode units and is
                // rounded like the major unit.
                if (!dateMinorMode.HasValue)
                {
                    dateMinorMode = _getActualDateMode();
                }

                _setActualMinorUnit(_toMilliseconds(GrapeCity.DataVisualization.TypeScript.Math.round(_getMinorUnit()), dateMinorMode));
            }

            // If the policy returns null for the capped request, the major unit and mode are
            // rederived automatically, ignoring user settings, and requested again with no cap.
            var majorTicks = _calculateTicks(___min, ___max, _getActualMajorUnit(), dateMajorMode, 1000);
            if (majorTicks == null)
            {
                var majorUnitOverTick = _calculateMajorUnit(___min, ___max);
                _setActualMajorUnit((double)majorUnitOverTick[0]);
                dateMajorMode = (DateMode?)majorUnitOverTick[1];
                majorTicks = _calculateTicks(___min, ___max, _getActualMajorUnit(), dateMajorMode, null);
            }

            // Major ticks are replaced only when their contents differ from the stored list.
            if (!_Util.numberArrayEquals(majorTicks, _getMajorTicks()))
            {
                _setMajorTicks(majorTicks);
            }

            // Minor ticks get a cap of 2000; the fallback halves the current major unit and asks
            // again with no cap.
            var minorTicks = _calculateTicks(___min, ___max, _getActualMinorUnit(), dateMinorMode, 2000);
            if (minorTicks == null)
            {
                var minorUnitOverTick = _calculateMinorUnit(_getActualMajorUnit(), dateMajorMode);
                _setActualMinorUnit((double)minorUnitOverTick[0]);
                dateMinorMode = (DateMode?)minorUnitOverTick[1];
                minorTicks = _calculateTicks(___min, ___max, _getActualMinorUnit(), dateMinorMode, null);
            }

            _setMinorTicks(minorTicks);
            _calculateValueRange();
        }

        // result : [act major[0] , date mode[1]]
        private List<object> _calculateMajorUnit(double min, double max)
        {
            // Returns the unit as element 0 and the mode as element 1. With a base mode, the unit
            // is sized in that mode. Otherwise a nice span is computed, and its mode is inferred
            // from that span and the min date.
            DateMode? dateMajorMode;
            double majorUnit;

            if (_getBaseDateMode().HasValue)
            {
                dateMajorMode = _getBaseDateMode();
                majorUnit = _calculateUnit(min, max, dateMajorMode);
            }
            else
            {
                majorUnit = _calculateUnit(min, max, null);
                dateMajorMode = _getDateMode(majorUnit, min);

                // A mode ranking below the actual mode is replaced by it, with a unit of one
                // actual-mode unit.
                if (dateMajorMode < _getActualDateMode())
                {
                    dateMajorMode = _getActualDateMode();
                    majorUnit = _toMilliseconds(1, dateMajorMode);
                }
            }

            return new List<object> { (object)majorUnit, (object)dateMajorMode };
        }

        //unit of minor from major
        private List<object> _calculateMinorUnit(double majorUnit, DateMode? dateMode)
        {
            double unit;
            // Major unit expressed in mode units; for example, a 4-day major unit in Day mode
            // gives 4, which is even, so the minor unit is 2 days. A 3-day major unit gives 1.5
            // days, which is 129,600,000 ms.
            double baseValue = majorUnit / _toMilliseconds(1, dateMode);

            if (_Utility._isInteger(baseValue) && baseValue % 2 == 0)
            {
                unit = _toMilliseconds(baseValue / 2, dateMode);
            }
            else
            {
                unit = majorUnit / 2;
            }

            return new List<object> { (object)unit, (object)dateMode };
        }

        private double _calculateUnit(double min, double max, DateMode? dateMode = null)
        {
            if (dateMode.HasValue)
            {
                // The millisecond span is scaled by 10,000 into the _TimeSpan and divided back out
                // of Ticks below, so baseValue is the span in mode units.
                _TimeSpan s = new _TimeSpan(0.001 * (max - min) * 10000000); //time period
                double unit = _toMilliseconds(1, dateMode);
                double baseValue = s.Ticks / 10000d / unit;

                // Keeps about 12 or fewer units; for example, a 30-day span in Day mode gives
                // ceil(2.5), which is 3 days, while a 10-day span stays at 1 day.
                if (baseValue > 12)
                {
                    return _toMilliseconds(GrapeCity.DataVisualization.TypeScript.Math.ceil(baseValue / 12), dateMode);
                }

                return unit;
            }

            // The cast is safe to rely on because the setter rejects null. Counts above 12 are
            // capped before the span is split.
            double tickNum = (double)_getTickNumber();
            if (tickNum > 12)
            {
                tickNum = 12;
            }

            // The per-tick span is rounded by _TimeHelper.NiceTimeSpan using the major date mode,
            // not the actual one, and is returned in milliseconds.
            return _TimeHelper.NiceTimeSpan(new _TimeSpan(0.001 * (max - min) / tickNum * 10000000), _getMajorDateMode()).TotalSeconds * 1000;
        }

        /// <summary>
        /// Classifies a span by size, with the time used only for the month check; 28 days counts
        /// as Month only when the time falls on the last day of a month.
        /// </summary>
        private DateMode _getDateMode(double span, double time)
        {
            var date = (Date)(new Date(time));
            _TimeSpan s = new _TimeSpan(0.001 * span * 10000000); //time period

            if (s.TotalDays >= 365)
            {
                return DateMode.Year;
            }
            else if (s.TotalDays >= 30 || (s.TotalDays >= 28 && _DateUtility._isMonthLastDay(date)))
            {
                return DateMode.Month;
            }
            else if (s.TotalDays >= 7)
            {
                return DateMode.Week;
            }
            else if (s.TotalDays >= 1)
            {
                return DateMode.Day;
            }
            else if (s.TotalSeconds > 3600)
            {
                return DateMode.Hour;
            }
            else if (s.TotalSeconds > 60)
            {
                return DateMode.Minute;
            }
            else if (s.TotalSeconds > 1)
            {
                return DateMode.Second;
            }
            else
            {
                return DateMode.MilliSecond;
            }
        }

        /// <summary>
        /// Uses fixed lengths of a 30-day month and a 365-day year, not calendar lengths; for
        /// example, 2 weeks is 1,209,600,000 ms. Null or MilliSecond returns the value unchanged.
        /// </summary>
        private double _toMilliseconds(double value, DateMode? dateMode)
        {
            switch (dateMode)
            {
                case DateMode.Year: return value * 365 * 24 * 3600 * 1000;

                case DateMode.Month: return value * 30 * 24 * 3600 * 1000;

                case DateMode.Week: return value * 7 * 24 * 3600 * 1000;

                case DateMode.Day: return value * 24 * 3600 * 1000;

                case DateMode.Hour: return value * 3600 * 1000;

                case DateMode.Minute: return value * 60 * 1000;

                case DateMode.Second: return value * 1000;

                default: return value;
            }
        }

        private List<double> _calculateTicks(double min, double max, double unit, DateMode? dateMode, double? maxCount = null)
        {
            // A null maxCount is passed to the policy as-is and means no cap; _calculate uses that
            // for its fallback requests.
            return _policy.calculateTicks(min, max, unit, dateMode, maxCount);
        }
    }
}
#pragma warning restore CS0219, CS0414
