/*
 * Represents indexing one expression by another, tagged SyntaxTreeKind.ElementAccess and routed to
 * a visitor's _visitElementAccess; unlike the conditional and identifier nodes, both children have
 * public setters and can be swapped after construction.
 */
#nullable enable

namespace GrapeCity.DataVisualization.Chart
{
	public class _ElementAccessExpressionSyntaxTree : _ExpressionSyntaxTree, IElementAccessExpressionSyntaxTree
	{
		public IExpressionSyntaxTree _expression { get; set; }

		public IExpressionSyntaxTree _argumentExpression { get; set; }

		public _ElementAccessExpressionSyntaxTree(IExpressionSyntaxTree expression, IExpressionSyntaxTree argumentExpression)
			: base(SyntaxTreeKind.ElementAccess) {

			_expression = expression;
			_argumentExpression = argumentExpression;
		}

		public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitElementAccess(this);
		}
	}
}
