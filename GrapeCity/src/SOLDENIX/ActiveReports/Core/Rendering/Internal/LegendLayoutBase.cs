/*
 * Shared measuring and arranging for map legend layouts that place legend rows into columns. A
 * subclass computes a LayoutResult2 in MeasureLayout. Measure turns its leftover space into the
 * size used, and Arrange computes it again for the final bounds and then places rows and cells
 * column by column. MeasureColumns derives column sizes from the rows' measured sizes, so rows and
 * cells must be measured before these calls.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class LegendLayoutBase : IMeasurableArrangeable
	{
		protected static readonly SizeF Unconstrained = new SizeF(float.MaxValue, float.MaxValue);

		private IMapLegend _legend;
		private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<LayoutItem> _legendRows;

		protected IMapLegend Legend
		{
			get
			{
				return _legend;
			}
			private set
			{
				_legend = value;
			}
		}

		protected GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<LayoutItem> LegendRows
		{
			get
			{
				return _legendRows;
			}
			private set
			{
				_legendRows = value;
			}
		}

		protected LegendLayoutBase(IMapLegend legend, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<LayoutItem> legendRows)
		{
			if (legend == null)
			{
				throw new ArgumentNullException("legend");
			}
			if (legendRows == null)
			{
				throw new ArgumentNullException("legendRows");
			}

			Legend = legend;
			LegendRows = legendRows;
		}

		protected abstract LayoutResult2 MeasureLayout(ITextMetricsProvider textMetrics, IDrawingCanvas canvas, SizeF availableSize);

		public SizeF Measure(ITextMetricsProvider textMetrics, IDrawingCanvas canvas, SizeF availableSize, out bool isFit)
		{
			LayoutResult2 result = MeasureLayout(textMetrics, canvas, availableSize);
			isFit = result.IsFit;
			SizeF left = result.LeftSpace;
			// The size used is what is available minus what is left over; e.g. 300x200 available
			// with 120x50 left gives 180x150.
			return new SizeF(availableSize.Width - left.Width, availableSize.Height - left.Height);
		}

		public void Arrange(ITextMetricsProvider textMetrics, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
		{
			LayoutResult2 result = MeasureLayout(textMetrics, canvas, new SizeF(bounds.Width, bounds.Height));
			isFit = result.IsFit;
			// With no columns the method returns before any row is placed or hidden.
			LegendColumn column = result.Columns.FirstOrDefault();
			if (column == null)
			{
				return;
			}
			SizeF left = result.LeftSpace;
			int maxRows = result.Columns.Max(n => n.NumberOfRows);
			// Leftover width centres the columns, and leftover height becomes one gap per row of
			// the tallest column: half a gap above the first row and a full gap after each row.
			// E.g. 40 left over with 4 rows gives spacing 10, so the first row starts at Y+5.
			float rowSpacing = (maxRows > 0) ? (left.Height / (float)maxRows) : 0f;
			float startX = bounds.X + left.Width / 2f;
			float startY = bounds.Y + rowSpacing / 2f;
			bool isOverflow = false;
			int columnIndex = 0;
			int rowIndex = 0;
			float x = startX;
			float y = startY;
			foreach (LayoutItem row in LegendRows)
			{
				// Once every column is full, the remaining rows are hidden and the result is
				// reported as not fitting.
				row.IsHidden = isOverflow;
				if (isOverflow)
				{
					isFit = false;
				}
				if (!isOverflow)
				{
					float cellX = x;
					float cellY = y;
					float height = row.MeasuredSize.Height;
					float rowWidth = 0f;
					foreach (var cell in row.Cells.Select((n, i) => new { Item = n, Index = i }))
					{
						// Each cell takes the width of its sub-column in the current column, so
						// cells at the same index line up across rows.
						float cellWidth = column.SubColumns[cell.Index];
						cell.Item.Arrange(textMetrics, new RectangleF(cellX, cellY, cellWidth, height));
						cellX += cellWidth;
						rowWidth += cellWidth;
					}
					row.Arrange(textMetrics, new RectangleF(x, y, rowWidth, height));
					// rowIndex counts within the current column, so interlaced shading restarts at
					// the top of each column.
					row.Backcolor = GetRowBackColor(rowIndex);
					rowIndex++;
					y += height + rowSpacing;
					if (rowIndex >= column.NumberOfRows)
					{
						x += column.Width;
						y = startY;
						rowIndex = 0;
						if (columnIndex + 1 < result.Columns.Count)
						{
							column = result.Columns[++columnIndex];
						}
						else
						{
							isOverflow = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Width shrinks by the column width, while height becomes the smaller of what remains and
		/// the total height minus the column height, because columns stand side by side. E.g.
		/// 300x200 available, 300x200 total and a 100x150 column give 200x50.
		/// </summary>
		protected static SizeF ReduceAvailable(SizeF available, SizeF total, float width, float height)
		{
			return new SizeF(available.Width - width, Math.Min(available.Height, total.Height - height));
		}

		private string GetRowBackColor(int rowIndex)
		{
			// Only odd-indexed rows within a column get the interlaced colour, and only when
			// interlacing is on; null means no background.
			if (!Legend.InterlacedRows || rowIndex % 2 != 1)
			{
				return null;
			}
			return Legend.InterlacedRowsColor;
		}

		protected SizeF MeasureColumns(List<LegendColumn> columns, SizeF availableSize)
		{
			SizeF result = new SizeF(availableSize.Width, availableSize.Height);
			int rowOffset = 0;
			foreach (LegendColumn column in columns)
			{
				// Sub-column widths restart from zero and keep the existing count, so that count
				// must be at least the number of cells in each row.
				column.SubColumns = new float[column.SubColumns.Length];
				column.Height = 0f;
				for (int i = 0; i < column.NumberOfRows; i++)
				{
					GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<LayoutCell> cells = LegendRows[rowOffset + i].Cells;
					float[] widths = cells.Select(n => n.MeasuredSize.Width).ToArray();
					for (int j = 0; j < widths.Length; j++)
					{
						column.SubColumns[j] = Math.Max(column.SubColumns[j], widths[j]);
					}
					// A row is as tall as its tallest cell, and a row with no cells counts as 0.
					float rowHeight = cells.Select(n => n.MeasuredSize.Height).DefaultIfEmpty().Max();
					column.Height += rowHeight;
				}
				column.Width = column.SubColumns.Sum();
				result = ReduceAvailable(result, availableSize, column.Width, column.Height);
				rowOffset += column.NumberOfRows;
			}
			// With equal spacing, every column takes the widest value of each sub-column across
			// all columns, and the width left over is recomputed from that common width times the
			// number of columns.
			if (Legend.EquallySpacedItems && columns.Count > 0)
			{
				float[] subColumns = columns.First().SubColumns;
				for (int i = 0; i < subColumns.Length; i++)
				{
					subColumns[i] = columns.Max(n => n.SubColumns[i]);
				}
				float totalWidth = subColumns.Sum();
				foreach (LegendColumn other in columns)
				{
					if (subColumns != other.SubColumns)
					{
						Array.Copy(subColumns, other.SubColumns, subColumns.Length);
					}
					other.Width = totalWidth;
				}
				result.Width = availableSize.Width - totalWidth * (float)columns.Count;
			}
			return result;
		}

		/// <summary>
		/// Gives every column the same width and copies the sub-column widths into each column's
		/// own array, skipping the array that is passed in.
		/// </summary>
		protected static void SetColumnWidths(IEnumerable<LegendColumn> columns, float width, float[] subColumns)
		{
			foreach (LegendColumn column in columns)
			{
				column.Width = width;
				if (subColumns != column.SubColumns)
				{
					Array.Copy(subColumns, column.SubColumns, subColumns.Length);
				}
			}
		}

		/// <summary>
		/// Outcome of a subclass measure: the space left over, the columns with their row counts
		/// and widths, and whether everything fit.
		/// </summary>
		protected class LayoutResult2
		{
			public SizeF LeftSpace
			{
				get
				{
					return _leftSpace;
				}
				set
				{
					_leftSpace = value;
				}
			}

			public List<LegendColumn> Columns
			{
				get
				{
					return _columns;
				}
				set
				{
					_columns = value;
				}
			}

			public bool IsFit
			{
				get
				{
					return _isFit;
				}
				set
				{
					_isFit = value;
				}
			}

			private SizeF _leftSpace;
			private List<LegendColumn> _columns;
			private bool _isFit;
		}

		protected class LegendColumn
		{
			public int NumberOfRows
			{
				get
				{
					return _numberOfRows;
				}
				set
				{
					_numberOfRows = value;
				}
			}

			public float Width
			{
				get
				{
					return _width;
				}
				set
				{
					_width = value;
				}
			}

			public float Height
			{
				get
				{
					return _height;
				}
				set
				{
					_height = value;
				}
			}

			public float[] SubColumns
			{
				get
				{
					return _subColumns;
				}
				set
				{
					_subColumns = value;
				}
			}

			private int _numberOfRows;
			private float _width;
			private float _height;
			private float[] _subColumns;
		}
	}
}
