/*
 * A radial stack cluster with a start angle, sweep, outer and inner radius and centre, plus a
 * method that maps an angle and a radius to a point.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IStackRadialBarCluster : IStackClusterView
    {
        double _startAngle();

        double _sweep();

        double _radius();

        double _innerRadius();
        IPoint _center();

        IPoint _getPointCoordOnStackRadialBarCluster(double pointAngle, double pointRadius);
    }
}
