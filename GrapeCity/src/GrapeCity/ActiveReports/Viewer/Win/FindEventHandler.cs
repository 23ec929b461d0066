namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Represents the method that handles Find dialog events.
	/// </summary>
	public delegate void FindEventHandler(object sender, FindEventArgs e);
}
