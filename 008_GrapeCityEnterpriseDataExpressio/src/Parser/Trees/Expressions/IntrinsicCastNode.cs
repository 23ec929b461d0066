using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A conversion function applied to its operand, such as CInt(Operand).
	/// </summary>
	public sealed class IntrinsicCastNode : ExpressionNode
	{
		public IntrinsicCastNode(IntrinsicType intrinsicType, ExpressionNode operand, Span span) : base(ExpressionNodeType.IntrinsicCast, span)
		{
			IntrinsicType = intrinsicType;
			Operand = operand;
		}

		public IntrinsicType IntrinsicType { get; }

		public ExpressionNode Operand { get; }
	}
}
