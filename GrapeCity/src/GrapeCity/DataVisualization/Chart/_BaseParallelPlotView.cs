/*
 * Builds, lays out, draws and hit-tests a parallel-coordinates plot with one axis per category
 * value and one view per series, each series holding point views. Series views are created once in
 * the constructor. Axis views are built per category and read dimensions from _getDimensions,
 * which builds them lazily from the plot's single value encoding and then feeds point values into
 * them. _layoutContent refills _visualViews with series views followed by point views. _draw
 * renders the axes, then renders a copy of that list, sorted when a comparer exists, and keeps the
 * copy so _hitTest follows the same order. _layoutData drops the cached dimensions so the next
 * request rebuilds them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseParallelPlotView<TOwnerView, TSeriesView, TPlotDefinition, TPlotDataModel> : _BasePlotView<TOwnerView, TPlotDefinition, TPlotDataModel, IParallelPointView>, IParallelPlotView, IParallelPlotModel
        where TOwnerView : IPlotListLayoutView
        where TSeriesView : IParallelSeriesView
        where TPlotDefinition : IParallelPlotDefinition
        where TPlotDataModel : IParallelPlotDataModel
    {
        /// <summary>
        /// Axis views from the last _attachCoordinateSystem call, with at most one per category
        /// value; categories that have no dimension or axis view get none.
        /// </summary>
        private System.Collections.Generic.List<IParallelAxisView1> _axisViewList;
        /// <summary>
        /// Drawing order from the last _draw; layout empties it, so hit testing falls back to
        /// _visualViews until the next draw.
        /// </summary>
        private System.Collections.Generic.List<IView> _orderedViews;
        /// <summary>
        /// Lazy cache for _getDimensions; null means it must be rebuilt, and _layoutData resets it
        /// to null.
        /// </summary>
        private System.Collections.Generic.List<IParallelDimension> _dimensions;
        /// <summary>
        /// Built once in the constructor and never replaced, so series are fixed for the life of
        /// this view.
        /// </summary>
        protected readonly System.Collections.Generic.List<TSeriesView> _seriesViews;

        /// <summary>
        /// Series views, then their point views, as gathered by the last _layoutContent.
        /// </summary>
        public System.Collections.Generic.List<IView> _visualViews { get; private set; }

        /// <summary>
        /// A null result leaves that series out of _seriesViews.
        /// </summary>
        protected abstract TSeriesView _createSeriesView(IParallelSeriesDataModel series);

        public _BaseParallelPlotView(TOwnerView layoutView, TPlotDefinition definition, TPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
            this._visualViews = new System.Collections.Generic.List<IView>();
            this._axisViewList = new System.Collections.Generic.List<IParallelAxisView1>();
            this._orderedViews = new System.Collections.Generic.List<IView>();
            this._seriesViews = this._createSeriesViews();
        }

        protected override void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // Group rules go to every series view and skip the base handling. All other rule types
            // use only the base handling.
            if (rule._option.type == "Group")
            {
                IParallelSeriesView[] views0 = this._getParallelSeriesViews();
                for (int i = 0; i < views0.Length; i++)
                {
                    views0[i]._applyConditionFormattingRule(rule);
                }
                return;
            }
            base._applyConditionFormattingRule(rule);
        }

        protected override void _afterApplyConditionFormattingRules()
        {
            // Series views finish their rule handling before the base class does its own.
            IParallelSeriesView[] views0 = this._getParallelSeriesViews();
            for (int i = 0; i < views0.Length; i++)
            {
                views0[i]._afterApplyConditionFormattingRules();
            }
            base._afterApplyConditionFormattingRules();
        }

        protected override void _attachCoordinateSystem(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions)
        {
            // Only Y-type axis options are passed, and they pair with categories by position:
            // option i configures category i.
            this._axisViewList = this._createAxisViews(this._dataModel._getCategoryValues(), GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<GrapeCity.DataVisualization.Options.IAxisOption>(axisOptions, a => a.type == GrapeCity.DataVisualization.Options.AxisType.Y));
        }

        public override void _layoutData()
        {
            this._dimensions = null;
            base._layoutData();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Both lists are emptied in place, so callers holding these list instances see the
            // change. Clearing _orderedViews stops hit tests from using views from an older
            // layout.
            base._layoutContent(render, rectangle, context);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IView>(this._visualViews, 0d);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IView>(this._orderedViews, 0d);
            this._layoutSeriesViews(render, rectangle, context);
            // Point views go after all series views, so with no comparer they draw on top and are
            // hit-tested first.
            foreach (IPointView pointView in this._getPointViews())
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IView>(this._visualViews, pointView);
            }
        }

        protected void _layoutSeriesViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            foreach (TSeriesView v in this._seriesViews)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IView>(this._visualViews, (IView)v);
                v._layout(render, rectangle, context);
            }
        }

        /// <summary>
        /// Pairs each category value with an axis option by index. For example, 3 categories and 2
        /// options give category 2 a default option built from no JSON. A category with no
        /// dimension or no axis view is skipped, so the result can be shorter than categoryValues,
        /// and list positions then no longer match category positions.
        /// </summary>
        protected System.Collections.Generic.List<IParallelAxisView1> _createAxisViews(IParallelCategoryValueModel[] categoryValues, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions)
        {
            var axisViews = new System.Collections.Generic.List<IParallelAxisView1>();
            for (int index = 0; index < categoryValues.Length; index++)
            {
                GrapeCity.DataVisualization.Options.IAxisOption options1;
                if (index < axisOptions.Count)
                {
                    options1 = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Options.IAxisOption>(axisOptions, index);
                }
                else
                {
                    options1 = new GrapeCity.DataVisualization.Options._AxisOption((System.Text.Json.JsonElement?)null, false);
                }

                IParallelCategoryValueModel categoryValue = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IParallelCategoryValueModel>(categoryValues, index);
                IParallelDimension dimension = this._getCategoryDimension(categoryValue);
                if (dimension == null)
                {
                    continue;
                }
                IParallelAxisView1 axisView = this._createAxisView(categoryValue, options1, dimension);
                if (axisView == null)
                {
                    continue;
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IParallelAxisView1>(axisViews, axisView);
            }

            return axisViews;
        }

        /// <summary>
        /// Subclasses can override this to use another axis view; a null return skips that
        /// category.
        /// </summary>
        protected virtual IParallelAxisView1 _createAxisView(IParallelCategoryValueModel categoryValue, GrapeCity.DataVisualization.Options.IAxisOption option, IDimension dimension)
        {
            return new _ParallelAxisView(this, option, categoryValue, dimension);
        }

        /// <summary>
        /// Dimensions are built only when there is exactly one value definition. Zero or several
        /// give an empty list, so every category lookup returns null and no axis views are made.
        /// </summary>
        protected System.Collections.Generic.List<IParallelDimension> _getDimensions()
        {
            if (this._dimensions == null)
            {
                IValueEncodingDefinition[] valueDefinitions = ((IParallelPlotDefinition)this._dataModel._definition())._getValueDefinitions();
                IValueEncodingDefinition valueDefinition = null;
                if (valueDefinitions.Length == 1)
                {
                    valueDefinition = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IValueEncodingDefinition>(valueDefinitions, 0);
                }

                if (valueDefinition == null)
                {
                    this._dimensions = new System.Collections.Generic.List<IParallelDimension>();
                }
                else
                {
                    // The cache is assigned before points are appended, because
                    // _appendPointValuesToDimenions reaches back here through
                    // _getCategoryDimension and would otherwise start another build.
                    this._dimensions = this._createDimensions(valueDefinition);
                    this._appendPointValuesToDimenions();
                }
            }

            return this._dimensions;
        }

        protected IParallelDimension _getCategoryDimension(IParallelCategoryValueModel categoryValue)
        {
            System.Collections.Generic.List<IParallelDimension> dimensions = this._getDimensions();
            // Dimensions are stored in category order, so the category's position in the data
            // model selects its dimension. If the category is not found (-1) or lies past the
            // list, the result is null.
            int index = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf<IParallelCategoryValueModel>(this._dataModel._getCategoryValues(), categoryValue);
            if (0 <= index && index < dimensions.Count)
            {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IParallelDimension>(dimensions, index);
            }
            return null;
        }

        /// <summary>
        /// Builds one dimension per category value. Each uses that category's data field and the
        /// shared sort, null exclusion and aggregate. Its axis option is picked by position from
        /// the Y options that list plots.
        /// </summary>
        protected virtual System.Collections.Generic.List<IParallelDimension> _createDimensions(IValueEncodingDefinition valueDefinition)
        {
            var dimensions = new System.Collections.Generic.List<IParallelDimension>();
            var builder = new _DimensionBuilder();
            var definition = this._getDefinition();
            // This filter also requires plots.Count > 0, unlike the one in
            // _attachCoordinateSystem. The two lists can therefore differ in length and in which
            // option falls at each index.
            System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions = GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<GrapeCity.DataVisualization.Options.IAxisOption>(definition._axisOptions, a => a.type == GrapeCity.DataVisualization.Options.AxisType.Y && a.plots.Count > 0);

            var parallelDefinition = this._coordinateSystemView()._getDefinition() as IParallelCoordinateSystemDefinition;
            // Categories past the filtered options use the coordinate system's parallel axis
            // option. That option is null when the coordinate system definition is not a parallel
            // one.
            GrapeCity.DataVisualization.Options.IParallelAxisOption axisOption1 = parallelDefinition != null ? parallelDefinition._getParallelAxisOption() : null;

            IParallelCategoryValueModel[] categoryValues = this._dataModel._getCategoryValues();

            System.Nullable<GrapeCity.DataVisualization.Options.Aggregate> aggregate;
            // A non-aggregating value definition falls back to the List aggregate.
            if (valueDefinition is IAggregateValueEncodingDefinition)
            {
                aggregate = ((IAggregateValueEncodingDefinition)valueDefinition)._getAggregate();
            }
            else
            {
                aggregate = GrapeCity.DataVisualization.Options.Aggregate.List;
            }

            for (int i = 0; i < categoryValues.Length; i++)
            {
                GrapeCity.DataVisualization.Options.IAxisOption axisOption;
                if (i < axisOptions.Count)
                {
                    axisOption = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Options.IAxisOption>(axisOptions, i);
                }
                else
                {
                    axisOption = axisOption1;
                }

                IParallelCategoryValueModel categoryValue = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IParallelCategoryValueModel>(categoryValues, i);
                IDataFieldDefinition dataFieldDefinition = categoryValue._getDataFieldDefinition();
                var aggregateValueEncodingDefinition = new _AggregateValueEncodingDefinition(definition, dataFieldDefinition, valueDefinition._sortDefinition, valueDefinition._excludeNulls, aggregate);
                // No detail encodings are passed, so each dimension is built from the category's
                // value field alone over the plot's data slices.
                IDimension dimension = builder.build(aggregateValueEncodingDefinition, new System.Collections.Generic.List<ISingleDataFieldDetailEncodingDefinition>(), axisOption, this._dataModel._dataSlices);

                // Only linear and ordinal results are accepted. Any other dimension type throws,
                // and the whole build stops.
                if (dimension is ILinearDimension)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IParallelDimension>(dimensions, new _LinearParallelDimension(dataFieldDefinition, categoryValue, (ILinearDimension)dimension));
                }
                else if (dimension is IOrdinalDimension)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IParallelDimension>(dimensions, new _OrdinalParallelDimension(dataFieldDefinition, categoryValue, (IOrdinalDimension)dimension));
                }
                else
                {
                    throw new RuntimeError(ErrorCode.UnexpectedValue, dimension);
                }
            }
            return dimensions;
        }

        /// <summary>
        /// Runs while the dimension cache is being built. A point whose category has no dimension
        /// matches neither branch, because the is tests are false for null.
        /// </summary>
        protected void _appendPointValuesToDimenions()
        {
            foreach (IParallelPointView pointView in this._filterPointViews())
            {
                IDimensionValue dimensionValue = pointView._getValue();
                IParallelDimension dimension = this._getCategoryDimension(pointView._getCategoryValue());
                // For ordinal dimensions, the point's value is replaced by the numeric value of
                // the first dimension entry whose raw value equals the point's raw value. With no
                // match, the point keeps its value.
                if (dimension is IOrdinalDimension)
                {
                    IDimensionValue[] dimensionValues = dimension._dimensionValues();
                    for (int index = 0; index < dimensionValues.Length; index++)
                    {
                        IDimensionValue targetDimenionValue = dimensionValues[index];
                        if (_DataValueTypeExtension._equalsWith(targetDimenionValue.rawValue, dimensionValue.rawValue))
                        {
                            dimensionValue._updatevalue(targetDimenionValue._value());
                            break;
                        }
                    }
                }
                else if (dimension is IValueModifiableDimension)
                {
                    // Only points with a present, non-NaN value are added to a modifiable
                    // dimension, so missing values do not affect its range.
                    System.Nullable<double> value = dimensionValue._value();
                    if (value.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value))
                    {
                        ((IValueModifiableDimension)dimension)._addValue(dimensionValue);
                    }
                }
            }
        }

        /// <summary>
        /// Series are kept in the data model's order, minus those for which _createSeriesView
        /// returns null.
        /// </summary>
        protected System.Collections.Generic.List<TSeriesView> _createSeriesViews()
        {
            var views = new System.Collections.Generic.List<TSeriesView>();
            IParallelSeriesDataModel[] modelList = this._dataModel._getSeriesList();
            for (int index = 0; index < modelList.Length; index++)
            {
                IParallelSeriesDataModel seriesModel = modelList[index];
                TSeriesView seriesView = this._createSeriesView(seriesModel);
                if (seriesView != null)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<TSeriesView>(views, seriesView);
                }
            }

            return views;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Views on another z-level never report a hit here.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            System.Collections.Generic.List<IView> views;
            // After a draw, the sorted order is used so the hit test matches what was painted.
            // Before any draw, the layout order is used.
            if (this._orderedViews.Count > 0)
            {
                views = this._orderedViews;
            }
            else
            {
                views = this._visualViews;
            }

            System.Collections.Generic.List<IView> viewList = views;
            // Walks backwards so the view painted last (topmost) wins. For example, a point drawn
            // over its series line is found before the line.
            for (int index = viewList.Count - 1; index >= 0; index--)
            {
                HitTestResult result = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IView>(viewList, index)._hitTest(point, currentZLevel, prediction);
                if (result != null)
                {
                    return result;
                }
            }

            // If no child view is hit, the base class does the hit test.
            return base._hitTest(point, currentZLevel, prediction);
        }

        public System.Collections.Generic.List<IParallelAxisView1> _axisViews()
        {
            return this._axisViewList;
        }

        public IParallelSeriesView[] _getParallelSeriesViews()
        {
            // Returns a new array, so callers cannot reorder or resize _seriesViews through it.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<IParallelSeriesView>(GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<IParallelSeriesView>(this._seriesViews));
        }

        /// <summary>
        /// Marks the layout of every point view in every series as stale; series views themselves
        /// are not touched here.
        /// </summary>
        public void _dirtyLayout()
        {
            foreach (TSeriesView iv in this._seriesViews)
            {
                IParallelPointView[] pointViews = iv._getParallelPointViews();
                for (int index = 0; index < pointViews.Length; index++)
                {
                    pointViews[index]._dirtyLayout();
                }
            }
        }

        /// <summary>
        /// Flattens point views in series order, then in each series' own order; a new list is
        /// returned on each call.
        /// </summary>
        public override System.Collections.Generic.List<IPointView> _getPointViews()
        {
            var result = new System.Collections.Generic.List<IPointView>();
            foreach (TSeriesView v in this._seriesViews)
            {
                foreach (IPointView result0 in v._getPointViews())
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPointView>(result, result0);
                }
            }
            return result;
        }

        /// <summary>
        /// Stops at the first series that reports a selected point.
        /// </summary>
        public override bool _hasSelectedPointView()
        {
            foreach (TSeriesView v in this._seriesViews)
            {
                if (v._hasSelectedPointView())
                {
                    return true;
                }
            }

            return false;
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            // Axes are rendered before any series or point view, so they sit underneath the data.
            foreach (IParallelAxisView1 av in this._axisViews())
            {
                av._render(render, context);
            }

            // The sort works on a copy, so _visualViews keeps layout order. The copy is saved
            // before sorting, so _orderedViews holds the final sorted order.
            System.Collections.Generic.List<IView> views = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<IView>(this._visualViews);
            this._orderedViews = views;
            var comparer = this._definition._visualViewOrderComparer;
            // With no comparer, views render in layout order: series first, then points.
            if (comparer != null)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<IView>(views, (a, b) => comparer._compare(a, b));
            }

            for (int i = 0; i < views.Count; i++)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IView>(views, i)._render(render, context);
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Asking for IParallelPlotModel returns this view itself. Other names go to the base
            // class.
            if (name == "IParallelPlotModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Builds a new list on every read. Series views that cannot be converted to a parallel
        /// series model are left out.
        /// </summary>
        public System.Collections.Generic.List<IParallelSeriesModel> seriesList
        {
            get
            {
                var items = new System.Collections.Generic.List<IParallelSeriesModel>();
                foreach (TSeriesView iv in this._seriesViews)
                {
                    IParallelSeriesModel model = _ParallelPlotViewModelUtility._toParallelSeriesModel((IViewModel)iv);
                    if (model == null)
                    {
                        continue;
                    }
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IParallelSeriesModel>(items, model);
                }

                return items;
            }
        }
    }
}
