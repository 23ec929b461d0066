namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Handles an item added to or removed from a report item collection.
	/// </summary>
	public delegate void ReportItemCollectionEventHandler(object sender, ReportItemCollectionEventArgs e);
}
