/*
 * Sorts an untyped object and returns the result, which is also untyped.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISorter
    {
        object _sort(object obj);
    }
}
