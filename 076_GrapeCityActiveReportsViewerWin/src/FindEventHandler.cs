namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Method that will handle the <see cref="Viewer.Win.PreviewControl.Find"/> event of the <see cref="Viewer.Win.PreviewControl"/> control.
	/// </summary>
	/// <param name="sender">Event source.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void FindEventHandler(object sender, FindEventArgs e);
}
