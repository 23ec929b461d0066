namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the display values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSDisplay
	{
		public CSSDisplay(CSSDisplay a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSDisplay();
		}

		public CSSRect m_rcClip;
		public CSSValue m_vClear;
		public CSSValue m_vDirection;
		public CSSValue m_vDisplay;
		public CSSValue m_vFloat;
		public CSSValue m_vOverflow;
		public CSSValue m_vVisibility;
	}
}
