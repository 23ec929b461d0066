namespace GrapeCity.ActiveReports.Web.ExportOptions
{
	/// <summary>
	/// The page orientation of PdfReExclusiveOptions (written from its callers: declared nowhere in the tree; the
	/// option goes to the client as its number).
	/// </summary>
	public enum PrintLayoutMode
	{
		Automatic = 0
	}
}
