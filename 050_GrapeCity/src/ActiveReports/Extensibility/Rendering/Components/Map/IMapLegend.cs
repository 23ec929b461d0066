/*
 * Dockable map legend: name, caption, and title style with a separator and its color; the items it
 * lists and their layout; interlaced row coloring; text wrap threshold; auto-fit text with a
 * minimum font size; and an equal item spacing switch.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapLegend : IMapDockableSubItem
	{
		string Name { get; }
		string Caption { get; }
		IStyle TitleStyle { get; }
		MapLegendTitleSeparator TitleSeparator { get; }
		string TitleSeparatorColor { get; }
		IEnumerable<IMapLegendItem> LegendItems { get; }
		MapLegendLayout LegendLayout { get; }
		bool InterlacedRows { get; }
		string InterlacedRowsColor { get; }
		int TextWrapThreshold { get; }
		bool AutoFitText { get; }
		PageReportModel.Length MinFontSize { get; }
		bool EquallySpacedItems { get; }
	}
}
