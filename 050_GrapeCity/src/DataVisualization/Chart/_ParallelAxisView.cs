/*
 * Axis view for one dimension of a parallel plot, built on a linear scale whose domain is set by
 * _initScale. The domain comes from the dimension's linear range, or from explicit min and max
 * values in the axis option. It is then widened downward by a quarter of the range and starts at
 * zero whenever the widened minimum is not positive. Tick labels use the option format, or else
 * the format of the category value's data field definition.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelAxisView : _AxisView, IParallelAxisView1
    {
        private readonly string styleClassName = "gcdv-axis-y";
        /// <summary>
        /// Fraction of the max-minus-min range subtracted from the minimum before the domain is
        /// set.
        /// </summary>
        private const double domainRateOfChangeFromBase = 0.25;
        private readonly IParallelCategoryValueModel _categoryValue;
        private readonly IDimension _dimension;

        public IParallelCategoryValueModel _getCategoryValue()
        {
            return this._categoryValue;
        }

        public IParallelPlotView _parallelPlotView()
        {
            return this._ownerView as IParallelPlotView;
        }

        public override string _format()
        {
            var format = this._option().format == null ? null : this._option().format.value;
            // Falls back to the data field's format only when the option has no format value.
            return format == null
                ? this._categoryValue._getDataFieldDefinition()._format
                : format;
        }

        protected override string _styleClassName()
        {
            return this.styleClassName;
        }

        public _ParallelAxisView(IParallelPlotView plotView, IAxisOption option, IParallelCategoryValueModel categoryValue, IDimension dimension) : base(plotView, option, new _LinearAxisScale(new _BaseLinearAxisScalePolicy(), null))
        {
            this._categoryValue = categoryValue;
            this._dimension = dimension;
        }

        public virtual IPoint _toLocation(DataValueType value)
        {
            // Returns null by default, so callers get no location unless a subclass overrides it.
            return null;
        }

        public virtual void _initScale()
        {
            var scale = this._scale();
            var dimension = this._dimension;

            var min = default(double?);
            var max = default(double?);
            // Non-linear dimensions leave min and max null, so only option values, or zero, feed
            // the domain.
            if (dimension is ILinearDimension)
            {
                var linearDimension = dimension as ILinearDimension;

                min = linearDimension._min();
                max = linearDimension._max();
            }

            var minOption = this._option().min;
            // Only option values of type value replace the dimension's range.
            if (minOption != null && minOption.type == Type.value)
            {
                min = minOption.value;
            }

            var maxOption = this._option().max;
            if (maxOption != null && maxOption.type == Type.value)
            {
                max = maxOption.value;
            }

            // A missing bound counts as 0 in the widening arithmetic, but the list below still
            // uses max as it stands.
            var maxValue = max == null ? 0.0 : max.Value;
            var minValue = min == null ? 0.0 : min.Value;
            // For example, min 40 and max 60 give 40 - 20 * 0.25 = 35, while min 10 and max 50
            // give 10 - 40 * 0.25 = 0.
            var localMin = minValue - (maxValue - minValue) * (_ParallelAxisView.domainRateOfChangeFromBase);
            min = localMin;

            // A widened minimum of zero or less is clamped, so min 10 and max 50 yield the domain
            // [0, 50].
            var list = min > 0.0
                ? new List<double?>() { min, max }
                : new List<double?>() { 0, max };

            scale._setDomain(list);
        }

        public IDimension _getDimension()
        {
            return this._dimension;
        }
    }
}
