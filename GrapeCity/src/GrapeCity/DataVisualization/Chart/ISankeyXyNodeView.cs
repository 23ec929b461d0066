/*
 * An Xy Sankey node that is also a rectangle view. It keeps lists of incoming and outgoing
 * ISankeyXyFlowView items and is laid out into a given rectangle using a renderer and a render
 * context.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyXyNodeView : ISankeyNodeView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, ISupportConditionalFormattingRuleView, IRectangleView
    {
        /// <summary>
        /// 孔径进入节点
        /// </summary>
        List<ISankeyXyFlowView> _incomes { get; }

        /// <summary>
        /// 调用流出节点
        /// </summary>
        List<ISankeyXyFlowView> _outcomes { get; }

        ISankeyXyPlotView _sankeyPlotView();

        void _layout(IRender render, IRectangle rectangle, IRenderContext context);
    }
}
