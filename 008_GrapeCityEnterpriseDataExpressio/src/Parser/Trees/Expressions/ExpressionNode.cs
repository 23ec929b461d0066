namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A node of a parsed expression. Its span runs from its first character to just after its
	/// last one. A node of this class itself stands for text that could not be parsed; IsBad is
	/// then set.
	/// </summary>
	public class ExpressionNode
	{
		public ExpressionNode(ExpressionNodeType type, Span span) : this(type, span, false)
		{
		}

		private ExpressionNode(ExpressionNodeType type, Span span, bool isBad)
		{
			Type = type;
			Span = span;
			IsBad = isBad;
		}

		/// <summary>
		/// Creates the node that stands for text that could not be parsed.
		/// </summary>
		public static ExpressionNode Bad(Span span) => new ExpressionNode(ExpressionNodeType.None, span, true);

		public ExpressionNodeType Type { get; }

		public Span Span { get; }

		public bool IsBad { get; }
	}
}
