namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the method that will handle the data source icon click event.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A DataSourceIconClickEventArgs that contains event data</param>
	public delegate void DataSourceIconClickEventHandler(object sender, DataSourceIconClickEventArgs e);
	/// <summary>
	/// Represents the method that will handle the data source icon clicked event.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A DataSourceIconClickedEventArgs that contains event data</param>
	public delegate void DataSourceIconClickedEventHandler(object sender, DataSourceIconClickedEventArgs e);
}
