namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// The operators of the expression language: UnaryPlus, Negate and Not take one operand, the
	/// others two.
	/// </summary>
	public enum OperatorType
	{
		None,
		UnaryPlus,
		Negate,
		Not,
		Plus,
		Minus,
		Multiply,
		Divide,
		IntegralDivide,
		Modulus,
		Power,
		Concatenate,
		ShiftLeft,
		ShiftRight,
		Equals,
		NotEquals,
		LessThan,
		LessThanEquals,
		GreaterThan,
		GreaterThanEquals,
		Like,
		Is,
		And,
		AndAlso,
		Or,
		OrElse,
		Xor
	}
}
