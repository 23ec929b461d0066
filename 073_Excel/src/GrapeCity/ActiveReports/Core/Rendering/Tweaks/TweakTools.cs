using System.Collections.Generic;
using System.Diagnostics;
using GrapeCity.ActiveReports.Export.Excel.Section.InternalC;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.Core.Rendering.Tweaks
{
	/// <summary>
	/// The section Excel export's tweaks: whether a flag is set, and the debugging outputs some flags ask for (the
	/// page items and the grid written to the trace listeners, the columns' statistics as a sheet).
	/// </summary>
	internal static class TweakTools
	{
		public static bool IsTweakSet(TweakFlags flag, int tweak) => (tweak & (int)flag) != 0;

		public static void GraphicalDebugPageItems(PageItemCollection pageItems, string title)
		{
			Trace.WriteLine(title);
			foreach (var item in pageItems)
				Trace.WriteLine($"  {item.GetType().Name} {item.Bounds} {(item as PageItemText)?.Text}");
		}

		public static void GraphicalDebugLayoutRowsAndColumns(IList<LayoutRow> rows, IList<LayoutColumn> columns)
		{
			foreach (var row in rows)
				Trace.WriteLine($"row {row.Position} height {row.Height} items {row.PageItems.Count}");
			foreach (var column in columns)
				Trace.WriteLine($"column {column.Position} width {column.Width} items {column.PageItems.Count}");
		}

		/// <summary>Writes each column's position, width and item count into a row of the sheet.</summary>
		public static void OutputColumnStatisticsSheet(IList<LayoutColumn> columns, DDSheet sheet, string title)
		{
			sheet.Cell(0, 0).SetValue(title);
			sheet.Cell(1, 0).SetValue("Position");
			sheet.Cell(1, 1).SetValue("Width");
			sheet.Cell(1, 2).SetValue("Items");
			for (int i = 0; i < columns.Count; i++)
			{
				sheet.Cell(i + 2, 0).SetValue(columns[i].Position);
				sheet.Cell(i + 2, 1).SetValue(columns[i].Width);
				sheet.Cell(i + 2, 2).SetValue(columns[i].PageItems.Count);
			}
		}
	}
}
