/*
 * Paints the chart's categories adorner as a column of buttons, one per category value label
 * supplied by the designer. The column is placed at the right edge of the client area, just below
 * the series glyph. A click on a button selects the matching plot category designer. Paint
 * rebuilds _items and records each button's bounds, and GetObjectAtPoint tests those bounds, so
 * clicks resolve against the most recent paint. The canvas height grows with the number of
 * category groupings.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Views;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal sealed class CategoryGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Called with PlotGlyphType.Category after a category item has been selected by a click.
		/// </summary>
		private readonly Action<PlotGlyphType> _changeSelectedEncodingType;
		
		public CategoryGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeSelectedEncodingType)
			: base(designer, adorner)
		{
			_text = Ddr.Resources.CategoriesGlyphLabel;
			_image = ImageExtensions.MakeTransparentCopy((Image) CommonResources.DvChartCategory);
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}

		public override Rectangle Bounds
		{
			get
			{
				// Returns an empty rectangle when no designer is set.
				if (_designer == null)
					return default;

				var bounds = DesignerUtilities.GetClientRectangle(_designer);
				var cx = bounds.Left;
				// Starts at the series glyph's bottom edge so this canvas stacks directly beneath
				// it.
				var cy = _adorner.SeriesGlyph.Bounds.Bottom;
				var cw = GetItemWidth(bounds);
				var ch = GetItemsHeight();
				//X values need to additionally add the width of the canvas to start from where the dataglyph ends.
				var region = new Rectangle(cx, cy, cw, ch);

                // For example, a client rectangle with left 0 and width 300 places the region at X
                // 300.
                region.X += bounds.Width;
				return region;
			}
		}

		/// <summary>
		/// Since the category canvas may need additional height to display more fields, this changes the height accordingly.
		/// </summary>
		protected override int GetItemsHeight()
		{
			// For example, with an item height of 24, three groupings give 24×5 = 120, while zero
			// or one grouping gives 24×3 = 72.
			int height = GetItemHeight();
			if (_designer.SelectedPlot.CategoryGroupings.Count > 1)
				height *= _designer.SelectedPlot.CategoryGroupings.Count + 2;
			else
				height *= 3;
			return height;
		}

		public override Guid UIContext => CommandGroupIds.DvChartCategoryUIContext;

		/// <summary>
		/// The first item whose painted bounds contain the point wins, and its index is also the
		/// index of the plot category designer. A click elsewhere selects and returns the chart
		/// component and does not call the callback.
		/// </summary>
		internal override object GetObjectAtPoint(Point point)
		{
			var itemIndex = -1;
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].Bounds.Contains(point))
				{
					itemIndex = i;
					break;
				}
			}

			if (itemIndex >= 0)
			{
				_designer.SelectedItem = _designer.GetPlotCategoryDesigner(itemIndex);
				_changeSelectedEncodingType(PlotGlyphType.Category);
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}
			return itemIndex < 0 ? _designer.Component : _designer.SelectedItem;
		}

		public override void Paint(PaintEventArgs pe)
		{
			// Insets the area from the left by the padding width and fills it with the border
			// colour. Whatever the content does not cover afterwards shows as the border.
			var headerRect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
			pe.Graphics.FillRectangle(AdornerBorderBrush, headerRect);
			// With legends or series groupings, only the sides are inset, so there is no top or
			// bottom border. Otherwise the inflate and shift cancel at the top, leaving no top
			// border and a bottom border one full border width thick.
			if (_adorner.HasLegends() || _adorner.HasSeriesGroupings())
			{
				headerRect.Inflate(-AdornerBorderWidth / 2, 0);
			}
			else
			{
				headerRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
				headerRect.Y -= AdornerBorderWidth / 2;
			}
			int selectedItem;
			// selectedItem receives the index of the highlighted label, which is compared with
			// each item's index below.
			var itemTexts = _designer.GetPlotCategoryValueLabel(out selectedItem);

			_items.Clear();
			foreach (var itemText in itemTexts)
			{
				_items.Add(new MenuItem { Text = itemText });
			}
			headerRect = DrawHeader(pe.Graphics, headerRect);

			pe.Graphics.FillRectangle(AdornerBackgroundBrush, headerRect);

			var itemHeight = GetItemHeight();
			var left = headerRect.Left;
			var top = headerRect.Top;
			var width = headerRect.Width;

			for (var index = 0; index < _items.Count; index++)
			{
				var item = _items[index];
				// Each button spans the width minus padding on both sides and is one item height
				// tall. Buttons start one padding below the header and follow each other with no
				// gap.
				var space = new Rectangle(left + FieldItemsHorzPadding, top + FieldItemsVertPadding, width - 2 * FieldItemsHorzPadding, itemHeight);
				item.Bounds = space;
				ControlPaint.DrawButton(pe.Graphics, space, ButtonState.Flat);
				space.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
				pe.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, space, HorizontalTextFormat);
				top += itemHeight;
				// The selection outline is drawn around the padded text rectangle, inside the
				// button edge.
				if (selectedItem == index)
					pe.Graphics.DrawRectangle(SelectedAdornerPen, space);
			}

			var leftHeight = headerRect.Height - itemHeight * _items.Count;
			//to prevent from glyph showing below series canvas
			top += leftHeight;
		}
	}
}
