namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A literal with the D or @ type character, a Decimal.
	/// </summary>
	public sealed class NumericLiteralNode : LiteralNode
	{
		public NumericLiteralNode(decimal literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public decimal Literal { get; }
	}
}
