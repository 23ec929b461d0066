using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Node item of sankey radial plot.
    /// </summary>
    public interface ISankeyRadialNodeView : ISankeyNodeView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, ISupportConditionalFormattingRuleView
    {
        /// <summary>
        /// Flows points to this node.
        /// </summary>
        List<ISankeyRadialFlowView> _incomes
        {
            get;
        }

        /// <summary>
        /// Flows start on this node.
        /// </summary>
        List<ISankeyRadialFlowView> _outcomes
        {
            get;
        }

        /// <summary>
        /// Normalized node location coordinate value.
        /// </summary>
        IPolarCoordinateValue _getLocation();

        /// <summary>
        /// Set node location.
        /// </summary>
        /// <param name="value">Node location after normalized.</param>
        void _setLocation(IPolarCoordinateValue value);

        /// <summary>
        /// Get flow thickness of given flow item.
        /// </summary>
        /// <returns>Flow thickness in radian.</returns>
        double _getWidthInRadian();

        /// <summary>
        /// Set node width.
        /// </summary>
        /// <param name="value">width in radian.</param>
        void _setWidthInRadian(double value);

        /// <summary>
        /// Node height in radius.
        /// </summary>
        /// <returns>Node height in radius.</returns>
        double _getHeightInRadius();

        /// <summary>
        /// Set node height in radius.
        /// </summary>
        /// <param name="value">Node height in radius.</param>
        void _setHeightInRadius(double value);

        /// <summary>
        /// Sankey radial plot which contains this node.
        /// </summary>
        /// <returns>Sankey radial plot.</returns>
        ISankeyRadialPlotView _sankeyPlotView();

        /// <summary>
        /// Rectangle shape used in layout for this node.
        /// </summary>
        _RectangleShape _getLayoutShape();
    }
}
