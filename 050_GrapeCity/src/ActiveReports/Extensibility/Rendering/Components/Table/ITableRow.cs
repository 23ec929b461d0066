/*
 * Table row: its cells, height and shrink switch; it can be toggled, listed in the document map
 * and carry an action.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITableRow : IToggleReceiver, IDocumentMapItem, IActionableItem
	{
		IEnumerable<ITableCell> Cells { get; }
		PageReportModel.Length Height { get; }
		bool CanShrink { get; }
	}
}
