namespace MivoVia
{
	/// <summary>
	/// A list value of a CSS property.
	/// The head of a chain of values (written from its callers): further entries are boxed copies of
	/// this struct in m_oNext, null at the end.
	/// </summary>
	public struct CSSValueList
	{
		public CSSValueList(CSSValueList a)
		{
			this = a;
		}

		public CSSValue m_vValue;
		public object m_oNext;
	}
}
