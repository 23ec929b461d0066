using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Handles the BehaviorDragDrop event.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void BehaviorDragDropEventHandler(object sender, BehaviorDragDropEventArgs e);
}
