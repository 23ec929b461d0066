/*
 * Generic clone contract whose clone method returns the same type T.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICloneable<T>
	{
		T clone();
	}
}
