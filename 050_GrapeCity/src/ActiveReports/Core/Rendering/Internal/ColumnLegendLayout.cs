/*
 * Lays legend rows out side by side along one horizontal line, with each row's cells in
 * left-to-right order. MeasureColumnWidths finds the widest cell at each cell index across rows,
 * and both Measure and Arrange call it first. When the legend's EquallySpacedItems is set, those
 * shared widths replace each cell's own measured width. Measure reports whether the rows fit the
 * width constraint, and Arrange hides the first row that overflows the bounds and every row after
 * it.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Drawing;
	using System.Linq;

	using Drawing;

	using Extensibility.Rendering.Components;
	using Extensibility.Rendering.Components.Map;

	internal sealed class ColumnLegendLayout : IFitMeasurable
	{
		private readonly IMapLegend mapLegend;
		private readonly IItemCollection<LegendRow> legendRows;

		public ColumnLegendLayout(IMapLegend legend, IItemCollection<LegendRow> rows)
		{
			mapLegend = legend;
			legendRows = rows;
		}

		private IItemCollection<LegendRow> Rows => legendRows;

		/// <summary>
		/// Cells are measured with an unbounded size, so widths reflect content only. The array is
		/// sized from the first row; rows with cells [10, 40] and [15, 30] give [15, 40]. Scanning
		/// stops after the row where the running sum of all cell widths passes the constraint
		/// width, and the result stays null when there are no rows.
		/// </summary>
		private float[] MeasureColumnWidths(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
		{
			SizeF Offset(SizeF ce, float ofw, float ofh) => new SizeF(ce.Width - ofw, ce.Height - ofh);

			var rem = new SizeF(float.MaxValue, float.MaxValue);
			var left = constraints;
			float[] widths = null;

			foreach (var row in this.Rows)
			{
				if (widths == null)
				{
					widths = new float[row.Cells.Count];
				}

				foreach (var item in row.Cells.Select((be, i) => new
																{
																	Item = be, Index = i
																}))
				{
					var cellSize = item.Item.Measure(tm, canvas, rem);
					widths[item.Index] = System.Math.Max(widths[item.Index], cellSize.Width);
					left = Offset(left, cellSize.Width, 0);
				}

				if (left.Width < 0)
				{
					break;
				}
			}

			return widths;
		}

		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints, out bool isFit)
		{
			SizeF Offset(SizeF ce, float ofw, float ofh) => new SizeF(ce.Width - ofw, ce.Height - ofh);

			var widths = MeasureColumnWidths(tm, canvas, constraints);
			isFit = true;
			var left = constraints;
			var totalWidth = 0f;
			// Height starts from the first row and grows to the tallest row that fits, then is
			// capped at the constraint height.
			var totalHeight =
				Rows.Count > 0
					? Rows.First().MeasuredSize.Height
					: 0;

			foreach (var row in Rows)
			{
				var w = row.Cells.Select((be, i) => mapLegend.EquallySpacedItems ? widths[i] : be.MeasuredSize.Width).Sum();
				var h = row.MeasuredSize.Height;

				left = Offset(left, w, 0);
				if (left.Width < 0)
				{
					isFit = false;
					break;
				}

				totalWidth += w;
				totalHeight = System.Math.Max(totalHeight, h);
			}

			// On overflow the full constraint width is reported instead of the partial sum.
			return new SizeF(isFit ? totalWidth : constraints.Width, System.Math.Min(totalHeight, constraints.Height));
		}

		public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFitted)
		{
			var left = bounds.X;
			var top = bounds.Y;
			var w = bounds.Width;
			var h = bounds.Height;
			var colWidths = MeasureColumnWidths(tm, canvas, new SizeF(w, h));

			isFitted = true;

			System.Func<int, PaddedCell, SizeF> colWidth =
				(idx, box) =>
					mapLegend.EquallySpacedItems
						? new SizeF(colWidths[idx], box.MeasuredSize.Height)
						: box.MeasuredSize;

			var overflow = false;
			foreach (var row in this.Rows)
			{
				// Once a row has overflowed, every later row is hidden and skipped without being
				// arranged.
				row.IsHidden = overflow;
				if (overflow)
				{
					continue;
				}

				var rowSize = row.MeasuredSize;
				var cx = left;
				var cy = top;
				var rw = 0f;
				var rh = rowSize.Height;

				foreach (var item in row.Cells.Select((i, j) => new
																{
																	Item = i,
																	Index = j
																}))
				{
					var width = colWidth(item.Index, item.Item).Width;
					var height = rh;
					var itemRect = new RectangleF(cx, cy, width, height);
					item.Item.Arrange(tm, itemRect);

					cx += itemRect.Width;
					rw += itemRect.Width;
				}

				// A row whose cells exceed the remaining width is hidden and stops placement.
				// Otherwise the next row starts at its right edge and the remaining width shrinks
				// by its width.
				row.IsHidden = overflow = rw > w;

				if (overflow)
				{
					isFitted = false;
				}
				else
				{
					row.Arrange(tm, new RectangleF(left, top, rw, rh));
					left += rw;
					w -= rw;
				}
			}
		}
	}
}
