/*
 * Builds a Sankey node label overlay definition from a plot definition and its text option.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeLabelOverlayDefinitionBuilder
    {
        ISankeyNodeLabelOverlayDefinition _buildNodeLabelOverlayDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option);
    }
}
