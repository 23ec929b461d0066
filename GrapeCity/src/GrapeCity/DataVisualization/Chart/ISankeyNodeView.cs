/*
 * A drawn Sankey node. It carries its data value, palette color, text and tooltip options and
 * style builder. It can reach its plot view, reports its weight, index and internal style option,
 * and converts itself to an ISankeyNodeModel. Hover and selection come from the inherited view
 * interfaces.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeView : IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, ISupportConditionalFormattingRuleView
    {
        DataValueType _value
        {
            get;
        }

        ISankeyNodeStyleBuilder _nodeStyleBuilder
        {
            get;
        }

        IPlotConfigTextOption _textOption
        {
            get;
        }

        IPlotConfigTooltipOption _tooltipOption
        {
            get;
        }

        IColor _paletteColor
        {
            get;
        }

        ISankeyPlotView _getSankeyPlotView();

        double _weight();

        ISankeyNodeModel _toSankeyNodeModel();

        IDataPointStyleOption _internalStyle();
        int _getIndex();
    }
}
