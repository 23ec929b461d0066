namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
	/// <summary>
	/// Value of used to control reader state and literal parsing
	/// </summary>
	internal enum LiteralType
	{
		/// <summary>Character data literal</summary>
		CDATA,
		/// <summary>System data literal</summary>
		SDATA,
		/// <summary>Processing instruction literal</summary>
		PI
	}

	/// <summary>
	/// Value of to specify case folding handling
	/// </summary>
	internal enum CaseFolding
	{
		/// <summary>No case folding</summary>
		None,
		/// <summary>Fold to uppercase</summary>
		ToUpper,
		/// <summary>Fold to lowercase</summary>
		ToLower
	}

	/// <summary>
	/// Values used to control reader state.
	/// </summary>
	internal enum State
	{
		/// <summary>Initial lookup state for markup</summary>
		Initial,
		/// <summary>Loading markup name tokens</summary>
		Markup,
		/// <summary>Loading end tag name</summary>
		EndTag,
		/// <summary>Loading attribute name</summary>
		Attr,
		/// <summary>Loading attribute value</summary>
		AttrValue,
		/// <summary>Loading text</summary>
		Text,
		/// <summary>Loading markup token by token</summary>
		PartialTag,
		/// <summary>Performing end tag auto-close</summary>
		AutoClose,
		/// <summary>Loading character data</summary>
		CData,
		/// <summary>Loading text content</summary>
		PartialText,
		/// <summary>Return pseudo-start tag</summary>
		PseudoStartTag,
		/// <summary>End of file</summary>
		Eof
	}
}
