/*
 * The view model of a node. It holds the node's data value, its text, tooltip and style options,
 * and settable hover and selected flags for its interaction state.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeModel : IViewModel, IModel, IQueryInterface
    {
        Options.DataValueType value
        {
            get;
        }

        Options.IPlotConfigTextOption text
        {
            get;
        }

        Options.IPlotConfigTooltipOption tooltip
        {
            get;
        }

        Options.IDataPointStyleOption style { get; }

        bool hover { get; set; }

        bool selected { get; set; }
    }
}
