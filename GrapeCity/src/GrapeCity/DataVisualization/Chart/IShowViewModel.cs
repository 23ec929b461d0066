/*
 * A view model that reports whether it contains a given point.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IShowViewModel:IViewModel
    {
        bool contains(IPoint point);
    }
}
