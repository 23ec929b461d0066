namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A literal value written in the expression.
	/// </summary>
	public abstract class LiteralNode : ExpressionNode
	{
		protected LiteralNode(Span span) : base(ExpressionNodeType.Literal, span)
		{
		}
	}
}
