namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// This delegate is used to handle the <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer.ZoomChanged"/> event.
	/// Attach a new <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer.ZoomChanged"/> method to the <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer.ZoomChanged"/> event to specify your own method.
	/// </summary>
	/// <example>
	/// This example shows how to handle the <b>ZoomChanged</b> event.
	/// <code lang="CS">
	///rv.ZoomChanged += new GrapeCity.ActiveReports.Viewer.Win.ZoomChangedEventHandler(RvZoomChanged);
	///     void RvZoomChanged(object sender, ZoomChangedEventArgs e)
	///     {
	///     }
	/// </code>
	/// </example>
	public delegate void ZoomChangedEventHandler(object sender, ZoomChangedEventArgs e);
}
