/*
 * Contract for a completion hint window that can hide itself, with a resettable auto-hide flag and
 * pause value.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ICompletionHint : ICompletionWindow, IControlSurface, IAutoHideable
	{
		void ResetAutoHide();
		void ResetAutoHidePause();
		bool AutoHide { get; set; }
		int AutoHidePause { get; set; }
	}
}
