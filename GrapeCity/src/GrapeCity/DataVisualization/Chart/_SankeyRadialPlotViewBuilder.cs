/*
 * Singleton factory that builds a radial Sankey plot view, but only for definitions of the radial
 * Sankey type. For any other definition it returns null.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
public class _SankeyRadialPlotViewBuilder : IPlotViewBuilder
{
public static readonly _SankeyRadialPlotViewBuilder _defaultBuilder = new _SankeyRadialPlotViewBuilder();


/**
     * @internal
     */

public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
{
if ((plotDefinition as ISankeyPlotDefinition) != null)
{
// A Sankey definition that is not radial also yields null.
if ((plotDefinition as ISankeyRadialPlotDefinition) != null)
{
var _sankeyGraphDefinition = plotDefinition as ISankeyRadialPlotDefinition;
// If plotData is not an ISankeyPlotDataModel, the `as` cast passes null to the view.
return new _SankeyRadialPlotView<IPlotListLayoutView>(layoutView, _sankeyGraphDefinition, plotData as ISankeyPlotDataModel);
}
return null;
}
else
{
return null;
}
}
}
}
