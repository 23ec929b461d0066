namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Delegate is used to handle hyperlink events.
	/// </summary>
	public delegate void HyperLinkEventHandler(object sender, HyperLinkEventArgs e);
}
