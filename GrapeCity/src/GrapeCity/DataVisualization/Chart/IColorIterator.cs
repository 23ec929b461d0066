/*
 * Color iterator whose NextColor takes a take flag, and whose _equalsWith compares it with another
 * iterator.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IColorIterator
	{
		bool _equalsWith(IColorIterator iterator);
		IColor NextColor(bool take);
	}
}
