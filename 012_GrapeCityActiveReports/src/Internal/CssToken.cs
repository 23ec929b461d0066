namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// One token of CSS text as CssScanner reads it (written from the value parser's calls).
	/// </summary>
	internal class CssToken
	{
		public eCSSToken m_ttType;
		public string m_sIdent = string.Empty;
		public char m_cSymbol;
		public float m_fNumber;
		public int m_nInteger;
		public bool m_bIntegerValid;

		public bool IsSymbol(char aSymbol)
		{
			return eCSSToken.Symbol == m_ttType && aSymbol == m_cSymbol;
		}

		public bool IsDimension()
		{
			return eCSSToken.Dimension == m_ttType && 0 < m_sIdent.Length;
		}
	}
}
