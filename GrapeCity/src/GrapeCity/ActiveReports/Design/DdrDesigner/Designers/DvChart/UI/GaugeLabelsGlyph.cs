/*
 * Draws a vertical custom-labels panel to the right of the gauge designer's surface and maps
 * clicks on it to label selections. Paint lists the designer's custom labels as stacked buttons
 * and outlines the active one. GetObjectAtPoint keeps nothing from Paint and rebuilds the rows
 * itself from Bounds, HeaderHeight and the padding constants. A hit sets SelectedItem to that
 * label's value and reports PlotGlyphType.CustomLabel; a miss selects the chart component.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

	internal sealed class GaugeLabelsGlyph : BaseDataAdornerGlyph
	{
		private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

		public GaugeLabelsGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer)
		{
			_text = Resources.DvChartLabelsHeaderText;
			_image = ChartDataSmartPanel.Values_PointLabels_16.MakeTransparentCopy();
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = DesignerUtilities.GetClientRectangle(_designer);
				// DataAdornerWidth wide and as tall as the client area, starting at the client
				// rectangle's right edge.
				var bounds = new Rectangle(clientRectangle.Left, clientRectangle.Top, DataAdornerWidth, clientRectangle.Height);
				bounds.X += clientRectangle.Width;
				return bounds;
			}
		}

		public override Guid UIContext
		{
			get
			{
				return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartCustomLabelUIContext;
			}
		}

		internal override object GetObjectAtPoint(Point localPoint)
		{
			var index = -1;
			var bounds = Bounds;
			bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			var item_X = bounds.Left + FieldItemsHorzPadding;
			var item_Y = bounds.Top + HeaderHeight + FieldItemsVertPadding;
			var itemHeight = GetItemHeight();
			var item_Width = bounds.Width - 2 * FieldItemsHorzPadding;
			var labels = _designer.GetPlotCustomLabel(out _);
			// Rows are itemHeight tall from the first row's top; with itemHeight 20, a point 45
			// below that top passes rows 0 and 1 and lands in row 2, which covers 40 to 60.
			for (var i = 0; i < labels.Count; i++)
			{
				var itemBounds = new Rectangle(item_X, item_Y, item_Width, itemHeight);
				if (itemBounds.Contains(localPoint))
				{
					index = i;
					break;
				}

				item_Y += itemHeight;
			}

			if (index >= 0)
			{
				_designer.SelectedItem = _designer.GetPlotCustomLabelValue(index);
				_changeSelectedEncodingType.Invoke(PlotGlyphType.CustomLabel);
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
			var rect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
			var itemHeight = GetItemHeight();
			e.Graphics.FillRectangle(AdornerBorderBrush, rect);
			rect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			var labels = _designer.GetPlotCustomLabel(out var activeLabelIndex);
			rect = DrawHeader(e.Graphics, rect);
			e.Graphics.FillRectangle(AdornerBackgroundBrush, rect);
			// A null or empty label list leaves only the header and background.
			if (labels != null && labels.Count > 0)
			{
				var item_X = rect.Left + FieldItemsHorzPadding;
				var item_Y = rect.Top + FieldItemsVertPadding;
				var item_Height = itemHeight;
				for (var i = 0; i < labels.Count; i++)
				{
					var itemBounds = new Rectangle(item_X, item_Y, rect.Width - 2 * FieldItemsHorzPadding, item_Height);
					ControlPaint.DrawButton(e.Graphics, itemBounds, ButtonState.Flat);
					// The outline goes on the full button bounds, before they are inset for the
					// text.
					if (activeLabelIndex == i)
						e.Graphics.DrawRectangle(SelectedAdornerPen, itemBounds);
					itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
					e.Graphics.DrawString(labels[i], AdornerFont, AdornerItemTextBrush, itemBounds, HorizontalTextFormat);
					item_Y += itemHeight;
				}
			}
		}
	}
}
