/*
 * Callback that is given a LayoutState and returns a bool.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public delegate bool LayoutNotificationCallback(LayoutState state);
}
