/*
 * Creates a _SankeyXyPlotView when the plot definition is an xy sankey definition, and returns
 * null otherwise. The shared _defaultBuilder instance holds no state.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyPlotViewBuilder : IPlotViewBuilder
    {
        public static readonly _SankeyXyPlotViewBuilder _defaultBuilder = new _SankeyXyPlotViewBuilder();

        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
        {
            if (plotDefinition is ISankeyPlotDefinition && plotDefinition is ISankeyXyPlotDefinition sankeyXyPlotDefinition)
            {
                // plotData is cast with as, so data of any other model type reaches the view as
                // null.
                return new _SankeyXyPlotView<IPlotListLayoutView>(layoutView, sankeyXyPlotDefinition, plotData as ISankeyPlotDataModel);
            }
            return null;
        }
    }
}
