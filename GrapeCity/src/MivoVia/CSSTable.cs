namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the table values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSTable
	{
		public CSSTable(CSSTable a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSTable();
		}

		public CSSValue m_vBorderCollapse;
		public CSSValue m_vBorderSpacingX;
		public CSSValue m_vBorderSpacingY;
		public CSSValue m_vCaptionSide;
		public CSSValue m_vEmptyCells;
		public CSSValue m_vLayout;
	}
}
