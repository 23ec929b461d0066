/*
 * Turns a plot text option into a node-label overlay drawn in front. An overlay is made only for a
 * non-null option whose scope is exactly "Node". Any other scope, and a null option, yields null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeLabelOverlayDefinition : _BaseOverlayDefinition<IPlotConfigTextOption>, ISankeyNodeLabelOverlayDefinition
    {
        /// <summary>
        /// OverlayDisplay.Front is fixed. The caller chooses only the plot and the text option.
        /// </summary>
        public _SankeyNodeLabelOverlayDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option) : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }
    }

    public class _SankeyNodeLabelOverlayDefinitionBuilder : ISankeyNodeLabelOverlayDefinitionBuilder
    {
        public ISankeyNodeLabelOverlayDefinition _buildNodeLabelOverlayDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option)
        {
            switch (option) {
                case null:
                    return null;
                // The scope test is an ordinal, case-sensitive string comparison, so "node" or
                // "Nodes" falls through to the final null.
                case
			IPlotConfigTextOption textOption when (textOption.scope == "Node"):
                    return new _SankeyNodeLabelOverlayDefinition(plotDefinition, textOption);
            }
            return null;
        }
    }
}
