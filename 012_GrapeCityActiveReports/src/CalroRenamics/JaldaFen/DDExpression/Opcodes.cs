namespace CalroRenamics.JaldaFen.DDExpression
{
	/// <summary>
	/// The operators an <see cref="Evaluator"/> program holds. The parser pushes each after its
	/// operands, so binary operators take two values from the stack, unary ones one, and IfTrue
	/// three (condition, value when true, value when false).
	/// </summary>
	internal enum Opcodes
	{
		/// <summary>Pushes the "this" object given to Execute.</summary>
		This,
		/// <summary>cond ? a : b</summary>
		IfTrue,
		/// <summary>a || b</summary>
		Cond_Or,
		/// <summary>a &amp;&amp; b and a &amp; b: logical on booleans, bitwise on integers.</summary>
		And,
		/// <summary>a | b: logical on booleans, bitwise on integers.</summary>
		Or,
		/// <summary>a ^ b: logical on booleans, bitwise on integers.</summary>
		Xor,
		Equal,
		NotEqual,
		Less,
		Greater,
		LessEqual,
		GreaterEqual,
		/// <summary>value is Type</summary>
		Is,
		/// <summary>value as Type</summary>
		As,
		ShiftLeft,
		ShiftRight,
		Add,
		Sub,
		Multiply,
		Divide,
		Mod,
		/// <summary>-a</summary>
		ReverseSign,
		/// <summary>*a: pointers are not supported, so this always fails.</summary>
		Dereference,
		/// <summary>~a</summary>
		BitwiseComplement,
		/// <summary>!a</summary>
		Cond_Not
	}
}
