/*
 * Supplies the value of a named point path property, as a DataValueType, to
 * IPointPathExpression._evaluate.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointPathExpressionAdapter  : IQueryInterface
	{
		DataValueType _getPointPathPropertyValue(string pointPathPropertyName);
	}
}
