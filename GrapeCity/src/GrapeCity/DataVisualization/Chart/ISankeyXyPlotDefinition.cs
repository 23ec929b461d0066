/*
 * Adds a node gap and a node width for the Xy Sankey layout.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyXyPlotDefinition : ISankeyPlotDefinition, IPlotDefinition, IQueryInterface
    {
        double _nodeGap { get; }

        double _nodeWidth { get; }
    }
}
