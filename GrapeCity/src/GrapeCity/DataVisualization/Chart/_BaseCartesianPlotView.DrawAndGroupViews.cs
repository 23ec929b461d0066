/*
 * Draws a cartesian plot in layers and exposes its groups, series and points as flattened lists
 * and models. Drawing makes three passes: every series background in every group, then every point
 * background, then the plot's visual views sorted by the definition's order comparer. The
 * flattened point-view list and the string formatting are built on first request and kept in
 * fields, so later calls reuse them instead of walking the groups again. Interface queries for
 * "ICartesianPlotModel" return this view; every other name goes to the base class.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, ICartesianPlotModel, IPlotModel
        where TOwnerView : IPlotListLayoutView
        where TGroupView : ICartesianGroupView
        where TSeriesView : ICartesianSeriesView
        where TPointView : ICartesianPointView
    {
        public override void _draw(IRender render, IRenderContext context)
        {
            // Series backgrounds get a pass of their own so they are all painted beneath every
            // point background, whatever group or series the points belong to.
            foreach (TGroupView groupView in this._groupViews)
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    seriesView._renderBackground(render, context);
                }
            }
            // Point backgrounds come second, walking groups, series and points in list order, so a
            // later point's background covers an earlier one's where they overlap.
            foreach (TGroupView groupView in this._groupViews)
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                    {
                        pointView._renderBackground(render, context);
                    }
                }
            }
            List<IView> visualViewList = this._visualViews;
            // The visual views are ordered by the definition's comparer before rendering, so views
            // drawn later appear on top of views drawn earlier.
            ArrayExtension.sort<IView>(visualViewList, new Func<IView, IView, double>(this.CompareVisualViews));
            for (int i = 0; i < visualViewList.Count; i++)
            {
                ArrayExtension.@get<IView>(visualViewList, i)._render(render, context);
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ICartesianPlotModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }

        public bool _isPercentage()
        {
            // Returns false when there is no y axis or its option has no scale; only a scale whose
            // type is Percentage gives true.
            IAxisView yAxisView = this._yAxisView();
            if (yAxisView == null)
            {
                return false;
            }
            if (yAxisView._getDefinition()._option.scale != null)
            {
                return yAxisView._getDefinition()._option.scale.type == ValueScaleType.Percentage;
            }
            else
            {
                return false;
            }
        }

        public bool _isStack()
        {
            return this._definition._isStack();
        }

        public IStringFormatting _stringFormatting()
        {
            // Built once, with a null first argument and the definition's plugin collection; every
            // later call returns the same object, so plugin changes made after the first call are
            // not picked up.
            if (this.cachedStringFormatting == null)
            {
                this.cachedStringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition._pluginCollection);
            }
            return this.cachedStringFormatting;
        }

        public ICartesianPlotDefinition _getCartesianPlotDefinition()
        {
            return this._definition;
        }

        public ICartesianPlotDataModel _getCartesianPlotDataModel()
        {
            return this._dataModel;
        }

        protected AxisMode _getAxisMode()
        {
            return this._definition._getAxisMode();
        }

        public void _traverseCartesianGroupView<TContext>(ITraverseViewCallBack<ICartesianGroupView, TContext> callback, TContext context)
        {
            // Calls the callback once per group, in _groupViews order, passing the same context to
            // each.
            foreach (TGroupView groupView in this._groupViews)
            {
                callback(groupView, context);
            }
        }

        public List<ICartesianGroupView> _getCartesianGroupViews()
        {
            return ArrayExtension.asArray<ICartesianGroupView>(this._groupViews);
        }

        public List<ICartesianPointView> _getCartesianPointViews()
        {
            // Once the cache exists it is returned as is; an empty plot caches an empty list,
            // which is not null, so it is not rebuilt either.
            if (this.cachedPointViews != null)
            {
                return ArrayExtension.asArray<ICartesianPointView>(this.cachedPointViews);
            }
            this.cachedPointViews = new List<ICartesianPointView>();
            // Flattens group, then series, then point, so the cached order matches the drawing
            // order of point backgrounds.
            foreach (ICartesianGroupView groupView in this._getCartesianGroupViews())
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                    {
                        ArrayExtension.push<ICartesianPointView>(this.cachedPointViews, pointView);
                    }
                }
            }
            return ArrayExtension.asArray<ICartesianPointView>(this.cachedPointViews);
        }

        public virtual bool showSymbol()
        {
            var plotAppearance = this._definition._plotConfigOption;
            // A null symbols setting counts as false, so symbols are shown only when the option is
            // explicitly true.
            return _NativeExtension._toNonNullBoolean(plotAppearance.symbols, false);
        }

        public override List<IPointView> _getPointViews()
        {
            return ArrayExtension.asArray<IPointView>(this._getCartesianPointViews());
        }

        public override bool _hasSelectedPointView()
        {
            // Stops at the first group reporting a selected point; with no groups the result is
            // false.
            for (int i = 0; i < this._groupViews.Count; i++)
            {
                TGroupView groupView = this._groupViews[i];
                if (groupView._hasSelectedPointView())
                {
                    return true;
                }
            }
            return false;
        }

        public List<ICartesianSeriesModel> seriesList
        {
            get
            {
                // A new list is built on every read and nothing is cached, so callers see the
                // current series views.
                List<ICartesianSeriesModel> result = new List<ICartesianSeriesModel>();
                foreach (TGroupView groupView in this._groupViews)
                {
                    foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                    {
                        ICartesianSeriesModel model = _CartesianPlotViewModelUtility._toCartesianSeriesModel(seriesView);
                        // Series views that do not convert to a model are skipped, so the result
                        // can have fewer entries than there are series views.
                        if (model != null)
                        {
                            ArrayExtension.push<ICartesianSeriesModel>(result, model);
                        }
                    }
                }
                return result;
            }
        }

        private double CompareVisualViews(IView a, IView b)
        {
            // Wraps the definition's comparer so it can be passed to the sort as a Func returning
            // a double.
            return this._definition._visualViewOrderComparer._compare(a, b);
        }

        [Serializable]
        private sealed partial class CachedDelegates
        {
            public static readonly CachedDelegates Instance = new CachedDelegates();
            /// <summary>
            /// Matches only axis options whose type is X; IsYAxis below does the same for Y.
            /// </summary>
            public bool IsXAxis(IAxisOption option) { return option.type == AxisType.X; }
            public bool IsYAxis(IAxisOption option) { return option.type == AxisType.Y; }
            public static ITraverseViewCallBack<ICartesianSeriesView, ITraverseContext> SeriesCallback;
            public static ITraverseViewCallBack<ICartesianGroupView, ITraverseContext> TraverseGroupViewCallback;
            public static Predicate<IAxisOption> AxisOptionPredicate;
            public static Predicate<IAxisOption> AxisOptionFilter;
            public static Func<double, double, double> DoubleCombiner;
        }
    }
}
