/*
 * Links a table cell to the table that holds it, both exposed read-only.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ICellSite
	{
		ITableCell TableCell {get;}
		BaseTable Table {get;}
	}
}
