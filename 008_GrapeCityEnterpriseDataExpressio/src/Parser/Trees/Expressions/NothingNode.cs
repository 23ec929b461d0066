namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// The Nothing keyword.
	/// </summary>
	public sealed class NothingNode : ExpressionNode
	{
		public NothingNode(Span span) : base(ExpressionNodeType.Nothing, span)
		{
		}
	}
}
