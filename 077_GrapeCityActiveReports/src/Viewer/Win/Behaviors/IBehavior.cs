using System;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	/// <summary>
	///   Summary description for Behaviors.
	/// </summary> 
	internal interface IBehavior
	{
		void OnMouseMove(BehaviorMouseEventArgs e);
		void OnMouseUp(BehaviorMouseEventArgs e);
		void OnMouseDown(BehaviorMouseEventArgs e);
		void OnMouseWheel(BehaviorMouseEventArgs e);
		void OnDoubleClick(BehaviorMouseEventArgs e);

		/// <summary>
		/// Keyboard input arrives through ProcessCmdKey, not through key-up or key-down members.
		/// </summary>
		void ProcessCmdKey(BehaviorKeyboardEventArgs e);
    void OnGesture(GestureEventArgs e);
    /// <summary>
    /// Takes plain EventArgs, so it carries no gesture data.
    /// </summary>
    void OnGestureNotify(EventArgs e);
  }
}
