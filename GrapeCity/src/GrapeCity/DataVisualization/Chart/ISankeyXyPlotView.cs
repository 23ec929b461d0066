/*
 * The Xy form of the Sankey plot view, narrowing its flow list, node list and definition to Xy
 * types. Besides the full node list, it returns separate lists of the nodes acting as sources and
 * the nodes acting as targets.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// SankeyPlot的内部View。
    /// </summary>
    public interface ISankeyXyPlotView : ISankeyPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        /// <summary>
        /// 获得Sankey图所有的调用连线。
        /// </summary>
        List<ISankeyXyFlowView> _flowViews { get; }

        /// <summary>
        /// 获取Sankey图所有的类节点。
        /// </summary>
        List<ISankeyXyNodeView> _nodeViews { get; }

        ISankeyXyPlotDefinition _sankeyPlotDefinition();

        /// <summary>
        /// 获取作为源的节点。
        /// </summary>
        List<ISankeyXyNodeView> _getSourceNodeViews();

        /// <summary>
        /// 获取作为目的的节点。
        /// </summary>
        List<ISankeyXyNodeView> _getTargetNodeViews();
    }
}
