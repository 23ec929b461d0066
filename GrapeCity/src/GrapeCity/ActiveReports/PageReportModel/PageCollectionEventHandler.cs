namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Handles a page added to a page collection.
	/// </summary>
	public delegate void PageCollectionEventHandler(object sender, PageCollectionEventArgs e);
}
