namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the method that will handle the context menu open event.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A ContextMenuOpenArgs that contains event data</param>
	public delegate void ContextMenuOpenEventHandler(object sender, ContextMenuOpenArgs e);
}
