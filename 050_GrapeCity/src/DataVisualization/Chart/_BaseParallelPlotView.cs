/*
 * Builds and lays out a parallel-coordinates plot. At construction it makes one series view per
 * series, and when the coordinate system is attached it makes an axis view for each category value
 * that has a dimension. Dimensions map each category value to a linear or ordinal scale; they are
 * built lazily, filled with point values, and cleared by _layoutData. Layout fills _visualViews
 * with series views and then point views; _draw copies and optionally sorts that list into
 * _renderedViews, and hit testing walks it backwards so the topmost view wins. Conditional
 * formatting rules of type "Group" go to every series view instead of the base handling.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Rendering;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Data;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Subclasses must supply _createSeriesView and may override _createAxisView or
    /// _createDimensions to change the axis and scale types.
    /// </summary>
    public abstract class _BaseParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel> :
        _BasePlotView<TOwnerView, TPlotDefinition, TPlotDataModel, IParallelPointView>,
        IParallelPlotView
        where TOwnerView : IPlotListLayoutView
        where TSeriesView : IParallelSeriesView
        where TPlotDefinition : IParallelPlotDefinition
        where TPlotDataModel : IParallelPlotDataModel
    {
        /// <summary>
        /// Series views in order, then every point view; rebuilt on each _layoutContent and used as
        /// the draw order unless the definition supplies a comparer.
        /// </summary>
        public List<IView> _visualViews { get; private set; }

        /// <summary>
        /// Replaced as a whole by _attachCoordinateSystem; _axisViews hands out this live list, not
        /// a copy.
        /// </summary>
        private List<IParallelAxisView1> _axisViewList = null;
        /// <summary>
        /// The list as last drawn, possibly sorted; emptied at layout so hit tests fall back to
        /// _visualViews until the next draw.
        /// </summary>
        private List<IView> _renderedViews = null;

        public List<IParallelAxisView1> _axisViews()
        {
            return _axisViewList;
        }

        /// <summary>
        /// Cache for _getDimensions; null means it is rebuilt on the next request.
        /// </summary>
        private List<IParallelDimension> _dimensions = null;

        protected readonly List<TSeriesView> _seriesViews;

        public _BaseParallelPlotView(TOwnerView layoutView, TPlotDefinition definition, TPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
            _visualViews = new List<IView>();
            _axisViewList = new List<IParallelAxisView1>();
            _renderedViews = new List<IView>();
            // _createSeriesViews calls the abstract _createSeriesView from this base constructor,
            // so overrides run before the derived constructor body has set its own fields.
            _seriesViews = _createSeriesViews();
        }

        protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // Group rules are handled per series, not by the base plot.
            if (rule._option.type == "Group")
            {
                foreach (IParallelSeriesView seriesView in _getParallelSeriesViews())
                {
                    seriesView._applyConditionFormattingRule(rule);
                }
            }
            else
            {
                base._applyConditionFormattingRule(rule);
            }
        }

        protected override void _afterApplyConditionFormattingRules()
        {
            // Series views finish their formatting before the base plot does.
            foreach (IParallelSeriesView seriesView in _getParallelSeriesViews())
            {
                seriesView._afterApplyConditionFormattingRules();
            }

            base._afterApplyConditionFormattingRules();
        }

        protected override void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {
            // Only Y axis options are passed, and _createAxisViews matches them to category values
            // by position.
            _axisViewList = _createAxisViews(_dataModel._getCategoryValues(), axisOptions.filter(a => a.type == AxisType.Y));
        }

        public override void _layoutData()
        {
            // Dropping the cache makes the next _getDimensions rebuild scales from the current
            // point values.
            _dimensions = null;
            base._layoutData();
        }

        /// <summary>
        /// Marks the layout of every point view in every series as stale.
        /// </summary>
        public void _dirtyLayout()
        {
            foreach (TSeriesView seriesView in _seriesViews)
            {
                foreach (IParallelPointView pointView in seriesView._getParallelPointViews())
                {
                    pointView._dirtyLayout();
                }
            }
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // setLength(0) empties the lists in place, so both are rebuilt from scratch for this
            // layout.
            _visualViews.setLength(0);
            _renderedViews.setLength(0);
            // Series views are pushed before point views, so points come later in the draw order
            // and are hit-tested first.
            _layoutSeriesViews(render, rectangle, context);

            foreach (IPointView pointView in _getPointViews())
            {
                _visualViews.push(pointView);
            }
        }

        protected void _layoutSeriesViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            foreach (TSeriesView seriesView in _seriesViews)
            {
                _visualViews.push(seriesView);
                seriesView._layout(render, rectangle, context);
            }
        }

        protected List<IParallelAxisView1> _createAxisViews(IParallelCategoryValueModel[] categoryValues, List<IAxisOption> axisOptions)
        {
            List<IParallelAxisView1> axisViews = new List<IParallelAxisView1>();

            // Example: three category values and two Y options give the third category a default
            // _AxisOption(null, false). Categories without a dimension are skipped, so the result
            // can be shorter than categoryValues.
            for(int i = 0; i < categoryValues.Length; i++)
            {
                IAxisOption axisOption;

                if(axisOptions.Count > i)
                {
                    axisOption = axisOptions[i];
                }
                else
                {
                    axisOption = new _AxisOption(null, false);
                }

                IParallelCategoryValueModel categoryValue = categoryValues[i];

                // This call triggers the lazy build of all dimensions on first use.
                IParallelDimension dimension = _getCategoryDimension(categoryValue);

                if (dimension != null)
                {
                    IParallelAxisView1 axisView = _createAxisView(categoryValue, axisOption, dimension);

                    if (axisView != null)
                    {
                        axisViews.push(axisView);
                    }
                }
                
            }

            return axisViews;
        }

        protected virtual IParallelAxisView1 _createAxisView(IParallelCategoryValueModel categoryValue, IAxisOption option, IDimension dimension)
        {
            return new _ParallelAxisView(this, option, categoryValue, dimension);
        }

        protected List<IParallelDimension> _getDimensions()
        {
            if (_dimensions == null)
            {
                IValueEncodingDefinition[] valueDefinitions = (_dataModel._definition() as IParallelPlotDefinition)._getValueDefinitions();

                // Only exactly one value definition produces dimensions; zero or several give an
                // empty list, so every category lookup returns null and no axis views are made.
                IValueEncodingDefinition valueEncodingDefinition = valueDefinitions.Length == 1 ? valueDefinitions[0] : null;

                if (valueEncodingDefinition == null)
                {
                    _dimensions = new List<IParallelDimension>();
                }
                else
                {
                    _dimensions = _createDimensions(valueEncodingDefinition);
                    // _dimensions must be assigned before this call, because appending looks
                    // dimensions up through _getDimensions, which would otherwise start the build
                    // again.
                    _appendPointValuesToDimenions();
                }
            }

            return _dimensions;
        }

        protected IParallelDimension _getCategoryDimension(IParallelCategoryValueModel categoryValue)
        {
            List<IParallelDimension> dimensions = _getDimensions();

            // A category value not in the current list gives -1; indexes beyond the dimension
            // count also return null.
            int index = _dataModel._getCategoryValues().indexOf(categoryValue);

            if (index <= -1 || index >= dimensions.Count)
            {
                return null;
            }

            return dimensions[index];
        }

        protected virtual List<IParallelDimension> _createDimensions(IValueEncodingDefinition valueDefinition)
        {
            List<IParallelDimension> dimensions = new List<IParallelDimension>();
            _DimensionBuilder dimensionBuilder = new _DimensionBuilder();

            IPlotDefinition Definition = _getDefinition();

            // The shared parallel axis option is only available when the coordinate system
            // definition is a parallel one; otherwise it is null.
            IParallelAxisOption parallelAxisOption = _coordinateSystemView()._getDefinition() is IParallelCoordinateSystemDefinition ? (_coordinateSystemView()._getDefinition() as IParallelCoordinateSystemDefinition)._getParallelAxisOption() : null;

            // Unlike _attachCoordinateSystem, Y axes with no plots are excluded here. Example: Y
            // options A (plots), B (none), C (plots) give A to category 0, C to category 1, and
            // the parallel option to the rest.
            List<IAxisOption> axisOptions = Definition._axisOptions.filter(a => a.type == AxisType.Y && a.plots.Count > 0);

            IParallelCategoryValueModel[] categoryValues = _dataModel._getCategoryValues();

            for (int i = 0; i < categoryValues.Length; i++)
            {
                IAxisOption axisOption = i < axisOptions.Count ? axisOptions[i] : parallelAxisOption;

                IParallelCategoryValueModel parallelCategoryValueModel = categoryValues[i];

                IDataFieldDefinition dataFieldDefinition = parallelCategoryValueModel._getDataFieldDefinition();

                // Definitions that are not aggregate encodings default to Aggregate.List.
                Aggregate? aggregate = valueDefinition is IAggregateValueEncodingDefinition  ? (valueDefinition as IAggregateValueEncodingDefinition)._getAggregate() : Aggregate.List;

                // Each category gets its own encoding on its data field, reusing the shared sort
                // and null-exclusion settings.
                _AggregateValueEncodingDefinition aggregateValueEncodingDefinition = new _AggregateValueEncodingDefinition(Definition, dataFieldDefinition, valueDefinition._sortDefinition, valueDefinition._excludeNulls, aggregate);

                IDimension dimension = dimensionBuilder.build(aggregateValueEncodingDefinition, new List<ISingleDataFieldDetailEncodingDefinition>(), axisOption, _dataModel._dataSlices);

                if(dimension is ILinearDimension) 
                {
                    dimensions.push(new _LinearParallelDimension(dataFieldDefinition, parallelCategoryValueModel, dimension as ILinearDimension));
                }
                else if(dimension is IOrdinalDimension)
                {
                    dimensions.push(new _OrdinalParallelDimension(dataFieldDefinition, parallelCategoryValueModel, dimension as IOrdinalDimension));
                }
                else
                {
                   // Any dimension that is neither linear nor ordinal throws.
                   throw new RuntimeError(ErrorCode.UnexpectedValue, dimension);
                }
            }

            return dimensions;
        }

        protected void _appendPointValuesToDimenions()
        {
            foreach (IParallelPointView pointView in _filterPointViews())
            {
                IDimensionValue dimensionValue = pointView._getValue();

                IParallelDimension dimension = _getCategoryDimension(pointView._getCategoryValue());

                // For ordinal scales the point takes the value of the first dimension value whose
                // raw value matches; with no match it keeps its own. A null dimension fails both
                // type checks and is skipped.
                if (dimension is IOrdinalDimension)
                {
                    foreach (IDimensionValue value in dimension._dimensionValues())
                    {
                        if (_DataValueTypeExtension._equalsWith(value.rawValue, dimensionValue.rawValue) == true)
                        {
                            dimensionValue._updatevalue(value._value());
                            break;
                        }
                    }

                    continue;
                }

                if (dimension is IValueModifiableDimension == false)
                {
                    continue;
                }

                double? value1 = dimensionValue._value();
                // Missing or NaN values are not added, so they cannot distort a linear dimension's
                // range.
                if (value1.HasValue == false || double.IsNaN(value1.Value))
                {
                    continue;
                }

                (dimension as IValueModifiableDimension)._addValue(dimensionValue);
            }
        }

        protected List<TSeriesView> _createSeriesViews()
        {
            List<TSeriesView> seriesViews = new List<TSeriesView>();

            // Series whose _createSeriesView returns null get no view and are left out.
            foreach (IParallelSeriesDataModel seriesData in _dataModel._getSeriesList())
            {
                TSeriesView seriesView = _createSeriesView(seriesData);

                if (seriesView == null)
                {
                    continue;
                }

                seriesViews.push(seriesView);
            }

            return seriesViews;
        }

        protected abstract TSeriesView _createSeriesView(IParallelSeriesDataModel series);

        public IParallelSeriesView[] _getParallelSeriesViews()
        {
            return _seriesViews.asArray<IParallelSeriesView>().toArray();
        }

        public override List<IPointView> _getPointViews()
        {
            // Flattens point views across all series in series order into a new list.
            List<IPointView> pointViews = new List<IPointView>();

            foreach (TSeriesView seriesView in _seriesViews)
            {
                foreach (IPointView pointView in seriesView._getPointViews())
                {
                    pointViews.push(pointView);
                }
            }

            return pointViews;
        }

        public override bool _hasSelectedPointView()
        {
            // Returns on the first series that reports a selection.
            foreach (TSeriesView seriesView in _seriesViews)
            {
                if (seriesView._hasSelectedPointView())
                {
                    return true;
                }
            }

            return false;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Views on another z-level return null without consulting the base hit test.
            if (_zLevel == currentZLevel)
            {
                // After a draw, the sorted order matches what is on screen; iterating backwards
                // tests the last-drawn, topmost view first, and the base is asked only when none
                // hit.
                List<IView> views = _renderedViews.Count > 0 ? _renderedViews : _visualViews;

                for (int i = views.Count - 1; i >= 0; i--)
                {
                    HitTestResult result = views[i]._hitTest(point, currentZLevel, prediction);
                    if (result != null)
                    {
                        return result;
                    }
                }

                return base._hitTest(point, currentZLevel, prediction);
            }

            return null;
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            // Axes are drawn first so series and points render above them.
            foreach (IParallelAxisView1 axisView in _axisViews())
            {
                axisView._render(render, context);
            }

            // Sorting this copy leaves _visualViews in layout order, while _renderedViews holds
            // the same instance and so sees the sorted order.
            List<IView> visualViews = _visualViews.slice();

            _renderedViews = visualViews;

            IComparer<IView> comparer = _definition._visualViewOrderComparer;

            if (comparer != null)
            {
                visualViews.sort((a, b) => comparer._compare(a, b));
            }

            for (int i = 0; i < visualViews.Count; i++)
            {
                visualViews[i]._render(render, context);
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Exposes this view itself under the IParallelPlotModel name; other names go to the
            // base.
            if (name == "IParallelPlotModel")
            {
                return this;
            }

            return base.queryInterface(name);
        }

        public List<IParallelSeriesModel> seriesList
        {
            get
            {
                // A new list is built on each read; series whose model conversion returns null are
                // omitted.
                List<IParallelSeriesModel> models = new List<IParallelSeriesModel>();

                foreach (TSeriesView seriesView in _seriesViews)
                {
                    IParallelSeriesModel model = _ParallelPlotViewModelUtility._toParallelSeriesModel(seriesView);
                    if (model == null)
                    {
                        continue;
                    }

                    models.push(model);
                }

                return models;
            }
        }
    }
}
