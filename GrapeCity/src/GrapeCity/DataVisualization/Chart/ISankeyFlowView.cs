/*
 * A drawn Sankey flow that can reach its plot view and its source and target node views. It
 * carries a settable color and a nullable weight, reports an index and a non-nullable shown
 * weight, and converts itself to an ISankeyFlowModel.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyFlowView : IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
    {
        double? _weight { get; }

        ISankeyPlotView _getSankeyPlotView();

        ISankeyNodeView _getSourceNodeView();

        ISankeyNodeView _getTargetNodeView();

        ISankeyFlowModel _toSankeyFlowModel();

        IColor _color { get; set; }
        int _getIndex();

        double _getShowWeight();
    }
}
