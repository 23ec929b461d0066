using System;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Represents a method that will handle the completion of a load operation.
	/// </summary>
	/// <param name="sender">The source of this event.</param>
	/// <param name="e">A <see cref="EventArgs" /> containing the event data.</param>
	public delegate void LoadCompletedEventHandler(object sender, EventArgs e);
}
