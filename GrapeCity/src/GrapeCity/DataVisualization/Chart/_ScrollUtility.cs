/*
 * Builds a scrollbar of the given orientation through the DOM element manager and places it along
 * the right edge (vertical) or bottom edge (horizontal) of the given rectangle, with the fixed
 * thickness taken from _ScrollableContainer.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ScrollUtility
    {
        public static IScrollbar _buildScrollbar(Orientation orientation, IRectangle scrollbarRect, ISize contentSize, IDomElementManager domManager)
        {
            const double scrollbarSize = _ScrollableContainer.VSCROLLBAR_WIDTH_OR_HSCROLLBAR_HEIGHT;
            IScrollbar scrollbar = null;
            // Any orientation other than Horizontal is treated as vertical; for example, a
            // rectangle whose right edge is 200 puts the bar at x = 189 with width 11.
            if (orientation != Orientation.Horizontal)
            {
                scrollbar = domManager._createScrollbar(orientation, 0, scrollbarRect.height, 0, contentSize.height);
                // The manager may return null; then null is returned and no bounds are set.
                if (scrollbar != null)
                {
                    scrollbar._bounds = new Rect(
                        scrollbarRect.right - scrollbarSize,
                        scrollbarRect.top,
                        scrollbarSize,
                        scrollbarRect.height);
                }
                return scrollbar;
            }

            scrollbar = domManager._createScrollbar(orientation, 0, scrollbarRect.width, 0, contentSize.width);

            if (scrollbar != null)
            {
                scrollbar._bounds = new Rect(
                    scrollbarRect.left,
                    scrollbarRect.bottom - scrollbarSize,
                    scrollbarRect.width,
                    scrollbarSize);
            }
            return scrollbar;
        }
    }
}
