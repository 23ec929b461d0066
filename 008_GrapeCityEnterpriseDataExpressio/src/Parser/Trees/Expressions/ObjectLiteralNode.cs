namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A character literal, "c"c; Literal is the character.
	/// </summary>
	public sealed class ObjectLiteralNode : LiteralNode
	{
		public ObjectLiteralNode(object literal, Span span) : base(span)
		{
			Literal = literal;
		}

		public object Literal { get; }
	}
}
