/*
 * Base layout of a map sub-item such as the viewport, titles, legends and scales: shadow, style,
 * location, size, four margins and a z-index for stacking order.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapSubItem
	{
		double ShadowIntensity { get; }
		IStyle Style { get; }
		MapLocation MapLocation { get; }
		MapSize MapSize { get; }
		PageReportModel.Length LeftMargin { get; }
		PageReportModel.Length RightMargin { get; }
		PageReportModel.Length TopMargin { get; }
		PageReportModel.Length BottomMargin { get; }
		int ZIndex { get; }
	}
}
