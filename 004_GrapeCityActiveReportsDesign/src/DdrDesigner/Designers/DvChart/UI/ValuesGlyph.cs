/*
 * Draws a header strip just above or below the chart's client area, with one flat button per plot
 * value label, and turns clicks on that strip into designer selections. Paint lays the buttons out
 * from left to right and stores their widths. GetObjectAtPoint walks the same widths to find the
 * clicked button, so it depends on a previous Paint.
 */
using System;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CoreRes =  GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal sealed class ValuesGlyph : BaseDataAdornerGlyph
	{
		public ValuesGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer)
		{
			_text = CoreRes.DvChartValuesHeaderText;
			_image = ImageTools.MakeTransparentCopy(CommonResources.DvChartValues);
			// With no widths stored yet, every click before the first paint misses and selects the
			// chart component.
			_itemWidths = new int[0];
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}
		public void SetHeader(string header)
		{
			_text = header;
		}

		public void SetIcon(Bitmap icon)
		{
			_image = ImageTools.MakeTransparentCopy(icon);
		}

		public override Rectangle Bounds
		{
			get
			{
				if (_designer is null)
					return default(Rectangle);

				var cr = DesignerUtilities.GetClientRectangle(_designer);
				Rectangle bounds = new Rectangle(cr.Left, cr.Top, cr.Width, DataAdornerHeight);
				// For a client area at Y 100 with height 200 and a strip height of 30, the strip
				// starts at Y 300 when drawn at the bottom and at Y 70 when drawn on top.
				if (DrawAtBottom)
					bounds.Y += cr.Height;
				else
					bounds.Y -= bounds.Height;
				return bounds;
			}
		}
		public override Guid UIContext
		{
			get { return DvChartUIContexts.DvChartValuesUIContext; }
		}


		internal override object GetObjectAtPoint(Point pt)
		{
			int valueIndex = -1;
			Rectangle itemsArea = Bounds;
			itemsArea.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			int x = itemsArea.Left + FieldItemsHorzPadding;
			int y = itemsArea.Top + FieldItemsVertPadding;
			int h = itemsArea.Height - 2 * FieldItemsVertPadding;
			// Rebuilds the painted layout, and the first rectangle that holds the point wins;
			// points in the gaps between items leave the index at -1.
			for (int i = 0; i < _itemWidths.Length; i++)
			{
				var itemRect = new Rectangle(x, y, _itemWidths[i], h);
				if (itemRect.Contains(pt))
				{
					valueIndex = i;
					break;
				}
				x += _itemWidths[i] + FieldItemsHorzSpace;
			}
			// A hit selects that plot value and reports the Values encoding type through the
			// callback; a miss selects the whole chart component.
			if (valueIndex >= 0)
			{
				_designer.SelectedItem = _designer.GetPlotValue(valueIndex);
				_changeSelectedEncodingType(PlotGlyphType.Values);
			}
			else
				_designer.SelectedItem = _designer.Component;

			return valueIndex < 0 ? _designer.Component : _designer.SelectedItem;
		}

		public override void Paint(PaintEventArgs e)
		{
			var bgRect = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, DataAdornerHeight - AdornerPaddingWidth);
			// When drawn at the bottom, the padding moves the background down, which leaves the
			// gap next to the chart.
			if (DrawAtBottom)
				bgRect = new Rectangle(Bounds.Left, Bounds.Top + AdornerPaddingWidth, Bounds.Width,
					DataAdornerHeight - AdornerPaddingWidth);
			e.Graphics.FillRectangle(AdornerBorderBrush, bgRect);

			bgRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			var values = _designer.GetPlotValuesLabel(out var selectedValue);
			bgRect = DrawHeader(e.Graphics, bgRect);
			e.Graphics.FillRectangle(AdornerBackgroundBrush, bgRect);
			// Clearing the widths when there are no labels makes later clicks miss and select the
			// component.
			if (values != null && values.Count > 0)
			{
				_itemWidths = GetItemWidths(values, bgRect.Width);
				int x = bgRect.Left + FieldItemsHorzPadding;
				int y = bgRect.Top + FieldItemsVertPadding;
				int h = bgRect.Height - 2 * FieldItemsVertPadding;
				for (int i = 0; i < _itemWidths.Length; i++)
				{
					var itemRect = new Rectangle(x, y, _itemWidths[i], h);
					ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);
					// The selected index comes from GetPlotValuesLabel, and only that button gets
					// the selection outline.
					if (selectedValue == i)
					{
						e.Graphics.DrawRectangle(SelectedAdornerPen, itemRect);
					}

					itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
					e.Graphics.DrawString(values[i], AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);
					x += _itemWidths[i] + FieldItemsHorzSpace;
				}
			}
			else
				_itemWidths = new int[0];
		}
	}
}
