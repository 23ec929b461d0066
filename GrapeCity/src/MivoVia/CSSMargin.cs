namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the box (margins, borders, padding, outline) values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSMargin
	{
		public CSSMargin(CSSMargin a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSMargin();
		}

		public CSSRect m_rcBorderColor;
		public CSSRect m_rcBorderRadius;
		public CSSRect m_rcBorderStyle;
		public CSSRect m_rcBorderWidth;
		public CSSRect m_rcMargin;
		public CSSRect m_rcOutlineRadius;
		public CSSRect m_rcPadding;
		public CSSValue m_vFloatEdge;
		public CSSValue m_vOutlineColor;
		public CSSValue m_vOutlineStyle;
		public CSSValue m_vOutlineWidth;
	}
}
