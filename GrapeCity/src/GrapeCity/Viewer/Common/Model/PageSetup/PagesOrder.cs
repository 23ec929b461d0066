/*
 * Four page orderings, horizontal or vertical, each plain or reversed; Horizontal is 0 and the
 * default.
 */
namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	public enum PagesOrder
	{
		Horizontal,
		HorizontalReversed,
		Vertical,
		VerticalReversed
	}
}
