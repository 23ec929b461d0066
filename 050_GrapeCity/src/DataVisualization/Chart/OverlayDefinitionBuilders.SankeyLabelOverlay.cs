/*
 * Creates the overlay definition for Sankey node labels, drawn in front of the plot. The builder
 * returns one only when the text option's scope is exactly "Node", with case counting. It returns
 * null for a null option or any other scope.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _SankeyNodeLabelOverlayDefinition : _BaseOverlayDefinition<IPlotConfigTextOption>, ISankeyNodeLabelOverlayDefinition
    {
        public _SankeyNodeLabelOverlayDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }
    }

    public class _SankeyNodeLabelOverlayDefinitionBuilder : ISankeyNodeLabelOverlayDefinitionBuilder
    {
        public ISankeyNodeLabelOverlayDefinition _buildNodeLabelOverlayDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option)
        {
            if (option != null && option.scope == "Node")
            {
                return new _SankeyNodeLabelOverlayDefinition(plotDefinition, option);
            }

            return null;
        }
    }
}
