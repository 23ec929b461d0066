/*
 * Generic form of the same position lookup, returning a related view model of type T for a given
 * x, y.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IQueryShowViewModel<T> : IViewModel
	{
		T _queryRelatedViewModel(double x, double y);
	}

}
