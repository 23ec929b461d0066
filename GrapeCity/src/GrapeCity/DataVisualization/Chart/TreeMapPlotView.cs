/*
 * Lays out, draws and hit-tests a treemap plot by delegating to one root point view built by the
 * base class from the hierarchical data model. The constructor resolves a point-space policy and a
 * point-visibility policy from the built-in builder collections, using the definition's plugins.
 * Getters expose these policies and the root view. Layout and drawing both wrap the root's work in
 * a render transform with the plot's data-point and text styles applied, and both do nothing when
 * there is no root. Drawing renders the whole tree once, then draws floated, selected and hovered
 * points again so they end up on top.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TreeMapPlotView<TOwnerView> : _BaseHierarchicalPlotView<TOwnerView, ITreeMapPointView>, ITreeMapPlotView where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Resolved once in the constructor and returned as the built-in builders produced it by
        /// _getPointSpacePolicy.
        /// </summary>
        private readonly IPointSpacePolicy _pointSpacePolicy;
        /// <summary>
        /// Set once in the constructor; _createPointVisibilityPolicy guarantees a non-null value.
        /// </summary>
        private readonly IPointVisibilityPolicy _pointVisibilityPolicy;
        public _TreeMapPlotView(TOwnerView layoutView, _TreeMapPlotDefinition definition, IHierarchicalPlotDataModel plotData) : base(layoutView, definition, plotData)
        {
            _pointSpacePolicy = _BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuilders()._pointSpacePolicy(this, definition._plotConfigOption.plugins, definition._pluginCollection);
            _pointVisibilityPolicy = _createPointVisibilityPolicy(definition);
        }

        protected override ITreeMapPointView _createRootPointView(IBaseHierarchicalPointDataModel dataModel)
        {
            // Passes this plot view and the data model, and leaves the other two constructor
            // arguments null for the root.
            return new _TreeMapPointView(this, null, dataModel, null);
        }

        private IPointVisibilityPolicy _createPointVisibilityPolicy(IPlotDefinition plotDefinition)
        {
            var policy = _BuildInPointVisibilityPolicyBuilderCollection._buildInPointVisibilityPolicyBuilders().pointVisibilityPolicy(this, plotDefinition._plotConfigOption.plugins, plotDefinition._pluginCollection);
            // When no built-in builder produces a policy for these plugins, the default treemap
            // visibility policy is used instead.
            if (policy == null)
            {
                return new _DefaultTreeMapPointVisibilityPolicy();
            }
            return policy;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only answers at this plot's own z level; any other level returns null without
            // consulting the base.
            if (_zLevel != currentZLevel) return null;

            var hitTestRectangle = _rectangle();

            // The root point view is tried only when the point lies inside the plot rectangle. A
            // hit from the root wins; otherwise the base plot's hit test decides.
            if (hitTestRectangle != null && hitTestRectangle.contains(point))
            {
                var rootPointView = _rootPointView;
                if (rootPointView != null)
                {
                    var hitTestResult = rootPointView._hitTest(point, currentZLevel, prediction);
                    if (hitTestResult != null)
                    {
                        return hitTestResult;
                    }
                }
            }

            return base._hitTest(point, currentZLevel, prediction);
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // With no root view, layout is skipped entirely, including the base layout.
            switch (_rootPointView != null)
            {
                case bool value when value == true:
                    // The style options are applied between beginTransform and restoreTransform,
                    // so the root lays out under the plot's data-point and text styles.
                    render.beginTransform();
                    _OptionUtility._applyDataPointStyleOption(render, _definition._plotConfigOption.style);
                    _OptionUtility._applyTextStyleOption(render, _definition._plotConfigOption.textStyle);
                    _rootPointView._layout(render, rectangle, context);
                    render.restoreTransform();
                    // The base layout runs only after the root has been laid out and the transform
                    // restored.
                    base._layoutContent(render, rectangle, context);
                    break;
                case bool value when value == false:
                    break;
            }
        }
        public ITreeMapPointView _getRootTreeMapPointView()
        {
            return _rootPointView;
        }
        public IPointSpacePolicy _getPointSpacePolicy()
        {
            return _pointSpacePolicy;
        }
        public IPointVisibilityPolicy _getPointVisibilityPolicy()
        {
            return _pointVisibilityPolicy;
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            switch (_rootPointView != null)
            {
                case bool value when value == true:
                    {
                        // The list names do not match their contents. selectedPoints receives
                        // hovered points, floatedPoints receives selected points, and
                        // hoveredPoints receives floated points.
                        var selectedPoints = new List<IHierarchicalPointView>();
                        var floatedPoints = new List<IHierarchicalPointView>();
                        var hoveredPoints = new List<IHierarchicalPointView>();
                        render.beginTransform();
                        _OptionUtility._applyDataPointStyleOption(render, _definition._plotConfigOption.style);
                        _OptionUtility._applyTextStyleOption(render, _definition._plotConfigOption.textStyle);
                        ((IHierarchicalPointView)_rootPointView)._traverseHierarchicalPointView<ITraverseContext>((pointView, _) =>
                        {
                            // Each point lands in at most one list. Selection takes precedence
                            // over hover, and hover takes precedence over the floated flag.
                            if (pointView._isSelected())
                            {
                                floatedPoints.push(pointView);
                            }
                            else if (pointView._isHover())
                            {
                                selectedPoints.push(pointView);
                            }
                            else if (pointView._floated)
                            {
                                hoveredPoints.push(pointView);
                            }
                        }, null);
                        // The whole tree is rendered once with context._ignored set to true. The
                        // flag is cleared before the marked points are drawn again.
                        context._ignored = true;
                        _rootPointView._render(render, context);
                        context._ignored = false;
                        // Later passes paint over earlier ones. Floated points are drawn first,
                        // then selected ones, then hovered ones, so a hovered point ends up
                        // topmost.
                        foreach (var pointView in hoveredPoints)
                        {
                            pointView._render(render, context);
                        }
                        foreach (var pointView in floatedPoints)
                        {
                            pointView._render(render, context);
                        }
                        foreach (var pointView in selectedPoints)
                        {
                            pointView._render(render, context);
                        }
                        render.restoreTransform();
                        break;
                    }
                // Without a root view, nothing is drawn and no transform is begun.
                case bool value when value == false:
                    {
                        break;
                    }
            }
        }
    }
}
