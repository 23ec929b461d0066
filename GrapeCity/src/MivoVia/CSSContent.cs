namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the generated content values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSContent
	{
		public CSSContent(CSSContent a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSContent();
		}

		public CSSQuotes m_Quotes;
		public CSSCounterData m_cdCounterIncrement;
		public CSSCounterData m_cdCounterReset;
		public CSSValue m_vMarkerOffset;
		public CSSValueList m_vlContent;
	}
}
