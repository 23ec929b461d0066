/*
 * Arranges legend rows into side-by-side columns within a size constraint. Each row is measured
 * unconstrained. A row that still fits horizontally starts a new column; otherwise it is added to
 * whichever column stays shortest, and trailing columns are dropped and their rows redistributed
 * while the width is overdrawn. Rows stay in order, with each column's rows following directly
 * after those of the columns before it, which is why GetNextItemHeights derives indexes from
 * running row counts. LegendColumn objects are changed in place by both MeasureLayout and
 * LayoutColumnItem.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ColumnsLayout : LegendLayoutBase
	{
		public ColumnsLayout(IMapLegend legend, IItemCollection<LayoutItem> items)
			: base(legend, items)
		{ }

		protected override LayoutResult2 MeasureLayout(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
		{
			var availableSize = new SizeF(constraints.Width, constraints.Height);
			bool isFit = true;
			var columns = new List<LegendColumn>();

			// measure the minimum item size
			float[] maxItemWidths = new float[LegendRows.Count];
			int maxItemWidthsIndex = 0;
			foreach (var item in LegendRows)
			{
				var sizes = item.Cells.Select(o => o.Measure(tm, canvas, Unconstrained)).ToArray();
				var subwidths = sizes.Select(o => o.Width).ToArray();
				// DefaultIfEmpty gives a zero height for a row with no cells.
				var height = sizes.DefaultIfEmpty().Max(o => o.Height);
				maxItemWidths[maxItemWidthsIndex++] = height;

				// what is the space left if a new column was created
				float width;
				var spaceLeft = availableSize.Width;
				// With equal spacing every column shares the widest sub-widths, so widening for
				// this row costs the growth once per existing column. For example, a first column
				// of [10,20] and a row of [15,10] give a width of 35, taking 5 per column from
				// spaceLeft.
				if (Legend.EquallySpacedItems && columns.Count > 0)
				{
					// all columns has same widths
					var firstColumn = columns.First();
					for (int i = 0; i < subwidths.Length; i++)
					{
						subwidths[i] = Math.Max(subwidths[i], firstColumn.SubColumns[i]);
					}

					width = subwidths.Sum();
					spaceLeft -= (width - firstColumn.Width) * columns.Count;
				}
				else
				{
					width = subwidths.Sum();
				}

				// if still has extra space then create a new column
				if (width <= spaceLeft)
				{
					columns.Add(new LegendColumn
					{
						SubColumns = subwidths,
						Width = width,
						Height = height,
						NumberOfRows = 1
					});

					// Existing columns are resized to the new common width, and the reduced width
					// becomes the available width.
					if (Legend.EquallySpacedItems)
					{
						// all columns has same widths
						foreach (var layoutColumn in columns)
						{
							layoutColumn.Width = width;
							Array.Copy(subwidths, layoutColumn.SubColumns, subwidths.Length);
						}

						availableSize.Width = spaceLeft;
					}

					availableSize = ReduceAvailable(availableSize, constraints, width, height);
				}
				else
				{
					// There is no room for another column, so this single row goes into an
					// existing column.
					availableSize = LayoutColumnItem(1, columns, maxItemWidths, constraints, availableSize, out isFit);

					// remove last columns if the availableSize.Width is not enough
					while (availableSize.Width < 0 && columns.Count > 1)
					{
						var numberOfItems = columns.Last().NumberOfRows;

						// remove the last column
						columns.RemoveAt(columns.Count - 1);

						// add rows
						availableSize = LayoutColumnItem(numberOfItems, columns, maxItemWidths, constraints, availableSize, out isFit);

						// can not fit, need to decrease size
						if (!isFit)
							break;
					}
				}

				// can not fit, need to decrease size
				if (!isFit)
					break;
			}

			// Abs reports an overdraft as a positive amount.
			return new LayoutResult2
				   {
					   Columns = columns,
					   LeftSpace = new SizeF(Math.Abs(availableSize.Width), Math.Abs(availableSize.Height)),
					   IsFit = isFit
				   };
		}

		/// <summary>
		/// Places numberOfItems rows one at a time, each in the column whose height plus its next
		/// row's height is smallest while staying within constraints.Height. If no column fits,
		/// isFit is false and the space from the last placement is returned.
		/// </summary>
		private SizeF LayoutColumnItem(int numberOfItems, List<LegendColumn> columns, float[] maxItemWidths, SizeF constraints, SizeF availableSpace, out bool isFit)
		{
			for (int i = 0; i < numberOfItems; i++)
			{
				var nextItemHeights = GetNextItemHeights(columns, maxItemWidths).ToArray();
				var minHeights = ExtremeFinder.MinObject(
										columns.Select((c, columnIndex) => new HeightCandidate<LegendColumn, float, int>(
														c,
														c.Height + nextItemHeights[columnIndex],
														columnIndex))
										.Where(c => c.NewHeight <= constraints.Height)
										.DefaultIfEmpty(new HeightCandidate<LegendColumn, float, int>(null, 0.0f, -1)),
										o => o.NewHeight);

				// only use exists columns
				var column = minHeights.Column;
				// A null column means the DefaultIfEmpty placeholder was chosen, so no column can
				// grow within the height limit.
				if (column == null)
				{
					isFit = false;
					return availableSpace;
				}


				// increase number of rows and remaining availableSpace
				column.NumberOfRows++;

				// update left space
				availableSpace = MeasureColumns(columns, constraints);
			}

			isFit = true;

			return availableSpace;
		}

		/// <summary>
		/// For each column, yields the height of the row at the running row total, which is the row
		/// that would join it. With columns of 2 and 3 rows this gives itemHeights[2] and then
		/// itemHeights[5], and 0 past the end.
		/// </summary>
		private static IEnumerable<float> GetNextItemHeights(ICollection<LegendColumn> columns, float[] itemHeights)
		{
			int rowIndex = 0;
			foreach (var column in columns)
			{
				rowIndex += column.NumberOfRows;
				yield return rowIndex < itemHeights.Length ? itemHeights[rowIndex] : 0f;
			}
		}
	}
}
