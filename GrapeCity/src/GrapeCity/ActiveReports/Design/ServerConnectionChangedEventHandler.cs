namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the method that will handle the server connection changed event.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A ServerConnectionChangedEventArgs that contains the event data</param>
	public delegate void ServerConnectionChangedEventHandler(object sender, ServerConnectionChangedEventArgs e);
}
