namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A string literal, "text" with doubled quotes for a quote; Literal is the text.
	/// </summary>
	public sealed class StringLiteralNode : LiteralNode
	{
		public StringLiteralNode(string literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public string Literal { get; }
	}
}
