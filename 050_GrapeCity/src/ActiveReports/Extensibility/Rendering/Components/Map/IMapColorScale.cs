/*
 * Dockable color scale for a map: title, no-data text, label behavior, placement, interval, format
 * and end-label switch, tick length, bar border and range gap colors, and the range elements it
 * shows.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapColorScale : IMapDockableSubItem
	{
		IMapColorScaleTitle Title { get; }
		string NoDataText { get; }
		MapLabelBehavior LabelBehavior { get; }
		MapLabelPlacement LabelPlacement { get; }
		PageReportModel.Length TickMarkLength { get; }
		Color ColorBarBorderColor { get; }
		string RangeGapColor { get; }
		int LabelInterval { get; }
		bool HideEndLabels { get; }
		string LabelFormat { get; }
		IEnumerable<IMapColorScaleElement> Elements { get; }
	}
}
