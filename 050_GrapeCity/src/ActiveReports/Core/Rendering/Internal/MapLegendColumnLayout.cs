/*
 * Arranges map legend rows into side-by-side columns that must fit a size constraint.
 * ComputeLayout measures each row and starts a new column while the row's width still fits. When
 * it does not fit, SubtractColumn stacks rows into existing columns instead, using GetItemHeights
 * to find the height each column would gain. The columns, the remaining space and a fit flag are
 * returned as a LayoutResult2.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class MapLegendColumnLayout : LegendLayoutBase
	{
		public MapLegendColumnLayout(IMapLegend legend, IItemCollection<LegendRow> legendRows)
			: base(legend, legendRows)
		{
		}

		protected override LayoutResult2 ComputeLayout(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
		{
			var leftSpace = new SizeF(constraints.Width, constraints.Height);
			var allFit = true;
			var columns = new List<ColumnInfo>();
			// Row heights in row order, filled in as rows are measured; entries for rows not yet
			// reached stay 0.
			var defaultValues = new float[Rows.Count];
			var itemIndex = 0;
			foreach (var legendRow in Rows)
			{
				var itemSize = ((IEnumerable<PaddedCell>)legendRow.Cells).Select(grid => grid.Measure(tm, canvas, Unconstrained)).ToArray();
				// Despite the name, this holds each cell's measured width, and their sum is the
				// row width.
				var itemHeights = itemSize.Select(size => size.Width).ToArray();
				// DefaultIfEmpty gives a zero height for a row with no cells.
				var maxHeight = itemSize.DefaultIfEmpty().Max(size => size.Height);
				defaultValues[itemIndex++] = maxHeight;

				float rowWidth;
				var availableWidth = leftSpace.Width;
				if (Legend.EquallySpacedItems && columns.Count > 0)
				{
					var first = columns.First();
					for (int i = 0; i < itemHeights.Length; i++)
					{
						itemHeights[i] = Math.Max(itemHeights[i], first.SubColumns[i]);
					}

					rowWidth = itemHeights.Sum();
					// Widening the shared sub-columns widens every existing column too, so the
					// growth is charged once per column: first width 30, new row width 40 and 2
					// columns take 20 off.
					availableWidth -= (rowWidth - first.Width) * columns.Count;
				}
				else
				{
					rowWidth = itemHeights.Sum();
				}

				if (rowWidth <= availableWidth)
				{
					columns.Add(new ColumnInfo
					{
						SubColumns = itemHeights,
						Width = rowWidth,
						Height = maxHeight,
						NumberOfRows = 1
					});

					if (Legend.EquallySpacedItems)
					{
						foreach (var column in columns)
						{
							column.Width = rowWidth;
							Array.Copy(itemHeights, column.SubColumns, itemHeights.Length);
						}

						leftSpace.Width = availableWidth;
					}

					leftSpace = ReduceConstraints(leftSpace, constraints, rowWidth, maxHeight);
				}
				else
				{
					leftSpace = SubtractColumn(1, columns, defaultValues, constraints, leftSpace, out allFit);
					// A negative width means the columns overflow, so the last column is dropped
					// and its rows are restacked into the remaining columns.
					while (leftSpace.Width < 0 && columns.Count > 1)
					{
						var old = columns.Last().NumberOfRows;
						columns.RemoveAt(columns.Count - 1);
						leftSpace = SubtractColumn(old, columns, defaultValues, constraints, leftSpace, out allFit);
						if (!allFit)
							break;
					}
				}

				if (!allFit)
					break;
			}

			return new LayoutResult2
			{
				Columns = columns,
				LeftSpace = new SizeF(Math.Abs(leftSpace.Width), Math.Abs(leftSpace.Height)),
				IsFit = allFit
			};
		}

		private SizeF SubtractColumn(int added, List<ColumnInfo> columns, float[] defaultHeights, SizeF constraints, SizeF left, out bool allFit)
		{
			for (var i = 0; i < added; i++)
			{
				var nextItemHeights = GetItemHeights(columns, defaultHeights).ToArray();
				var column = columns
					.Select((item, index) => new ColumnHeightCandidate<ColumnInfo, float, int>(item, item.Height + nextItemHeights[index], index))
					.Where(arg => arg.NewHeight <= constraints.Height)
					.DefaultIfEmpty(new ColumnHeightCandidate<ColumnInfo, float, int>(null, 0f, -1))
					.MinObject(arg => arg.NewHeight);

				// No column can take the next row without exceeding the height constraint.
				if (column.Column == null)
				{
					allFit = false;
					return left;
				}

				column.Column.NumberOfRows++;
				left = MeasureColumns(columns, constraints);
			}

			allFit = true;
			return left;
		}

		private static IEnumerable<float> GetItemHeights(ICollection<ColumnInfo> columns, float[] defaultHeights)
		{
			var n = 0;
			foreach (var column in columns)
			{
				n += column.NumberOfRows;
				// n is the index of the row that follows this column's rows: columns of 2 and 3
				// rows yield defaultHeights[2] and defaultHeights[5], and 0 past the end.
				yield return n < defaultHeights.Length ? defaultHeights[n] : 0;
			}
		}
	}
}
