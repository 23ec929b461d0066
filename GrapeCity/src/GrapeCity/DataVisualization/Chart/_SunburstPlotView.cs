/*
 * Lays out, hit-tests, queries and draws a ring-shaped hierarchical plot whose point views form a
 * tree under a root view that is skipped whenever the views are walked. The constructor reverses
 * the inherited point view list and picks a visibility policy from the plugin settings. Layout
 * turns the configured start angle, sweep, inner radius and clamped offset into arguments for a
 * plugin-chosen layout, which places the tree starting from the root. Querying, hit testing and
 * drawing all walk the tree through _traverseVisualPointView, and drawing paints selected, floated
 * and hovered views after the rest.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.Common;
    using GrapeCity.DataVisualization.Options;


    // A visual sunburst plot is a form of visualizing the point views in a hierarchical plot data model.
    // It creates a set of visual sunburst point views as the member of its view data model.
    // It also answers queries about itself.
    public class _SunburstPlotView<TOwnerView> : _BaseHierarchicalPlotView<TOwnerView, ISunburstPointView>, ISunburstPlotView where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Set once in the constructor from the plot's plugins; callers read it through
        /// _getPointVisibilityPolicy.
        /// </summary>
        private readonly IPointVisibilityPolicy pointVisibilityPolicy;
        #region init
        public _SunburstPlotView(TOwnerView layoutView,
            _SunburstPlotDefinition definition,
            IHierarchicalPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
            _pointViews.reverse();
            pointVisibilityPolicy = _BuildInPointVisibilityPolicyBuilderCollection._buildInPointVisibilityPolicyBuilders()
                .pointVisibilityPolicy(this, definition._plotConfigOption.plugins, definition._pluginCollection);
        }
        #endregion

        #region protected method for derived class
        protected override ISunburstPointView _createRootPointView(IBaseHierarchicalPointDataModel dataModel)
        {
            return new _SunburstPointView(this, null, dataModel, null);
        }

        public override IDataLabelsRender _getDataLabelsRender()
        {
            return new _SunburstDataLabelsRender(this as ISunburstPlotView);
        }

        /// <summary>
        /// Stays null when no first offset entry exists, so in that case the configuration is read
        /// again on every call.
        /// </summary>
        double? _cachedOffset;
        private double? _offset()
        {
            if (this._cachedOffset == null)
            {
                var offset = this._definition._plotConfigOption.offset;
                // Only the first offset entry is used and is clamped to the range -1 to 1; for
                // example 1.5 becomes 1, -3 becomes -1 and 0.4 is kept.
                if (offset.Count > 0 && offset.get(0) != null)
                {
                    double value = offset.get(0).value;
                    if (value > 1)
                    {
                        value = 1;
                    }
                    else if (value < -1)
                    {
                        value = -1;
                    }
                    this._cachedOffset = value;
                }
            }
            return this._cachedOffset;
        }
        #endregion

        /// <summary>
        /// A null configured inner radius means zero.
        /// </summary>
        protected double _innerRadius()
        {
            if (this._definition._plotConfigOption.innerRadius != null)
            {
                return (double)this._definition._plotConfigOption.innerRadius;
            }
            return 0;
        }
        public override List<IPointView> _query(string condition)
        {
            return new QueryState(this, condition)._query();
        }

        /// <summary>
        /// Holds the plot, the condition text and the result list for a single _query call.
        /// </summary>
        class QueryState
        {
            _SunburstPlotView<TOwnerView> _plotView;
            string _condition;
            List<IPointView> Results;
            public QueryState(_SunburstPlotView<TOwnerView> plotView,
                string condition)
            {
                this._plotView = plotView;
                this._condition = condition;
            }

            public List<IPointView> _query()
            {
                // A new list on each call, so results never carry over between queries.
                this.Results = new List<IPointView>();
                var plugins = _plotView._definition._pluginCollection;
                var rule = new _VectorConditionalRule(this._condition, plugins);
                // The walk runs deepest views first and leaves out the root; every view the rule
                // accepts is added in that order.
                this._plotView._traverseVisualPointView<ITraverseContext>((a, b) =>
                {
                    if (rule.evaluate(a))
                    {
                        this.Results.push(a);
                    }
                }, false, null);
                return this.Results;
            }
        }

        protected double _sweep()
        {
            // Converts degrees to radians; a sweep of 360 gives 2π.
            return this._definition._plotConfigOption.sweep * Math.PI / 180;
        }
        protected double _startAngle()
        {
            // Adds 3π/2 after converting to radians; a start angle of 90 gives π/2 + 3π/2 = 2π.
            return this._definition._plotConfigOption.startAngle * Math.PI / 180 + Math.PI * 3 / 2;
        }

        public override HitTestResult _hitTest(IPoint point,
            int currentZLevel,
            IPrediction<HitTestResult> prediction)
        {
            // Views on another z-level are never hit, and the base test is not tried.
            if (currentZLevel != this._zLevel)
            {
                return null;
            }
            var rectangle = this._rectangle();
            if (rectangle != null && rectangle.contains(point))
            {
                var traverseHitTest = new _HitTestTraverseContext();
                // The first view that returns a hit wins, because later callbacks see the stored
                // result and skip their own test, though the walk still visits them.
                this._traverseVisualPointView<IHitTestTraverseContext>((a, b) =>
                {
                    if (b._hitTestResult == null)
                    {
                        b._hitTestResult = a._hitTest(point, currentZLevel, prediction);
                    }
                }, true, traverseHitTest);
                if (traverseHitTest._hitTestResult != null)
                {
                    return traverseHitTest._hitTestResult;
                }
            }
            // Reached when the point lies outside the plot rectangle or no point view reports a
            // hit.
            return base._hitTest(point, currentZLevel, prediction);
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var rootPointView = this._rootPointView;
            if (rootPointView == null)
            {
                return;
            }
            // The plot's point and text styles are applied inside a saved transform, so the layout
            // measures with them and they are undone before the base layout runs.
            render.beginTransform();
            _OptionUtility._applyDataPointStyleOption(render, this._definition._plotConfigOption.style);
            _OptionUtility._applyTextStyleOption(render, this._definition._plotConfigOption.textStyle);
            var layout = _BuildInSunburstPlotViewLayoutBuilderCollection._defaultBuildInSunburstPlotViewLayoutBuilderCollection()
                        ._sunburstPlotViewLayout(this, this._definition._plotConfigOption.plugins, this._definition._pluginCollection);
            // Without a layout the points keep their previous geometry, but the base layout still
            // runs.
            if (layout != null)
            {
                layout._layout(render, rectangle, context, rootPointView, _startAngle(), this._sweep(), _innerRadius(), this._offset());
            }
            render.restoreTransform();
            base._layoutContent(render, rectangle, context);
        }
        public ISunburstPointView _getRootSunburstPointView()
        {
            return this._rootPointView;
        }
        public IPointVisibilityPolicy _getPointVisibilityPolicy()
        {
            return this.pointVisibilityPolicy;
        }
        /// <summary>
        /// When reserve is true the tree is walked with _traversePointView, and otherwise with
        /// _deepLastTraversePointView; in both cases the root is filtered out, and a null root
        /// visits nothing.
        /// </summary>
        public void _traverseVisualPointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, bool reserve, TContext context)
        {
            if (this._rootPointView == null)
            {
                return;
            }
            if (reserve)
            {
                this._rootPointView._traversePointView<TContext>((a, b) =>
                {
                    if (a != this._rootPointView)
                    {
                        callback(a, b);
                    }
                }, context);
            }
            else
            {
                this._rootPointView._deepLastTraversePointView<TContext>((a, b) =>
                {
                    if (a != this._rootPointView)
                    {
                        callback(a, b);
                    }
                }, context);
            }
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _OptionUtility._applyDataPointStyleOption(render, this._definition._plotConfigOption.style);
            _OptionUtility._applyTextStyleOption(render, this._definition._plotConfigOption.textStyle);
            var hover = new List<ISunburstPointView>();
            var floated = new List<ISunburstPointView>();
            var selected = new List<ISunburstPointView>();
            // Hover is checked first, so a view that is both hovered and selected goes to the
            // hover list; hovered and floated views are deferred only when the hover policy
            // changes visual order, and all other unselected views draw at once.
            this._traverseVisualPointView<ITraverseContext>((a, b) =>
            {
                if (a._isHover() && this._definition._hoverBehaviorPolicy._changeVisualViewOrder)
                {
                    hover.push(a);
                }
                else if (a._floated && this._definition._hoverBehaviorPolicy._changeVisualViewOrder)
                {
                    floated.push(a);
                }
                else if (a._isSelected())
                {
                    selected.push(a);
                }
                else
                {
                    a._render(render, context);
                }
            }, false, null);
            // Drawing in the order selected, floated, hovered puts hovered views last, on top of
            // everything else.
            selected.forEach((a) =>
            {
                a._render(render, context);
            });
            floated.forEach((a) =>
            {
                a._render(render, context);
            });
            hover.forEach((a) =>
            {
                a._render(render, context);
            });
            render.restoreTransform();
        }
    }
}
