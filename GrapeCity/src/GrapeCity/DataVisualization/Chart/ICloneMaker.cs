/*
 * Produces a T from another T through _cloneOf.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICloneMaker<T>
	{
		T _cloneOf(T other);
	}
}
