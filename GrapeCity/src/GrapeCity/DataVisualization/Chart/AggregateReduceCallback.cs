/*
 * Reducer combining an accumulator of type T with a current DataValueType into a new T.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate T AggregateReduceCallback<T>(T prev, GrapeCity.DataVisualization.Options.DataValueType cur);
}
