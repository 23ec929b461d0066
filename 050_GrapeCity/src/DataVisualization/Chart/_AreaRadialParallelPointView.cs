/*
 * Represents one point of a radial parallel area series. It adds nothing to the radial symbol
 * point base, which receives the series view, the data model and an optional style builder.
 */
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AreaRadialParallelPointView : _RadialSymbolParallelPointView<IParallelSeriesView, IParallelPointDataModel>
	{
		/// <param name="seriesView"></param>
		/// <param name="model"></param>
		/// <param name="pointStyleBuilder"></param>
		public _AreaRadialParallelPointView(IParallelSeriesView seriesView, IParallelPointDataModel model, IPointStyleBuilder pointStyleBuilder) : base(seriesView, model, pointStyleBuilder)
		{

		}
	}
}
