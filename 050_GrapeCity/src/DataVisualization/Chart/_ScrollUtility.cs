/*
 * Builds one scrollbar for the given orientation through the DOM element manager and places it as
 * a strip of fixed thickness along the right or bottom edge of the given rectangle. Only the
 * scrollbar of the requested orientation is returned.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ScrollUtility
    {
        public static IScrollbar _buildScrollbar(Orientation orientation, IRectangle scrollbarRect, ISize contentSize, IDomElementManager domManager)
        {
            IScrollbar hScrollbar = null, vScrollbar = null;
            var scrollbarW = _ScrollableContainer.VSCROLLBAR_WIDTH_OR_HSCROLLBAR_HEIGHT;
            switch (orientation)
            {
                case Orientation.Horizontal:
                    {
                        hScrollbar = domManager._createScrollbar(Orientation.Horizontal, 0, scrollbarRect.width, 0, contentSize.width);
                        break;
                    }
                // Any orientation other than Horizontal takes this branch: the orientation is
                // passed on unchanged, and the scrollbar is sized by the rectangle height and
                // content height.
                default:
                    {
                        vScrollbar = domManager._createScrollbar(orientation, 0, scrollbarRect.height, 0, contentSize.height);

                        break;
                    }
            }
            if (vScrollbar != null)
            {
                // For example, with right 200, top 0 and height 100, the strip is x 189, y 0, 11
                // wide and 100 tall.
                vScrollbar._bounds = new Rect(scrollbarRect.right - scrollbarW, scrollbarRect.top, scrollbarW, scrollbarRect.height);
            }

            if (hScrollbar != null)
            {
                hScrollbar._bounds = new Rect(scrollbarRect.left, scrollbarRect.bottom - scrollbarW, scrollbarRect.width, scrollbarW);
            }

            return orientation == Orientation.Horizontal ? hScrollbar : vScrollbar;

        }
    }
}
