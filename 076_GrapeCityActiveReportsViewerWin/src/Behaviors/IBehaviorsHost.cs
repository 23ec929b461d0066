/*
 * Lets a behavior take input capture (optionally with the mouse), release it, and ask whether a
 * given behavior holds it.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal interface IBehaviorsHost
	{
		void Capture(IBehavior behavior, bool captureMouse);
		void Release(IBehavior behavior);
        bool IsCaptured(IBehavior behavior);
	}
}
