/*
 * Syntax node for indexing: it pairs the expression being indexed with the expression that selects
 * the element, and a visitor's _visitElementAccess handles it.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ElementAccessExpressionSyntaxTree : _ExpressionSyntaxTree, IElementAccessExpressionSyntaxTree
	{
		IExpressionSyntaxTree _expr;
		IExpressionSyntaxTree _argExpr;
		/// <summary>
		/// Unlike the conditional node, both properties have public setters, so either child can be
		/// replaced after construction.
		/// </summary>
		public IExpressionSyntaxTree _expression
		{
			get
			{
				return this._expr;
			}
			set
			{
				this._expr = value;
			}
		}
		public IExpressionSyntaxTree _argumentExpression
		{
			get
			{
				return this._argExpr;
			}
			set
			{
				this._argExpr = value;
			}
		}
		public _ElementAccessExpressionSyntaxTree(IExpressionSyntaxTree expression, IExpressionSyntaxTree argumentExpression)
			: base(SyntaxTreeKind.ElementAccess)
		{
			this._expression = expression;
			this._argumentExpression = argumentExpression;
		}
		/// <summary>
		/// Hands this node to the visitor, which decides what R is.
		/// </summary>
		public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitElementAccess(this);
		}
	}
}
