/*
 * Draws a vertical encodings panel beside the chart designer's surface and turns clicks on it into
 * designer selections. GetMenu rebuilds the groups from the designer's label lists and the Show
 * flags on every Paint. Paint lays the groups out and stores each header's and entry's rectangle,
 * and GetObjectAtPoint hit-tests those stored rectangles. _activeMenuIndex is the shared state:
 * clicking a header makes that group active, and only the active group's entries are laid out and
 * clickable. Choosing an entry selects the matching encoding object and reports the group type
 * through the callback.
 */
using DvChartResources = GrapeCity.ActiveReports.Advanced.Win.Resources.DvChartResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

	internal sealed class EncodingsGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// A group header; a SelectedItemIndex of -1 outlines none of its entries, otherwise Paint
		/// outlines the entry at that index.
		/// </summary>
		private class MainMenuItem : MenuItem
		{
			public PlotGlyphType PlotEncodingsType { get; }
			public int SelectedItemIndex { get; set; } = -1;
			public List<MenuItem> Items { get; set; } = new List<MenuItem>();
			public MainMenuItem(PlotGlyphType type)
			{
				PlotEncodingsType = type;
			}
		}

		private class MenuItem
		{
			public string Text { get; set; }
			/// <summary>
			/// Empty until Paint lays the item out; an empty rectangle contains no point, so an
			/// unpainted item never matches a click.
			/// </summary>
			public Rectangle Bounds { get; set; }
		}

		/// <summary>
		/// Index into _menu of the expanded group; Paint clamps it, so index 3 becomes 2 when the
		/// menu shrinks to three groups.
		/// </summary>
		private int _activeMenuIndex;
		private List<MainMenuItem> _menu;
		private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

		public EncodingsGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer)
		{
			_text = Resources.DvChartEncodingsHeaderText;
			_image = DvChartResources.DvChartEncodings.MakeTransparentCopy();
			_changeSelectedEncodingType = changeSelectedEncodingType;
		}

		/// <summary>
		/// Throws if the menu has not been built yet.
		/// </summary>
		public PlotGlyphType ActiveMenu => _menu[_activeMenuIndex].PlotEncodingsType;

		public bool ShowDetails { get; set; }
		public bool ShowColor { get; set; }
		public bool ShowShape { get; set; }
		public bool ShowSize { get; set; }

		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
					return new Rectangle();
				var clientRectangle = DesignerUtilities.GetClientRectangle(_designer);
				// DataAdornerWidth wide and as tall as the client area, then moved to start at the
				// client rectangle's right edge so it sits just right of the chart.
				var bounds = new Rectangle(clientRectangle.Left, clientRectangle.Top, DataAdornerWidth, clientRectangle.Height);
				bounds.X += clientRectangle.Width;
				return bounds;
			}
		}

		public override Guid UIContext
		{
			get
			{
				// Only the five group types GetMenu can build are mapped; any other type throws.
				switch (ActiveMenu)
				{
					case PlotGlyphType.Details:
						return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartDetailsUIContext;
					case PlotGlyphType.Color:
						return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartColorUIContext;
					case PlotGlyphType.Shape:
						return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartShapeUIContext;
					case PlotGlyphType.Size:
						return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartSizeUIContext;
					case PlotGlyphType.Text:
						return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartTextUIContext;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		internal override object GetObjectAtPoint(Point localPoint)
		{
			var index = -1;
			// A header containing the point becomes active and ends the scan with index still -1;
			// otherwise the group's entries are checked, and only entries laid out by the last
			// Paint have non-empty bounds.
			for (var i = 0; i < _menu.Count; i++)
			{
				var item = _menu[i];
				if (item.Bounds.Contains(localPoint))
				{
					_activeMenuIndex = i;
					break;
				}

				for (var j = 0; j < item.Items.Count; j++)
				{
					if (item.Items[j].Bounds.Contains(localPoint))
					{
						index = j;
						break;
					}
				}
			}

			// Picking an entry selects its encoding object for ActiveMenu; clicking anywhere else,
			// a header included, falls back to the chart component. Invalidate repaints so the
			// expanded group and outline follow.
			if (_activeMenuIndex >= 0)
			{
				if (index >= 0)
				{
					_designer.SelectedItem = GetSelectedComponent(ActiveMenu, index);
					_changeSelectedEncodingType.Invoke(ActiveMenu);
				}
				else
				{
					_designer.SelectedItem = _designer.Component;
				}
				_designer.BehaviorService.Invalidate();
			}

			if (index < 0)
				return _designer.Component;
			return _designer.SelectedItem;
		}

		private IComponent GetSelectedComponent(PlotGlyphType type, int index)
		{
			switch (type)
			{
				case PlotGlyphType.Details:
					return _designer.GetPlotDetails(index);
				case PlotGlyphType.Color:
					return _designer.GetPlotColorValue(index);
				case PlotGlyphType.Shape:
					return _designer.GetPlotShapeValue(index);
				case PlotGlyphType.Size:
					return _designer.GetPlotSizeValue(index);
				case PlotGlyphType.Text:
					return _designer.GetPlotLabels(index);
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public override void Paint(PaintEventArgs e)
		{
			var rect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
			e.Graphics.FillRectangle(AdornerBorderBrush, rect);
			rect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
			// Rebuilt on every paint so the Show flags and labels are current; the clamp keeps
			// _activeMenuIndex inside the list after groups disappear.
			_menu = GetMenu();
			if (_activeMenuIndex >= _menu.Count)
				_activeMenuIndex = _menu.Count - 1;
			rect = DrawHeader(e.Graphics, rect);
			e.Graphics.FillRectangle(AdornerBackgroundBrush, rect);
			if (_menu != null && _menu.Count > 0)
			{
				var itemHeight = GetItemHeight();
				var item_X = rect.Left;
				var item_Y = rect.Top;
				var item_Width = rect.Width;
				for (var i = 0; i < _menu.Count; i++)
				{
					var item = _menu[i];
					var isActive = _activeMenuIndex == i;
					var itemBounds = new Rectangle(item_X, item_Y, item_Width, itemHeight);
					item.Bounds = itemBounds;
					e.Graphics.FillRectangle(new SolidBrush(isActive ? SystemColors.ActiveCaption : Color.LightGray), itemBounds);
					itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
					e.Graphics.DrawString($"{item.Text} [{item.Items.Count}]", AdornerFont, AdornerItemTextBrush, itemBounds, HorizontalTextFormat);
					item_Y += itemHeight;
					if (isActive)
					{
						// Each entry sits one itemHeight below the last, inset by
						// FieldItemsHorzPadding on both sides; FieldItemsVertPadding offsets it
						// without advancing item_Y.
						for (var j = 0; j < item.Items.Count; j++)
						{
							MenuItem subItem = item.Items[j];
							var subItemBounds = new Rectangle(item_X + FieldItemsHorzPadding, item_Y + FieldItemsVertPadding, item_Width - 2 * FieldItemsHorzPadding, itemHeight);
							subItem.Bounds = subItemBounds;
							ControlPaint.DrawButton(e.Graphics, subItemBounds, ButtonState.Flat);
							subItemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
							e.Graphics.DrawString(subItem.Text, AdornerFont, AdornerItemTextBrush, subItemBounds, HorizontalTextFormat);
							item_Y += itemHeight;
							if (item.SelectedItemIndex == j)
								e.Graphics.DrawRectangle(SelectedAdornerPen, subItemBounds);
						}

						// dy pushes the remaining headers to the panel bottom: with rect.Height
						// 300, itemHeight 20, three groups and the first active with two entries,
						// dy = 300 - 20 * 5 = 200, so the next headers start at 260 and 280,
						// ending at 300.
						var dy = rect.Height - itemHeight * (_menu.Count + item.Items.Count);
						item_Y += dy;
					}
				}
			}
		}

		private List<MainMenuItem> GetMenu()
		{
			// All five label lists are fetched even for hidden groups; each out index becomes that
			// group's SelectedItemIndex.
			var detailsLabels = _designer.GetPlotDetailsLabel(out var detailsIndex);
			var textLabels = _designer.GetPlotTextLabel(out var textIndex);
			var colorValueLabels = _designer.GetPlotColorValueLabel(out var colorIndex);
			var shapeValueLabels = _designer.GetPlotShapeValueLabel(out var shapeIndex);
			var sizeValueLabels = _designer.GetPlotSizeValueLabel(out var sizeIndex);
			var mainItems = new List<MainMenuItem>();
			if (ShowDetails)
			{
				mainItems.Add(new MainMenuItem(PlotGlyphType.Details)
				{
					Text = Resources.DvChartEncodingsDetails,
					Items = detailsLabels.Select(a => new MenuItem { Text = a }).ToList(),
					SelectedItemIndex = detailsIndex
				});
			}
			if (ShowColor)
			{
				mainItems.Add(new MainMenuItem(PlotGlyphType.Color)
				{
					Text = Resources.DvChartEncodingsColor,
					Items = colorValueLabels.Select(a => new MenuItem { Text = a }).ToList(),
					SelectedItemIndex = colorIndex
				});
			}
			if (ShowShape)
			{
				mainItems.Add(new MainMenuItem(PlotGlyphType.Shape)
				{
					Text = Resources.DvChartEncodingsShape,
					Items = shapeValueLabels.Select(a => new MenuItem { Text = a }).ToList(),
					SelectedItemIndex = shapeIndex
				});
			}
			if (ShowSize)
			{
				mainItems.Add(new MainMenuItem(PlotGlyphType.Size)
				{
					Text = Resources.DvChartEncodingsSize,
					Items = sizeValueLabels.Select(a => new MenuItem { Text = a }).ToList(),
					SelectedItemIndex = sizeIndex
				});
			}

			// The Text group is added unconditionally and last, so the menu is never empty and
			// keeps the order Details, Color, Shape, Size, Text, minus hidden groups.
			mainItems.Add(new MainMenuItem(PlotGlyphType.Text)
			{
				Text = Resources.DvChartEncodingsText,
				Items = textLabels.Select(a => new MenuItem { Text = a }).ToList(),
				SelectedItemIndex = textIndex
			});

			return mainItems;
		}
	}
}
