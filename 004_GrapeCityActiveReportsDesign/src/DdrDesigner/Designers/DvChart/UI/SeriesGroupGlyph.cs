/*
 * Draws the adorner panel listing the selected plot's series groupings as buttons, and selects the
 * matching series-group designer on a click. It stacks under the category panel when the adorner
 * reports categories, and otherwise under the series panel. Paint rebuilds the items from the
 * designer's labels and records their bounds. GetObjectAtPoint then hit-tests those bounds, so
 * painting must come first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal sealed class SeriesGroupGlyph : BaseDataAdornerGlyph
	{
		public SeriesGroupGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeSelectedGlyphType) : base(designer, adorner)
		{
			_text = Resources.Ddr.Resources.SeriesGroupsGlyphLabel;
			_image = DvChartResources.DvChartEncodings;
			_changeSelectedGlyphType = changeSelectedGlyphType;
		}

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = _designer.GetClientRectangle();
				int top;
				if (!_adorner.HasCategories())
				{
					top = _adorner.SeriesGlyph.Bounds.Bottom;
				}
				else
				{
					top = _adorner.CategoryGlyph.Bounds.Bottom;
				}
				var r = new Rectangle(clientRectangle.Left, top, GetItemWidth(clientRectangle),
					GetItemsHeight());
				r.X += clientRectangle.Width;
				return r;
			}
		}

		/// <summary>
		/// Uses the same sizing rule as the series panel. With at least two groupings it reserves
		/// the grouping count plus two rows, otherwise three rows; for example, five groupings give
		/// 7 rows.
		/// </summary>
		protected override int GetItemsHeight()
		{
			var itemsHeight = GetItemHeight();
			if (_designer.SelectedPlot.SeriesGroupings.Count > 1)
			{
				itemsHeight *= (_designer.SelectedPlot.SeriesGroupings.Count + 2);
			}
			else
			{
				itemsHeight *= 3;
			}
			return itemsHeight;
		}


		public override Guid UIContext => CommandGroupIds.DvChartDetailsUIContext;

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
				// The index of the hit button is used as the grouping index, and the callback
				// reports that a series group is now selected.
				_designer.SelectedItem = GetSelectedComponent(valueIndex);
				_changeSelectedGlyphType(PlotGlyphType.SeriesGroup);
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}

			// Returns the chart component on a miss, since the selection was reset to it.
			return _designer.SelectedItem;
		}

		private System.ComponentModel.IComponent GetSelectedComponent(int index)
		{
			return _designer.GetPlotSeriesGroupDesigner(index);
		}

		public override void Paint(PaintEventArgs pe)
		{
			var rc = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top,
				DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
			pe.Graphics.FillRectangle(AdornerBorderBrush, rc);
			// Only the sides are inset; the full top and bottom are kept.
			rc.Inflate(-AdornerBorderWidth / 2, 0);

			int selectedIndex;
			// Labels and the selected index come from the designer on each paint, so the buttons
			// follow changes to the groupings.
			var labels = _designer.GetPlotSeriesGroupLabel(out selectedIndex);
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

				// The outline marks the designer's selected grouping and is drawn around the inset
				// text rectangle.
				if (selectedIndex == i)
				{
					pe.Graphics.DrawRectangle(SelectedAdornerPen, itemRc);
				}
			}
		}

		private readonly Action<PlotGlyphType> _changeSelectedGlyphType;
	}
}
