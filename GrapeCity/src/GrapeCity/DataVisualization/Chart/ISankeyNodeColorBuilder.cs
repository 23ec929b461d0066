/*
 * Builds the color for a given Sankey node view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeColorBuilder
    {
        IColor _buildNodeColor(ISankeyNodeView nodeView);
    }
}
