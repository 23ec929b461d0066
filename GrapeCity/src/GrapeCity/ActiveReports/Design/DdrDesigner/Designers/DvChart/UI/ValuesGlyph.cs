/*
 * Draws a horizontal values strip above or below the chart designer's surface, depending on
 * DrawAtBottom, and maps clicks on it to value selections. Paint lays the designer's value labels
 * out left to right and caches the item area and widths in _itemsRect and _itemWidths.
 * GetObjectAtPoint walks those cached positions, so it follows the last painted layout. A hit
 * selects that value and reports PlotGlyphType.Values; a miss, or any click before labels are
 * painted, selects the chart component. SetHeader and SetIcon replace the header text and image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

	internal sealed class ValuesGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Read by both Bounds and Paint; hit testing uses the cached _itemsRect, so a change
		/// reaches clicks only after the next Paint.
		/// </summary>
		public bool DrawAtBottom;
		private int[] _itemWidths;
		private Rectangle _itemsRect;

		private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

		public ValuesGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer)
		{
			_text = Resources.DvChartValuesHeaderText;
			_image = CommonResources.DvChartValues.MakeTransparentCopy();
			_itemWidths = new int[0];
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}

		public void SetHeader(string text)
		{
			_text = text;
		}

		public void SetIcon(Bitmap img)
		{
			_image = img.MakeTransparentCopy();
		}

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = DesignerUtilities.GetClientRectangle(_designer);
				var bounds = new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, DataAdornerHeight);
				// Below the chart the strip starts at the client area's bottom edge; above it, the
				// strip is moved up by its own height.
				if (DrawAtBottom)
					bounds.Y += clientRectangle.Height;
				else
					bounds.Y -= bounds.Height;
				return bounds;
			}
		}

		public override Guid UIContext => UIContexts.DvChartValuesUIContext;

		internal override object GetObjectAtPoint(Point localPoint)
		{
			var index = -1;
			// Item area stored by the last Paint, after the border inset and the header.
			var bounds = _itemsRect;
			var item_X = bounds.Left + FieldItemsHorzPadding;
			var item_Y = bounds.Top + FieldItemsVertPadding;
			var item_Height = bounds.Height - 2 * FieldItemsVertPadding;
			for (var i = 0; i < _itemWidths.Length; i++)
			{
				var itemBounds = new Rectangle(item_X, item_Y, _itemWidths[i], item_Height);
				if (itemBounds.Contains(localPoint))
				{
					index = i;
					break;
				}

				// With padding 4, widths 50 and 60 and space 3, button 0 spans 4 to 54 and button
				// 1 spans 57 to 117, so a point at 55 falls in the gap and matches nothing.
				item_X += _itemWidths[i] + FieldItemsHorzSpace;
			}
			
			if (index >= 0)
			{
				_designer.SelectedItem = _designer.GetPlotValue(index);
				_changeSelectedEncodingType.Invoke(PlotGlyphType.Values);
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
			var rect = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, DataAdornerHeight - AdornerPaddingWidth);
			// The AdornerPaddingWidth gap always faces the chart: at the strip's bottom when drawn
			// above, at its top when drawn below.
			if (DrawAtBottom)
				rect = new Rectangle(Bounds.Left, Bounds.Top + AdornerPaddingWidth, Bounds.Width, DataAdornerHeight - AdornerPaddingWidth);
			e.Graphics.FillRectangle(AdornerBorderBrush, rect);
			rect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			var labels = _designer.GetPlotValuesLabel(out var activeIndex);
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
