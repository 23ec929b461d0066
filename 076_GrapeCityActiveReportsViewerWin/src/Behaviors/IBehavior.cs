/*
 * Contract for a handler of mouse, keyboard and gesture input. The behaviors in this document
 * check the Handled flag on the event arguments and set it to claim an event.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	using System;
	using System.Windows.Forms;

	internal interface IBehavior
	{
		void OnMouseMove(BehaviorMouseEventArgs e);
		void OnMouseUp(BehaviorMouseEventArgs e);
		void OnMouseDown(BehaviorMouseEventArgs e);
		void OnMouseWheel(BehaviorMouseEventArgs e);
		void OnDoubleClick(BehaviorMouseEventArgs e);
		void ProcessCmdKey(BehaviorKeyboardEventArgs e);
		void OnGesture(GestureEventArgs e);
		void OnGestureNotify(EventArgs e);
	}
}
