/*
 * Returns a line's segments as two lists of coordinate lists, one for x values and one for y
 * values.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISegmentedLineShape : IQueryInterface
    {
        List<List<double>> _getSegmentXs();

        List<List<double>> _getSegmentYs();
    }
}
