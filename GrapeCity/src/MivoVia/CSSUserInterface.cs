namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the user interface values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSUserInterface
	{
		public CSSUserInterface(CSSUserInterface a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSUserInterface();
		}

		public CSSValue m_vBehavior;
		public CSSValue m_vResizer;
		public CSSValue m_vUserFocus;
		public CSSValue m_vUserInput;
		public CSSValue m_vUserModify;
		public CSSValue m_vUserSelect;
		public CSSValueList m_vlKeyEquivalent;
	}
}
