namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A whole-number literal, decimal or &H hexadecimal or &O octal.
	/// </summary>
	public sealed class IntegerLiteralNode : LiteralNode
	{
		public IntegerLiteralNode(long literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public long Literal { get; }
	}
}
