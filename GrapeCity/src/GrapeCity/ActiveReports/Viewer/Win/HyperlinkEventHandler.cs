namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Represents the method that handles the <see cref="Viewer.Win.Viewer.Hyperlink"/> event.
	/// </summary>
	public delegate void HyperLinkEventHandler(object sender, HyperLinkEventArgs e);
}
