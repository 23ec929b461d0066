/*
 * Base for trendlines that turn x and y lists into a polyline; queryInterface always returns null.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class DiscretePointTrendline: IQueryInterface
    {
        public abstract IPolyline _calc(List<double> xs, List<double> ys);

        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
