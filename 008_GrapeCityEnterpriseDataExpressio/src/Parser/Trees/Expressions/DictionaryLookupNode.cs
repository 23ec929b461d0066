using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A member reached with an exclamation mark: Qualifier!Name, as in Fields!Amount.
	/// </summary>
	public sealed class DictionaryLookupNode : ExpressionNode
	{
		public DictionaryLookupNode(ExpressionNode qualifier, SimpleName name, Span span) : base(ExpressionNodeType.DictionaryLookup, span)
		{
			Qualifier = qualifier;
			Name = name;
		}

		public ExpressionNode Qualifier { get; }

		public SimpleName Name { get; }
	}
}
