namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	/// <summary>
	/// Specifies when the text export encloses a value in its quotation symbol.
	/// </summary>
	public enum QuotationMode
	{
		/// <summary>
		/// Only values that hold the text delimiter, a line break or the quotation symbol.
		/// </summary>
		DemandBased,
		/// <summary>
		/// Every value that has text.
		/// </summary>
		Allways
	}
}
