namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the list values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSList
	{
		public CSSList(CSSList a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSList();
		}

		public CSSValue m_vImage;
		public CSSValue m_vPosition;
		public CSSValue m_vType;
	}
}
