/*
 * Generic test that tells whether a single item of type T meets a condition.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPrediction<T>
	{
		bool predicate(T item);
}
}
