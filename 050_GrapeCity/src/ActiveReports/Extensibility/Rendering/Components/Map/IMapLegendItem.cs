/*
 * One map legend entry: marker size, marker style or image, style and label text.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapLegendItem
	{
		PageReportModel.Length Size { get; }
		MapLegendMarkerStyle MarkerStyle { get; }
		IMapMarkerImage MarkerImage { get; }
		IStyle Style { get; }
		string Label { get; }
	}
}
