/*
 * Builds an IAxisScale from an axis option and a major tick value model builder; the scale policy
 * and change callback arguments may be omitted.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisScaleBuilder
	{
		IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null);
	}
}
