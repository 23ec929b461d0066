namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Represents the method that handles zoom change events.
	/// </summary>
	public delegate void ZoomChangedEventHandler(object sender, ZoomChangedEventArgs e);
}
