/*
 * Exposes an axis's read-only settings: optional bounds and major and minor units as nullable
 * doubles, plus its position and axis type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisModel : IViewModel, IModel, IQueryInterface
	{
		double? max { get; }
		double? min { get; }
		double? majorUnit { get; }
		double? minorUnit { get; }
		AxisPosition position { get; }
		AxisType axisType { get; }
	}
}
