namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the line values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSLine
	{
		public CSSLine(CSSLine a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSLine();
		}

		public CSSValue m_vColor;
		public CSSValue m_vMulti;
		public CSSValue m_vStyle;
		public CSSValue m_vWeight;
	}
}
