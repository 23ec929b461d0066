/*
 * String identifiers for the toggle, action and sorting report events, each starting with a dot.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReportEventIds
	{
		public const string ToggleEventId = ".toggle";

		public const string ActionEventId = ".action";

		public const string SortingEventId = ".sorting";
	}
}
