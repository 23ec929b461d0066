/*
 * Syntax tree node that accesses a named property on the result of an inner expression.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPropertyAccessExpressionSyntaxTree : IExpressionSyntaxTree
	{
		IExpressionSyntaxTree _expression { get; }
		string _name { get; }
	}
}
