/*
 * Draws a horizontal pointers strip above the gauge designer's surface and maps clicks on it to
 * pointer selections. Paint lays the designer's pointer labels out left to right, caching the item
 * area in _itemsRect and the widths from GetItemWidths in _itemWidths. GetObjectAtPoint walks the
 * same positions from that cache. Before the first Paint, or after one with no labels, _itemWidths
 * is empty, so every click selects the chart component.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

	internal sealed class GaugePointersGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Both fields are written by Paint and read by GetObjectAtPoint, so hit testing follows
		/// the last painted layout.
		/// </summary>
		private int[] _itemWidths;
		private Rectangle _itemsRect;

		private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

		public GaugePointersGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer)
		{
			_text = Resources.DvChartValuesHeaderText;
			_image = CommonResources.DvChartValues.MakeTransparentCopy();
			_itemWidths = new int[0];
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = DesignerUtilities.GetClientRectangle(_designer);
				// DataAdornerHeight tall and as wide as the client area, moved up by its own
				// height so it sits directly above the chart.
				var bounds = new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, DataAdornerHeight);
				bounds.Y -= bounds.Height;
				return bounds;
			}
		}

		public override Guid UIContext => UIContexts.DvChartPointerUIContext;

		internal override object GetObjectAtPoint(Point localPoint)
		{
			var index = -1;
			// Item area stored by the last Paint, after the border inset and the header.
			var bounds = _itemsRect;
			var item_X = bounds.Left + FieldItemsHorzPadding;
			var item_Y = bounds.Top + FieldItemsVertPadding;
			var item_Height = bounds.Height - 2 * FieldItemsVertPadding;
			// Buttons are separated by FieldItemsHorzSpace: with padding 4, widths 50 and 60 and
			// space 3, button 0 spans 4 to 54 and button 1 spans 57 to 117 from the left edge, so
			// a point at 55 matches nothing.
			for (var i = 0; i < _itemWidths.Length; i++)
			{
				var itemBounds = new Rectangle(item_X, item_Y, _itemWidths[i], item_Height);
				if (itemBounds.Contains(localPoint))
				{
					index = i;
					break;
				}

				item_X += _itemWidths[i] + FieldItemsHorzSpace;
			}

			if (index >= 0)
			{
				_designer.SelectedItem = _designer.GetPlotPointerValue(index);
				_changeSelectedEncodingType.Invoke(PlotGlyphType.Pointer);
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}
			if (index < 0)
				return _designer.Component;
			return _designer.SelectedItem;
		}

		public override void Paint(PaintEventArgs e)
		{
			// The height leaves AdornerPaddingWidth unpainted at the bottom, between the strip and
			// the chart.
			var rect = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, DataAdornerHeight - AdornerPaddingWidth);
			e.Graphics.FillRectangle(AdornerBorderBrush, rect);
			rect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			var labels = _designer.GetPlotPointerLabel(out var activeIndex);
			rect = DrawHeader(e.Graphics, rect);
			_itemsRect = rect;
			e.Graphics.FillRectangle(AdornerBackgroundBrush, rect);
			if (labels != null && labels.Count > 0)
			{
				_itemWidths = GetItemWidths(labels, rect.Width);
				var item_X = rect.Left + FieldItemsHorzPadding;
				var item_Y = rect.Top + FieldItemsVertPadding;
				var item_Height = rect.Height - 2 * FieldItemsVertPadding;
				for (var i = 0; i < _itemWidths.Length; i++)
				{
					var itemBounds = new Rectangle(item_X, item_Y, _itemWidths[i], item_Height);
					ControlPaint.DrawButton(e.Graphics, itemBounds, ButtonState.Flat);
					if (activeIndex == i)
						e.Graphics.DrawRectangle(SelectedAdornerPen, itemBounds);
					itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
					e.Graphics.DrawString(labels[i], AdornerFont, AdornerItemTextBrush, itemBounds, HorizontalTextFormat);
					item_X += _itemWidths[i] + FieldItemsHorzSpace;
				}
			}
			else
			{
				// Clearing the widths stops clicks from matching buttons of an earlier paint.
				_itemWidths = new int[0];
			}
		}
	}
}
