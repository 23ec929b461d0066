/*
 * Stacks legend rows top to bottom, aligning cells into columns whose widths are the widest cell
 * at each index across rows. MeasureColumnWidths finds these widths, and Measure and Arrange both
 * call it first. Measure sums row heights until they pass the height constraint. Arrange places
 * each row below the previous one, hiding the first row that overflows and all rows after it.
 * Arranged rows get alternating background colors through Stripe when the legend has
 * InterlacedRows set.
 */
using GrapeCity.ActiveReports.Drawing;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	using Drawing;
	using Extensibility.Rendering.Components;
	using Extensibility.Rendering.Components.Map;

	internal sealed class StackedLegendLayout : IFitMeasurable
	{
		private readonly IMapLegend mapLegend;
		private readonly IItemCollection<LegendRow> legendRows;

		public StackedLegendLayout(IMapLegend legend, IItemCollection<LegendRow> rows)
		{
			mapLegend = legend;
			legendRows = rows;
		}

		private IEnumerable<LegendRow> Rows => legendRows;

		/// <summary>
		/// Measures cells unbounded and keeps the maximum width per cell index, with the array
		/// sized from the first row. The scan stops after the row where the summed tallest-cell
		/// heights pass the constraint height, and it returns null when there are no rows.
		/// </summary>
		private float[] MeasureColumnWidths(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
		{
			SizeF Offset(SizeF ce, float ofw, float ofh) => new SizeF(ce.Width - ofw, ce.Height - ofh);

			var rem = new SizeF(float.MaxValue, float.MaxValue);
			var left = constraints;
			float[] widths = null;

			foreach (var row in Rows)
			{
				if (widths == null)
				{
					widths = new float[row.Cells.Count];
				}

				var height = 0f;

				foreach (var item in row.Cells.Select((be, i) => new { Item = be, Index = i }))
				{
					var cellSize = item.Item.Measure(tm, canvas, rem);
					widths[item.Index] = System.Math.Max(widths[item.Index], cellSize.Width);
					height = System.Math.Max(height, cellSize.Height);
				}

				left = Offset(left, 0, height);
				if (left.Height < 0)
				{
					break;
				}
			}

			return widths;
		}

		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints, out bool isFit)
		{
			SizeF Offset(SizeF ce, float ofw, float ofh) => new SizeF(ce.Width - ofw, ce.Height - ofh);

			var w = MeasureColumnWidths(tm, canvas, constraints);
			isFit = true;
			var left = constraints;
			// The width is the sum of the column widths, or zero when there are no rows, and is
			// later capped at the constraint width.
			var totalWidth = w?.Sum() ?? 0f;
			var totalHeight = 0f;

			foreach (var row in Rows.Select(i => i.MeasuredSize.Height))
			{
				left = Offset(left, 0, row);
				if (left.Height < 0)
				{
					isFit = false;
					break;
				}

				totalHeight += row;
			}

			return new SizeF(System.Math.Min(totalWidth, constraints.Width), isFit ? totalHeight : constraints.Height);
		}

		public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFitted)
		{
			var stripeFunc = new System.Func<int, string>(Stripe);

			var left = bounds.X;
			var top = bounds.Y;
			var w = bounds.Width;
			var h = bounds.Height;

			var widths = MeasureColumnWidths(tm, canvas, new SizeF(w, h));
			isFitted = true;
			var overflow = false;

			var stripeIdx = 1;

			foreach (var row in this.Rows)
			{
				row.IsHidden = overflow;

				if (!overflow)
				{
					var rowSize = row.MeasuredSize;
					var cx = left;
					var cy = top;
					var rw = 0f;
					var rh = rowSize.Height;
					var owidth = w;

					foreach (var item in row.Cells.Select((i, j) => new { Item = i, Index = j }))
					{
						// Each cell takes its column width but no more than what remains of the
						// bounds width, so a wide row is clipped rather than widened.
						var width = System.Math.Min(widths[item.Index], owidth);
						var height = rh;
						var itemRect = new RectangleF(cx, cy, width, height);
						item.Item.Arrange(tm, itemRect);

						cx += width;
						rw += width;
						owidth -= width;
					}

					row.IsHidden = overflow = rh > h;

					if (overflow)
					{
						isFitted = false;
					}
					else
					{
						row.Arrange(tm, new RectangleF(left, top, rw, rh));
						// stripeIdx is incremented before use, so the first arranged row gets 2
						// and no color, the second gets 3 and the interlaced color, and so on.
						// Hidden rows do not advance it.
						row.Backcolor = stripeFunc(++stripeIdx);
						top += rh;
						h -= rh;
					}
				}
			}
		}

		private string Stripe(int idx)
		{
			return mapLegend.InterlacedRows && idx % 2 == 1 ? mapLegend.InterlacedRowsColor : null;
		}
	}
}
