/*
 * Draws a cartesian plot and exposes its groups, series and points to callers through the
 * cartesian plot interfaces. Drawing runs in three passes over the nested groups, series and
 * points, so every background is painted before any visual view. Several queries walk the same
 * group, series and point nesting. Point views are gathered once into a stored list that later
 * calls reuse, and the string formatting is built on first request and reused while it stays
 * non-null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView>
        : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>
        , ICartesianPlotView where TOwnerView : IPlotListLayoutView
        where TGroupView : ICartesianGroupView
        where TSeriesView : ICartesianSeriesView
        where TPointView : ICartesianPointView
    {
        /// <summary>
        /// Paints in layers, so the order of the passes decides what ends up on top.
        /// </summary>
        public override void _draw(IRender render, IRenderContext context)
        {
            // First pass: the backgrounds of every series in every group, before any point is
            // touched.
            foreach (var groupView in this._groupViews)
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                {
                    seriesView._renderBackground(render, context);
                }
            }

            // Second pass: point backgrounds, after all series backgrounds, so they sit above
            // those.
            foreach (var groupView in this._groupViews)
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (var pointView in seriesView._getCartesianPointViews())
                    {
                        pointView._renderBackground(render, context);
                    }
                }
            }

            var visualViews = this._visualViews;
            // The definition's comparer orders the visual views before they render, so views later
            // in that order are drawn over earlier ones.
            visualViews.sort((a, b) => this._definition._visualViewOrderComparer._compare(a, b));

            for (var i = 0; i < visualViews.Count; i++)
            {
                visualViews[i]._render(render, context);
            }
        }

        /// <summary>
        /// Answers with this view itself when asked for ICartesianPlotModel by name, and leaves
        /// every other name to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case nameof(ICartesianPlotModel): return this;
            }

            return base.queryInterface(name);
        }

        public bool _isPercentage()
        {
            var yAxisView = this._yAxisView();
            // A missing y axis or an unset scale makes the switch value null, which falls through
            // to false.
            switch (yAxisView?._getDefinition()._option.scale?.type)
            {
                case ValueScaleType.Percentage: return true;
            }

            return false;
        }

        public bool _isStack()
        {
            return this._definition._isStack();
        }

        /// <summary>
        /// The formatting is built on the first call, with a null first argument and the
        /// definition's plugin collection, and returned unchanged on later calls while it is
        /// non-null.
        /// </summary>
        public IStringFormatting _stringFormatting()
        {
            if (this.f != null)
            {
                return this.f;
            }

            this.f =
                _BuildInStringFormatBuilderCollection
                    ._defaultBuildInstringFormatBuilders()
                    ._stringFormating(null, this._definition._pluginCollection);

            return this.f;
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

        /// <summary>
        /// Calls the callback once per group view, in stored order, passing the same context object
        /// each time.
        /// </summary>
        public void _traverseCartesianGroupView<TContext>
            (ITraverseViewCallBack<ICartesianGroupView, TContext> callback, TContext context)
        {
            foreach (var groupView in this._groupViews)
            {
                callback(groupView, context);
            }
        }

        public List<ICartesianGroupView> _getCartesianGroupViews()
        {
            return this._groupViews.asArray<ICartesianGroupView>();
        }

        /// <summary>
        /// The flat list is filled only when it is still null, in group, then series, then point
        /// order, and later calls return the stored list without walking the views again.
        /// </summary>
        public List<ICartesianPointView> _getCartesianPointViews()
        {
            if (this.c == null)
            {
                this.c = new List<ICartesianPointView>();
                foreach (var groupView in this._getCartesianGroupViews())
                {
                    foreach (var seriesView in groupView._getCartesianSeriesViews())
                    {
                        foreach (var pointView in seriesView._getCartesianPointViews())
                        {
                            this.c.push(pointView);
                        }
                    }
                }
            }

            return this.c.asArray<ICartesianPointView>();
        }

        /// <summary>
        /// Reads the symbols setting from the plot configuration, giving false as the fallback
        /// value.
        /// </summary>
        public virtual bool showSymbol() =>
            this._definition._plotConfigOption.symbols._toNonNullBoolean(false);

        public override List<IPointView> _getPointViews()
        {
            return this._getCartesianPointViews().asArray<IPointView>();
        }

        /// <summary>
        /// Stops at the first group that reports a selected point, and returns false when there are
        /// no groups.
        /// </summary>
        public override bool _hasSelectedPointView()
        {
            foreach (var groupView in this._groupViews)
            {
                if (groupView._hasSelectedPointView())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A new list is built on each read, and any series whose conversion to a model returns
        /// null is left out.
        /// </summary>
        public List<ICartesianSeriesModel> seriesList
        {
            get
            {
                var result = new List<ICartesianSeriesModel>();

                foreach (var groupView in this._groupViews)
                {
                    foreach (var seriesView in groupView._getCartesianSeriesViews())
                    {
                        var seriesModel = _CartesianPlotViewModelUtility._toCartesianSeriesModel(seriesView);
                        if (seriesModel != null)
                        {
                            result.push(seriesModel);
                        }
                    }
                }

                return result;
            }
        }
    }
}
