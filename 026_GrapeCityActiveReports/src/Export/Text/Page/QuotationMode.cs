namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Specifies how should the XML renderer treat the values enclosed in quotes normally.
	/// </summary>
	public enum QuotationMode
	{
		/// <summary>
		/// All values are enclosed in straight double quotes.
		/// </summary>
		AutoQuote,
		/// <summary>
		/// All values are enclosed in braces for compatibility with the ActiveReports 7 XML renderer.
		/// </summary>
		AlwaysQuote
	}
}
