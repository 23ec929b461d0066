using System;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Represents the method that will handle the Page assigned to Section event
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A EventArgs that contains event data</param>
	public delegate void ChangedEventHandler(object sender, EventArgs e);
}
