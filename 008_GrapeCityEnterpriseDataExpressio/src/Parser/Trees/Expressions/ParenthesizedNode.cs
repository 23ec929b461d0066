namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// An expression in parentheses.
	/// </summary>
	public sealed class ParenthesizedNode : ExpressionNode
	{
		public ParenthesizedNode(ExpressionNode operand, Span span) : base(ExpressionNodeType.Parenthesized, span)
		{
			Operand = operand;
		}

		public ExpressionNode Operand { get; }
	}
}
