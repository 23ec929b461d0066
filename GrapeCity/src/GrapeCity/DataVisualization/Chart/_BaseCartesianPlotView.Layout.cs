/*
 * Lays out plot content and exposes the rectangles of bounded overlay views. Stack layout runs
 * just before coordinate system attachment.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> where TOwnerView : IPlotListLayoutView where TGroupView : ICartesianGroupView where TSeriesView : ICartesianSeriesView where TPointView : ICartesianPointView
    {
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // Clearing the visual views and the cached base line first means this pass rebuilds
            // visuals and recomputes the base line from the current axis scales rather than
            // reusing stale values.
            _visualViews.setLength(0);
            cachedBaseLine = null;
            _layoutGroupViews(render, rectangle, context);
        }

        public List<_RectangleShape> _getLayoutShapes()
        {
            var result = new List<_RectangleShape>();
            // With a filtered data scale, no shapes are collected and the list comes back empty.
            if (!HasFilteredDataScale())
            {
                foreach (var overlayView in _getOverlayViews())
                {
                    // Only overlays exposing IBoxBounded contribute; each one adds a rectangle
                    // shape built from a copy of its bounds.
                    var boundedView = overlayView.queryInterface("IBoxBounded") as IBoxBounded;
                    if (boundedView != null)
                    {
                        result.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(boundedView.CloneRectangle()));
                    }
                }
                return result;
            }
            return result;
        }

        protected override void _beforeAttachCoordinateSystem()
        {
            base._beforeAttachCoordinateSystem();
            // Stacking runs after the base preparation and before axes attach.
            _layoutStack();
        }
    }
}
