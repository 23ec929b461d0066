using GrapeCity.ActiveReports.Data;
using System;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the method that handles 'ToolboxItemRequested' event.
	/// </summary>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="e"> The EventArgs that contains the event data.</param>
	public delegate void ToolboxItemChangedEventHandler(object sender, EventArgs e);


	/// <summary>
	/// Represents the method that handles the designer tab changed event.
	/// </summary>
	public delegate void DesignerTabChangedEventHandler(object sender, DesignerTabChangedEventArgs e);

	/// <summary>
	/// Represents the method that handles the designer status changed event.
	/// </summary>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="e">The EventArgs that contains the event data.</param>
	public delegate void StatusChangedEventHandler(object sender, EventArgs e);
}
