/*
 * Creates the plot view for the radial parallel area plot. It returns null when the inputs don't
 * match, which declines the request.
 */
using GrapeCity.DataVisualization.Chart.Exceptions;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AreaRadialParallelPlotViewBuilder : IPlotViewBuilder
	{
		/// <param name="layoutView"></param>
		/// <param name="plotDefinition"></param>
		/// <param name="plotData"></param>
		/// <returns></returns>
		public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Chart.IPlotDataModel plotData)
		{
			// All four checks must hold: a parallel definition, parallel data, an Area option and
			// a non-null layout view. The casts below rely on the first two.
			if (plotDefinition is IParallelPlotDefinition && plotData is IParallelPlotDataModel && plotDefinition._plotOption.type == "Area" && layoutView != null)
			{
				var parallelPlotDefinition = plotDefinition as IParallelPlotDefinition;

				var valueDefinitions = parallelPlotDefinition._getValueDefinitions();

				// This is the same test the plugin applies: the first value definition must be a
				// parallel encoding, or the result is null.
				if (valueDefinitions != null && valueDefinitions.Length > 0 && ArrayExtension.@get(valueDefinitions, 0) is IParallelValueEncodingDefinition)
				{
					return new _AreaRadialParallelPlotView<IPlotListLayoutView>(layoutView, parallelPlotDefinition, plotData as IParallelPlotDataModel);
				}
			}

			return null;
		}
	}
}
