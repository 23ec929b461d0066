/*
 * A view that creates scrollbars for a given orientation, scrolls to a position and hit-tests
 * points.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IScrollableContainerOwner : IView, IQueryInterface
    {
        IScrollbar _createScrollbar(Orientation orientation);

        void _scrollTo(double x, double y);

        bool _isHitTested(double x, double y);
    }
}
