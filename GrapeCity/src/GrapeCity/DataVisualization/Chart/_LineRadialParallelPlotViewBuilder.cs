/*
 * Builds a radial line parallel plot view only when the definition and data are parallel kinds,
 * the plot type is "Line" and a layout view is given; in every other case it returns null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRadialParallelPlotViewBuilder : IPlotViewBuilder
    {
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
        {
            if (plotDefinition is IParallelPlotDefinition && plotData is IParallelPlotDataModel && plotDefinition._plotOption.type == "Line" && layoutView != null)
            {
                IParallelPlotDefinition yDefinition = plotDefinition as IParallelPlotDefinition;
                IValueEncodingDefinition[] valueDefinitions = yDefinition._getValueDefinitions();
                // A missing or empty value encoding list, or a first encoding that is not a
                // parallel one, also leads to null.
                if (valueDefinitions != null && valueDefinitions.Length != 0 && valueDefinitions[0] is IParallelValueEncodingDefinition)
                {
                    return new _LineRadialParallelPlotView<IPlotListLayoutView>(layoutView, yDefinition, plotData as IParallelPlotDataModel);
                }
            }
            return null;
        }
    }
}
