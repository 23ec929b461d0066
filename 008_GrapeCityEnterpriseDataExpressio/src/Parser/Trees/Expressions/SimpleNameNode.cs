using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A name standing alone, such as Fields.
	/// </summary>
	public sealed class SimpleNameNode : ExpressionNode
	{
		public SimpleNameNode(SimpleName name, Span span) : base(ExpressionNodeType.SimpleName, span)
		{
			Name = name;
		}

		public SimpleName Name { get; }
	}
}
