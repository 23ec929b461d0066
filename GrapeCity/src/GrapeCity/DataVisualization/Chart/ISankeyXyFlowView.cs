/*
 * An Xy Sankey flow between two ISankeyXyNodeView ends. It has get and set method pairs for its
 * start point, end point and curve width, and gives access to its Xy plot view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyXyFlowView : ISankeyFlowView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
    {
        ISankeyXyNodeView _source { get; }
        ISankeyXyNodeView _target { get; }

        IPoint _getStart();
        void _setStart(IPoint value);
        IPoint _getEnd();
        void _setEnd(IPoint value);
        double _getCurveWidth();
        void _setCurveWidth(double value);

        ISankeyXyPlotView _sankeyPlotView();
    }
}
