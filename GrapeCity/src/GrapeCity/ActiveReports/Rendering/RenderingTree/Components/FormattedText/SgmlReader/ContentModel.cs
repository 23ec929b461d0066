using System;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
	/// <summary>
	/// DTD Attribute presence
	/// </summary>
	public enum AttributePresence
	{
		/// <summary>DEFAULT</summary>
		Default,
		/// <summary>FIXED</summary>
		Fixed,
		/// <summary>REQUIRED</summary>
		Required,
		/// <summary>IMPLIED</summary>
		Implied
	}

	/// <summary>
	/// DTD Attribute type
	/// </summary>
	public enum AttributeType
	{
		/// <summary>DEFAULT User specified default</summary>
		Default,
		/// <summary>CDATA Character data</summary>
		CDATA,
		/// <summary>ENTITY Entity name</summary>
		ENTITY,
		/// <summary>ENTITIES List of entity names</summary>
		ENTITIES,
		/// <summary>ID Identifier</summary>
		ID,
		/// <summary>IDREF Identifier reference</summary>
		IDREF,
		/// <summary>IDREFS List of identifier references</summary>
		IDREFS,
		/// <summary>NAME Name</summary>
		NAME,
		/// <summary>NAMES List of names</summary>
		NAMES,
		/// <summary>NMTOKEN Name token</summary>
		NMTOKEN,
		/// <summary>NMTOKENS List of name tokens</summary>
		NMTOKENS,
		/// <summary>NUMBER Number</summary>
		NUMBER,
		/// <summary>NUMBERS List of numbers</summary>
		NUMBERS,
		/// <summary>NUTOKEN Number token</summary>
		NUTOKEN,
		/// <summary>NUTOKENS List of number tokens</summary>
		NUTOKENS,
		/// <summary>NOTATION Name of a notation</summary>
		NOTATION,
		/// <summary>ENUMERATION Enumerated name</summary>
		ENUMERATION
	}

	/// <summary>
	/// DTD Content model declared content
	/// </summary>
	public enum DeclaredContent
	{
		/// <summary>DEFAULT</summary>
		Default,
		/// <summary>CDATA Parsed character data</summary>
		CDATA,
		/// <summary>RCDATA Replaceable character data</summary>
		RCDATA,
		/// <summary>EMPTY</summary>
		EMPTY
	}

	/// <summary>
	/// DTD Content model group type
	/// </summary>
	public enum GroupType
	{
		/// <summary>None</summary>
		None,
		/// <summary>And</summary>
		And,
		/// <summary>Or</summary>
		Or,
		/// <summary>Sequence</summary>
		Sequence
	}

	/// <summary>
	/// DTD Content item occurrence
	/// </summary>
	public enum Occurrence
	{
		/// <summary>REQUIRED</summary>
		Required,
		/// <summary>OPTIONAL</summary>
		Optional,
		/// <summary>ZERO_OR_MORE</summary>
		ZeroOrMore,
		/// <summary>ONE_OR_MORE</summary>
		OneOrMore
	}
}
