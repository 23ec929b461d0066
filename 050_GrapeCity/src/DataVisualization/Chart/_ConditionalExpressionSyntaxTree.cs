/*
 * Represents a ternary conditional node with a condition and two branch expressions, all fixed at
 * construction and tagged SyntaxTreeKind.Conditional, which visitors reach through
 * _visitConditional.
 */
#nullable enable

namespace GrapeCity.DataVisualization.Chart
{
	public class _ConditionalExpressionSyntaxTree :
		_ExpressionSyntaxTree, IConditionalExpressionSyntaxTree
	{
		public IExpressionSyntaxTree _condition
		{
			get;
			private set;
		}

		public IExpressionSyntaxTree _trueExpression
		{
			get;
			private set;
		}

		public IExpressionSyntaxTree _falseExpression
		{
			get;
			private set;
		}

		public _ConditionalExpressionSyntaxTree(IExpressionSyntaxTree condition, IExpressionSyntaxTree trueExpression, IExpressionSyntaxTree falseExpression)
			: base(SyntaxTreeKind.Conditional)
		{
			_condition = condition;
			_trueExpression = trueExpression;
			_falseExpression = falseExpression;
		}

		public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			// Double dispatch: the node picks the visitor method for its own type, so the visitor
			// gets the concrete node and returns whatever result type R it defines.
			return visitor._visitConditional(this);
		}
	}
}
