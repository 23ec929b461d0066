namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Common;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart.Options;
	using GrapeCity.DataVisualization.Chart;
	using GrapeCity.DataVisualization.Chart.Utilities;

	/// <summary>
	/// Plot definition for line plots drawn on parallel axes.
	/// </summary>
	public class _LineRadialParallelPlotDefinition : _BaseParallelPlotDefinition<IParallelEncodingsDefinition>
	{

		/// <summary>
		/// Empty encodings use empty lists for details, values and content rather than null, so
		/// callers can iterate them without null checks; the other parts stay null.
		/// </summary>
		protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition(){
			return (IParallelEncodingsDefinition)(new _ParallelEncodingsDefinition((IParallelDataOption)null, (List<IDetailEncodingDefinition>)(new List<IDetailEncodingDefinition>()), (List<IValueEncodingDefinition>)(new List<IValueEncodingDefinition>()), (IPlotItemLabelDefinition)null, (IPlotMarkerDefinition)null, (IAxisDefinition)null, (IAxisDefinition)null, (IPieceDefinition)null, (List<IContentEncodingDefinition>)(new List<IContentEncodingDefinition>()), (List<IContentEncodingDefinition>)(new List<IContentEncodingDefinition>())));
		}
	}
}
