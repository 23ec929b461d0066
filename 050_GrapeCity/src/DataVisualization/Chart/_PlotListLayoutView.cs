/*
 * Builds and holds a plot area's coordinate system views, and attaches one plot view to the
 * matching coordinate system view for each plot definition. Coordinate system views are matched by
 * type, horizontal alignment and vertical alignment, so definitions that agree on all three share
 * one view. The constructor leaves the list empty, and only _loadDataSlices or _loadDataSources
 * fills it, so layout, rendering, hit testing and the model queries act on nothing until one of
 * them has run. Layout, rendering and disposal forward to each coordinate system view in list
 * order, while hit testing goes in reverse order. Selection checks, traversal and plot collection
 * descend from coordinate system views into plot views, then their point views, then any layout
 * views reached through a point's layout list.
 */
#pragma warning disable CS0108
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Also serves as the plots pane model: queryInterface returns the instance itself for two
    /// interface names, type reports PlotsPane, and parent is the owner view.
    /// </summary>
    public class _PlotListLayoutView<TOwnerView , TDefinition> : _BaseLayoutView<TOwnerView , TDefinition> , IPlotListLayoutView
        where TOwnerView : ILayoutListView
        where TDefinition : IPlotListLayoutDefinition
    {
        public _PlotListLayoutView(TOwnerView ownerView , TDefinition definition) : base(ownerView , definition)
        {
            // Starting with an empty list lets every loop over the views run before loading and
            // simply do nothing.
            this._coordinateSystemViewsField = new System.Collections.Generic.List<ICoordinateSystemView>();
        }
        private System.Collections.Generic.List<ICoordinateSystemView> _coordinateSystemViewsField;
        /// <summary>
        /// Returns the field itself. Each load puts a new list in the field, so a list obtained
        /// before a load does not see the views built by it.
        /// </summary>
        public System.Collections.Generic.List<ICoordinateSystemView> _coordinateSystemViews()
        {
            return this._coordinateSystemViewsField;
        }
        public IRectangle _dataLabelsRectangle()
        {
            // Data labels are bounded by the plot area view's rectangle rather than by any single
            // coordinate system.
            return this._getPlotAreaView()._getRectangle();
        }
        public override void _layoutData()
        {
            foreach (var coordinateSystemView in this._coordinateSystemViews())
            {
                coordinateSystemView._layoutData();
            }
        }
        /// <summary>
        /// Returns the first view in list order whose definition matches on all three keys, or null
        /// when none does. For example, a definition of some type with hAlign Left and vAlign Top
        /// finds the view built for any earlier definition with those same three values.
        /// </summary>
        public ICoordinateSystemView _coordinateSystemView(ICoordinateSystemDefinition coordinateSystemDefinition)
        {
            foreach (var coordinateSystemView in this._coordinateSystemViews())
            {
                if (coordinateSystemView._getDefinition()._type == coordinateSystemDefinition._type && coordinateSystemView._getDefinition()._hAlign == coordinateSystemDefinition._hAlign && coordinateSystemView._getDefinition()._vAlign == coordinateSystemDefinition._vAlign)
                {
                    return coordinateSystemView;
                }
            }
            return null;
        }
        protected override void _layoutContent(IRender render , IRectangle rectangle , IRenderContext context)
        {
            // Base content layout runs first. Each coordinate system view then gets the same full
            // rectangle that was passed in.
            base._layoutContent(render , rectangle , context);
            foreach (var coordinateSystemView in this._coordinateSystemViews())
            {
                coordinateSystemView._layout(render , rectangle , context);
            }
        }
        protected override void _renderChildren(IRender render , IRenderContext context)
        {
            foreach (var coordinateSystemView in this._coordinateSystemViews())
            {
                // Each coordinate system is drawn twice: first with context._renderLabel left as
                // the caller set it, then with it forced to true so labels are drawn in a second
                // pass over every system. The flag is reset to false after the label pass, so callers
                // always get it back as false, whatever it was on entry.
                coordinateSystemView._render(render , context);
            }
            // Because the flag is set only after every system has finished its first pass, labels
            // from all systems are drawn after all other content, so a system drawn later cannot
            // paint over an earlier system's labels.
            context._renderLabel = true;
            foreach (var coordinateSystemView in this._coordinateSystemViews())
            {
                coordinateSystemView._render(render , context);
            }
            context._renderLabel = false;
        }
        protected void _applyStyle(IRender render)
        {
            // Applies the plot area option's style and then its text style to the render state.
            _OptionUtility._applyStyleOption(render , this._definition._plotAreaOption.style);
            _OptionUtility._applyTextStyleOption(render , this._definition._plotAreaOption.textStyle);
        }
        private System.Collections.Generic.List<ICoordinateSystemView> _getCoordinateSystemViews(IPlotListLayoutDefinition layoutDefinition)
        {
            var coordinateSystemViews = new System.Collections.Generic.List<ICoordinateSystemView>();
            // Builds at most one view per distinct combination of type, hAlign and vAlign. For
            // definitions A and B that share all three values plus a third definition C with a
            // different type, the result is two views, and B reuses A's view.
            foreach (var coordinateSystemDefinition in layoutDefinition._coordinateSystemDefinitions)
            {
                ICoordinateSystemView coordinateSystemView = null;
                foreach (var sameHAndVAlignCoordinateSystemView in coordinateSystemViews)
                {
                    if (sameHAndVAlignCoordinateSystemView._getDefinition()._type == coordinateSystemDefinition._type && sameHAndVAlignCoordinateSystemView._getDefinition()._hAlign == coordinateSystemDefinition._hAlign && sameHAndVAlignCoordinateSystemView._getDefinition()._vAlign == coordinateSystemDefinition._vAlign)
                    {
                        coordinateSystemView = sameHAndVAlignCoordinateSystemView;
                        break;
                    }
                }
                if (coordinateSystemView == null)
                {
                    // When the builder returns null, nothing is added, so a later definition with
                    // the same keys tries to build a view again.
                    coordinateSystemView = this._createCoordinateSystemView(coordinateSystemDefinition);
                    if (coordinateSystemView != null)
                    {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(coordinateSystemViews , coordinateSystemView);
                    }
                }
            }
            return coordinateSystemViews;
        }
        /// <summary>
        /// No reordering is done: plots come in coordinate system definition order and, within each
        /// system, in that system's plot order.
        /// </summary>
        private System.Collections.Generic.List<IPlotDefinition> _getSortedPlotDefinitions()
        {
            var plotDefinitions = new System.Collections.Generic.List<IPlotDefinition>();
            var thisDefinition = this._definition;
            foreach (var coordinateSystemDefinition in thisDefinition._coordinateSystemDefinitions)
            {
                foreach (var plotDefinition in coordinateSystemDefinition._plotDefinitions)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(plotDefinitions , plotDefinition);
                }
            }
            return plotDefinitions;
        }
        private void _addPlotViewToCoordinateSystemView(IPlotDefinition plotDefinition , IDataSlices dataSlices)
        {
            var coordinateSystemDefinition = plotDefinition.coordinateSystemDefinition;
            // The plot's coordinate system definition is matched by its three keys, so it finds
            // the shared view even when it is a different definition object. If no view matches,
            // the plot is dropped.
            var coordinateSystemView = this._coordinateSystemView(coordinateSystemDefinition);
            if (coordinateSystemView == null)
            {
                return;
            }
            // Null when either the data builder or the view builder is missing, and then the plot
            // is not added.
            var plotView = this._createPlotView(plotDefinition , dataSlices);
            if (plotView == null)
            {
                return;
            }
            coordinateSystemView._addPlotView(plotView);
        }
        protected ICoordinateSystemView _createCoordinateSystemView(ICoordinateSystemDefinition definition)
        {
            return definition._viewBuilder._buildCoordinateSystemView(this , definition);
        }
        protected IPlotDataModel _createPlotData(IPlotDefinition plotDefinition , IDataSlices dataSlices)
        {
            return plotDefinition._plotDataBuilder._buildPlotData(plotDefinition , dataSlices);
        }
        protected IPlotView _createPlotView(IPlotDefinition definition , IDataSlices dataSlices)
        {
            // Plot data is built whenever a data builder exists, even when there is no view
            // builder. In that case the data goes unused and null is returned.
            if (definition._plotDataBuilder != null)
            {
                var data = this._createPlotData(definition , dataSlices);
                if (definition._plotViewBuilder != null)
                {
                    return definition._plotViewBuilder._buildPlotView(this , definition , data);
                }
            }
            return null;
        }
        public override HitTestResult _hitTest(IPoint point , int currentZLevel , IPrediction<HitTestResult> prediction)
        {
            HitTestResult hitTestResult = null;
            // The list is walked in reverse, so the system drawn last, which lies on top, is
            // tested first. The first non-null result wins, and the base hit test runs only when
            // no system reports a hit.
            foreach (var coordinateSystemView in GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse(GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat(this._coordinateSystemViews())))
            {
                hitTestResult = coordinateSystemView._hitTest(point , currentZLevel , prediction);
                if (hitTestResult != null)
                {
                    return hitTestResult;
                }
            }
            return base._hitTest(point , currentZLevel , prediction);
        }
        private System.Collections.Generic.List<IPlotView> _getAllPlotViews(IPlotView plotView)
        {
            var result = new System.Collections.Generic.List<IPlotView>();
            // Plot views nested under this plot's points are collected through each point's layout
            // list view and its layout views. Points with no layout list are skipped.
            foreach (var pointView in plotView._getPointViews())
            {
                var pointListView = pointView._pointLayoutListView();
                if (pointListView != null)
                {
                    foreach (var layoutView in pointListView._getLayoutViews())
                    {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(result , GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(layoutView._findAllPlotViews()));
                    }
                }
            }
            return result;
        }
        public override void dispose()
        {
            {
                {
                    // Disposes each coordinate system view in list order.
                    foreach (var coordinateSystemView in this._coordinateSystemViews())
                    {
                        coordinateSystemView.dispose();
                    }
                }
            }
        }
        public override bool _hasSelection()
        {
            // Stops at the first plot that has a selected point view or a nested layout view
            // reporting a selection. Returns false when there are no views, including before any
            // load.
            foreach (var plotViews in this._coordinateSystemViews())
            {
                foreach (var plotView in plotViews._getPlotViews())
                {
                    if (plotView._hasSelectedPointView())
                    {
                        return true;
                    }
                    foreach (var pointView in plotView._getPointViews())
                    {
                        var pointListView = pointView._pointLayoutListView();
                        if (pointListView != null)
                        {
                            foreach (var layoutView in pointListView._getLayoutViews())
                            {
                                if (layoutView._hasSelection())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        public override void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView , TContext> callback , TContext context)
        {
            foreach (var plotView in this._coordinateSystemViews())
            {
                foreach (var childPlotView in plotView._getPlotViews())
                {
                    // The callback sees each plot before its nested layout views do, and those
                    // nested views reuse the same callback and context.
                    callback(childPlotView , context);
                    foreach (var pointView in childPlotView._getPointViews())
                    {
                        var pointListView = pointView._pointLayoutListView();
                        if (pointListView != null)
                        {
                            foreach (var layoutView in pointListView._getLayoutViews())
                            {
                                layoutView._traversePlotView(callback , context);
                            }
                        }
                    }
                }
            }
        }
        public override System.Collections.Generic.List<IPlotsPaneModel> _plotsPaneViews()
        {
            return new System.Collections.Generic.List<IPlotsPaneModel>() {this};
        }
        public override System.Collections.Generic.List<IPlotView> _findAllPlotViews()
        {
            var result = new System.Collections.Generic.List<IPlotView>();
            // For each system, its direct plot views come first and its nested plot views follow,
            // so nested plots never come before their own system's direct ones.
            foreach (var plotViews in this._coordinateSystemViews())
            {
                var childPlotViews = plotViews._getPlotViews();
                foreach (var plotView in childPlotViews)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(result , plotView);
                }
                foreach (var plotView in childPlotViews)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(result , GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(this._getAllPlotViews(plotView)));
                }
            }
            return result;
        }
        public override void _loadDataSlices(IDataSlices dataSlices)
        {
            {
                // Each load rebuilds the whole list, so plot views from an earlier load are not
                // carried over. Views must exist before plots are added, because
                // _addPlotViewToCoordinateSystemView looks them up in this list.
                this._coordinateSystemViewsField = this._getCoordinateSystemViews((IPlotListLayoutDefinition)this._definition);
                foreach (var plotDefinition in this._getSortedPlotDefinitions())
                {
                    this._addPlotViewToCoordinateSystemView(plotDefinition , dataSlices);
                }
            }
        }
        public void _loadDataSources(IDataSourceDictionary dataSources)
        {
            {
                {
                    this._coordinateSystemViewsField = this._getCoordinateSystemViews((IPlotListLayoutDefinition)this._definition);
                    foreach (var plotDefinition in this._getSortedPlotDefinitions())
                    {
                        // Each plot uses the data source named by its data schema, sliced with two
                        // null arguments, in place of shared slices passed in by the caller.
                        var dataSource = dataSources._dataSource(plotDefinition._dataSchema._name);
                        this._addPlotViewToCoordinateSystemView(plotDefinition , dataSource._slice(null , null));
                    }
                }
            }
        }
        public override GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.PlotsPane;
            }
        }
        public override IViewModel parent
        {
            get
            {
                // The owner view is cast to IViewModel, so an owner that does not implement it
                // makes this getter throw InvalidCastException.
                return (IViewModel)this._ownerView;
            }
        }
        public System.Collections.Generic.List<IPlotModel> plots
        {
            get
            {
                System.Collections.Generic.List<IPlotModel> _plots;
                _plots = new System.Collections.Generic.List<IPlotModel>();
                // Each get builds a new list by a full traversal with a null context. Plots whose
                // model conversion returns null are left out.
                this._traversePlotView<ITraverseContext>(callback , null);
                return _plots;
                void callback(IPlotView childPlotView , ITraverseContext context)
                {
                    {
                        var plotModel = _PlotViewModelUtility._toPlotModel(childPlotView);
                        if (plotModel != null)
                        {
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(_plots , plotModel);
                        }
                    }
                }
            }
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Both pane interface names resolve to this instance. Any other name is offered to
            // each coordinate system view in list order, and the first non-null answer is returned
            // before falling back to the base class.
            switch (name)
            {
                case "IPlotsPaneModel":
                case "IPlotListLayoutView":
                    {
                        return this;
                    }
            }
            foreach (var coordinateSystemView in this._coordinateSystemViews())
            {
                var innerPlotView = coordinateSystemView.queryInterface(name);
                if (innerPlotView != null)
                {
                    return innerPlotView;
                }
            }
            return base.queryInterface(name);
        }
    }
}
