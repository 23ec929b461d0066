/*
 * Holds one legend row of padded cells and paints its optional background before the cells. Its
 * width is the sum of the cells' widths and its height is the tallest cell. These are read from
 * sizes the cells stored when they were measured, so cells must be measured before MeasuredSize is
 * read. Arrange records only the row rectangle; each cell needs its own Arrange call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class LegendRow
	{
		private readonly IItemCollection<PaddedCell> _cells;
		private string _backcolor;
		private bool _isHidden;
		private RectangleF _bounds;

		public LegendRow(IEnumerable<PaddedCell> cells)
		{
			// An empty sequence is allowed and measures 0 by 0.
			if(cells == null) throw new ArgumentNullException(nameof(cells));

			this._cells = cells.ToItemCollection();
		}

		public IItemCollection<PaddedCell> Cells => this._cells;

		public string Backcolor
		{
			get => this._backcolor;
			set => this._backcolor = value;
		}

		public bool IsHidden
		{
			get => this._isHidden;
			set => this._isHidden = value;
		}

		public RectangleF ArrangedBounds
		{
			get => this._bounds;
			private set => this._bounds = value;
		}

		public SizeF MeasuredSize
		{
			get
			{
				// Cells side by side: widths 50 and 120 with heights 20 and 30 give 170 by 30.
				var width = 0f;
				var height = 0f;
				foreach (var cell in this._cells)
				{
					width += cell.MeasuredSize.Width;
					height = Math.Max(height, cell.MeasuredSize.Height);
				}

				return new SizeF(width, height);
			}
		}

		public void Arrange(ITextMetricsProvider tm, RectangleF rect)
		{
			ArrangedBounds = rect;
		}

		public void Render(IMapRenderDevice context)
		{
			// With no color set, the row area is left unpainted.
			if(!string.IsNullOrEmpty(Backcolor))
			{
				using (var brush = context.Canvas.CreateSolidBrush(this.Backcolor.ToColor()))
				{
					context.Canvas.FillRectangle(brush, ArrangedBounds);
				}
			}

			// Cells draw in collection order into their own arranged bounds. Render does not
			// consult IsHidden.
			foreach (var cell in this._cells)
			{
				cell.Render(context);
			}
		}
	}
}
