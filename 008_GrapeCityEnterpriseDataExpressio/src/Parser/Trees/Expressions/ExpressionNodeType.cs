namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// The kind of an <see cref="ExpressionNode"/>; None for a node that holds no expression.
	/// </summary>
	public enum ExpressionNodeType
	{
		None,
		SimpleName,
		QualifiedName,
		DictionaryLookup,
		CallOrIndex,
		Literal,
		Nothing,
		InstanceReference,
		TypeReference,
		IntrinsicCast,
		NewObject,
		Parenthesized,
		UnaryOperator,
		BinaryOperator
	}
}
