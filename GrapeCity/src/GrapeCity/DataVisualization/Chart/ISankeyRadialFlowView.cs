namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Flow item of sankey radial plot.
    /// </summary>
    public interface ISankeyRadialFlowView : ISankeyFlowView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
    {
        /// <summary>
        /// Source node.
        /// </summary>
        ISankeyRadialNodeView _source
        {
            // Node the flow starts from.
            get;
        }

        /// <summary>
        /// Target node.
        /// </summary>
        ISankeyRadialNodeView _target
        {
            get;
        }

        /// <summary>
        /// Start point on source node.
        /// </summary>
        IPolarCoordinateValue _start
        {
            get;
        }

        /// <summary>
        /// End point on target node.
        /// </summary>
        IPolarCoordinateValue EndCoordinate
        {
            get;
        }

        /// <summary>
        /// Give the flow thickness in radian.
        /// </summary>
        double _curveWidthInRadian
        {
            get;
        }

        /// <summary>
        /// Sankey radial plot which contains this flow item.
        /// </summary>
        /// <returns>Sankey radial plot.</returns>
        ISankeyRadialPlotView _sankeyPlotView();

        /// <summary>
        /// Rectangle shape used in layout for this flow.
        /// </summary>
        _RectangleShape _getLayoutShape();
        
    }
}
