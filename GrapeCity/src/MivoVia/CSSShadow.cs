namespace MivoVia
{
	/// <summary>
	/// One text shadow: colour, offsets and blur radius.
	/// The head of a chain of values (written from its callers): further entries are boxed copies of
	/// this struct in m_oNext, null at the end.
	/// </summary>
	public struct CSSShadow
	{
		public CSSShadow(CSSShadow a)
		{
			this = a;
		}

		public CSSValue m_vColor;
		public CSSValue m_vXOffset;
		public CSSValue m_vYOffset;
		public CSSValue m_vRadius;
		public object m_oNext;
	}
}
