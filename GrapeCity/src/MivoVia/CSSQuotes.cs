namespace MivoVia
{
	/// <summary>
	/// The open and close quotes of the quotes property.
	/// The head of a chain of values (written from its callers): further entries are boxed copies of
	/// this struct in m_oNext, null at the end.
	/// </summary>
	public struct CSSQuotes
	{
		public CSSQuotes(CSSQuotes a)
		{
			this = a;
		}

		public CSSValue m_vOpen;
		public CSSValue m_vClose;
		public object m_oNext;
	}
}
