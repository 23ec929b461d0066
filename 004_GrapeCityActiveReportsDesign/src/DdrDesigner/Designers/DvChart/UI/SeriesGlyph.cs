/*
 * Draws the adorner panel that lists the selected plot's data series as buttons, and selects a
 * series designer when one is clicked. Paint fetches the series labels and the selected index from
 * the designer, rebuilds the item list and records the bounds of each button. GetObjectAtPoint
 * hit-tests those bounds, so it depends on an earlier Paint. The panel sits at the top of the
 * client area, or below the gauge pointer panel when DrawAtBottom is set, and the series-group
 * panel positions itself from this panel's bounds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal sealed class SeriesGlyph : BaseDataAdornerGlyph
	{
		public SeriesGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer, adorner)
		{
			_text = Resources.Ddr.Resources.SeriesGlyphLabel;
			_image = CommonResources.DvChartValues.MakeTransparentCopy();
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}

		public void SetHeader(string header) => _text = header;

		public void SetIcon(Bitmap bmp) => _image = bmp.MakeTransparentCopy();

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = _designer.GetClientRectangle();
				var r = new Rectangle(clientRectangle.Left, clientRectangle.Top, GetItemWidth(clientRectangle),
					GetItemsHeight());
				if (DrawAtBottom)
				{
					r.Y = _adorner.GaugePointersGlyph.Bounds.Bottom;
				}

				r.X += clientRectangle.Width;
				return r;
			}
		}

		/// <summary>
		/// Reserves one row per series plus two, with at least three rows: four series give 6 rows,
		/// and a single series gives 3.
		/// </summary>
		protected override int GetItemsHeight()
		{
			var itemsHeight = GetItemHeight();
			if (_designer.SelectedPlot.DataSeries.Count > 1)
			{
				itemsHeight *= (_designer.SelectedPlot.DataSeries.Count + 2);
			}
			else
			{
				itemsHeight *= 3;
			}
			return itemsHeight;
		}

		public bool DrawAtBottom;
		private readonly Action<PlotGlyphType> _changeSelectedEncodingType;
		public override Guid UIContext => CommandGroupIds.DvChartValuesUIContext;

		internal override object GetObjectAtPoint(Point point)
		{
			var valueIndex = -1;
			for (var i = 0; i < _items.Count; i++)
			{
				if (!_items[i].Bounds.Contains(point)) continue;
				valueIndex = i;
				break;
			}

			if (valueIndex >= 0)
			{
				// The hit index is passed to the designer as a series index, which relies on
				// _items being in the same order as the labels.
				_designer.SelectedItem = _designer.GetPlotSeriesDesigner(valueIndex);
				_changeSelectedEncodingType(PlotGlyphType.Series);
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}

			// A miss returns the chart component itself.
			return valueIndex < 0 ? _designer.Component : _designer.SelectedItem;
		}

		public override void Paint(PaintEventArgs pe)
		{
			var rc = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top,
				DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
			pe.Graphics.FillRectangle(AdornerBorderBrush, rc);
			// At the bottom only the sides are inset. Otherwise the top moves down by half a
			// border while the bottom edge stays put, because the height gets back half of what
			// Inflate removed.
			if (DrawAtBottom)
			{
				rc.Inflate(-AdornerBorderWidth / 2, 0);
			}
			else
			{
				rc.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
				rc.Height += AdornerBorderWidth / 2;
			}

			int selectedIndex;
			var labels = _designer.GetSeriesLabels(out selectedIndex);
			// Items are rebuilt from fresh labels on every paint, so the bounds that
			// GetObjectAtPoint tests come from the most recent paint.
			_items.Clear();
			foreach (var value in labels)
			{
				_items.Add(new MenuItem { Text = value });
			}

			rc = DrawHeader(pe.Graphics, rc);
			pe.Graphics.FillRectangle(AdornerBackgroundBrush, rc);

			var itemHeight = GetItemHeight();
			var left = rc.Left;
			var top = rc.Top;
			var width = rc.Width;
			for (var i = 0; i < _items.Count; i++)
			{
				var menuItem = _items[i];
				var itemRc = new Rectangle(left + FieldItemsHorzPadding, top + FieldItemsVertPadding, 
					width - 2 * FieldItemsHorzPadding, itemHeight);
				menuItem.Bounds = itemRc;
				ControlPaint.DrawButton(pe.Graphics, itemRc, ButtonState.Flat);
				itemRc.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
				pe.Graphics.DrawString(menuItem.Text, AdornerFont, AdornerItemTextBrush, itemRc, HorizontalTextFormat);
				top += itemHeight;

				// The selection outline goes around the inset text rectangle inside the button,
				// not around the button edge.
				if (selectedIndex == i)
				{
					pe.Graphics.DrawRectangle(SelectedAdornerPen, itemRc);
				}
			}
		}
	}
}
