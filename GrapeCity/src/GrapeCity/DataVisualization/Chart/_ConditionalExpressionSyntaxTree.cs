/*
 * Conditional syntax node: the constructor stores the condition and the two branch expressions
 * once, and the private setters keep them fixed afterwards.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ConditionalExpressionSyntaxTree : _ExpressionSyntaxTree, IConditionalExpressionSyntaxTree
	{
		public IExpressionSyntaxTree _condition { get; private set; }
		public IExpressionSyntaxTree _trueExpression { get; private set; }
		public IExpressionSyntaxTree _falseExpression { get; private set; }
		public _ConditionalExpressionSyntaxTree(
			IExpressionSyntaxTree condition,
			IExpressionSyntaxTree trueExpression,
			IExpressionSyntaxTree falseExpression
			)
			: base(SyntaxTreeKind.Conditional)
		{
			this._condition = condition;
			this._trueExpression = trueExpression;
			this._falseExpression = falseExpression;
		}
		/// <summary>
		/// Double dispatch: the visitor's _visitConditional receives this node and produces the
		/// result of type R.
		/// </summary>
		public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitConditional(this);
		}
	}
}
