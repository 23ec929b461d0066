/*
 * Creates the plot view for radial parallel area plots and returns null when the definition, plot
 * data or layout view do not fit.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelPlotViewBuilder : IPlotViewBuilder
    {
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
        {
            if (plotDefinition is IParallelPlotDefinition && plotDefinition._plotOption.type == "Area")
            {
                var parallelPlotDataModel = plotData as IParallelPlotDataModel;
                var parallelPlotDef = plotDefinition as IParallelPlotDefinition;
                var valueDefs = parallelPlotDef._getValueDefinitions();
                // Repeats the plugin's value-definition checks. It also rejects a null layout view
                // and plot data that is not a parallel data model, because the as cast above
                // yields null in that case.
                if (valueDefs != null && valueDefs.Length != 0 && valueDefs[0] is IParallelValueEncodingDefinition && layoutView != null && parallelPlotDataModel != null)
                {
                    return new _AreaRadialParallelPlotView<IPlotListLayoutView>(layoutView, parallelPlotDef, parallelPlotDataModel);
                }
            }
            return null;
        }
    }
}
