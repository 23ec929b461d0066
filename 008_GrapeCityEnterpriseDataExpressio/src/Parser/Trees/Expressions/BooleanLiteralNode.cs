namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// True or False.
	/// </summary>
	public sealed class BooleanLiteralNode : LiteralNode
	{
		public BooleanLiteralNode(bool literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public bool Literal { get; }
	}
}
