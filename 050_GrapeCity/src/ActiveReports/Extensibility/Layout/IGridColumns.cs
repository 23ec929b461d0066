/*
 * Exposes column widths as a read-only list of integers.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IGridColumns
	{
		IReadOnlyList<int> ColumnWidths { get; }
	}
}
