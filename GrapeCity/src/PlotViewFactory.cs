/*
 * Creates a waterfall plot view when the definition is a waterfall definition and the data model
 * is Cartesian.
 */
using GrapeCity.DataVisualization.Chart;

/// <summary>
/// Builds the plot view for waterfall plots.
/// </summary>
internal class PlotViewFactory : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView plotListLayoutView, IPlotDefinition plotDefinition, IPlotDataModel plotDataModel)
    {
        if (plotDefinition is IWaterfallPlotDefinition && plotDataModel is ICartesianPlotDataModel)
        {

            return new _WaterfallPlotView<IPlotListLayoutView>(plotListLayoutView, plotDefinition as IWaterfallPlotDefinition, plotDataModel as ICartesianPlotDataModel);
        }

        // Any other pairing yields null, so callers must handle a null view.
        return null;
    }
}
