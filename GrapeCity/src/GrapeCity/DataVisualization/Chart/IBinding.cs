/*
 * Reads and writes a value of type T on an object passed in as object.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IBinding<T>
	{
		T _getValue(object obj);
		void _setValue(object obj, T value);
	}
}
