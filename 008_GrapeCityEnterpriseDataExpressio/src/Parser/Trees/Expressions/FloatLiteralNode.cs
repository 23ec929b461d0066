namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A literal with a fraction or an exponent, or with the R or F type character.
	/// </summary>
	public sealed class FloatLiteralNode : LiteralNode
	{
		public FloatLiteralNode(double literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public double Literal { get; }
	}
}
