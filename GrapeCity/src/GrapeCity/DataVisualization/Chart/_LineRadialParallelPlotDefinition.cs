namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart;

	/// <summary>
	/// Plot definition for line plots drawn on parallel axes.
	/// </summary>
	public class _LineRadialParallelPlotDefinition : _BaseParallelPlotDefinition<IParallelEncodingsDefinition>
	{

		/// <summary>
		/// Parallel plots read their encodings with the parallel encodings builder; without a given
		/// legend adopter the parallel one applies the legends to the plot's points.
		/// </summary>
		public _LineRadialParallelPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option, string coordianteSystemType, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder, ILegendAdopter legendAdopter)
		    : base(layoutDefinition, schema, option, coordianteSystemType, plotViewBuilder, plotDataBuilder, new _ParallelEncodingsDefinitionBuilder(), legendSymbolViewBuilder, legendAdopter ?? new _ParallelLegendAdopter())
		{
		}

		/// <summary>
		/// Empty encodings use empty lists for details, values and content rather than null, so
		/// callers can iterate them without null checks; the other parts stay null.
		/// </summary>
		protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition(){
			return new _ParallelEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());
		}
	}
}
