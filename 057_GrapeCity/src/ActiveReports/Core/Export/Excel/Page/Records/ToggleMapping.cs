using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelWorkbook, ExcelWorksheet.UpdateCollapsibleData): the outline level and state
	/// that a report item's toggle gives the rows and columns it covers.
	/// </summary>
	internal sealed class ToggleMapping
	{
		private readonly Dictionary<IReportItem, ToggleItem> items = new Dictionary<IReportItem, ToggleItem>();

		public bool TryGetToggleItem(IReportItem reportItem, out ToggleItem toggleItem)
			=> items.TryGetValue(reportItem, out toggleItem);
	}
}
