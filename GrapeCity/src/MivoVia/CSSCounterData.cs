namespace MivoVia
{
	/// <summary>
	/// A counter name and its value (counter-increment, counter-reset).
	/// The head of a chain of values (written from its callers): further entries are boxed copies of
	/// this struct in m_oNext, null at the end.
	/// </summary>
	public struct CSSCounterData
	{
		public CSSCounterData(CSSCounterData a)
		{
			this = a;
		}

		public CSSValue m_vCounter;
		public CSSValue m_vValue;
		public object m_oNext;
	}
}
