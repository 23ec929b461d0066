/*
 * Callback comparing a previous and a current DataValueType and returning a bool.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate bool AggregateCompareCallback(GrapeCity.DataVisualization.Options.DataValueType prev, GrapeCity.DataVisualization.Options.DataValueType cur);
}
