namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the page break values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSBreaks
	{
		public CSSBreaks(CSSBreaks a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSBreaks();
		}

		public CSSValue m_vOrphans;
		public CSSValue m_vPage;
		public CSSValue m_vPageBreakAfter;
		public CSSValue m_vPageBreakBefore;
		public CSSValue m_vPageBreakInside;
		public CSSValue m_vWidows;
	}
}
