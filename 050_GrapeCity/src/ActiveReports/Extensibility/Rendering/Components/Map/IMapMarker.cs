/*
 * Marker for a map point or polygon. It holds a name, a label and its placement, and a built-in
 * style or an image. It also sets the offset, size and style, and carries a tooltip, an action and
 * a hidden flag.
 */
using System;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapMarker
	{
		string Name { get; }
		string Label { get; }
		MapMarkerLabelPlacement LabelPlacement { get; }
		MapMarkerStyle MarkerStyle { get; }
		IMapMarkerImage MarkerImage { get; }
		double OffsetX { get; }
		double OffsetY { get; }
		PageReportModel.Length Size { get; }
		IStyle Style { get; }
		string Tooltip { get; }
		IAction Action { get; }
		bool Hidden { get; }
	}
}
