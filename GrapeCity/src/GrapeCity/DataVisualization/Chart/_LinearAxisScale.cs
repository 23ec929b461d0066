/*
 * Computes a linear value axis: the domain, the nice bounds, the major and minor units and the
 * tick lists. `_calculateDomain` widens or adjusts the raw min/max, and `_calculate` derives both
 * units from either a user unit or the tick count. It then rounds the bounds out to the major unit
 * and builds ticks between them. Most of the arithmetic comes from the injected
 * `ILinearAxisScalePolicy`. `_calculate` also stores `_niceMinValue`/`_niceMaxValue`, which
 * `_niceMin`/`_niceMax` read later.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Calculate scale of linear axis.
    /// </summary>
    public class _LinearAxisScale : _PaddingAxisScale, ILinearAxisScale
    {
        private const double defaultTickNumber = 10;

        /// <summary>
        /// Requested tick count; `_calculate` replaces it when a usable user major unit fixes the
        /// count instead.
        /// </summary>
        private double? _tickNumber = defaultTickNumber;
        /// <summary>
        /// Bounds after rounding out to the actual major unit, written by `_calculate` before
        /// `_calculateValueRange` reads them through `_niceMin`/`_niceMax`.
        /// </summary>
        private double _niceMinValue;
        private double _niceMaxValue;
        protected readonly ILinearAxisScalePolicy _policy;

        public _LinearAxisScale(ILinearAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder)
            : base(majorTickValueModelBuilder)
        {
            this._policy = policy;
        }
        public override ValueScaleType type
        {
            get { return ValueScaleType.Linear; }
        }

        public override double? _getTickNumber()
        {
            return this._tickNumber;
        }

        public override void _setTickNumber(double? value)
        {
            // An unchanged value is accepted without validation and leaves the scale clean; only a
            // real change is checked and marks it dirty.
            if (value != this._tickNumber)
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

            // The policy adjustment is skipped only when `_fixSameMinMax` has already produced a
            // usable -0.5..0.5 span.
            if (!this._fixSameMinMax())
            {
                this._calculateMinMax();
            }
        }

        /// <summary>
        /// Handles a zero-width domain. For min = max = 5, min becomes 0 and the policy still runs
        /// on 0..5. For -3, max becomes 0. Only for 0 is the span widened to -0.5..0.5, returning
        /// true. Unequal or NaN bounds return false untouched.
        /// </summary>
        protected virtual bool _fixSameMinMax()
        {
            if (this.___min == this.___max)
            {
                if (this.___min < 0)
                {
                    this.___max = 0;
                    return false;
                }
                if (this.___max > 0)
                {
                    this.___min = 0;
                    return false;
                }
                this.___min -= 0.5;
                this.___max += 0.5;
                return true;
            }
            return false;
        }

        protected virtual void _calculateMinMax()
        {
            var adjustedMinMax = this._policy.calculateMinMax(this.___min, this.___max);
            this.___min = (double)adjustedMinMax._min;
            this.___max = (double)adjustedMinMax._max;
        }

        protected override void _calculateDomainByOrigin()
        {
            var origin = this._getOrigin();
            var originAdjustedMinMax = this._policy.adjustMinMaxByOrigin(this.___min, this.___max, origin);
            this.___min = (double)originAdjustedMinMax._min;
            this.___max = (double)originAdjustedMinMax._max;
        }

        protected void _calculateValueRange()
        {
            this.___valueRange = this._policy.calculateValueRange(this._niceMin(), this._niceMax());
        }

        /// <summary>
        /// With a valid first domain value, returns the lower of the base nice min and the stored
        /// one; otherwise the stored value.
        /// </summary>
        protected override double _niceMin()
        {
            var firstDomain = ArrayExtension.get(this._getDomain(), 0);
            var niceMin = base._niceMin();
            if (firstDomain != null && !Functions.isNaN(firstDomain))
                if (niceMin < this._niceMinValue)
                    return niceMin;

            return this._niceMinValue;
        }

        /// <summary>
        /// Mirror of `_niceMin`: with a valid second domain value, returns the higher of the two
        /// maxima.
        /// </summary>
        protected override double _niceMax()
        {
            var secondDomain = ArrayExtension.get(this._getDomain(), 1);
            var niceMax = base._niceMax();
            if (secondDomain != null && !Functions.isNaN(secondDomain))
                if (niceMax > this._niceMaxValue)
                    return niceMax;

            return this._niceMaxValue;
        }

        protected override void _calculate()
        {
            base._calculate();

            var min = this.___min;
            var max = this.___max;
            var actualRange = max - min;
            // A user major unit is discarded in favour of one computed from the tick count when it
            // is NaN or would need more than 1000 ticks.
            var hasNaNMajorUnit = Functions.isNaN(this._getMajorUnit());
            if (!hasNaNMajorUnit && this.___niceNum(actualRange, this._getMajorUnit()) > 1000)
            {
                hasNaNMajorUnit = true;
            }

            if (hasNaNMajorUnit)
            {
                var niceMajorUnit = this._calculateMajorUnit(actualRange, (double)this._tickNumber);
                this._setActualMajorUnit(niceMajorUnit);
            }
            else
            {
                // With a usable unit, the tick count follows from it: range 95 and unit 10 give
                // ceil(9.5)+1 = 11.
                this._setTickNumber(this.___niceNum(actualRange, this._getMajorUnit()));
                this._setActualMajorUnit(this._getMajorUnit());
            }

            // A zero unit would make tick generation meaningless, so it is turned into NaN.
            if (this._getActualMajorUnit() == 0)
            {
                this._setActualMajorUnit(double.NaN);
            }

            var hasNaNMinorUnit = Functions.isNaN(this._getMinorUnit());
            if (!hasNaNMinorUnit && this.___niceNum(actualRange, this._getMinorUnit()) > 2000)
            {
                hasNaNMinorUnit = true;
            }

            if (hasNaNMinorUnit)
            {
                // Without a usable minor unit (NaN or over 2000 ticks), minor ticks fall at half
                // the major unit.
                this._setActualMinorUnit(this._getActualMajorUnit() * 0.5);
            }
            else
            {
                this._setActualMinorUnit(this._getMinorUnit());
            }

            // The nice bounds must be set before the ticks and value range, which are built from
            // them.
            this._niceMaxValue = this._createNiceMaxValue(max, this._getActualMajorUnit());
            this._niceMinValue = this._createNiceMinValue(min, this._getActualMajorUnit());
            var precision = this.___getPrecision(actualRange);
            var ticks = this._createTicks(this._niceMinValue, this._niceMaxValue, this._getActualMajorUnit(), precision);
            // Major ticks are replaced only when their values differ, so an equal list is not
            // swapped for a new one.
            if (!_Util.numberArrayEquals(ticks, this._getMajorTicks()))
            {
                this._setMajorTicks(ticks);
            }

            this._setMinorTicks(this._createTicks(this._niceMinValue, this._niceMaxValue, this._getActualMinorUnit(), precision));

            this._calculateValueRange();
        }

        /// <summary>
        /// Number of tick positions covering range `a` at step `b`, counting both ends: the
        /// intervals rounded up, plus one.
        /// </summary>
        private double ___niceNum(double a, double b)
        {
            return Math.ceil(a / b) + 1;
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

        /// <summary>
        /// Returns an empty list unless both bounds and both domain ends are present and not NaN.
        /// </summary>
        protected virtual List<double> _createTicks(double? min, double? max, double unit, double precision)
        {
            var ticks = new List<double>();
            if (min.HasValue && !Functions.isNaN(min) && max.HasValue && !Functions.isNaN(max))
            {
                var domain = this._getDomain();
                var firstDomain = ArrayExtension.get(domain, 0);
                var secondDomain = ArrayExtension.get(domain, 1);
                if (firstDomain.HasValue && secondDomain.HasValue &&
                    !Functions.isNaN(firstDomain) && !Functions.isNaN(secondDomain))
                {
                    ticks = this._policy.calculateTicks(min, max, unit, precision);
                }
            }

            return ticks;
        }

        /// <summary>
        /// Tick precision from the range: 0 for a non-positive or NaN range, and otherwise at most
        /// 1e-10. A range of 1 or more is clamped to 1, giving 10^(0-1) = 0.1, then min(0.1, 1e-10)
        /// = 1e-10. A range of 1e-12 gives 10^(-13), which is returned as 1e-13.
        /// </summary>
        private double ___getPrecision(double a)
        {
            if (a <= 0)
            {
                return 0;
            }
            else if (Functions.isNaN(a))
            {
                return 0;
            }

            if (a >= 1)
            {
                a = 1;
            }

            var numberOfDecimal = Math.floor(Math.log(a) / Math.LN10) - 1;
            return Math.Min(Math.pow(10, numberOfDecimal), 10e-11);
        }
    }
}
