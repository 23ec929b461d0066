/*
 * Expression evaluated against a point through an adapter that supplies property values by name;
 * it returns the result as a plain object.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointPathExpression
	{
		object _evaluate(IPointPathExpressionAdapter adapter);
	}
}
