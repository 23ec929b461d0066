/*
 * Callback invoked with an IAxisScale, returning nothing to its caller.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate void AxisScaleChangeCallback(IAxisScale scale);
}
