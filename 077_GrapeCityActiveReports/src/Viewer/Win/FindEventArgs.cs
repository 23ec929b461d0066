namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Delegate is used to specify the function to be called to find a report item in the document.
	/// </summary>
	public delegate void FindEventHandler(object sender, FindEventArgs e);
}
