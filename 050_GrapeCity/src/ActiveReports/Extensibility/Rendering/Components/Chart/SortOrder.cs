/*
 * Sort direction for a chart member; None is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum SortOrder
	{
		None,
		Ascending,
		Descending,
	}
}
