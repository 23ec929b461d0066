/*
 * An axis for a parallel plot view that ties one category value model and one dimension to its own
 * linear scale. _initScale sets the scale's domain from the dimension's range, from numeric
 * min/max overrides in the option, and from padding added below the minimum. _format prefers the
 * option's format and otherwise uses the data field definition's format. Drawing is grouped under
 * the "gcdv-axis-y" style class.
 */
using System.Collections.Generic;
using ts=GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using SubChartCells=System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<GrapeCity.DataVisualization.Chart.IPlotView>>;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelAxisView : _AxisView, IParallelAxisView1
    {
        private readonly IParallelCategoryValueModel _categoryValue;
        /// <summary>
        /// Fraction of the max−min span that _initScale subtracts from the minimum.
        /// </summary>
        const double _Padding = 0.25;
        public IParallelCategoryValueModel _getCategoryValue()
        {
            return this._categoryValue;
        }
        string _styleClass = @"gcdv-axis-y";
        private readonly IDimension _dimension;
        public IParallelPlotView _parallelPlotView()
        {
            return this._ownerView as IParallelPlotView;
        }
        public override string _format()
        {
            // Falls back when either the format option or its value is null.
            if (this._option().format!=null && this._option().format.value!=null) {
                return this._option().format.value;
            }
            return this._categoryValue._getDataFieldDefinition()._format;
        }
        protected override string _styleClassName()
        {
            return this._styleClass;
        }
        public _ParallelAxisView(IParallelPlotView plotView,GrapeCity.DataVisualization.Options.IAxisOption option,IParallelCategoryValueModel categoryValue,IDimension dimension):
        base((IPlotView)plotView,(GrapeCity.DataVisualization.Options.IAxisOption)option,new _LinearAxisScale(new _BaseLinearAxisScalePolicy(),null))
        {
            this._categoryValue=(IParallelCategoryValueModel)categoryValue;
            this._dimension=(IDimension)dimension;
        }
        public virtual IPoint _toLocation(GrapeCity.DataVisualization.Options.DataValueType value)
        {
            // Returns null here; subclasses provide the mapping from a value to a point.
            return null;
        }
        public virtual void _initScale()
        {
            var scale=this._scale();
            var dimension=this._dimension;
            // If the dimension isn't linear and the option gives no numbers, these stay null and
            // are treated as 0 below.
            double? min=null;
            double? max=null;
            var linearDimension=dimension as ILinearDimension;
            if (linearDimension != null)
            {
                min=linearDimension._min();
                max=linearDimension._max();
            }
            var option_min=this._option().min;
            // Only Number-typed option values replace the dimension's bounds; other option types
            // are ignored.
            if (option_min!=null && option_min.type == ValueOptionType.Number)
            {
                min=(double?)option_min.value;
            }
            var option_max=this._option().max;
            if (option_max!=null && option_max.type == ValueOptionType.Number)
            {
                max=(double?)option_max.value;
            }
            var maxNumber=max??0;
            var minNumber=min??0;
            // Example: min 20, max 40 gives 20 − 20×0.25 = 15; min 2, max 42 gives 2 − 40×0.25 =
            // −8.
            min=minNumber-(maxNumber-minNumber)*_ParallelAxisView._Padding;
            var padMin=min;
            var padMinNum=padMin??0;
            List<double?> domain;
            // A padded minimum that is positive is kept, so 15 gives domain [15, 40]. Zero or a
            // negative value is clamped, so −8 gives domain [0, 42]. The upper bound is the
            // unpadded max, which may still be null.
            if (padMinNum>(double)0) {
                domain=new List<double?>{min,max};
            }
            else {
                domain=new List<double?>{new double?(0),max};
            }
            scale._setDomain(domain);
        }
        public IDimension _getDimension()
        {
            return this._dimension;
        }
    }
}
