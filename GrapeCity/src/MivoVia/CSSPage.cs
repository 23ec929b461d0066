namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the page values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSPage
	{
		public CSSPage(CSSPage a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSPage();
		}

		public CSSValue m_vMarks;
		public CSSValue m_vSizeHeight;
		public CSSValue m_vSizeWidth;
	}
}
