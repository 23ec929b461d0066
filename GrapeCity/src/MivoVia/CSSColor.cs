namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the colour and background values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSColor
	{
		public CSSColor(CSSColor a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSColor();
		}

		public CSSValue m_vBackAttachment;
		public CSSValue m_vBackColor;
		public CSSValue m_vBackImage;
		public CSSValue m_vBackPositionX;
		public CSSValue m_vBackPositionY;
		public CSSValue m_vBackRepeat;
		public CSSValue m_vColor;
		public CSSValue m_vOpacity;
		public CSSValueList m_vlCursor;
	}
}
