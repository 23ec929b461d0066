/*
 * Expression syntax tree node with read-only left and right operand subtrees.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBinaryExpressionSyntaxTree : IExpressionSyntaxTree
	{
		IExpressionSyntaxTree _leftOperand { get; }
		IExpressionSyntaxTree _rightOperand { get; }
	}
}
