/*
 * Converts a list report item into a LayoutGrid for Word export. Each visible content instance is
 * laid out with FlowLayout and placed in one grid cell. A plain list gets a single column with one
 * row per instance. A multi-column list spreads its instances across several columns or several
 * rows, depending on its grow direction. In both layouts, page-break flags come from each
 * instance's PageBreak setting, and a column widens when its content is wider. Cells are padded at
 * the bottom so that each one fills its slot height.
 */
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal static class ListLayout
	{
		internal static LayoutGrid CreateGridLayout(IListGrid i)
		{
			return LayoutGrid(i, CancellationToken.None);
		}

		#region IList

		/// <summary>
		/// Builds a one-column grid, starting at the list width, with one row per visible instance.
		/// When NoRows is set, a single zero-height row holds the NoRowsTextBox instead.
		/// </summary>
		internal static LayoutGrid LayoutList(IList i, CancellationToken cancellationToken)
		{
			var result = new LayoutGrid(i, new[] { i.Width }, new Length[0], true);

			if (i.NoRows)
			{
				CellBuilder.SetReportItem(result.AddRow(Length.Zero).Cells[0], i.NoRowsTextBox, cancellationToken);
			}
			else if (i.Contents != null)
			{
				var isFirst = true;
				IListContent lastNonHiddenContent = null;
				foreach (var content in i.Contents)
				{
					if (((IReportItem)content).Hidden) continue;
					lastNonHiddenContent = content;
					var row = result.AddRow(i.Height);
					// With Between, a break goes after every row and before every row except the
					// first; the break after the last row is cleared once the loop ends.
					row.PageBreakAfter = content.PageBreak == PageBreakLocation.End || content.PageBreak == PageBreakLocation.StartAndEnd || content.PageBreak == PageBreakLocation.Between;
					row.PageBreakBefore = content.PageBreak == PageBreakLocation.Start || content.PageBreak == PageBreakLocation.StartAndEnd || content.PageBreak == PageBreakLocation.Between && !isFirst;

					var flow = FlowLayout.LayoutAsFlow(((IReportItemContainer)content).ReportItems, cancellationToken);
					var cell = row.Cells[0];
					cell.Item = flow;
					cell.Action = content.Action;
					if (result.ColumnWidths[0] < flow.ContentWidth)
					{
						result.ColumnWidths[0] = flow.ContentWidth;
					}

					// The lowest bottom edge of the laid-out items, or zero for an empty flow; if
					// it is above i.Height, bottom padding makes up the difference.
					var max = flow.Items.Any() ? flow.Items.Max(e => e.Top + e.Height) : Length.Zero;
					if (max < i.Height)
					{
						cell.Style = new CellStyle(null) { PaddingBottom = i.Height - max };
					}

					isFirst = false;
				}
				if (lastNonHiddenContent != null && lastNonHiddenContent.PageBreak == PageBreakLocation.Between)
				{
					result.Rows[result.RowCount - 1].PageBreakAfter = false;
				}
			}

			result.Left = i.Left;
			result.Top = i.Top;
			result.PageBreakAfter = i.PageBreakAtEnd;
			result.PageBreakBefore = i.PageBreakAtStart;
			result.Bookmark = i.Bookmark;
			// A defined FixedHeight overrides the list's own height.
			result.Height = i.FixedHeight.IsUndefined ? i.Height : i.FixedHeight;
			result.IgnoreHeight = true;

			return result;
		}

		#endregion

		#region IListGrid
		/// <summary>
		/// Lists with at most one row or column fall back to LayoutList. Otherwise Down and Right
		/// fill the grid a row at a time, placing RowsOrColumnsCount instances side by side. Any
		/// other grow direction fills it a column at a time across RowsOrColumnsCount rows.
		/// </summary>
		internal static LayoutGrid LayoutGrid(IListGrid i, CancellationToken cancellationToken)
		{
			if (i.RowsOrColumnsCount <= 1) return LayoutList(i as IList, cancellationToken);

			var browserFlowDirection = i.GrowDirection == GrowDirection.Down || i.GrowDirection == GrowDirection.Right;
			var flowToRightOrLeft = i.GrowDirection == GrowDirection.Right || i.GrowDirection == GrowDirection.Left;

			var contents = i.Contents?.Where(e => !((IReportItem)e).Hidden).ToArray();
			var count = contents?.Length ?? 0;
			// In the column-at-a-time mode this counts the columns as a rounded-up division.
			// Example: 7 instances with 3 rows gives (7+2)/3 = 3 columns. NoRows forces at least
			// one column.
			var rowCount = browserFlowDirection ? i.RowsOrColumnsCount : Math.Max(i.NoRows ? 1 : 0, (count + i.RowsOrColumnsCount - 1) / i.RowsOrColumnsCount);

			var columnWidths = GenerateColumnWidths(i, rowCount, browserFlowDirection);

			var result = new LayoutGrid(i, columnWidths, new Length[0], true);

			if (i.NoRows)
			{
				CellBuilder.SetReportItem(result.AddRow(Length.Zero).Cells[0], i.NoRowsTextBox, cancellationToken);
			}
			else if (contents != null)
			{
				var isFirst = true;
				IListContent lastNonHiddenContent = null;
				if (browserFlowDirection)
				{
					// Each grid row takes the next RowsOrColumnsCount instances, and the row's
					// page breaks come from the first of them. A short final row leaves its
					// trailing cells empty.
					for (int n = 0; n < count; n += i.RowsOrColumnsCount)
					{
						var currentContent = contents[n];
						var rowGroup = result.AddRow(i.Height);
						rowGroup.PageBreakAfter = BreakHorizontally(currentContent);
						rowGroup.PageBreakBefore = BreakBeforeHorizontal(currentContent, isFirst);
						for (int s = 0; s < i.RowsOrColumnsCount; s++)
						{
							if (n + s >= count) break;
							currentContent = contents[n + s];
							lastNonHiddenContent = currentContent;

							var flow = FlowLayout.LayoutAsFlow(((IReportItemContainer)currentContent).ReportItems, cancellationToken);

							// Right and Left mirror the column order. Example: with 3 columns,
							// instance s=0 lands in column 2.
							var columnIndex = flowToRightOrLeft ? i.RowsOrColumnsCount - s - 1 : s;
							var cell = rowGroup.Cells[columnIndex];
							cell.Item = flow;
							cell.Action = ((IReportItem)currentContent).Action;
							if (result.ColumnWidths[columnIndex] < flow.ContentWidth)
							{
								result.ColumnWidths[columnIndex] = flow.ContentWidth;
							}

							var max = flow.Items.Any() ? flow.Items.Max(e => e.Top + e.Height) : Length.Zero;
							if (max < i.Height)
							{
								cell.Style = new CellStyle(null) { PaddingBottom = i.Height - max };
							}

							isFirst = false;
						}
					}
				}
				else
				{
					// The list height is shared evenly among the fixed set of rows.
					var rowHeight = Length.FromTwips(i.Height.ToTwips() / i.RowsOrColumnsCount, i.Height.OriginalUnit);
					for (int t = 0; t < i.RowsOrColumnsCount; t++)
					{
						result.AddRow(rowHeight);
					}

					for (int n = 0; n < rowCount; n++)
					{
						for (int s = 0; s < i.RowsOrColumnsCount; s++)
						{
							// Instance n*k+s (k being RowsOrColumnsCount) goes to row s, mirrored
							// for Right or Left, and to column n. Example: with k=3, instance 6
							// goes to row 0, column 2.
							if ((n * i.RowsOrColumnsCount + s) >= count) break;
							var row = result.Rows[flowToRightOrLeft ? i.RowsOrColumnsCount - s - 1 : s];
							var currentContent = contents[n * i.RowsOrColumnsCount + s];
							// Row page breaks are taken only from the instances in the first
							// column.
							if (n == 0)
							{
								row.PageBreakAfter = BreakHorizontally(currentContent);
								row.PageBreakBefore = BreakBeforeHorizontal(currentContent, isFirst);
							}

							lastNonHiddenContent = currentContent;
							var flow = FlowLayout.LayoutAsFlow(((IReportItemContainer)currentContent).ReportItems, cancellationToken);
							var cell = row.Cells[n];
							cell.Item = flow;
							cell.Action = ((IReportItem)currentContent).Action;
							if (result.ColumnWidths[n] < flow.ContentWidth)
							{
								result.ColumnWidths[n] = flow.ContentWidth;
							}

							var max = flow.Items.Any() ? flow.Items.Max(e => e.Top + e.Height) : Length.Zero;
							if (max < rowHeight)
							{
								cell.Style = new CellStyle(null) { PaddingBottom = rowHeight - max };
							}

							isFirst = false;
						}
					}
				}

				// Clears the trailing Between break on the last grid row, as LayoutList does.
				if (lastNonHiddenContent != null && lastNonHiddenContent.PageBreak == PageBreakLocation.Between)
				{
					result.Rows[result.RowCount - 1].PageBreakAfter = false;
				}
			}

			result.Left = i.Left;
			result.Top = i.Top;
			result.PageBreakAfter = i.PageBreakAtEnd;
			result.PageBreakBefore = i.PageBreakAtStart;
			result.Bookmark = i.Bookmark;
			result.Height = i.FixedHeight.IsUndefined ? i.Height : i.FixedHeight;
			result.IgnoreHeight = true;

			return result;
		}

		/// <summary>
		/// True when the instance asks for a break after it: End, StartAndEnd or Between.
		/// </summary>
		private static bool BreakHorizontally(IListContent i)
		{
			return i.PageBreak == PageBreakLocation.End || i.PageBreak == PageBreakLocation.StartAndEnd || i.PageBreak == PageBreakLocation.Between;
		}

		/// <summary>
		/// True when the instance asks for a break before it: Start or StartAndEnd, or Between when
		/// it is not the first visible instance.
		/// </summary>
		private static bool BreakBeforeHorizontal(IListContent i, bool isFirst)
		{
			return i.PageBreak == PageBreakLocation.Start || i.PageBreak == PageBreakLocation.StartAndEnd || i.PageBreak == PageBreakLocation.Between && !isFirst;
		}

		/// <summary>
		/// Returns rowCount starting widths. When filling row by row, the list width is split
		/// evenly: 1440 twips over 3 columns gives 480 each. When filling column by column, every
		/// column starts at the full list width.
		/// </summary>
		private static Length[] GenerateColumnWidths(IListGrid listGrid, int rowCount, bool browserFlowDirection)
		{
			var result = new Length[rowCount];
			var columnWidth = browserFlowDirection
				? Length.FromTwips(listGrid.Width.ToTwips() / rowCount, listGrid.Width.OriginalUnit)
				: listGrid.Width;
			for (int w = 0; w < rowCount; w++)
			{
				result[w] = columnWidth;
			}

			return result;
		}
		#endregion //IListGrid
	}
}
