/*
 * Builds one axis view per category value of a parallel plot and, when an axis uses a percentage
 * scale, rescales that category's point values to fractions of their absolute total.
 * _attachCoordinateSystem pairs each category value, in order, with the Y axis option at the same
 * position among those that have plots, records the resulting axis views, and renumbers the
 * following category value so it fits between neighbouring axes. _afterAttachCoordinateSystem then
 * runs the percentage pass over those recorded views before handing control to the base class.
 * Lookups elsewhere find axis views by category index, so they depend on that renumbering.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public abstract class _XyParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel> : _BaseParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel>, IXyParallelPlotView where TOwnerView : IPlotListLayoutView where TSeriesView : IParallelSeriesView where TPlotDefinition : IParallelPlotDefinition where TPlotDataModel : IParallelPlotDataModel
    {

        /// <summary>
        /// Axis views in the order their category values were attached; it is replaced on every
        /// attach, and starts empty so lookups before the first attach return null.
        /// </summary>
        private List<IParallelAxisView> _axisViewList;

        public _XyParallelPlotView(TOwnerView layoutView, TPlotDefinition definition, TPlotDataModel plotData) : base(layoutView, definition, plotData)
        {

            this._axisViewList = new List<IParallelAxisView>();
        }

        /// <summary>
        /// Returns the first recorded axis view whose category index equals the given one, or null
        /// when none matches.
        /// </summary>
        public IParallelAxisView _getAxisView(IParallelCategoryValueModel categoryValue)
        {

            foreach (var d in this._axisViewList)
            {

                var a = d._getCategoryValue();
                if ((categoryValue._getIndex() == a._getIndex()))
                {

                    return d;
                }
            }

            return null;
        }

        protected override void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {

            this._axisViewList = new List<IParallelAxisView>();

            // Only Y axis options that have plots are kept, so position i in this filtered list
            // pairs with category value i; categories past its end get a null option.
            axisOptions = ArrayExtension.filter(axisOptions, a => a.type == AxisType.Y && a.plots.Count > 0);

            ICoordinateSystemView coordSys = this._coordinateSystemView();

            if (coordSys as IParallelCoordinateSystemView == null)
            {

                return;
            }

            var coordinateSystemView = coordSys as IParallelCoordinateSystemView;

            var _dataModel = this._dataModel;

            var categoryValues = _dataModel._getCategoryValues();
            var categoryValuesLen = categoryValues.Length;
            for (var i = 0; i < categoryValuesLen; i++)
            {

                var categoryValue = ArrayExtension.get(categoryValues, i);

                var axisOption = i < axisOptions.Count ? ArrayExtension.get(axisOptions, i) : null;

                // Category values whose axis view comes back null are skipped and are not
                // recorded.
                var axisView = coordinateSystemView._attachAxisView(axisOption, (IPlotDefinition)this._definition, categoryValue);
                if (axisView == null)
                {

                    continue;
                }

                var axisCategoryDimension = this._getCategoryDimension(categoryValue);
                if (axisCategoryDimension != null)
                {

                    axisView._applyDimension(this, axisCategoryDimension);
                }

                ArrayExtension.push(this._axisViewList, axisView);

                var axisCategoryValue = axisView._getCategoryValue();

                // The last category value has no successor to renumber.
                var nextIndex = i + 1;
                if (nextIndex >= categoryValuesLen)
                {

                    continue;
                }

                var nextCategoryValue = ArrayExtension.get(categoryValues, nextIndex);

                IParallelAxisView nextAxisView = null;
                // The search starts two positions ahead and looks for the first later axis option
                // that has plots and already has an axis view in the coordinate system.
                for (var j = nextIndex + 1; j < categoryValuesLen; j++)
                {

                    var axisOptionCur = j < axisOptions.Count ? ArrayExtension.get(axisOptions, j) : null;
                    if (axisOptionCur == null || axisOptionCur.plots.Count <= 0)
                    {

                        continue;
                    }

                    var matchedAxisViews = new List<IParallelAxisView>();
                    coordinateSystemView._traverseAxisView<ITraverseContext>(
                        (view, ctx) =>
                        {

                            if (view._getDefinition()._option != axisOptionCur)
                            {

                                return;
                            }

                            ArrayExtension.push(matchedAxisViews, view);
                        }, null);

                    if (matchedAxisViews.Count <= 0)
                    {

                        continue;
                    }

                    nextAxisView = ArrayExtension.get(matchedAxisViews, 0);
                    break;
                }

                if (nextAxisView == null)
                {

                    // With no later axis found, the next category is numbered directly after this
                    // axis, e.g. axis index 2 gives 3.
                    nextCategoryValue._updateIndex(axisCategoryValue._getIndex() + 1);
                }
                else
                {

                    // The next category is placed after this axis but no later than just before
                    // the found axis: current index 2 and found index 5 give min(3, 4) = 3. This
                    // runs before iteration i + 1, so that category's axis is attached with the
                    // new index.
                    nextCategoryValue._updateIndex((int)TypeScript.Math.Min(axisCategoryValue._getIndex() + 1, nextAxisView._getCategoryValue()._getIndex() - 1));
                }
            }
        }

        protected override void _afterAttachCoordinateSystem()
        {

            // Percentages are computed on the axis views recorded by the attach step, before the
            // base class continues.
            this._layoutPercentage();

            base._afterAttachCoordinateSystem();
        }

        //-------------- DATA -------------------

        protected void _layoutPercentage()
        {

            if ((this._axisViewList == null))
            {

                return;
            }

            foreach (var d in this._axisViewList)
            {

                // Only axes whose option has a scale of type Percentage are rescaled; the others
                // keep raw values.
                var scale = d._getDefinition()._option.scale;
                if (scale == null)
                {

                    continue;
                }

                if (scale.type != ValueScaleType.Percentage)
                {

                    continue;
                }

                var categoryValue = d._getCategoryValue();
                var points = this._getPoints(((IParallelPlotDataModel)this._dataModel), categoryValue);
                this._pecentagePointValues(points);
            }
        }

        /// <summary>
        /// Divides each non-null value by the sum of absolute values, so signs are kept: 3, -1 and
        /// null give sum 4, then 0.75, -0.25 and null. A zero sum, including a list that is empty
        /// or all null, leaves every value unchanged and avoids dividing by zero.
        /// </summary>
        protected void _pecentagePointValues(List<IParallelPointDataModel> points)
        {

            var sum = 0d;
            foreach (var a in points)
            {

                var valueObj = a._getValue();
                var value = valueObj._value();
                if (value == null)
                {

                    continue;
                }

                sum += TypeScript.Math.abs(value.Value);
            }

            if (sum == 0)
            {

                return;
            }

            foreach (var b in points)
            {

                var valueCur = b._getValue();
                var value = valueCur._value();
                if (value == null)
                {

                    continue;
                }

                valueCur._updatevalue(value.Value / sum);
            }
        }

        /// <summary>
        /// Gathers, series by series in list order, every point whose category index equals the
        /// given category's index, so the match depends on the indices set during attach.
        /// </summary>
        private List<IParallelPointDataModel> _getPoints(IParallelPlotDataModel plotDataModel, IParallelCategoryValueModel categoryValue)
        {

            var points = new List<IParallelPointDataModel>();
            var _seriesDataModelList = plotDataModel._getSeriesList();
            var _seriesDataModelListLen = _seriesDataModelList.Length;
            for (var i = 0; i < _seriesDataModelListLen; i++)
            {

                var parallelpoints = _seriesDataModelList[i]._getParallelPoints();
                var pointsLen = parallelpoints.Length;
                for (var j = 0; j < pointsLen; j++)
                {

                    var point = parallelpoints[j];
                    if ((point._getCategoryValue()._getIndex() != categoryValue._getIndex()))
                    {

                        continue;
                    }

                    ArrayExtension.push(points, point);
                }
            }

            return points;
        }
    }
}
