namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// An operator before its one operand: +, - or Not.
	/// </summary>
	public sealed class UnaryOperatorNode : ExpressionNode
	{
		public UnaryOperatorNode(OperatorType @operator, ExpressionNode operand, Span span) : base(ExpressionNodeType.UnaryOperator, span)
		{
			Operator = @operator;
			Operand = operand;
		}

		public OperatorType Operator { get; }

		public ExpressionNode Operand { get; }
	}
}
