/*
 * A bordered rectangle view that reports its current x and y scroll offsets and scrolls to a given
 * position.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IScrollableView : IBorderedRectangleView, IRectangleView, IView, IQueryInterface
    {
        double _getScrollX();

        double _getScrollY();

        void _scrollTo(double x, double y);
    }
}
