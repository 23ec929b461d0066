namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the method that will handle EditModeEntering event.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A EditModeEnteringArgs that contains event data</param>
	public delegate void EditModeEnteringEventHandler(object sender, EditModeEnteringEventArgs e);
}
