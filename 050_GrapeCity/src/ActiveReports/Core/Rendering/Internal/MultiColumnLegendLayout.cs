/*
 * Packs legend rows into side-by-side columns, filling each column top to bottom until the next
 * row no longer fits the height or width left. Each row's cells are measured unconstrained, and
 * their widths are merged into the current column's sub-column widths. With EquallySpacedItems,
 * the widths are shared by all columns, so any widening is charged once per earlier column. When a
 * row can start neither in the current column nor in a new one, the layout stops and reports not
 * fitting. Once more than one column exists, TrimColumnContent moves rows from earlier columns
 * into the last one to even out heights.
 */
using GrapeCity.ActiveReports.Drawing;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	using Drawing;

	using Extensibility.Rendering.Components;
	using Extensibility.Rendering.Components.Map;

	internal class MultiColumnLegendLayout : LegendLayoutBase
	{
		public MultiColumnLegendLayout(IMapLegend legend, IItemCollection<LegendRow> legendRows)
			: base(legend, legendRows)
		{
		}

		protected override LayoutResult2 ComputeLayout(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
		{
			var maxConstraints = new SizeF(constraints.Width, constraints.Height);
			var fits = true;
			var columns = new List<ColumnInfo> { new ColumnInfo() };
			var column = columns[0];
			var itemHeights = new float[this.Rows.Count];
			var rowIndx = 0;
			foreach (var row in this.Rows)
			{
				if (column.SubColumns == null)
				{
					column.SubColumns = new float[row.Cells.Count];
				}

				var sizes = row.Cells.Select(bx => bx.Measure(tm, canvas, Unconstrained)).ToArray();
				var rowHeight = sizes.Max(size => size.Height);
				itemHeights[rowIndx++] = rowHeight;

				var subColumns = sizes.Select((size, indx) => Math.Max(size.Width, column.SubColumns[indx])).ToArray();
				var rowWidth = subColumns.Sum();

				var sizeLeft = maxConstraints.Width;
				if (this.Legend.EquallySpacedItems)
				{
					// Widening the column by rowWidth minus column.Width widens every earlier
					// column too. For example, going from 50 to 60 with three columns takes 20
					// from the space left.
					sizeLeft -= (rowWidth - column.Width) * (columns.Count - 1);
				}

				if (((column.Height + rowHeight) <= constraints.Height) && (rowWidth <= sizeLeft))
				{
					column.NumberOfRows++;
					column.Height += rowHeight;
					if (this.Legend.EquallySpacedItems)
					{
						ApplyColumnWidths(columns, rowWidth, subColumns);
						maxConstraints.Width = sizeLeft;
					}
					else
					{
						column.Width = rowWidth;
						column.SubColumns = subColumns;
					}
				}
				else
				{
					if (column.NumberOfRows > 0)
					{
						// With equal spacing, a new column needs room for two copies of the row;
						// otherwise it needs the current column plus the row. Without equal
						// spacing, the new column's sub-columns start from this row's own widths
						// only.
						var width = this.Legend.EquallySpacedItems ? rowWidth * 2 : column.Width + rowWidth;
						if (!this.Legend.EquallySpacedItems)
						{
							subColumns =
								sizes
									.Select((size, indx) => size.Width)
									.ToArray();
							rowWidth = subColumns.Sum();
						}

						if (sizeLeft >= width)
						{
							if (this.Legend.EquallySpacedItems)
							{
								ApplyColumnWidths(columns, rowWidth, subColumns);
								maxConstraints.Width = sizeLeft;
							}

							maxConstraints = ReduceConstraints(maxConstraints, constraints, column.Width, column.Height);
							column = new ColumnInfo
									{
										NumberOfRows = 1,
										Width = rowWidth,
										Height = rowHeight,
										SubColumns = subColumns
									};
							columns.Add(column);
						}
						else
						{
							fits = false;
							break;
						}
					}
					else
					{
						fits = false;
						// Even the first row of a column does not fit, so no columns are kept and
						// the layout stops with an empty list.
						columns.Clear();
						break;
					}
				}
			}

			// The last column's size is subtracted here because, inside the loop, a column is only
			// subtracted when a following column is started.
			maxConstraints = ReduceConstraints(maxConstraints, constraints, column.Width, column.Height);
			if (columns.Count > 1)
			{
				maxConstraints = TrimColumnContent(columns, itemHeights, maxConstraints, constraints);
			}

			return new LayoutResult2
					{
						Columns = columns,
						LeftSpace = new SizeF(Math.Abs(maxConstraints.Width), Math.Abs(maxConstraints.Height)),
						IsFit = fits
					};
		}

		/// <summary>
		/// Repeatedly takes one row from each earlier column and gives them to the last column, as
		/// long as that keeps the last column no taller than the tallest shortened column. Example:
		/// two columns of four 10-high rows and a last column of one 10-high row give shortened
		/// heights 30 and 30 and moved rows of 20. Since 10 + 20 is at most 30, the counts become
		/// 3, 3 and 3.
		/// </summary>
		private SizeF TrimColumnContent(List<ColumnInfo> columns, float[] itemHeights, SizeF leftSpace, SizeF constraints)
		{
			var newColumn = columns.Last();
			bool trimmed;

			do
			{
				// The last column doesn't count
				var availableItems = columns.Take(columns.Count - 1).Sum(column => column.NumberOfRows);
				var sz = 0f;

				var subColumnHeights = new float[columns.Count - 1];
				var i = 0;
				var rIdx = 0;
				foreach (var itemSize in this.Rows.Take(availableItems).Select((bx, indx) => itemHeights[indx]))
				{
					if (i < (columns.Count - 1))
					{
						subColumnHeights[i] += itemSize;
						rIdx++;
						// Each earlier column contributes the heights of its first NumberOfRows
						// minus one rows. The heights left over after all earlier columns are
						// filled fall into sz.
						if (rIdx >= (columns[i].NumberOfRows - 1))
						{
							rIdx = 0;
							i++;
						}
					}
					else
					{
						sz += itemSize;
					}
				}

				var height = subColumnHeights.Max();

				trimmed = (sz > 0) && ((newColumn.Height + sz) <= height);
				if (trimmed)
				{
					for (var j = 0; j < (columns.Count - 1); j++)
					{
						columns[j].NumberOfRows--;
					}

					newColumn.NumberOfRows += columns.Count - 1;
					leftSpace = MeasureColumns(columns, constraints);
				}
			}
			while (trimmed);

			return leftSpace;
		}
	}
}
