/*
 * Produces a node's normal, hover, selected and unselected styles, and exposes the color builder
 * it holds for node colors.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeStyleBuilder
    {
        ISankeyNodeColorBuilder _nodeColorBuilder
        {
            get;
        }

        IStyle _buildNodeStyle(ISankeyNodeView nodeView);

        IStyle _buildNodeHoverStyle(ISankeyNodeView nodeView);

        IStyle _buildNodeSelectedStyle(ISankeyNodeView nodeView);

        IStyle _buildNodeUnselectedStyle(ISankeyNodeView nodeView);
    }
}
