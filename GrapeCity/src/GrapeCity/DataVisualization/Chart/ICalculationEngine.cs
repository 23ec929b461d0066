/*
 * Evaluates an expression string under a given name; evaluate returns void.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICalculationEngine
	{
		void evaluate(string name, string expression);
	}
}
