namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A date literal between number signs, such as #1/31/2024#.
	/// </summary>
	public sealed class DateLiteralNode : LiteralNode
	{
		public DateLiteralNode(System.DateTime literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public System.DateTime Literal { get; }
	}
}
