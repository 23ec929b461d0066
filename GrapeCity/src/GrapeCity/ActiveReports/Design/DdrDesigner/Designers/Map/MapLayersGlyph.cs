/*
 * Paints a strip of layer buttons directly below a map's client rectangle, one per map layer, each
 * with an icon for its layer type and its name, and turns clicks on the strip into layer
 * selection. Paint measures each name and fits the widths into the space left after the reserved
 * caption width, shrinking them proportionally when they don't fit. It stores the result in
 * _itemWidths. GetObjectAtPoint later hit-tests against those stored widths, so clicks follow the
 * layout of the last Paint. Items that get no width are summed up in a count label, and any space
 * left at the right shows the adorner caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal class MapLayersGlyph : Glyph
	{
		/// <summary>
		/// Returns true for every mouse down, up and move on the strip.
		/// </summary>
		private class LayersGlyphBehavior : Behavior.Behavior
		{
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				return true;
			}

			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				return true;
			}

			public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
			{
				return true;
			}
		}

		/// <summary>
		/// Sizes are given in points and converted once to unscaled display pixels; these fields
		/// are static and shared by every glyph.
		/// </summary>
		private static readonly int BorderWidth = ConversionService.ToDisplayWidthUnscaled(new Length("3pt"));

		private static readonly int VerticalPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));

		private static readonly int HorizontalPadding = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));

		private static readonly int ItemsSpacing = ConversionService.ToDisplayWidthUnscaled(new Length("1pt"));

		private static readonly int IconPaddingLeft = ConversionService.ToDisplayWidthUnscaled((Length)"3pt");

		private const int IconSize = 16;

		private const int MinWidthForText = 10;

		private static readonly Size ItemTextPadding = new Size(ConversionService.ToDisplayWidthUnscaled(new Length("1pt")), ConversionService.ToDisplayHeightUnscaled(new Length("1pt")));

		/// <summary>
		/// Smallest width an item may be scaled to: the icon's left padding, the 16-pixel icon and
		/// text padding on both sides.
		/// </summary>
		private static readonly int MinItemWidth = IconPaddingLeft + 16 + 2 * ItemTextPadding.Width;

		private readonly MapUi _mapUi;

		private static readonly Pen BorderPen = new Pen(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), BorderWidth);

		private static readonly Pen SelectedPen = new Pen(Brushes.DarkBlue, 2f);

		private static readonly Brush BackgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));

		private static readonly Brush TextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDarkDark));

		private static readonly Brush ItemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));

		private static readonly Font AdornerFont = new Font("Tahoma", 10f);

		private static readonly Font LayersAdornerTextFont = new Font("Tahoma", 8f);

		/// <summary>
		/// Static, so once computed from the font it is shared by all instances; zero means not yet
		/// computed.
		/// </summary>
		private static int _adornerHeight;

		/// <summary>
		/// Widths from the most recent Paint, read by GetSelectedIndex to map a click to a layer; a
		/// zero entry marks an item that got no room.
		/// </summary>
		private int[] _itemWidths;

		private int? _adornerTextReservedSpace;

		public override Rectangle Bounds
		{
			get
			{
				if (_mapUi.Designer == null)
				{
					return default(Rectangle);
				}
				// The strip sits directly under the designer's client rectangle with the same left
				// edge and width, and a height from DataAdornerHeight.
				Rectangle clientRectangle = ReportDesignHelpers.GetClientRectangle(_mapUi.Designer);
				return new Rectangle(clientRectangle.Left, clientRectangle.Bottom, clientRectangle.Width, DataAdornerHeight);
			}
		}

		public override Control ComponentDesigner => _mapUi.Designer;

		public override IComponent Component => _mapUi.Designer.Component;

		public MapLayersGlyph(MapUi mapUi)
			: base(new LayersGlyphBehavior())
		{
			if (mapUi == null)
			{
				throw new ArgumentNullException("mapUi");
			}
			_mapUi = mapUi;
		}

		public override Cursor GetHitTest(Point p)
		{
			if (!Bounds.Contains(p))
			{
				// A null cursor means the point is outside the strip.
				return null;
			}
			return Behavior.Cursor;
		}

		public override void Paint(PaintEventArgs pe)
		{
			Rectangle leftBottomWithBorder = Bounds;
			// The border pen is centered on the bounds edge, so the fill is inset by half the
			// border width and the content area by the paddings as well.
			pe.Graphics.DrawRectangle(BorderPen, leftBottomWithBorder);
			leftBottomWithBorder.Inflate(-BorderWidth / 2, -BorderWidth / 2);
			pe.Graphics.FillRectangle(BackgroundBrush, leftBottomWithBorder);
			leftBottomWithBorder.Inflate(-HorizontalPadding, -VerticalPadding);
			LayerCollection layers = _mapUi.Designer.Layers;
			// Names that are null become empty, so items stays the same length as layers, which the
			// loop below uses by index.
			string[] items = (from e in layers.Select((LayerDesigner l) => l.Component.Name ?? string.Empty)
				where e != null
				select e).ToArray();
			LayerDesigner layerDesigner = _mapUi.SelectedItem as LayerDesigner;
			int selectedIndex = ((layerDesigner != null) ? layers.IndexOf(layerDesigner) : (-1));
			// Items get the content width minus the caption's measured width and one spacing, e.g.
			// 400 - 60 - 1 = 339 pixels, so the caption keeps its room.
			_itemWidths = GetItemWidths(items, leftBottomWithBorder.Width - AdornerTextReservedSpace - ItemsSpacing);
			int x = leftBottomWithBorder.Left;
			Rectangle rect = new Rectangle(0, leftBottomWithBorder.Top, 0, leftBottomWithBorder.Height);
			for (int i = 0; i < _itemWidths.Length; i++)
			{
				rect.X = x;
				rect.Width = _itemWidths[i];
				// The first zero-width entry ends the loop; that item and every item after it are
				// counted in the label, e.g. 5 items with the fourth at zero gives a count of 2.
				if (rect.Width <= 0)
				{
					int leftItems = _itemWidths.Length - i;
					// Advancing x by the label width makes the caption start after the label.
					x += DrawLeftItemsCount(pe, leftItems, x, rect.Y, rect.Height, leftBottomWithBorder.Right - x);
					break;
				}
				ControlPaint.DrawButton(pe.Graphics, rect, ButtonState.Flat);
				if (selectedIndex == i)
				{
					pe.Graphics.DrawRectangle(SelectedPen, rect);
				}
				Image layerIcon = GetLayerIcon(layers[i]);
				pe.Graphics.DrawImageUnscaled(layerIcon, rect.X + IconPaddingLeft, rect.Y + (rect.Height - layerIcon.Height) / 2);
				int textOffset = layerIcon.Width + ItemTextPadding.Width;
				Rectangle layout = Rectangle.Inflate(rect, -ItemTextPadding.Width, -ItemTextPadding.Height);
				layout.X += textOffset;
				layout.Width -= textOffset;
				// The name is only drawn when more than MinWidthForText pixels remain after the
				// icon and padding.
				if (layout.Width > MinWidthForText)
				{
					pe.Graphics.DrawString(items[i], AdornerFont, ItemTextBrush, layout, HorizontalTextFormat);
				}
				x += _itemWidths[i] + ItemsSpacing;
			}
			// Whatever is left to the right of the last item or label becomes the caption's area.
			leftBottomWithBorder.Width = leftBottomWithBorder.Right - x;
			leftBottomWithBorder.X = x;
			if (leftBottomWithBorder.Width > MinWidthForText)
			{
				pe.Graphics.DrawString(CommonResources.MapDesigner_LayersAdornerText, LayersAdornerTextFont, TextBrush, leftBottomWithBorder, TextFormat);
			}
		}

		/// <summary>
		/// Formats the count into the resource label and clamps its measured width to the space
		/// left. It returns the width used, which can be zero, and only draws when that width is
		/// positive.
		/// </summary>
		private int DrawLeftItemsCount(PaintEventArgs pe, int leftItems, int x, int y, int height, int availableWidth)
		{
			string text = string.Format(CommonResources.MapDesigner_LayersAdornerLeftItemsLabel, leftItems);
			int labelWidth = Math.Min(MeasureStringHorizontally(pe.Graphics, text), availableWidth);
			Rectangle layout = new Rectangle(x, y + ItemTextPadding.Height, labelWidth, height - 2 * ItemTextPadding.Height);
			if (layout.Width > 0)
			{
				pe.Graphics.DrawString(text, AdornerFont, TextBrush, layout, HorizontalTextFormat);
			}
			return labelWidth;
		}

		/// <summary>
		/// Matches the component's exact runtime type, so a derived layer type does not match and
		/// throws like any other unknown type.
		/// </summary>
		private Image GetLayerIcon(LayerDesigner layer)
		{
			Type type = layer.Component.GetType();
			if (type == typeof(MapTileLayer))
			{
				return global::GrapeCity.ActiveReports.Design.Resources.MapLayerTypesIcons.TileLayer;
			}
			if (type == typeof(MapPointLayer))
			{
				return global::GrapeCity.ActiveReports.Design.Resources.MapLayerTypesIcons.PointLayer;
			}
			if (type == typeof(MapPolygonLayer))
			{
				return global::GrapeCity.ActiveReports.Design.Resources.MapLayerTypesIcons.PolygonLayer;
			}
			if (type == typeof(MapLineLayer))
			{
				return global::GrapeCity.ActiveReports.Design.Resources.MapLayerTypesIcons.LineLayer;
			}
			throw new InvalidOperationException("Unsupported map layer type " + type.FullName);
		}

		/// <summary>
		/// A miss gives index -1, for which ElementAtOrDefault yields null, so the map component
		/// itself becomes the selection; the map component is returned in both cases.
		/// </summary>
		internal override object GetObjectAtPoint(Point c)
		{
			int selectedIndex = GetSelectedIndex(c);
			_mapUi.SelectedItem = _mapUi.Designer.Layers.ElementAtOrDefault(selectedIndex) ?? _mapUi.Designer.Component;
			return _mapUi.Designer.Component;
		}

		public override Guid UIContext => UIContexts.MapLayersAdornerUIContext;

		/// <summary>
		/// Rebuilds the Paint layout: the same inset, then items left to right separated by
		/// ItemsSpacing. A zero-width item cannot contain the point, and -1 means no item was hit.
		/// </summary>
		private int GetSelectedIndex(Point c)
		{
			Rectangle leftBottomWithoutBorder = Bounds;
			leftBottomWithoutBorder.Inflate(-BorderWidth / 2 - HorizontalPadding, -BorderWidth / 2 - VerticalPadding);
			Rectangle rect = new Rectangle(leftBottomWithoutBorder.Left, leftBottomWithoutBorder.Top, 0, leftBottomWithoutBorder.Height);
			for (int i = 0; i < _itemWidths.Length; i++)
			{
				rect.Width = _itemWidths[i];
				if (rect.Contains(c))
				{
					return i;
				}
				rect.Offset(rect.Width + ItemsSpacing, 0);
			}
			return -1;
		}

		private int DataAdornerHeight
		{
			get
			{
				if (_adornerHeight == 0)
				{
					// For example, a 16-pixel font height gives 24 plus both vertical paddings
					// plus the border width.
					_adornerHeight = AdornerFont.Height * 3 / 2 + VerticalPadding * 2 + BorderWidth;
				}
				return _adornerHeight;
			}
		}

		private StringFormat TextFormat
		{
			get
			{
				// A new clone is returned on each access, so the shared generic default is never
				// changed.
				StringFormat obj = (StringFormat)StringFormat.GenericDefault.Clone();
				obj.Trimming = StringTrimming.EllipsisCharacter;
				obj.LineAlignment = StringAlignment.Center;
				obj.Alignment = StringAlignment.Center;
				return obj;
			}
		}

		private StringFormat HorizontalTextFormat
		{
			get
			{
				StringFormat obj = (StringFormat)StringFormat.GenericDefault.Clone();
				obj.Trimming = StringTrimming.EllipsisCharacter;
				obj.LineAlignment = StringAlignment.Center;
				obj.Alignment = StringAlignment.Center;
				// NoWrap keeps a name on one line, so ellipsis trimming shortens it instead of
				// wrapping it.
				obj.FormatFlags = StringFormatFlags.NoWrap;
				return obj;
			}
		}

		/// <summary>
		/// Natural widths are returned unchanged when they fit. Otherwise each is scaled by
		/// available/total but kept at or above MinItemWidth. Any item larger than the width still
		/// remaining is set to 0 and later items are still tried. Example: 3 items at 100 each with
		/// 200 pixels and spacing 1 leave 198 available, a ratio of 0.66, so each item gets 66 and
		/// all three fit.
		/// </summary>
		private int[] GetItemWidths(string[] items, int control)
		{
			if (items.Length == 0)
			{
				return new int[0];
			}
			int totalWidth = MeasureItems(items, out var itemWidths);
			int spacingWidth = (items.Length - 1) * ItemsSpacing;
			int availableWidth = Math.Max(control - spacingWidth, 0);
			if (totalWidth >= availableWidth)
			{
				double ratio = (double)availableWidth / (double)totalWidth;
				int remainingWidth = availableWidth;
				for (int i = 0; i < itemWidths.Length; i++)
				{
					int itemWidth = Math.Max((int)Math.Round((double)itemWidths[i] * ratio), MinItemWidth);
					if (itemWidth > remainingWidth)
					{
						itemWidths[i] = 0;
						continue;
					}
					itemWidths[i] = itemWidth;
					remainingWidth -= itemWidth;
				}
			}
			return itemWidths;
		}

		private int MeasureItems(string[] items, out int[] itemWidths)
		{
			if (items == null || items.Length == 0)
			{
				itemWidths = new int[0];
				return 0;
			}
			// Without a behavior service nothing is measured, so Paint draws no items.
			if (_mapUi.Designer.BehaviorService == null)
			{
				itemWidths = new int[0];
				return 0;
			}
			itemWidths = new int[items.Length];
			int totalWidth = 0;
			Graphics adornerWindowGraphics = _mapUi.Designer.BehaviorService.AdornerWindowGraphics;
			// The page unit is switched to pixels only for measuring; saving and restoring the
			// state keeps the shared adorner graphics unchanged.
			GraphicsState gstate = adornerWindowGraphics.Save();
			try
			{
				adornerWindowGraphics.PageUnit = GraphicsUnit.Pixel;
				for (int i = 0; i < items.Length; i++)
				{
					// Each width is the text width, the text padding on both sides, the 16-pixel
					// icon and the icon's left padding.
					itemWidths[i] = MeasureStringHorizontally(adornerWindowGraphics, items[i]) + ItemTextPadding.Width * 2 + 16 + IconPaddingLeft;
					totalWidth += itemWidths[i];
				}
			}
			finally
			{
				adornerWindowGraphics.Restore(gstate);
			}
			return totalWidth;
		}

		private int MeasureStringHorizontally(Graphics graphics, string text)
		{
			if (text == null || graphics == null)
			{
				return 0;
			}
			// Rounding up keeps a fractional width such as 41.2 from truncating to 41 and clipping
			// the text.
			return (int)Math.Ceiling(graphics.MeasureString(text, AdornerFont, default(PointF), HorizontalTextFormat).Width);
		}

		private int AdornerTextReservedSpace
		{
			get
			{
				if (!_adornerTextReservedSpace.HasValue)
				{
					// The caption is measured once, on first use, and reused on every later Paint.
					_adornerTextReservedSpace = (int)Math.Ceiling(_mapUi.Designer.BehaviorService.AdornerWindowGraphics.MeasureString(CommonResources.MapDesigner_LayersAdornerText, LayersAdornerTextFont, 0).Width);
				}
				return _adornerTextReservedSpace.Value;
			}
		}
	}
}
