/*
 * Lookup used across these interfaces: an object is asked for another capability by a string name
 * and answers with an IQueryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IQueryInterface
	{
		IQueryInterface queryInterface(string name);
	}
}
