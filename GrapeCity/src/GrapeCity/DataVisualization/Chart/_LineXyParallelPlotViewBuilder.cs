/*
 * Builds the plot view for a parallel line plot. It needs a layout view, a parallel definition and
 * data model, and a plot option type of "Line". Otherwise it returns null, so the caller gets no
 * view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParallelPlotViewBuilder : IPlotViewBuilder
    {
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
        {
            if (layoutView == null)
            {
                return null;
            }
            else if ((plotDefinition is IParallelPlotDefinition) && (plotData is IParallelPlotDataModel))
            {
                // The string comparison is exact and case-sensitive, so "line" or "Line " yields
                // null.
                if (plotDefinition._plotOption.type == "Line")
                {
                    IParallelPlotDefinition definition = plotDefinition as IParallelPlotDefinition;

                    IParallelPlotDataModel data = plotData as IParallelPlotDataModel;

                    return new _LineXyParallelPlotView<IPlotListLayoutView>(layoutView, definition, data);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
