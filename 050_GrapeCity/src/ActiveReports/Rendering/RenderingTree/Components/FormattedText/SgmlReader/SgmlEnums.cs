/*
 * Enumerations for an SGML reader: attribute presence and declared types, case folding, declared
 * element content, content group types, literal types, occurrence counts, reader states and
 * whitespace handling.
 */
namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
	public enum AttributePresence
	{
		/// <summary>
		/// Default is 0 in AttributePresence, AttributeType and DeclaredContent, so an unset field
		/// of any of these holds Default.
		/// </summary>
		Default = 0,
		Fixed = 1,
		Required = 2,
		Implied = 3
	}

	public enum AttributeType
	{
		Default = 0,
		CDATA = 1,
		ENTITY = 2,
		ENTITIES = 3,
		ID = 4,
		IDREF = 5,
		IDREFS = 6,
		NAME = 7,
		NAMES = 8,
		NMTOKEN = 9,
		NMTOKENS = 10,
		NUMBER = 11,
		NUMBERS = 12,
		NUTOKEN = 13,
		NUTOKENS = 14,
		NOTATION = 15,
		ENUMERATION = 16
	}

	internal enum CaseFolding
	{
		None = 0,
		ToUpper = 1,
		ToLower = 2
	}

	public enum DeclaredContent
	{
		Default = 0,
		CDATA = 1,
		RCDATA = 2,
		EMPTY = 3
	}

	public enum GroupType
	{
		None = 0,
		And = 1,
		Or = 2,
		Sequence = 3
	}

	internal enum LiteralType
	{
		CDATA = 0,
		SDATA = 1,
		PI = 2
	}

	public enum Occurrence
	{
		Required = 0,
		Optional = 1,
		ZeroOrMore = 2,
		OneOrMore = 3
	}

	internal enum State
	{
		/// <summary>
		/// Initial is 0, so a new State field starts at Initial; Eof is the last value, 11.
		/// </summary>
		Initial = 0,
		Markup = 1,
		EndTag = 2,
		Attr = 3,
		AttrValue = 4,
		Text = 5,
		PartialTag = 6,
		AutoClose = 7,
		CData = 8,
		PartialText = 9,
		PseudoStartTag = 10,
		Eof = 11
	}

	public enum WhitespaceHandling
	{
		All = 0,
		Significant = 1,
		None = 2
	}
}
