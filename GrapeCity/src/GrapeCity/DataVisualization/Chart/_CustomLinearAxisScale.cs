/*
 * Extends the linear axis scale so that a configured minimum and maximum, and the use-actual
 * flags, take precedence over the base scale's nice-number rounding. _fixSameMinMax stores in
 * changeMinMax whether the base scale had to alter the range, and it applies the configured bounds
 * when it did. _calculateMajorUnit, _createNiceMinValue and _createNiceMaxValue read that flag, so
 * their results depend on _fixSameMinMax having run first. Range calculation and tick generation
 * are delegated to the policy passed to the constructor.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomLinearAxisScale : _LinearAxisScale
    {
        /// <summary>
        /// A configured bound of null leaves that side of the range to the base scale and the
        /// policy.
        /// </summary>
        private readonly double? minValue;
        private readonly double? maxValue;
        private readonly bool useActualMin;
        private readonly bool useActualMax;
        /// <summary>
        /// Only _fixSameMinMax sets this flag, and it stays false until that method runs.
        /// </summary>
        private bool changeMinMax = false;

        public _CustomLinearAxisScale(
            double? minValue, double? maxValue, bool useActualMin, bool useActualMax, ILinearAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder
        ) : base(policy, majorTickValueModelBuilder)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.useActualMin = useActualMin;
            this.useActualMax = useActualMax;
        }


        protected override bool _fixSameMinMax()
        {
            // When the base reports a change, each configured bound that is set replaces the value
            // the base chose.
            this.changeMinMax = base._fixSameMinMax();
            if (!this.changeMinMax)
            {
                return this.changeMinMax;
            } else
            {
                if (this.minValue != null)
                {
                    this.___min = (double)this.minValue;
                }
                if (this.maxValue != null)
                {
                    this.___max = (double)this.maxValue;
                }
            }
            return this.changeMinMax;
        }

        protected override double _calculateMajorUnit(double actualRange, double tickNumber)
        {
            if (!this.changeMinMax)
            {
                return base._calculateMajorUnit(actualRange, tickNumber);
            }
            else
            {
                // Rounds tickNumber down to 1, 2 or 5 times a power of ten. For example, 37
                // becomes 3 with unitDigit 1, which gives 2 * 10 = 20. Values below 1 pass through
                // unchanged.
                double unitDigit = 0;
                while (tickNumber >= 10)
                {
                    unitDigit++;
                    tickNumber = Math.floor(tickNumber / 10);
                }

                if (tickNumber >= 5)
                {
                    tickNumber = 5 * Math.pow(10, unitDigit);
                } else if(tickNumber >= 2)
                {
                    tickNumber = 2 * Math.pow(10, unitDigit);
                } else if(tickNumber >= 1)
                {
                    tickNumber = 1 * Math.pow(10, unitDigit);
                }

                return base._calculateMajorUnit(actualRange, tickNumber);
            }

        }

        protected override double _createNiceMinValue(double minValue, double unit)
        {
            double min = minValue;
            // A configured minimum, or one marked as actual, is never rounded. Otherwise rounding
            // happens only when _fixSameMinMax made no change.
            if (this.minValue != null || this.useActualMin)
            {
                return min;
            }
            if (!this.changeMinMax)
            {
                return base._createNiceMinValue(minValue, unit);
            }
            return min;
        }

        protected override double _createNiceMaxValue(double maxValue, double unit)
        {
            double max = maxValue;
            if (this.maxValue != null || this.useActualMax)
            {
                return max;
            }
            // Rounding also applies after a change if a major unit is already known. The maximum
            // is left unrounded only when changeMinMax is true and the major unit is NaN.
            if (!Functions.isNaN(_getMajorUnit()) || !this.changeMinMax)
            {
                return base._createNiceMaxValue(maxValue, unit);
            }
            return max;
        }

        protected override void _calculateMinMax()
        {
            IDataDomain calculateMinMaxResult = _policy.calculateCustomMinMax(this.___min, this.___max, this.minValue, this.maxValue, this.useActualMin, this.useActualMax);
            this.___min = (double)calculateMinMaxResult._min;
            this.___max = (double)calculateMinMaxResult._max;
        }
        protected override List<double> _createTicks(double? min, double? max, double unit, double precision)
        {
            // A missing or NaN bound on either side yields an empty tick list, and the policy is
            // not called.
            if(min == null || Functions.isNaN(min) || max == null || Functions.isNaN(max))
            {
                return new List<double>();
            } else
            {
                return _policy.calculateTicks(min, max, unit, precision);
            }
        }
    }
}
