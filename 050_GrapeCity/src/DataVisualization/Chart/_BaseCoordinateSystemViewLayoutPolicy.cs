/*
 * Provides the shared entry point for laying out a coordinate system view, plus a helper that
 * clips the plot area to a margin rectangle. `_layoutCoordinateSystem` first asks the subclass to
 * convert the generic view into its own view type, and only then calls the subclass layout, so
 * subclasses just supply the two abstract steps.
 */
using GcCore = GrapeCity.DataVisualization.Core;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseCoordinateSystemViewLayoutPolicy<TCoordinateSystemView> : ICoordinateSystemViewLayoutPolicy
         where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Returns null when the view is not one this policy handles, which makes
        /// `_layoutCoordinateSystem` return null.
        /// </summary>
        protected abstract TCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view);
        protected abstract ICoordinateSystemLayoutResult _layoutCoordinateSystemView(TCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle);

        public ICoordinateSystemLayoutResult _layoutCoordinateSystem(IRender render, IRectangle rectangle, IRenderContext context, ICoordinateSystemView view)
        {
            var coordinateSystemView = _convertCoordinateSystemView(view);
            if (coordinateSystemView != null)
            {
                // The argument order changes here: the subclass gets context before rectangle,
                // unlike the public method.
                return _layoutCoordinateSystemView(coordinateSystemView, render, context, rectangle);
            }
            return null;
        }

        /// <summary>
        /// Shrinks `innerPlotAreaRectangle` in place so it does not extend past
        /// `plotsMarginRectangle` on any side; the margin rectangle is only read, and the inner one
        /// never grows.
        /// </summary>
        protected virtual void _applyPlotsMarginRectangle(IRectangle innerPlotAreaRectangle, IRectangle plotsMarginRectangle)
        {
            if (innerPlotAreaRectangle.left < plotsMarginRectangle.left)
            {
                // Width is cut before left moves, so the right edge stays put; for example, left
                // 0, width 100 and margin left 10 give width 90 and left 10.
                innerPlotAreaRectangle.width -= plotsMarginRectangle.left - innerPlotAreaRectangle.left;
                innerPlotAreaRectangle.left = plotsMarginRectangle.left;
            }
            if (innerPlotAreaRectangle.right > plotsMarginRectangle.right)
            {
                // Only width changes here because the left edge stays fixed and only the right
                // side is trimmed.
                innerPlotAreaRectangle.width -= innerPlotAreaRectangle.right - plotsMarginRectangle.right;
            }
            if (innerPlotAreaRectangle.top < plotsMarginRectangle.top)
            {
                innerPlotAreaRectangle.height -= plotsMarginRectangle.top - innerPlotAreaRectangle.top;
                innerPlotAreaRectangle.top = plotsMarginRectangle.top;
            }
            if (innerPlotAreaRectangle.bottom > plotsMarginRectangle.bottom)
            {
                innerPlotAreaRectangle.height -= innerPlotAreaRectangle.bottom - plotsMarginRectangle.bottom;
            }
        }
    }
}
