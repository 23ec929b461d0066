using System;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportLength = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Normalizes the row sizes of the table item.
	/// </summary>
	internal static class TableRowNormalizer
	{
		/// <summary>
		/// Normalizes the supplied table based on the AI specification.
		/// </summary>
		/// <param name="table">The table to normalize.</param>
		/// <returns>The normalized table.</returns>
		/// <remarks>
		///	- all rows got the same height (ReportDefaults.RowHeight);
		///	- the total height is an exact sum of the heights of individual rows.
		/// </remarks>
		internal static Table Normalize(Table table)
		{
			// A null table passes through as null so callers can chain without checking.
			if (table == null)
				return null;
			var height = LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.RowHeight);
			// Header, details, footer and every group header and footer are collected, so no row
			// keeps its old height. Missing sections add nothing.
			var rows = (table.Header?.TableRows ?? Enumerable.Empty<TableRow>())
				.Concat(table.Details?.TableRows ?? Enumerable.Empty<TableRow>())
				.Concat(
					table.Footer?.TableRows
					?? Enumerable.Empty<TableRow>())
				.Concat(table.TableGroups.SelectMany(
					g => (g.Header?.TableRows ?? Enumerable.Empty<TableRow>())
						.Concat(g.Footer?.TableRows ?? Enumerable.Empty<TableRow>())))
				.ToList();
			foreach (var row in rows)
			{
				row.Height = height;
			}

			// The table height is recomputed from the row count, e.g. 5 rows of a 0.25in default
			// give 1.25in. With no rows it becomes zero.
			table.Height = PageReportLength.Multiply(height, rows.Count);
			return table;
		}
	}
}
