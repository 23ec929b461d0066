/*
 * Maps domain values onto a screen range while reserving padding at each end. Subclasses finish
 * the calculation by implementing _calculateDomainByOrigin. _calculate sets rangeStart and
 * rangeEnd from the range and the reversed flag, then sets ___min and ___max from the domain, then
 * runs the subclass hook. value takes the bounds of ___valueRange and interpolates linearly
 * between _start and _end. Those two methods pull the range ends inward by the range padding, less
 * what the domain padding already takes up.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _PaddingAxisScale : _AxisScale, IPaddingAxisScale
    {
        /// <summary>
        /// Holds two entries, start then end, which default to zero; the setters throw AssertError
        /// for any other count.
        /// </summary>
        private List<double> domainPadding;

        private List<double> rangePadding;

        /// <summary>
        /// Stays NaN until _calculateRange sees a two-element range; rangeStart exceeds rangeEnd
        /// when the range runs downward.
        /// </summary>
        private double rangeStart;

        private double rangeEnd;

        protected double ___min;

        protected double ___max;

        protected IDataDomain ___valueRange;
        
        protected abstract void _calculateDomainByOrigin();

        public _PaddingAxisScale(ITickValueModelBuilder majorTickValueModelBuilder) : base(majorTickValueModelBuilder)
        {
            this.domainPadding = new List<double>(new double[]{ 0, 0});
            this.rangePadding = new List<double>(new double[]{ 0, 0});
            this.rangeStart = double.NaN;
            this.rangeEnd = double.NaN;
            this.___min = double.NaN;
            this.___max = double.NaN;
            this.___valueRange = new _DataDomain(double.NaN, double.NaN);
        }

        public List<double> _getDomainPadding()
        {
            return this.domainPadding.slice();
        }

        public void _setDomainPadding(List<double> value)
        {
            if (value.Count == 2)
            {
                this.domainPadding = value;
                this._onDomainPaddingChanged();
            }
            else
            {
                throw new AssertError(ErrorCode.InvalidArgument, value);
            }
        }

        public List<double> _getRangePadding()
        {
            return this.rangePadding.slice();
        }

        public void _setRangePadding(List<double> value)
        {
            if (value.Count == 2)
            {
                this.rangePadding = value;
                this._onRangePaddingChanged();
            }
            else
            {
                throw new AssertError(ErrorCode.InvalidArgument, value);
            }
        }

        protected void _onDomainPaddingChanged()
        {
            this._dirty();
        }

        protected void _onRangePaddingChanged()
        {
            this._dirty();
        }

        protected override double _min()
        {
            return this.___min;
        }

        protected override double _max()
        {
            return this.___max;
        }

        /// <summary>
        /// Domain padding widens the nice bounds: ___min 0 and ___max 50 with padding [5, 5] give
        /// -5 and 55.
        /// </summary>
        protected override double _niceMin()
        {
            return this.___min - this.domainPadding.get(0);
        }

        protected override double _niceMax()
        {
            return this.___max + this.domainPadding.get(1);
        }

        public override void _internalSetRange(List<double> value)
        {
            // Re-derives rangeStart and rangeEnd at once, so _start and _end use the new range
            // without waiting for _calculate.
            base._internalSetRange(value);
            this._calculateRange();
        }

        protected override double _start()
        {
            // direction is +1 for an ascending range, so the start always moves toward rangeEnd.
            var direction = default(double);
            if (this.rangeStart > this.rangeEnd)
            {
                direction = -1;
            }
            else
            {
                direction = 1;
            }

            var rDelta = Math.abs(this.rangeStart - this.rangeEnd);
            var rStart = this.rangePadding.get(0);
            var rEnd = this.rangePadding.get(1);
            var dStart = this.domainPadding.get(0);
            var rTotal = rStart + rEnd;
            // When the padding exceeds the whole span, it is shared out in proportion: range
            // 0..100 with padding [80, 40] gives a start of 80/120*100 ≈ 66.7.
            if (rTotal > 0 && rTotal > rDelta)
            {
                var ratio = rStart / rTotal;
                return this.rangeStart + direction * ratio * rDelta;
            }

            // Without domain padding the start padding is used as is: range 0..100 with [10, 10]
            // gives 10.
            if (dStart == 0)
            {
                return this.rangeStart + direction * rStart;
            }

            var dBlank = this.___max - this.___min;
            // Subtracts the pixels the domain padding already covers. With ___min 0, ___max 50,
            // dStart 5, range 0..100 and padding [10, 10], dd = 10 − 80*5/50 = 2, so the start is
            // 2.
            var dd = rStart - (rDelta - rTotal) * dStart / dBlank;
            // A non-positive or NaN dd leaves the start at rangeStart itself.
            if (!(dd > 0))
            {
                return this.rangeStart;
            }

            return this.rangeStart + direction * dd;
        }

        protected override double _end()
        {
            // Mirrors _start with the end paddings: direction points back toward rangeStart, so
            // the end moves inward.
            var direction = default(double);
            if (this.rangeStart > this.rangeEnd)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }

            var rDelta = Math.abs(this.rangeStart - this.rangeEnd);
            var rStart = this.rangePadding.get(0);
            var rEnd = this.rangePadding.get(1);
            var dEnd = this.domainPadding.get(1);
            var rTotal = rStart + rEnd;
            if (rTotal > 0 && rTotal > rDelta)
            {
                var ratio = rEnd / rTotal;
                return this.rangeEnd + direction * ratio * rDelta;
            }

            if (dEnd == 0)
            {
                return this.rangeEnd + direction * rEnd;
            }

            var dBlank = this.___max - this.___min;
            var dd = rEnd - (rDelta - rTotal) * dEnd / dBlank;
            if (!(dd > 0))
            {
                return this.rangeEnd;
            }

            return this.rangeEnd + direction * dd;
        }

        public override IDataDomain _valueRange()
        {
            // Calls _refresh before returning ___valueRange; this class never reassigns
            // ___valueRange after the constructor.
            this._refresh();
            return this.___valueRange;
        }

        public override double? value(double? domainValue)
        {
            if (domainValue.HasValue && !Functions.isNaN(domainValue))
            {
                this._refresh();
                var dv = (double) domainValue.Value;
                var valueRange = this.___valueRange;
                // Reads .Value on both bounds, so ___valueRange must hold non-null min and max;
                // the initial NaN bounds make every result NaN.
                var dMax = (double) valueRange._max.Value;
                var dMin = (double) valueRange._min.Value;
                var rStart = this._start();
                var rEnd = this._end();
                // A zero-width domain maps every value to the midpoint of the padded range.
                if (dMax == dMin)
                {
                    return (rEnd - rStart) / 2 + rStart;
                }

                // Example: bounds 0..50, padded range 10..90 and value 25 give 80/50*25 + 10 = 50.
                return (rEnd - rStart) / (dMax - dMin) * (dv - dMin) + rStart;
            }

            return default(double?);
        }

        protected override void _calculate()
        {
            // Range comes first, then domain, so the subclass hook can rely on rangeStart,
            // rangeEnd, ___min and ___max being set.
            this._calculateRange();
            this._calculateDomain();
            this._calculateDomainByOrigin();
        }

        protected void _calculateRange()
        {
            var range = this._getRange();
            // Any count other than two leaves rangeStart and rangeEnd at their previous values,
            // which start as NaN.
            if (range.Count != 2)
            {
                return;
            }

            if (this._getReversed())
            {
                this.rangeStart = range.get(1);
                this.rangeEnd = range.get(0);
            }
            else
            {
                this.rangeStart = range.get(0);
                this.rangeEnd = range.get(1);
            }
        }

        protected virtual void _calculateDomain()
        {
            var domain = this._getDomain();
            var min = domain.get(0);
            var max = domain.get(1);
            // Both null or both NaN fall back to 0..0; a single null bound copies the other, so
            // [null, 7] becomes 7..7.
            if (!min.HasValue && !max.HasValue)
            {
                max = new double?(0);
                min = max;
            }
            else if (Functions.isNaN(min) && Functions.isNaN(max))
            {
                max = new double?(0);
                min = max;
            }
            else if (!min.HasValue)
            {
                min = max;
            }
            else if (!max.HasValue)
            {
                max = min;
            }

            ___min = (double) min.Value;
            ___max = (double) max.Value;
        }
    }
}
