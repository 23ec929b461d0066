/*
 * Kinds of touch gesture passed to behaviors; ZoomBehavior acts on Zoom and SnapshotModeBehavior
 * acts on Pan.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal enum GestureType
	{
		Begin,
		End,
		Pan,
		Zoom,
		Rotate,
		TwoFingerTap,
		PressAndTap,
		Tap
	}
}
