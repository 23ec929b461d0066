// ReSharper disable CheckNamespace
namespace GrapeCity.ActiveReports.Core.Document
{
	using GrapeCity.ActiveReports.Document.Section;
	// ReSharper restore CheckNamespace

	/// <summary>
	/// Represents a method that will handle state change for report when rendering
	/// asynchronously.
	/// </summary>
	/// <param name="sender">The source of this event.</param>
	/// <param name="e">A <see cref="StateChangedArgs" /> containing the event data.</param>
	public delegate void StateChangedHandler(object sender, StateChangedArgs e);
}
