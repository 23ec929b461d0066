namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Handles a mouse event raised by a chart item.
	/// </summary>
	public delegate void GraphMouseEventHandler(object sender, GraphMouseEventArgs e);
}
