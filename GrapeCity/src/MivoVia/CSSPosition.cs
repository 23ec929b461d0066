namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the position and size values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSPosition
	{
		public CSSPosition(CSSPosition a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSPosition();
		}

		public CSSRect m_rcOffset;
		public CSSValue m_vBoxSizing;
		public CSSValue m_vHeight;
		public CSSValue m_vMaxHeight;
		public CSSValue m_vMaxWidth;
		public CSSValue m_vMinHeight;
		public CSSValue m_vMinWidth;
		public CSSValue m_vPosition;
		public CSSValue m_vWidth;
		public CSSValue m_vZIndex;
	}
}
