using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A member reached with a dot: Qualifier.Name.
	/// </summary>
	public sealed class QualifiedNameNode : ExpressionNode
	{
		public QualifiedNameNode(ExpressionNode qualifier, SimpleName name, Span span) : base(ExpressionNodeType.QualifiedName, span)
		{
			Qualifier = qualifier;
			Name = name;
		}

		public ExpressionNode Qualifier { get; }

		public SimpleName Name { get; }
	}
}
