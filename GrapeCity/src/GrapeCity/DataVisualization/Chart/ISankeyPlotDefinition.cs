/*
 * Defines a Sankey plot. It holds its encodings and its node label overlay, along with separate
 * palette color providers, value color providers and color iterators for nodes and for flows. It
 * also offers accessors for the node text option, the node and flow tooltip options, and the
 * Sankey config option. The IComparer<IView> shares its element type with
 * ISankeyPlotView._visualViews.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyPlotDefinition : IPlotDefinition, IQueryInterface
    {
        ISankeyEncodingsDefinition _encodingsDefinition
        {
            get;
        }

        ISankeyNodeLabelOverlayDefinition _nodeLabelOverlayDefinition
        {
            get;
        }

        IPaletteColorProvider _nodePaletteColorProvider
        {
            get;
        }

        IValueColorProvider _nodeValueColorProvider
        {
            get;
        }

        IPaletteColorProvider _flowPaletteColorProvider
        {
            get;
        }

        IValueColorProvider _flowValueColorProvider
        {
            get;
        }

        IComparer<IView> _visualViewOrderComparer
        {
            get;
        }

        IColorIterator _nodeColorIterator();

        IColorIterator _flowColorIterator();

        IPlotConfigTextOption _getNodeTextOption();
        IPlotConfigTooltipOption _getNodeTooltipOption();
        IPlotConfigTooltipOption _getFlowTooltipOption();
        ISankeyPlotConfigOption _getSankeyPlotConfigOption();
    }
}
