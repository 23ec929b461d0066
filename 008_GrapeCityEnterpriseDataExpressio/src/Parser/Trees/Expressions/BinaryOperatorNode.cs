namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// An operator between two operands.
	/// </summary>
	public sealed class BinaryOperatorNode : ExpressionNode
	{
		public BinaryOperatorNode(OperatorType @operator, ExpressionNode leftOperand, ExpressionNode rightOperand, Span span) : base(ExpressionNodeType.BinaryOperator, span)
		{
			Operator = @operator;
			LeftOperand = leftOperand;
			RightOperand = rightOperand;
		}

		public OperatorType Operator { get; }

		public ExpressionNode LeftOperand { get; }

		public ExpressionNode RightOperand { get; }
	}
}
