namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Method that will handle the <see cref="ActiveReportsPrintControl.ZoomChanged"/> event.
	/// </summary>
	/// <param name="sender">Event source.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void ZoomChangedEventHandler(object sender, ZoomChangedEventArgs e);
}
