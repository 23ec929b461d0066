/*
 * Draws a tree map by turning a hierarchy of data models into a tree of point views that hangs
 * from a single root. The constructor resolves a point-space policy and a point-visibility policy
 * from the plot's plugin configuration. The getters hand those policies out. Layout and drawing
 * both wrap the root's work in a render transform with the plot's data-point and text styles
 * applied. Hit tests go to the root's hierarchy first and fall back to the base plot. Drawing
 * renders the whole tree once, then draws floated, selected and hovered points again so they land
 * on top.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _TreeMapPlotView<TOwnerView> :
        _BaseHierarchicalPlotView<TOwnerView, ITreeMapPointView>,
        ITreeMapPlotView
        where TOwnerView : IPlotListLayoutView
    {
        public _TreeMapPlotView(
            TOwnerView layoutView,
            _TreeMapPlotDefinition definition,
            IHierarchicalPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
            // The point-space policy is resolved once from the built-in builders, using this view
            // and the plot's plugins. It is kept in a readonly field and returned by
            // _getPointSpacePolicy.
            _pointSpacePolicy =
                _BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuilders()._pointSpacePolicy(
                    this, definition._plotConfigOption.plugins, definition._pluginCollection);
            this._pointVisibilityPolicy = this._createPointVisibilityPolicy(definition);
        }

        protected override ITreeMapPointView _createRootPointView(IBaseHierarchicalPointDataModel dataModel)
        {
            // The root view wraps the topmost data model and passes null for the two other
            // constructor arguments.
            return new _TreeMapPointView(this, null, dataModel, null);
        }

        private IPointVisibilityPolicy _createPointVisibilityPolicy(IPlotDefinition definition)
        {
            IPointVisibilityPolicy policy =
                _BuildInPointVisibilityPolicyBuilderCollection._buildInPointVisibilityPolicyBuilders().pointVisibilityPolicy(
                    this, definition._plotConfigOption.plugins, definition._pluginCollection);
            // If no built-in builder yields a visibility policy, the tree-map default is used, so
            // _getPointVisibilityPolicy never returns null.
            if (policy == null)
            {
                return new _DefaultTreeMapPointVisibilityPolicy();
            }
            return policy;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only hits at this plot's own z-level are answered; any other level returns null at
            // once, without consulting the base.
            if (currentZLevel != _zLevel)
            {
                return null;
            }
            var rectangle = _rectangle();
            // The point tree is searched only when the point lies inside the plot rectangle. A
            // miss, a null root or no point hit all fall through to the base hit test.
            if (rectangle != null && rectangle.contains(point))
            {
                var rootPointView = _rootPointView;
                if (rootPointView != null)
                {
                    HitTestResult hitTestResult =
                        rootPointView._hitTest(
                            point, currentZLevel, prediction);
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
            var rootPointView = _rootPointView;
            if (rootPointView != null)
            {
                // The transform brackets the style changes so they apply only to the root's layout
                // and are undone before the base layout runs.
                render.beginTransform();
                _OptionUtility._applyDataPointStyleOption(render, this._definition._plotConfigOption.style);
                _OptionUtility._applyTextStyleOption(render, this._definition._plotConfigOption.textStyle);
                rootPointView._layout(render, rectangle, context);
                render.restoreTransform();
                // The base layout runs only when a root exists; with a null root, nothing is laid
                // out.
                base._layoutContent(render, rectangle, context);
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
            return this._pointVisibilityPolicy;
        }

        public override void _draw(IRender render, IRenderContext context)
        {
            var rootPointView = _rootPointView;
            if (rootPointView != null)
            {
                render.beginTransform();
                _OptionUtility._applyDataPointStyleOption(render, _definition._plotConfigOption.style);
                _OptionUtility._applyTextStyleOption(render, _definition._plotConfigOption.textStyle);
                // Each list collects point views that need a second render pass after the full
                // tree is drawn.
                List<IHierarchicalPointView> hovered = new List<IHierarchicalPointView>();
                List<IHierarchicalPointView> selected = new List<IHierarchicalPointView>();
                List<IHierarchicalPointView> floated = new List<IHierarchicalPointView>();
                ((IHierarchicalPointView)rootPointView)._traverseHierarchicalPointView<ITraverseContext>(
                    delegate
                    (IHierarchicalPointView pointView, ITraverseContext traverseContext)
                    {
                        // Selection is checked before hover, and hover before floating, so each
                        // point joins at most one list. For example, a point that is both selected
                        // and hovered goes only into selected.
                        if (pointView._isSelected())
                        {
                            ArrayExtension.push(selected, new[] { (IHierarchicalPointView)pointView });
                            return;
                        }
                        if (pointView._isHover())
                        {
                            ArrayExtension.push(hovered, new[] { (IHierarchicalPointView)pointView });
                            return;
                        }
                        if (pointView._floated)
                        {
                            ArrayExtension.push(floated, new[] { (IHierarchicalPointView)pointView });
                        }
                    },
                    null);
                // The full tree renders with the context's _ignored flag set. The flag is cleared
                // before the second pass, so the collected points render with it off.
                context._ignored = true;
                rootPointView._render(render, context);
                context._ignored = false;

                // Floated points render first, then selected, then hovered, so hovered points are
                // painted last and end up on top.
                foreach(IHierarchicalPointView item in floated)
                {
                    item._render(render, context);
                }

                foreach(IHierarchicalPointView item2 in selected)
                {
                    item2._render(render, context);
                }

                foreach(IHierarchicalPointView item3 in hovered)
                {
                    item3._render(render, context);
                }

                render.restoreTransform();
            }
        }

        /// <summary>
        /// Both policies are fixed at construction and exposed through the getters above.
        /// </summary>
        private readonly IPointSpacePolicy _pointSpacePolicy;
        private readonly IPointVisibilityPolicy _pointVisibilityPolicy;
    }
}
