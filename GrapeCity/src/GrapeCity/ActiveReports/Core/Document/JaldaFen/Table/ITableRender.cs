/*
 * Rendering hooks at three levels, table, row and cell, each taking an IRenderContext and
 * returning a bool.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ITableRender
	{
		bool TableRender(BaseTable table, IRenderContext context);
		bool RowRender(Row row, IRenderContext context);
		bool CellRender(ITableCell cell, IRenderContext context);
	}
}
