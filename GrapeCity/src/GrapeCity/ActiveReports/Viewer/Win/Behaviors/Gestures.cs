/*
 * Declares the contracts for viewer input behaviors. A behavior receives mouse, keyboard and
 * gesture callbacks. A host lets a behavior capture input, release it and ask whether it holds the
 * capture.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	/// <summary>
	/// Members carry explicit values 0 through 7, so a numeric code casts straight to its member.
	/// </summary>
	internal enum GestureType
	{
		Begin = 0,
		End = 1,
		Pan = 2,
		Zoom = 3,
		Rotate = 4,
		TwoFingerTap = 5,
		PressAndTap = 6,
		Tap = 7
	}

	internal interface IBehavior
	{
		void OnMouseMove(BehaviorMouseEventArgs a);
		void OnMouseUp(BehaviorMouseEventArgs a);
		void OnMouseDown(BehaviorMouseEventArgs a);
		void OnMouseWheel(BehaviorMouseEventArgs a);
		void OnDoubleClick(BehaviorMouseEventArgs a);
		void ProcessCmdKey(BehaviorKeyboardEventArgs a);
		void OnGesture(GestureEventArgs a);
		void OnGestureNotify(System.EventArgs a);
	}

	internal interface IBehaviorsHost
	{
		void Capture(IBehavior a, bool b);
		void Release(IBehavior a);
		bool IsCaptured(IBehavior a);
	}
}
