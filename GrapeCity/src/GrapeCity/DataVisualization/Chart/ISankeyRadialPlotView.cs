/*
 * The radial form of the Sankey plot view. It narrows the flow list, node list and definition to
 * radial types, gives its coordinate system view, and returns a list of _RectangleShape layout
 * shapes.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// SanKeyPlot的内部View。
    /// </summary>
    public interface ISankeyRadialPlotView : ISankeyPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        /// <summary>
        /// 获得Sankey图所有的调用连线。
        /// </summary>
        List<ISankeyRadialFlowView> _flowViews
        {
            get;
        }

        /// <summary>
        /// 获得Sankey图所有的类的节点。
        /// </summary>
        List<ISankeyRadialNodeView> _nodeViews
        {
            get;
        }

        ISankeyRadialPlotDefinition _sankeyPlotDefinition();

        ISankeyRadialCoordinateSystemView _sankeyCoordinateSystemView();

        List<_RectangleShape> _getLayoutShapes();
    }
}
