/*
 * Line element on a map: label and its placement, style, width and tooltip, on top of the shared
 * spatial element data.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapLineElement : IMapSpatialElement
	{
		string Label { get; }
		MapLineLabelPlacement LabelPlacement { get; }
		IStyle Style { get; }
		Length Width { get; }
		string Tooltip { get; }
	}
}
