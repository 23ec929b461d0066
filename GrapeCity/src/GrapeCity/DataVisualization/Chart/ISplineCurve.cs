/*
 * A polyline that keeps its original x and y coordinate lists and four separate lists of control
 * points.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISplineCurve : IPolyline
    {
        List<double> _originXs { get; }
        List<double> _originYs { get; }
        List<IPoint> _firstControlPoints { get; }
        List<IPoint> _secondControlPoints { get; }
        List<IPoint> _thirdControlPoints { get; }
        List<IPoint> _fourthControlPoints { get; }
    }
}
