/*
 * Proxy that tests expressions for identity, looks up identity values, and receives results
 * through a callback.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICalculationEngineProxy
	{
		bool isIdentityExpression(string expression);
		object getIdentityValue(string identity);
		void resultCallback(object result);
	}
}
