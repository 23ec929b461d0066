using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A call or an index: TargetExpression(Arguments).
	/// </summary>
	public sealed class CallOrIndexNode : ExpressionNode
	{
		public CallOrIndexNode(ExpressionNode targetExpression, ArgumentList arguments, Span span) : base(ExpressionNodeType.CallOrIndex, span)
		{
			TargetExpression = targetExpression;
			Arguments = arguments;
		}

		public ExpressionNode TargetExpression { get; }

		public ArgumentList Arguments { get; }
	}
}
