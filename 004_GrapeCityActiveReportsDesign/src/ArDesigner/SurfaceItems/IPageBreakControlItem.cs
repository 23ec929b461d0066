/*
 * Exposes the position of a page break control as a single float.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IPageBreakControlItem
	{
		float Position { get; }
	}
}
