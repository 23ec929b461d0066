/*
 * Scale arguments shared by axes, exposing only a read-only axis type.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IAxesCommonScaleArgumentsOption : IOption
	{
		AxisType type { get; }
	}
}
