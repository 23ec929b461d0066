/*
 * Builds the label string for a node view from a text option.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeLabelTextBuilder
    {
        string _buildNodeLabelText(ISankeyNodeView nodeView, IPlotConfigTextOption textOption);
    }
}
