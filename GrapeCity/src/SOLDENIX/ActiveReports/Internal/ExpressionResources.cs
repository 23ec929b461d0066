namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Missing from the tree and written from its callers: the messages of the expression lexer and parsers
	/// (ExpressionLexer, ExpressionParser and CalroRenamics' DDExpression.Expression). Their callers named it
	/// GrapeCity.ActiveReports.Resources, a name that would hide the Properties Resources classes that files
	/// of GrapeCity.ActiveReports.* import, so it stands under this name.
	/// </summary>
	internal static class ExpressionResources
	{
		/// <summary>A name in the expression resolves to no class, member, named item or named value.</summary>
		internal static string DDExpressionException1 => "The name cannot be resolved to a class, member or named value.";

		/// <summary>sizeof is parsed for its syntax only.</summary>
		internal static string DDExpressionException2 => "sizeof is not supported in expressions.";

		/// <summary>typeof names a type that cannot be found.</summary>
		internal static string DDExpressionException3 => "The type in the typeof expression cannot be found.";

		/// <summary>Array types and the \x, \u and \U escape sequences.</summary>
		internal static string DDExpressionException4 => "This syntax is not supported in expressions.";

		/// <summary>An integer literal that does not fit a long.</summary>
		internal static string DDLexerException1 => "The integer literal is too large.";
	}
}
