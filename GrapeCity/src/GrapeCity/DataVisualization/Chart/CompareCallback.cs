/*
 * Generic two-argument predicate over values of type T, returning a bool.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate bool CompareCallback<T>(T a, T b);
}
