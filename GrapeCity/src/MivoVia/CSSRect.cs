namespace MivoVia
{
	/// <summary>
	/// The four side values of a box property (written from its callers).
	/// </summary>
	public struct CSSRect
	{
		public CSSRect(CSSRect a)
		{
			this = a;
		}

		public CSSValue m_vTop;
		public CSSValue m_vRight;
		public CSSValue m_vBottom;
		public CSSValue m_vLeft;
	}
}
