namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the font values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSFont
	{
		public CSSFont(CSSFont a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSFont();
		}

		public CSSValue m_vFamily;
		public CSSValue m_vSize;
		public CSSValue m_vSizeAdjust;
		public CSSValue m_vStretch;
		public CSSValue m_vStyle;
		public CSSValue m_vVariant;
		public CSSValue m_vVerticalFont;
		public CSSValue m_vWeight;
	}
}
