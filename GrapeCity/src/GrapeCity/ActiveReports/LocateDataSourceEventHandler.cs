namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Handles the page document's LocateDataSource event: the handler sets the data of the data set
	/// that the arguments name (written from its callers: PageDocument, the designer's preview).
	/// </summary>
	public delegate void LocateDataSourceEventHandler(object sender, LocateDataSourceEventArgs args);
}
