/*
 * Creates an HLOC plot view only for an _HlocPlotDefinition and returns null for any other
 * definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _HlocPlotViewBuilder : IPlotViewBuilder
	{
		public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
		{
			if (plotDefinition is _HlocPlotDefinition)
			{
				return new _HlocPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _HlocPlotDefinition, plotData as ICartesianPlotDataModel);
			}
			return null;
		}
	}
}
