/*
 * Draws a designer adorner panel listing legend entries for color, shape and size, and turns
 * clicks on it into a designer selection. Paint rebuilds the entry list from the Show flags and
 * the designer's current labels, records the bounds of each entry, and expands only the active
 * entry to show its value button. GetObjectAtPoint then hit-tests those recorded bounds, so it
 * relies on an earlier Paint. Both paths share the active index: GetMenu can set it from the
 * designer's current selection, and a click overwrites it and reports the chosen glyph type
 * through the callback passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal sealed class LegendSeriesGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Position in _menu of the expanded entry. It starts at 0, and ActiveMenu uses it as an
		/// index, so it has to match an entry that GetMenu produced.
		/// </summary>
		private int _activeMenuIndex;

		/// <summary>
		/// Pairs a top-level entry with its glyph type, and holds in Item the single value button
		/// shown under it when it is expanded.
		/// </summary>
		private sealed class MainMenuItem : MenuItem
		{
			public MainMenuItem(PlotGlyphType plotEncodingsType)
			{
				GlyphType = plotEncodingsType;
			}

			public PlotGlyphType GlyphType { get; }

			public MenuItem Item { get; set; } = new MenuItem();
		}

		private List<MainMenuItem> _menu;

		public LegendSeriesGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeSelectedGlyphType) : base(designer, adorner)
		{
			_text = Resources.Ddr.Resources.LegendsGlyphLabel;
			_image = DvChartResources.DvChartEncodings;
			_changeSelectedGlyphType = changeSelectedGlyphType;
		}

		public PlotGlyphType ActiveMenu => _menu[_activeMenuIndex].GlyphType;

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = _designer.GetClientRectangle();
				// Room for five item rows plus three vertical paddings. For example, 20-pixel rows
				// and 4-pixel padding give a panel 112 pixels tall.
				var height = GetItemHeight() * 5 + FieldItemsVertPadding * 3;
				// Starts right under the series-group panel, and shifting X by the client width
				// places the panel to the right of the client area.
				var point = new Rectangle(clientRectangle.Left, _adorner.SeriesGroupGlyph.Bounds.Bottom, GetItemWidth(clientRectangle), height);
				point.X += clientRectangle.Width;

				return point;
			}
		}

		public override Guid UIContext
		{
			get
			{
				// Only the three legend types are valid here; any other active type throws.
				switch (ActiveMenu)
				{
					case PlotGlyphType.Color:
						return CommandGroupIds.DvChartColorUIContext;
					case PlotGlyphType.Shape:
						return CommandGroupIds.DvChartShapeUIContext;
					case PlotGlyphType.Size:
						return CommandGroupIds.DvChartSizeUIContext;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		internal override object GetObjectAtPoint(Point point)
		{
			// Hit-tests against bounds recorded by the last Paint, and the first matching entry
			// becomes active.
			for (var i = 0; i < _menu.Count; i++)
			{
				if (!_menu[i].Bounds.Contains(point)) continue;
				_activeMenuIndex = i;
				break;
			}

			if (_activeMenuIndex >= 0)
			{
				// Selection moves to the component behind the active entry, the callback tells the
				// owner which type was picked, and the invalidate repaints so the expanded entry
				// follows the click.
				_designer.SelectedItem = GetSelectedComponent(ActiveMenu);
				_changeSelectedGlyphType(ActiveMenu);
				_designer.BehaviorService.Invalidate();
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}

			return _designer.SelectedItem;
		}

		/// <summary>
		/// Maps a legend type to the component the designer exposes for it; any other type throws.
		/// </summary>
		private IComponent GetSelectedComponent(PlotGlyphType type)
		{
			switch (type)
			{
				case PlotGlyphType.Color:
					return _designer.GetPlotColorValue();
				case PlotGlyphType.Shape:
					return _designer.GetPlotShapeValue();
				case PlotGlyphType.Size:
					return _designer.GetPlotSizeValue();
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public bool ShowColor { get; set; }
		public bool ShowShape { get; set; }
		public bool ShowSize { get; set; }
		private readonly Action<PlotGlyphType> _changeSelectedGlyphType;

		public override void Paint(PaintEventArgs pe)
		{
			var rc = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top,
				DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
			pe.Graphics.FillRectangle(AdornerBorderBrush, rc);
			// Insets by half the border width all round, then raises it by the same half width.
			// The top edge stays where it was, and the bottom comes in by twice that half width.
			rc.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			rc.Y -= AdornerBorderWidth / 2;

			// Rebuilt on every paint so the labels and visible entries track the designer; this
			// call can also change _activeMenuIndex.
			_menu = GetMenu();
			rc = DrawHeader(pe.Graphics, rc);
			pe.Graphics.FillRectangle(AdornerBackgroundBrush, rc);

			if (_menu == null || _menu.Count <= 0) return;
			var itemHeight = GetItemHeight();
			var left = rc.Left;
			var top = rc.Top;
			var width = rc.Width;
			for (var i = 0; i < _menu.Count; i++)
			{
				var menuItem = _menu[i];
				var selected = _activeMenuIndex == i;
				var itemRc = new Rectangle(left, top, width, itemHeight);
				menuItem.Bounds = itemRc;
				// The active entry is filled with the system caption color and the others with
				// light gray.
				pe.Graphics.FillRectangle(
					new SolidBrush(selected ? Color.FromKnownColor(KnownColor.ActiveCaption) : Color.LightGray), itemRc);
				itemRc.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
				pe.Graphics.DrawString(menuItem.Text ?? "", AdornerFont, AdornerItemTextBrush, itemRc, HorizontalTextFormat);
				top += itemHeight;

				var item = menuItem.Item;
				if (selected)
				{
					// count becomes 1 when a value button is drawn under the active entry, so the
					// gap computed below takes that extra row into account.
					var count = 0;
					if (!string.IsNullOrEmpty(item.Text))
					{
						count = 1;
						var rect = new Rectangle(left + FieldItemsHorzPadding,
							top + FieldItemsVertPadding,
							width - 2 * FieldItemsHorzPadding,
							itemHeight);
						item.Bounds = rect;
						ControlPaint.DrawButton(pe.Graphics, rect, ButtonState.Flat);
						rect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
						pe.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, rect, HorizontalTextFormat);
						top += itemHeight;

						// Outlines the value button when the designer's selection is the component
						// for this entry.
						if (ReferenceEquals(_designer.SelectedItem, GetSelectedComponent(ActiveMenu)))
						{
							pe.Graphics.DrawRectangle(SelectedAdornerPen, rect);
						}
					}
					
					// Pushes the entries after the active one to the bottom of the panel. For
					// example, a 100-pixel area, 20-pixel rows, three entries and one value button
					// leave a gap of 100 − 20×4 = 20 pixels.
					var height = rc.Height - itemHeight * (_menu.Count + count);
					top += height;
				}
			}
		}

		/// <summary>
		/// Builds entries in the fixed order color, shape, size and skips any whose Show flag is
		/// false, so indices shift: with only shape and size shown, shape is index 0.
		/// </summary>
		private List<MainMenuItem> GetMenu()
		{
			var colorLabel = _designer.GetPlotColorValueLabel();
			var shapeLabel = _designer.GetPlotShapeValueLabel();
			var sizeLabel = _designer.GetPlotSizeValueLabel();

			List<MainMenuItem> menu = new List<MainMenuItem>();
			if (ShowColor)
			{
				// When this legend's designer is the current selection, its entry becomes the
				// active one.
				if (ReferenceEquals(_designer.SelectedItem, _designer.SelectedPlot.ColorLegendDesigner))
				{
					_activeMenuIndex = 0;
				}
				menu.Add(new MainMenuItem(PlotGlyphType.Color)
				{
					Text = Resources.Ddr.Resources.ColorLegendGlyphLabel,
					Item = new MenuItem { Text = colorLabel },
				});
			}
			
			if (ShowShape)
			{
				if (ReferenceEquals(_designer.SelectedItem, _designer.SelectedPlot.ShapeLegendDesigner))
				{
					// Shape sits after whichever entries were added before it.
					_activeMenuIndex = menu.Count;
				}
				menu.Add(new MainMenuItem(PlotGlyphType.Shape)
				{
					Text = Resources.Ddr.Resources.ShapeLegendGlyphLabel,
					Item = new MenuItem { Text = shapeLabel },
				});
			}

			if (ShowSize)
			{
				if (ReferenceEquals(_designer.SelectedItem, _designer.SelectedPlot.SizeLegendDesigner))
				{
					// Size sits after whichever entries were added before it.
					_activeMenuIndex = menu.Count;
				}
				menu.Add(new MainMenuItem(PlotGlyphType.Size)
				{
					Text = Resources.Ddr.Resources.SizeLegendGlyphLabel,
					Item = new MenuItem { Text = sizeLabel },
				});
			}
			return menu;
		}
	}
}
