/*
 * Lays out, draws, hit-tests and queries the point views of a sunburst plot, working from a tree
 * of point views under a root view. Angles, the inner radius and a clamped offset come from the
 * plot's config options; a plugin-built layout object receives them along with the root when
 * layout runs. Hit testing, querying and drawing all walk the tree through
 * _traverseVisualPointView, which always skips the root itself. Drawing defers selected, floated
 * and hovered points so that they paint after, and so over, the rest.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPlotView<TOwnerView> : _BaseHierarchicalPlotView<TOwnerView, ISunburstPointView>, ISunburstPlotView where TOwnerView : IPlotListLayoutView
    {
        private readonly IPointVisibilityPolicy pointVisibilityPolicy;
        private double? cachedOffset;
        public _SunburstPlotView(TOwnerView layoutView, _SunburstPlotDefinition definition, IHierarchicalPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
            {
                // Reverses the order of _pointViews before the visibility policy is built from the
                // config plugins and plugin collection.
                TypeScript.ArrayExtension.reverse(_pointViews);
                pointVisibilityPolicy = _BuildInPointVisibilityPolicyBuilderCollection._buildInPointVisibilityPolicyBuilders().pointVisibilityPolicy(this, definition._plotConfigOption.plugins, definition._pluginCollection);
            }
        }

        protected override ISunburstPointView _createRootPointView(IBaseHierarchicalPointDataModel dataModel)
        {
            return new _SunburstPointView(this, null, dataModel, null);
        }

        public override IDataLabelsRender _getDataLabelsRender()
        {
            return new _SunburstDataLabelsRender(this);
        }

        /// <summary>
        /// Reads only the first entry of the offset option and clamps it to [-1, 1]. For example,
        /// 1.7 becomes 1 and -3 becomes -1. The value is computed once and then reused. When the
        /// list is empty or its first entry is null, nothing is cached and null is returned, so the
        /// check repeats on every call.
        /// </summary>
        private double? getOffset()
        {
            if (!cachedOffset.HasValue)
            {
                List<IValueOption> offset = _definition._plotConfigOption.offset;
                if (offset.Count > 0 && offset[0] != null)
                {
                    double value = offset[0].value;
                    if (value > 1)
                        value = 1;
                    else if (value < -1)
                        value = -1;
                    cachedOffset = value;
                }
            }
            return cachedOffset;
        }

        protected double _innerRadius()
        {
            // Falls back to 0 when the config leaves innerRadius unset.
            double? innerRadius = _definition._plotConfigOption.innerRadius;
            if (innerRadius.HasValue)
            {
                return innerRadius.Value;
            }
            else
            {
                return 0;
            }
        }

        public override List<IPointView> _query(string condition)
        {
            // Keeps each non-root point whose rule evaluation is exactly true. Results follow the
            // order of the non-reserve traversal.
            var vectorConditionalRule = new _VectorConditionalRule(
                condition,
                _definition._pluginCollection);

            var result = new List<IPointView>();
            _traverseVisualPointView(new ITraverseViewCallBack<ISunburstPointView, ITraverseContext>(
            (ISunburstPointView _point, ITraverseContext _context) =>
            {
                if (vectorConditionalRule.evaluate(_point) == true)
                {
                    result.Add(_point);
                }
            }), false, null);
            return result;
        }

        protected double _sweep()
        {
            // Converts the sweep option from degrees to radians, so 360 gives 2π.
            return (double)(_definition._plotConfigOption.sweep) * TypeScript.Math.PI / 180;
        }

        protected double _startAngle()
        {
            // Converts degrees to radians and adds 3π/2. For example, 0 gives 3π/2 and 90 gives
            // 2π.
            return (double)(_definition._plotConfigOption.startAngle)
                                    * TypeScript.Math.PI / 180 + TypeScript.Math.PI * 3 / 2;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // A plot on another z level never reports a hit here.
            if (_zLevel != currentZLevel)
                return null;

            IRectangle rectangle = _rectangle();
            if (rectangle != null && rectangle.contains(point))
            {
                var context = new _HitTestTraverseContext();
                // The traversal has no early exit. Once a point returns a result, the null check
                // makes every later point skip its own hit test, so the first hit in
                // reserve-traversal order wins.
                _traverseVisualPointView(new ITraverseViewCallBack<ISunburstPointView, IHitTestTraverseContext>((ISunburstPointView _point, IHitTestTraverseContext _context) =>
                {
                    if (_context._hitTestResult == null)
                    {
                        _context._hitTestResult = _point._hitTest(point, currentZLevel, prediction);
                    }
                }), true, context);

                if (context._hitTestResult != null)
                    return context._hitTestResult;
            }

            // Reached when the point lies outside the rectangle or no point view claimed it.
            return base._hitTest(point, currentZLevel, prediction);
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // With no root, neither layout nor the base layout runs.
            var rootPointView = _rootPointView;
            if (rootPointView != null)
            {
                // The transform pair brackets the style and text options applied below, so they
                // stay scoped to this layout.
                render.beginTransform();

                _OptionUtility._applyDataPointStyleOption(
                     render,
                     _definition._plotConfigOption.style);

                _OptionUtility._applyTextStyleOption(
                     render,
                     _definition._plotConfigOption.textStyle);

                ISunburstPlotViewLayout layout = _BuildInSunburstPlotViewLayoutBuilderCollection._defaultBuildInSunburstPlotViewLayoutBuilderCollection()._sunburstPlotViewLayout(this, _definition._plotConfigOption.plugins, _definition._pluginCollection);

                // The plugin lookup may yield no layout. The base layout still runs afterward.
                if (layout != null)
                {
                    layout._layout(render,
                            rectangle,
                            context,
                            rootPointView,
                            _startAngle(),
                            _sweep(),
                            _innerRadius(),
                            this.getOffset());
                }

                render.restoreTransform();
                base._layoutContent(render, rectangle, context);
            }
        }

        public ISunburstPointView _getRootSunburstPointView()
        {
            return _rootPointView;
        }

        public IPointVisibilityPolicy _getPointVisibilityPolicy()
        {
            return pointVisibilityPolicy;
        }

        /// <summary>
        /// The reserve flag picks the walk: true uses _traversePointView and false uses
        /// _deepLastTraversePointView. In both cases the root is filtered out before the callback,
        /// so callers only ever see its descendants.
        /// </summary>
        public void _traverseVisualPointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, bool reserve, TContext context)
        {
            if (_rootPointView == null)
                return;

            if (reserve)
            {
                _rootPointView._traversePointView(new ITraverseViewCallBack<ISunburstPointView, TContext>(
                (ISunburstPointView _point, TContext _context) =>
                {
                    if (_point != _rootPointView)
                    {
                        callback(_point, _context);
                    }
                }), context);
                return;
            }

            _rootPointView._deepLastTraversePointView(new ITraverseViewCallBack<ISunburstPointView, TContext>(
            (ISunburstPointView _point, TContext _context) =>
            {
                if (_point != _rootPointView)
                {
                    callback(_point, _context);
                }
            }), context);
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            render.beginTransform();

            _OptionUtility._applyDataPointStyleOption(
                 render,
                 _definition._plotConfigOption.style);

            _OptionUtility._applyTextStyleOption(
                 render,
                 _definition._plotConfigOption.textStyle);

            // These lists hold points whose rendering is postponed. Their render order below
            // decides which points end up on top.
            List<ISunburstPointView> hoverViewList = new List<ISunburstPointView> { };
            List<ISunburstPointView> floatedViewList = new List<ISunburstPointView> { };
            List<ISunburstPointView> selectedViewList = new List<ISunburstPointView> { };

            _traverseVisualPointView(new ITraverseViewCallBack<ISunburstPointView, ITraverseContext>(
            (ISunburstPointView _point, ITraverseContext _context) =>
            {
                // Hover is checked before floated, so a point that is both lands only in the hover
                // list. Both checks apply only when _changeVisualViewOrder is set; otherwise such
                // points render in place unless selected.
                if (_point._isHover() && _definition._hoverBehaviorPolicy._changeVisualViewOrder)
                {
                    hoverViewList.Add(_point);
                    return;
                }
                if (_point._floated && _definition._hoverBehaviorPolicy._changeVisualViewOrder)
                {
                    floatedViewList.Add(_point);
                    return;
                }
                // Selected points are postponed whatever the hover policy is.
                if (_point._isSelected())
                {
                    selectedViewList.Add(_point);
                    return;
                }
                _point._render(render, context);
            }), false, null);

            // Selected points render after all ordinary points, floated points after those, and
            // hovered points last.
            TypeScript.ArrayExtension.forEach(selectedViewList, (ISunburstPointView _point) =>
            {
                _point._render(render, context);
            });

            TypeScript.ArrayExtension.forEach(floatedViewList, (ISunburstPointView _point) =>
            {
                _point._render(render, context);
            });

            TypeScript.ArrayExtension.forEach(hoverViewList, (ISunburstPointView _point) =>
            {
                _point._render(render, context);
            });

            // Ends the transform opened at the start of _draw, which scopes the style options
            // applied there.
            render.restoreTransform();
        }
    }

}
