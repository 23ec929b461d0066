/*
 * Returns the points of a shape as a list of IPoint.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public interface IShapePointsAccesser : IQueryInterface
    {
        List<IPoint> _getPoints();
    }
}
