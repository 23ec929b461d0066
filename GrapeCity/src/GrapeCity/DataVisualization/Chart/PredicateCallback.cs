/*
 * Generic predicate delegate that takes one value of type T and returns a bool.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public delegate bool PredicateCallback<T>(T value);
}
