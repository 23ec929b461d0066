namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the method that will handle EditModeExit event.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A EditModeExitEventArgs that contains event data</param>
	public delegate void EditModeExitEventHandler(object sender, EditModeExitEventArgs e);
}
