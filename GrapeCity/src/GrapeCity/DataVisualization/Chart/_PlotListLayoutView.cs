/*
 * Builds, lays out, draws and hit-tests a set of coordinate system views that all share one plot
 * area. Loading data, from slices or from a dictionary of data sources, first rebuilds the list of
 * coordinate system views from the definition. Definitions with the same type, horizontal
 * alignment and vertical alignment share one view. It then creates a plot view for each plot
 * definition and attaches it to the view with the matching key. Layout, rendering, hit-testing,
 * selection checks, traversal and disposal all walk that shared list, recursing into layout views
 * nested under point views. A load must run first, or these calls find no coordinate systems.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 图点列表布局<br />PlotListLayout (布局)
    /// </summary>
    /// <typeparam name="TOwnerView">Chart or Panel</typeparam>
    /// <typeparam name="TDefinition">定义<br />Definition</typeparam>
    public class _PlotListLayoutView<TOwnerView, TDefinition> : _BaseLayoutView<TOwnerView, TDefinition>, IPlotListLayoutView, IPlotsPaneModel, ILoadDataSource
         where TOwnerView : ILayoutListView
         where TDefinition : IPlotListLayoutDefinition
    {
        /// <summary>
        /// Holds the coordinate system views in the order their first definition appears. Each load
        /// replaces the whole list, so every other method sees only the latest set.
        /// </summary>
        private List<ICoordinateSystemView> _coordinateSystemViewList;

        /// <summary>
        /// ListLayout: 点列表布局类
        /// </summary>
        /// <param name="ownerView">所有者视图<br />Owner view</param>
        /// <param name="definition">定义<br />Definition</param>
        public _PlotListLayoutView(TOwnerView ownerView, TDefinition definition) : base(ownerView, definition)
        {

            // Starts empty, so layout, render, hit-test and dispose loop over nothing until a load
            // fills the list.
            this._coordinateSystemViewList = new List<ICoordinateSystemView>();
        }
        /// <summary>
        /// Returns the field itself rather than a copy, so changes a caller makes to the list
        /// change this view's state.
        /// </summary>
        public List<ICoordinateSystemView> _coordinateSystemViews()
        {
            return this._coordinateSystemViewList;
        }
        public IRectangle _dataLabelsRectangle()
        {

            // Data labels are bounded by the plot area's rectangle, not by any single coordinate
            // system.
            return this._getPlotAreaView()._getRectangle();
        }
        public override void _layoutData()
        {
            foreach (var item in this._coordinateSystemViews())
            {
                item._layoutData();
            
            }
        }

        /// <summary>
        /// Finds the first view whose definition matches on type, hAlign and vAlign, the same key
        /// used to merge definitions when views are built. Returns null when no built view has that
        /// key.
        /// </summary>
        public ICoordinateSystemView _coordinateSystemView(ICoordinateSystemDefinition coordinateSystemDefinition)
        {
            foreach (var item in this._coordinateSystemViews())
            {
                if (item._getDefinition()._type == coordinateSystemDefinition._type
                    && item._getDefinition()._hAlign == coordinateSystemDefinition._hAlign
                    && item._getDefinition()._vAlign == coordinateSystemDefinition._vAlign)
                {
                    return item;
                }
            }
            return null;
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Every coordinate system gets the same rectangle, so they are laid out over one
            // another in the shared area.
            base._layoutContent(render, rectangle, context);
            foreach (var item in this._coordinateSystemViews())
            {
                item._layout(render, rectangle, context);
            }
        }
        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            foreach (var item in this._coordinateSystemViews())
            {
                // Each coordinate system is drawn twice: first with _renderLabel false for shapes,
                // then, after the shapes of every system, with it true for labels, so no system's
                // shapes cover another's labels. The flag is set back to false afterwards.
                item._render(render, context);
            }
            //render label
            context._renderLabel = true;
            foreach (var item in this._coordinateSystemViews())
            {
                item._render(render, context);
            }
            // Resets the shared context flag so later users of the context start with shapes, not
            // labels.
            context._renderLabel = false;
        }
        protected void _applyStyle(IRender render)
        {
            TDefinition definition = this._definition;
            // Applies the plot area's shape style first and its text style second to the render.
            _OptionUtility._applyStyleOption(render, definition._plotAreaOption.style);
            _OptionUtility._applyTextStyleOption(render, definition._plotAreaOption.textStyle);
        }

        //根据轴定义布局信息生成坐标系视图
        private List<ICoordinateSystemView> _createCoordinateSystemViews(IPlotListLayoutDefinition definition)
        {
            // Keeps one view per distinct (type, hAlign, vAlign) key. For example, definitions
            // with keys (t1,L,T), (t1,L,T) and (t2,L,T) yield two views, and the second definition
            // reuses the first view.
            var coordinateSystemViews = new List<ICoordinateSystemView>();
            foreach (var item in definition._coordinateSystemDefinitions)
            {
                ICoordinateSystemView coordinateSystemView = null;
      
                // A linear scan over the views built so far; the break keeps the first view with
                // the key.
                foreach (var cordinateSystemView in coordinateSystemViews)
                {
                    if (cordinateSystemView._getDefinition()._type == item._type
                        && cordinateSystemView._getDefinition()._hAlign == item._hAlign
                         && cordinateSystemView._getDefinition()._vAlign == item._vAlign)
                    {
                        coordinateSystemView = cordinateSystemView;
                        break;
                    }
                }

                if (coordinateSystemView == null)
                {
                    coordinateSystemView = this._createCoordinateSystemView(item);
                    // A builder that returns null adds no view. Plots of that definition then find
                    // no view during binding and are skipped.
                    if (coordinateSystemView != null)
                    {
                        coordinateSystemViews.push(coordinateSystemView);
                    }
                }
              
            }

            return coordinateSystemViews;
        }


        /// <summary>
        /// Flattens plot definitions across all coordinate system definitions in definition order,
        /// merged ones included, so their plots reach the shared view.
        /// </summary>
        private List<IPlotDefinition> _findAllPlotDefinitions()
        {
            var allPlotDefinitions = new List<IPlotDefinition>();
            foreach (var item in this._definition._coordinateSystemDefinitions)
            {
                foreach (var plotDefinition in item._plotDefinitions)
                {
                    allPlotDefinitions.push(plotDefinition);
                }

            }
            return allPlotDefinitions;
        }
        private void _bindPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            var coordinateSystemDefinition = plotDefinition.coordinateSystemDefinition;
            // The lookup goes by key, not by definition identity, so a plot from a merged
            // definition lands in the view built for the first definition with that key.
            ICoordinateSystemView coordinateSystemView = this._coordinateSystemView(coordinateSystemDefinition);
            // With no matching view the plot definition is dropped without a plot view being
            // created.
            if (coordinateSystemView == null)
                return;

            //创建PlotView            
            IPlotView plotView = this._createPlotView(plotDefinition, dataSlices);
            if (plotView != null)
            {
                coordinateSystemView._addPlotView(plotView);
            }

        }

        protected ICoordinateSystemView _createCoordinateSystemView(ICoordinateSystemDefinition definition)
        {
            return definition._viewBuilder._buildCoordinateSystemView(this, definition);
        }

        protected IPlotDataModel _createPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return plotDefinition._plotDataBuilder._buildPlotData(plotDefinition, dataSlices);
        }

        protected IPlotView _createPlotView(IPlotDefinition definition, IDataSlices dataSlices)
        {
            // A missing data builder means no plot view. The view builder is checked only after
            // the plot data has been built.
            if (definition._plotDataBuilder == null)
            {
                return null;
            }

            //创建PlotData
            var plotData = this._createPlotData(definition, dataSlices);

            if (definition._plotViewBuilder == null)
            {
                return null;
            }

            //创建PlotView
            return definition._plotViewBuilder._buildPlotView(this, definition, plotData);

        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Walks the coordinate systems from last to first, so the one drawn last, on top, is
            // tested first. The first non-null hit wins, and only if none hits does the base test
            // run.
            foreach (var item in ArrayExtension.reverse(ArrayExtension.concat(this._coordinateSystemViews())))
            {

                var hitTestInfo = item._hitTest(point, currentZLevel, prediction);
                if (hitTestInfo != null)
                {
                    return hitTestInfo;
                }

            }
            return base._hitTest(point, currentZLevel, prediction);
        }
        private List<IPlotView> _findAllPlotViews(IPlotView plotView)
        {

            var plotViews = new List<IPlotView>();
            // Gathers plot views from layout views nested under each point view. Point views
            // without a nested layout list are skipped.
            foreach (var item in plotView._getPointViews())
            {
                IPointLayoutListView pointLayoutModel = item._pointLayoutListView();
                if (pointLayoutModel == null)
                    continue;
                foreach (var e in pointLayoutModel._getLayoutViews())
                {
                    plotViews.push(ArrayExtension.toArray(e._findAllPlotViews()));
                }
            }

            return plotViews;
        }
        public override void dispose()
        {
            // Disposes each coordinate system view in list order.
            foreach (var item in this._coordinateSystemViews())
            {
                item.dispose();
            }
        }
        /// <summary>
        /// Returns true at the first selected point view, or at the first nested layout view that
        /// reports a selection. It returns false only after checking every plot view of every
        /// coordinate system.
        /// </summary>
        public override bool _hasSelection()
        {
            foreach (var item in this._coordinateSystemViews())
            {
                IPlotView[] plotViews = item._getPlotViews();
                for (int i = 0; i < plotViews.Length; i++)
                {
                    IPlotView plotView = plotViews[i];
                    if (plotView._hasSelectedPointView())
                    {
                        return true;
                    }
                    foreach (var pointView in plotView._getPointViews())
                    {
                        IPointLayoutListView pointLayoutModel = pointView._pointLayoutListView();
                        if (pointLayoutModel == null)
                            continue;
                        foreach (var e in pointLayoutModel._getLayoutViews())
                        {
                            if (e._hasSelection())
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Visits in pre-order: the callback runs on a plot view, then traversal descends into the
        /// layout views nested under that plot view's points.
        /// </summary>
        public override void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context)
        {
            foreach (var item in this._coordinateSystemViews())
            {
                IPlotView[] plotViews = item._getPlotViews();
                for (int i = 0; i < plotViews.Length; i++)
                {
                    var plotView = plotViews[i];
                    callback(plotView, context);

                    foreach (var pointView in plotView._getPointViews())
                    {
                        IPointLayoutListView pointLayoutModel = pointView._pointLayoutListView();
                        if (pointLayoutModel == null)
                            continue;
                        foreach (var e in pointLayoutModel._getLayoutViews())
                        {
                            e._traversePlotView(callback, context);
                        }
                    }
                }
            }
        }


        #region ILayoutListModel
        public override System.Collections.Generic.List<IPlotsPaneModel> _plotsPaneViews()
        {
            // This pane is itself the only plots pane it reports.
            return new List<IPlotsPaneModel>() { this };
        }
        /// <summary>
        /// Within each coordinate system, its direct plot views are appended first and their nested
        /// plot views after. So with plot views P1 and P2 the order is P1, P2, then P1's nested
        /// views, then P2's.
        /// </summary>
        public override List<IPlotView> _findAllPlotViews()
        {
            List<IPlotView> plotViews = new List<IPlotView>();
            foreach (var item in this._coordinateSystemViews())
            {
                IPlotView[] arrayOfPlotViews = item._getPlotViews();

                for (int i = 0; i < arrayOfPlotViews.Length; i++)
                {
                    var plotView = arrayOfPlotViews[i];

                    plotViews.push(new IPlotView[] { plotView });
                }

                for (int i = 0; i < arrayOfPlotViews.Length; i++)
                {
                    var plotView = arrayOfPlotViews[i];

                    plotViews.push(ArrayExtension.toArray(this._findAllPlotViews(plotView)));
                }

            }
            return plotViews;

        }

        public override void _loadDataSlices(IDataSlices dataSlices)
        {
            //创建坐标轴视图视图信息
            this._coordinateSystemViewList = this._createCoordinateSystemViews(this._definition);

            var allPlotDefinitions = this._findAllPlotDefinitions();
            foreach (var plotDefinition in allPlotDefinitions)
            {
                this._bindPlotData(plotDefinition, dataSlices);
            }
        }

        public void _loadDataSources(IDataSourceDictionary dataSources)
        {
            //创建坐标轴视图视图信息
            this._coordinateSystemViewList = this._createCoordinateSystemViews(this._definition);

            var allPlotDefinitions = this._findAllPlotDefinitions();
            foreach (var plotDefinition in allPlotDefinitions)
            {
                IDataSource dataSource = dataSources._dataSource(plotDefinition._dataSchema._name);
                // Each plot's data is the slice taken with both arguments null from its own named
                // data source.
                this._bindPlotData(plotDefinition, dataSource._slice(null, null));
            }
        }


        #endregion

        #region ILayoutModel interface 

        /// <summary>
        /// 图块类型<br />Type of plotsPane
        /// </summary>
        public override ElementType ElementKind
        {
            get
            {
                return ElementType.PlotsPane;
            }
        }

        /// <summary>
        /// 父级<br />Parent
        /// </summary>
        public override IViewModel parent
        {
            get
            {
                // Assumes the owner view also implements IViewModel; otherwise the cast throws.
                return (IViewModel)this._ownerView;
            }
        }

        /// <summary>
        /// 图集合<br />Set of plotSeries
        /// </summary>
        public List<IPlotModel> plots
        {
            get
            {
                // Builds a new list on every read by walking all plot views, nested ones included,
                // in traversal order.
                var plotModels = new List<IPlotModel>();
                this._traversePlotView<ITraverseContext>(
                    delegate (IPlotView plotView, ITraverseContext context)
                    {
                        var seriesModel = _PlotViewModelUtility._toPlotModel(plotView);
                        // Plot views that do not convert to a plot model are left out.
                        if (seriesModel != null)
                        {
                            plotModels.push(seriesModel);
                        }
                    },
                    null
                );
                return plotModels;
            }
        }
        #endregion

        #region IQueryInterface interface
        /// <summary>
        /// 按名称查询接口对象
        /// </summary>
        /// <param name="name">接口名称</param>
        /// <returns>接口对象</returns>
        public override IQueryInterface queryInterface(string name)
        {
            // The two interfaces this class implements itself return this pane. Any other name
            // goes to each coordinate system in order, the first non-null answer wins, and the
            // base class is asked last.
            switch (name)
            {
                case "IPlotListLayoutView":
                    {
                        return this;
                    }
                case "IPlotsPaneModel":
                    {
                        return this;
                    }
                default:
                    {
                        foreach (var item in this._coordinateSystemViews())
                        {
                            var result = item.queryInterface(name);
                            if (result != null)
                            {
                                return result;
                            }
                        }

                        return base.queryInterface(name);
                    }
            }
        }
        #endregion

    }
}
