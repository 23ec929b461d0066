/*
 * Adds a node height given as a percentage of the radius, and a node gap in radians.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyRadialPlotDefinition : ISankeyPlotDefinition, IPlotDefinition, IQueryInterface
    {
        double _nodeHeightInPercentageOfRadius
        {
            get;
        }

        double _nodeGapInRadian
        {
            get;
        }
    }
}
