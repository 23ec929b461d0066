/*
 * Builds a calculation engine from a type string and a calculation engine proxy.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICalculationEngineBuilder : IQueryInterface
	{
		ICalculationEngine buildCalculationEngine(string type, ICalculationEngineProxy proxy);
	}
}
