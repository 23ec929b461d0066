/*
 * Cartesian overlay view that creates one overlay group view for each cartesian group view of its
 * owner plot. It lays out, draws and hit-tests its item views in list order. Layout and drawing
 * are wrapped in a render transform pair. Hit-testing walks the items in reverse and only runs at
 * this view's own z level.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianOverlayView<TOwnerView, TDefinition> : _BaseOverlayView<TOwnerView, TDefinition>, ICartesianOverlayView
        where TOwnerView : ICartesianPlotView
        where TDefinition : IOverlayDefinition
    {
        /// <summary>
        /// Item views handled by layout, draw and hit test; _itemViews returns this same list, not
        /// a copy.
        /// </summary>
        private readonly List<ICartesianOverlayItemView> _itemViewList = new List<ICartesianOverlayItemView>();
        /// <summary>
        /// Replaced with a fresh list each time _buildOverlayItemViews runs.
        /// </summary>
        private List<ICartesianOverlayGroupView> _overlayGroupViews = new List<ICartesianOverlayGroupView>();

        public _CartesianOverlayView(TOwnerView ownerView, TDefinition definition)
            : base(ownerView, definition) { }

        public List<ICartesianOverlayGroupView> _getGroupViews()
        {
            return _overlayGroupViews;
        }

        public List<ICartesianOverlayItemView> _itemViews()
        {
            return _itemViewList;
        }

        public override void _buildOverlayItemViews()
        {
            // Rebuilds the group views from scratch and discards the previous list.
            _overlayGroupViews = _createOverlayGroupViews();
        }

        protected List<ICartesianOverlayGroupView> _createOverlayGroupViews()
        {
            var retVal = new List<ICartesianOverlayGroupView>();
            // The callback runs once per cartesian group view in traversal order; no traverse
            // context is passed in.
            _getCartesianPlotView()._traverseCartesianGroupView(delegate (ICartesianGroupView groupView, ITraverseContext context)
             {
                 var overlayGroupView = _createOverlayGroupView(groupView);
                 // Only non-null results are pushed, so the result keeps traversal order minus
                 // skipped groups.
                 if (overlayGroupView != null)
                 {
                     retVal.push(overlayGroupView);
                 }
             }, null);

            return retVal;
        }

        protected ICartesianOverlayGroupView _createOverlayGroupView(ICartesianGroupView cartesianGroupView)
        {
            return new _CartesianOverlayGroupView(this, cartesianGroupView);
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // Item layouts sit between beginTransform and restoreTransform, so transform state
            // changed by items is restored afterwards.
            render.beginTransform();
            foreach (var item in _itemViews())
            {
                item._layout(render, context);
            }
            render.restoreTransform();
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Same bracketing as layout: items draw in list order, so later items paint over
            // earlier ones.
            render.beginTransform();
            foreach (var item in _itemViews())
            {
                item._render(render, context);
            }
            render.restoreTransform();
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // At any other z level the view returns null without asking its items.
            if (_zLevel == currentZLevel)
            {
                var itemViews = _itemViews();
                // Walks backwards because the last item is drawn on top. The topmost hit wins:
                // with items A, B, C overlapping the point, C is returned.
                for (var i = itemViews.Count - 1; i >= 0; i--)
                {
                    var hitResult = itemViews.get(i)._hitTest(point, currentZLevel, prediction);
                    if (hitResult != null)
                    {
                        return hitResult;
                    }
                }
            }
            return null;
        }

        public ICartesianPlotView _getCartesianPlotView()
        {
            // The cast always matches, because TOwnerView is constrained to ICartesianPlotView.
            return (ICartesianPlotView)_ownerView;
        }
    }
}
