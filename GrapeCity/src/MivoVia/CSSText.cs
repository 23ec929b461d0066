namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the text values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSText
	{
		public CSSText(CSSText a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSText();
		}

		public CSSShadow m_pTextShadow;
		public CSSValue m_vDecoration;
		public CSSValue m_vEnableKinsoku;
		public CSSValue m_vLetterSpacing;
		public CSSValue m_vLineHeight;
		public CSSValue m_vShrinkToFit;
		public CSSValue m_vTextAlign;
		public CSSValue m_vTextIndent;
		public CSSValue m_vTextJustify;
		public CSSValue m_vTextTransform;
		public CSSValue m_vUnicodeBidi;
		public CSSValue m_vVerticalAlign;
		public CSSValue m_vWhiteSpace;
		public CSSValue m_vWordSpacing;
		public CSSValue m_vWrapMode;
	}
}
