
/*
 * Describes a view that can be zoomed at a point, panned, reset and hit-tested, and exposes its
 * current zoom factor and bounds.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IZoomableView : IView, IQueryInterface {
        double _zoomFactor { get; }

        IRectangle _zoomBounds { get; }

        void _translate(double x, double y);
        void _zoomAt(double factor, double x, double y);
        void _reset();
        bool _isHitTested(double x, double y);
    }
}
