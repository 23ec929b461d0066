/*
 * A linear value scale for a chart axis that works out the data domain, picks major and minor tick
 * spacing, rounds the ends outward to nice values and builds the tick lists, handing the numeric
 * rules to an injected policy. _calculateDomain first widens a zero-width domain and otherwise
 * lets the policy adjust min and max. _calculate then derives the units from the range, stores the
 * nice bounds, rebuilds the ticks and sets the value range from _niceMin and _niceMax, which read
 * those stored bounds. A user-set unit is replaced by a computed one when it would give too many
 * ticks.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using TsMath = GrapeCity.DataVisualization.TypeScript.Math;

    public class _LinearAxisScale : _PaddingAxisScale, ILinearAxisScale, IAxisScale
    {
        private const double ttw = 10d;

        /// <summary>
        /// Requested count of major ticks; it starts at ttw, and the setter rejects null and
        /// non-positive values.
        /// </summary>
        private double? _tickNumber;

        /// <summary>
        /// Outward-rounded bounds that _calculate stores from the raw min and max and the actual
        /// major unit.
        /// </summary>
        private double _niceMinValue;

        private double _niceMaxValue;

        protected readonly ILinearAxisScalePolicy _policy;

        public _LinearAxisScale(ILinearAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder) : base(majorTickValueModelBuilder)
        {
            this._tickNumber = ttw;
            this._policy = policy;
        }

        public override GrapeCity.DataVisualization.Options.ValueScaleType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ValueScaleType.Linear;
            }
        }

        public override double? _getTickNumber()
        {
            return this._tickNumber;
        }

        public override void _setTickNumber(double? value)
        {
            // Setting the current value again neither validates nor marks the scale dirty.
            if (this._tickNumber != value)
            {
                if (value == null || value <= 0)
                {
                    throw new OptionError(ErrorCode.PositiveNumberExpected);
                }

                this._tickNumber = value;

                this._dirty();
            }
        }

        protected override void _calculateDomain()
        {
            base._calculateDomain();
            // Policy rounding is skipped only when min and max were both zero and have already
            // been widened to [-0.5, 0.5].
            if (!this._fixSameMinMax())
            {
                this._calculateMinMax();
            }
        }

        //处理max==min的情况
        protected virtual bool _fixSameMinMax()
        {
            // Example: min = max = 5 gives [0, 5] and min = max = -3 gives [-3, 0]; both return
            // false, so the policy still adjusts them.
            if (this.___min == this.___max)
            {
                if (this.___min < 0)
                    this.___max = 0;
                else if (this.___max > 0)
                    this.___min = 0;
                else
                {
                    this.___min -= 0.5;
                    this.___max += 0.5;
                    return true;
                }
            }
            return false;
        }

        protected virtual void _calculateMinMax()
        {
            IDataDomain r = this._policy.calculateMinMax(this.___min, this.___max);
            this.___min = r._min.Value;
            this.___max = r._max.Value;
        }

        protected override void _calculateDomainByOrigin()
        {
            IDataDomain r = this._policy.adjustMinMaxByOrigin(this.___min, this.___max, this._getOrigin());
            this.___min = r._min.Value;
            this.___max = r._max.Value;
        }

        protected void _calculateValueRange()
        {
            // Built from the nice bounds rather than the raw min and max.
            this.___valueRange = this._policy.calculateValueRange(this._niceMin(), this._niceMax());
        }

        protected override double _niceMin()
        {
            // If the first domain entry is missing or NaN, the stored nice min is used; otherwise
            // the smaller of the base value and the stored one wins, so the axis starts at or
            // below both.
            double? n = ArrayExtension.get<double?>(this._getDomain(), 0);
            double niceMin = base._niceMin();
            if (n == null || Functions.isNaN(n))
                return this._niceMinValue;
            if (niceMin < this._niceMinValue)
                return niceMin;
            return this._niceMinValue;
        }

        protected override double _niceMax()
        {
            // Mirror of _niceMin: the larger candidate wins, unless the second domain entry is
            // missing or NaN.
            double? n = ArrayExtension.get<double?>(this._getDomain(), 1);
            double niceMax = base._niceMax();
            if (n == null || Functions.isNaN(n))
                return this._niceMaxValue;
            if (niceMax > this._niceMaxValue)
                return niceMax;
            return this._niceMaxValue;
        }

        protected override void _calculate()
        {
            base._calculate();

            double min = this.___min;
            double max = this.___max;
            double range = max - min;

            // Example: range 100 with a major unit of 0.05 gives ceil(2000) + 1 = 2001 ticks,
            // above 1000, so the unit is computed from the tick number instead.
            bool calculateMajorUnit = Functions.isNaN(this._getMajorUnit());
            if (!calculateMajorUnit && this._toFix10(range, this._getMajorUnit()) > 1000)
            {
                calculateMajorUnit = true;
            }

            if (calculateMajorUnit)
            {
                double unit = this._calculateMajorUnit(range, this._tickNumber.Value);
                this._setActualMajorUnit(unit);
            }
            else
            {
                // With a user unit, the tick number becomes the implied count; range 100 and unit
                // 20 give 6.
                this._setTickNumber(this._toFix10(range, this._getMajorUnit()));
                this._setActualMajorUnit(this._getMajorUnit());
            }

            // A zero unit becomes NaN, so the default minor unit, half the major one, is NaN as
            // well.
            if (this._getActualMajorUnit() == 0)
            {
                this._setActualMajorUnit(double.NaN);
            }

            bool calculateMinorUnit = Functions.isNaN(this._getMinorUnit());
            // Minor units are allowed up to 2000 ticks before being replaced.
            if (!calculateMinorUnit && this._toFix10(range, this._getMinorUnit()) > 2000)
            {
                calculateMinorUnit = true;
            }

            if (calculateMinorUnit)
            {
                // Example: an actual major unit of 20 gives a minor unit of 10.
                this._setActualMinorUnit(this._getActualMajorUnit() * 0.5);
            }
            else
            {
                this._setActualMinorUnit(this._getMinorUnit());
            }

            this._niceMaxValue = this._createNiceMaxValue(max, this._getActualMajorUnit());
            this._niceMinValue = this._createNiceMinValue(min, this._getActualMajorUnit());
            double unit1 = this.pow(range);
            List<double> ticks = this._createTicks(this._niceMinValue, this._niceMaxValue, this._getActualMajorUnit(), unit1);
            // Major ticks are replaced only when their contents differ from the current list.
            if (!_Util.numberArrayEquals(ticks, this._getMajorTicks()))
            {
                this._setMajorTicks(ticks);
            }

            this._setMinorTicks(
                this._createTicks(this._niceMinValue, this._niceMaxValue, this._getActualMinorUnit(), unit1));
            this._calculateValueRange();
        }

        private double _toFix10(double range, double unit)
        {
            // Units needed to span the range plus one for the closing tick: range 95 and unit 20
            // give ceil(4.75) + 1 = 6.
            double n = TsMath.ceil(range / unit) + 1;
            return n;
        }

        protected virtual double _calculateMajorUnit(double actualRange, double tickNumber)
        {
            return this._policy.calculateMajorUnit(actualRange, tickNumber);
        }

        protected virtual double _createNiceMinValue(double minValue, double unit)
        {
            return this._policy.calculateNiceMin(minValue, unit);
        }

        protected virtual double _createNiceMaxValue(double maxValue, double unit)
        {
            return this._policy.calculateNiceMax(maxValue, unit);
        }

        protected virtual List<double> _createTicks(double? min, double? max, double unit, double precision)
        {
            // An empty list is returned when either bound or either domain entry is missing or
            // NaN.
            List<double> t = new List<double>();

            if (min == null || Functions.isNaN(min))
                return t;

            if (max == null || Functions.isNaN(max))
                return t;

            List<double?> domain = this._getDomain();
            double? d0 = ArrayExtension.get<double?>(domain, 0);
            if (d0 == null)
                return t;

            double? d1 = ArrayExtension.get<double?>(domain, 1);
            if (d1 == null)
                return t;

            if (Functions.isNaN(ArrayExtension.get<double?>(domain, 0)) || Functions.isNaN(ArrayExtension.get<double?>(domain, 1)))
                return t;

            t = this._policy.calculateTicks(min, max, unit, precision);
            return t;
        }

        private double pow(double a)
        {
            // A non-positive or NaN range gives 0.
            if (a <= 0 || Functions.isNaN(a))
                return 0;

            // Ranges of 1 or more are clamped to 1, so flog is floor(0) - 1 = -1 and the power is
            // 0.1. For range 0.05, log10 is about -1.30, so flog is -3 and the power is 0.001.
            if (a >= 1)
                a = 1;

            double flog = TsMath.floor(TsMath.log(a) / TsMath.LN10) - 1;
            return TsMath.a(TsMath.pow(10d, flog), 1e-10);
        }
    }
}
