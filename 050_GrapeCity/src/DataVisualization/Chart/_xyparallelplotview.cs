/*
 * Builds parallel axis views from the plot's category values and keeps them in a list that
 * _getAxisView searches by category index. When the coordinate system is attached, Y-axis options
 * that have plots are paired by position with category values. Each attached axis receives its
 * category's dimension, and the index of the following category value is renumbered from the axis
 * just attached and, if one exists, a later axis. After attachment, axes with a Percentage scale
 * have their category's point values divided by the sum of absolute values across all series, and
 * only then does the base post-attach step run.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _XyParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel> : _BaseParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel>, IXyParallelPlotView where TOwnerView : IPlotListLayoutView where TSeriesView : IParallelSeriesView where TPlotDefinition : IParallelPlotDefinition where TPlotDataModel : IParallelPlotDataModel
    {
        /// <summary>
        /// Filled in category order by _attachCoordinateSystem, and only with non-null axis views;
        /// it stays empty until that runs.
        /// </summary>
        List<IParallelAxisView> _axisViews;
        public _XyParallelPlotView(TOwnerView layoutView, TPlotDefinition definition, TPlotDataModel plotData): base(layoutView, definition, plotData){this._axisViews = new List<IParallelAxisView>();}
        /// <summary>
        /// Linear search that compares category indexes rather than object identity; it returns the
        /// first match, or null when nothing matches.
        /// </summary>
        public IParallelAxisView _getAxisView(IParallelCategoryValueModel categoryValue)
        {
            IParallelAxisView axisView=null;
            IParallelCategoryValueModel axisCategoryValue=null;
            IParallelAxisView found;
            foreach (IParallelAxisView item in this._axisViews)
            {
                axisView = item;
                axisCategoryValue = axisView._getCategoryValue();
                if (categoryValue._getIndex() == axisCategoryValue._getIndex())
                {
                    found = axisView;
                    return found;
                }
            }
            return null;
        }
        protected override void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {
            // Reset so that a repeated attach does not keep axes from an earlier pass.
            this._axisViews = new List<IParallelAxisView>();
            // After filtering, option i pairs with category value i.
            axisOptions = axisOptions.filter(option => option.type == AxisType.Y && option.plots.Count > 0);
            var coordinateSystemView = this._coordinateSystemView();
            var parallelCoordinateSystem = coordinateSystemView as IParallelCoordinateSystemView;
            // For a coordinate system that is not parallel, no axis is attached and the list stays
            // empty.
            if (parallelCoordinateSystem == null)
            {
                return;
            }
            IParallelPlotDataModel dataModel = this._dataModel;
           
            var categoryValues = dataModel._getCategoryValues();
            int count = categoryValues.Length, index;
            for (index = 0; index < count; index++)
            {
                var categoryValue = categoryValues[index];
                // Categories past the end of the filtered options pass a null option to
                // _attachAxisView.
                IAxisOption axisOption = index < axisOptions.Count ? axisOptions.get(index) : null;
                IParallelAxisView axisView = parallelCoordinateSystem._attachAxisView(axisOption, (IPlotDefinition)this._definition, categoryValue);
                // A null axis is left out of the list, and the next category value's index is not
                // renumbered on this pass.
                if (axisView == null)
                {
                    continue;
                }
                var dimension = this._getCategoryDimension(categoryValue);
                if (dimension != null)
                {
                    axisView._applyDimension(this, dimension);
                }
                this._axisViews.push(axisView);
                var axisCategoryValue = axisView._getCategoryValue();
                // The last category has no successor to renumber.
                int nextIndex = index + 1;
                if (nextIndex >= count)
                {
                    continue;
                }
                var nextCategoryValue = categoryValues[nextIndex];
                IParallelAxisView nextAxisView = null;
                // The search begins two positions ahead. It looks for the first later option whose
                // axis view already exists in the coordinate system, matched by reference equality
                // on the definition's option.
                for (int searchIndex = nextIndex + 1; searchIndex < count; searchIndex++)
                {
                    IAxisOption searchOption = searchIndex < axisOptions.Count ? axisOptions.get(searchIndex) : null;
                    if (searchOption == null || searchOption.plots.Count <= 0)
                    {
                        continue;
                    }
                    var matchedAxisViews = new List<IParallelAxisView>();
                    // Every matching view is collected, and only the first is used.
                    parallelCoordinateSystem._traverseAxisView<ITraverseContext>((view, context)=>{
                        if (view._getDefinition()._option == searchOption)
                        {
                            matchedAxisViews.push(view);
                        }
                    }, null);
                    if (matchedAxisViews.Count <= 0)
                    {
                        continue;
                    }
                    nextAxisView = matchedAxisViews.get(0);
                    break;
                }
                if (nextAxisView == null)
                {
                    // With no later axis, the successor's index is one past this axis. For
                    // example, if this axis has index 2, the next category value gets 3.
                    nextCategoryValue._updateIndex(axisCategoryValue._getIndex() + 1);
                }
                else
                {
                    // The arguments come from this axis and the later axis. For example, index 2
                    // and a later index 6 give 3 and 5.
                    nextCategoryValue._updateIndex((int)Math.a(axisCategoryValue._getIndex() + 1, nextAxisView._getCategoryValue()._getIndex() - 1));
                }
            }
        }
        protected override void _afterAttachCoordinateSystem()
        {
            // Percentages are applied before the base step, so the base step sees normalized
            // values.
            this._layoutPercentage();
            base._afterAttachCoordinateSystem();
        }
        protected void _layoutPercentage()
        {
            foreach (IParallelAxisView axisView in this._axisViews)
            {
                var scale = axisView._getDefinition()._option.scale;
                // A null scale yields a null type, which never equals Percentage, so that axis is
                // skipped.
                ValueScaleType? scaleType = scale?.type;
                if (scaleType == ValueScaleType.Percentage)
                {
                    IParallelCategoryValueModel categoryValue = axisView._getCategoryValue();
                    var points = this._getCategoryPoints((IParallelPlotDataModel)this._dataModel, categoryValue);
                    this._pecentagePointValues(points);
                }
            }
        }
        /// <summary>
        /// Scales each non-null value by the sum of absolute values. For example, 3, -1 and null
        /// give a total of 4, which produces 0.75, -0.25 and an untouched null.
        /// </summary>
        protected void _pecentagePointValues(List<IParallelPointDataModel> points)
        {
            double total = 0;
            IDimensionValue dimensionValue=null;
            double? value=null;
            foreach (var point in points)
            {
                var pointValue = point._getValue()._value();
                if (pointValue.HasValue)
                {
                    total += Math.abs(pointValue);
                }
            }
            // A zero total, from no points or only zero or null values, returns with the values
            // unchanged and avoids dividing by zero.
            if (total == 0)
            {
                return;
            }
            foreach (var point in points)
            {
                dimensionValue = point._getValue();
                value = dimensionValue._value();
                if (value.HasValue)
                {
                    dimensionValue._updatevalue((value.Value/total));
                }
            }
        }
		/// <summary>
		/// Collects points in series order and then point order, keeping those whose category index
		/// equals the given one.
		/// </summary>
		private List<IParallelPointDataModel> _getCategoryPoints(IParallelPlotDataModel dataModel,IParallelCategoryValueModel categoryValue)
		{
            var result = new List<IParallelPointDataModel>();
			var seriesList=dataModel._getSeriesList();
			for(int seriesIndex=0;seriesIndex<seriesList.Length;seriesIndex++)
			{
                var seriesPoints = seriesList[seriesIndex]._getParallelPoints();
                for (int pointIndex = 0; pointIndex < seriesPoints.Length; pointIndex++)
                {
                    IParallelPointDataModel point = seriesPoints[pointIndex];
                    if(point._getCategoryValue()._getIndex() != categoryValue._getIndex())
                    {
                        continue;
                    }
                    result.push(point);
                }
			}
			return result;
		}
    }
}
