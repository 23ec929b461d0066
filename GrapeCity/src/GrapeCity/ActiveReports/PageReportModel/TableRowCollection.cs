/*
 * Holds a table's rows and flattens them into report items: every cell of every row, in row then
 * cell order, built lazily as a LINQ query that runs when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a collection of table rows.
	/// </summary>
	[Serializable]
	public sealed class TableRowCollection : ItemCollection<TableRow>
	{
		internal TableRowCollection()
		{
		}

		internal static IEnumerable<ReportItem> ReportItemsFromTableRows( IEnumerable<TableRow> rows )
		{
			return rows
				.SelectMany(row => row.TableCells, (row, cell) => new { row, cell })
				.SelectMany(x => x.cell.ReportItems.Cast<ReportItem>(), (x, ri) => ri);
		}
	}
}
