namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The kinds of token the CSS scanner hands the value parser (written from the parser's calls).
	/// </summary>
	internal enum eCSSToken
	{
		/// <summary>A name: "font-size", "red".</summary>
		Ident,
		/// <summary>'@' and a name; the name is the token's text.</summary>
		AtKeyword,
		/// <summary>'#' and a name, such as a hex colour; the text leaves out the '#'.</summary>
		ID,
		/// <summary>A number without a unit.</summary>
		Number,
		/// <summary>A number with '%'; the number is held as a fraction (50% is 0.5).</summary>
		Percentage,
		/// <summary>A number with a unit name; the unit is the token's text.</summary>
		Dimension,
		/// <summary>A quoted string; the text is without its quotes, the quote is the symbol.</summary>
		String,
		/// <summary>White space; the text is the white space read.</summary>
		WhiteSpace,
		/// <summary>Any other single character.</summary>
		Symbol,
		/// <summary>The unquoted body of url(...), read by NextURL.</summary>
		URL,
		/// <summary>A name followed straight by '('; the '(' is left for the next token.</summary>
		Function,
		/// <summary>"&lt;!--" or "--&gt;".</summary>
		HTMLComment
	}
}
