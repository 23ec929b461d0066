/*
 * Shared base for the chart's data adorner glyphs, which draw a header strip (icon plus caption)
 * above a column of item buttons. The static constructor converts point and inch lengths into
 * display pixels once, giving the spacing, padding, border and overall adorner sizes. Derived
 * glyphs set _image and _text, refill _items during Paint, and hit test clicks against the bounds
 * recorded there. The measuring helpers size item text on the adorner window's graphics.
 * GetItemWidths shrinks the widths to equal shares when they would overflow the available width.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Views;
using ConversionService = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal abstract class BaseDataAdornerGlyph : Glyph
	{
		/// <summary>
		/// Holds an item's text and the rectangle it was last painted into. Bounds is only
		/// meaningful after a Paint pass has set it.
		/// </summary>
		protected class MenuItem
		{
			public string Text { get; set; }

			public Rectangle Bounds { get; set; }
		}

		protected static readonly int FieldItemsHorzSpace;
		protected static readonly int FieldItemsVertSpace;
		protected static readonly int FieldItemsHorzPadding;
		protected static readonly int FieldItemsVertPadding;
		protected static readonly int AdornerBorderWidth;
		protected static readonly Size ItemTextPadding = new Size(
			ConversionService.ToDisplayWidthUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("1pt")),
			ConversionService.ToDisplayHeightUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("1pt")));
		protected static readonly Font AdornerFont = new Font("Tahoma", 10);
		protected static readonly Pen SelectedAdornerPen = new Pen(Brushes.DarkBlue, 2);
		protected static readonly Brush AdornerItemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
		/// <summary>
		/// Equals one and a half font line heights, truncated to an integer; for example, a font
		/// height of 16 gives 24.
		/// </summary>
		protected static readonly int HeaderHeight = (int)((float)AdornerFont.Height * 3) / 2;
		protected static readonly Brush AdornerBackgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
		protected static readonly int HeaderIconLeftTopPadding;
		protected static readonly Brush AdornerBorderBrush = new SolidBrush(Color.DarkGray);
		protected static readonly int AdornerPaddingWidth;
		protected static readonly int DataAdornerWidth;

		protected static readonly int DataAdornerHeight;

		protected DvChartDesigner _designer;
		protected DataAdorner _adorner;
		protected Image _image;
		private const int MinWidth = 10;
		protected string _text;

		/// <summary>
		/// All lengths are converted unscaled, so these sizes do not follow the designer's zoom.
		/// The adorner height adds one item height (1.5 font heights), vertical item padding on
		/// both sides, the border and padding widths, and the header height.
		/// </summary>
		static BaseDataAdornerGlyph()
		{
			FieldItemsHorzSpace = ConversionService.ToDisplayWidthUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("1pt"));
			FieldItemsVertSpace = ConversionService.ToDisplayHeightUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("1pt"));
			FieldItemsHorzPadding = ConversionService.ToDisplayWidthUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("2pt"));
			FieldItemsVertPadding = ConversionService.ToDisplayHeightUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("2pt"));
			AdornerBorderWidth = ConversionService.ToDisplayWidthUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("2pt"));
			HeaderIconLeftTopPadding = ConversionService.ToDisplayHeightUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("2pt"));
			// Equals half the border width plus 4pt. The adorner width is 1.5 inches plus this
			// value.
			AdornerPaddingWidth = AdornerBorderWidth / 2 + ConversionService.ToDisplayWidthUnscaled(
				new GrapeCity.ActiveReports.PageReportModel.Length("4pt"));
			DataAdornerWidth = ConversionService.ToDisplayWidthUnscaled(new GrapeCity.ActiveReports.PageReportModel.Length("1.5in")) + AdornerPaddingWidth;
			DataAdornerHeight = (int)((float)AdornerFont.Height * 3 / 2) + FieldItemsVertPadding*2 + AdornerBorderWidth + AdornerPaddingWidth + HeaderHeight;
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources.Ddr.Resources));
		}

		/// <summary>
		/// Derived Paint methods clear and refill this list, and their hit tests read the bounds
		/// stored here. A click therefore resolves against the layout from the last paint.
		/// </summary>
		protected List<MenuItem> _items=new List<MenuItem>();

		protected BaseDataAdornerGlyph(DvChartDesigner designer, DataAdorner adorner) : base(designer.Behavior)
		{
			_designer = designer;
			_adorner = adorner;
		}
	
		public override Cursor GetHitTest(Point p)
		{
			if (!Bounds.Contains(p))
				return null;
			return Behavior.Cursor;
		}

		public override Control ComponentDesigner => _designer;

		public override IComponent Component => _designer.Component;

		/// <summary>
		/// Fills a band HeaderHeight tall at the top of bounds and draws _image, scaled by DpiX/96
		/// (a 16 px icon at 144 dpi becomes 24 px) and padded from the top-left. The caption is
		/// drawn to the right of the icon, ellipsized and vertically centred. The method needs
		/// _image set by the derived class, and returns the area left below the header for the
		/// items.
		/// </summary>
		protected Rectangle DrawHeader(Graphics graphics, Rectangle bounds)
		{
			var headerRect = new Rectangle(bounds.X, bounds.Y, bounds.Width, HeaderHeight);
			graphics.FillRectangle(new SolidBrush(Color.WhiteSmoke),headerRect);
			var deviceDpi = 1.0f;
			if (graphics != null)
				deviceDpi = graphics.DpiX/96;

			var w = (int)System.Math.Ceiling(_image.Width * deviceDpi);
			var h = (int)System.Math.Ceiling(_image.Height * deviceDpi);
			var iconRect = new Rectangle(headerRect.X + HeaderIconLeftTopPadding, headerRect.Y + HeaderIconLeftTopPadding, w, h);
			// The interpolation mode is switched only for the icon and restored afterwards, so
			// later drawing on the shared surface keeps its previous mode.
			var mode = graphics.InterpolationMode;
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.DrawImage(_image, iconRect);
			graphics.InterpolationMode = mode;
			var textRect = headerRect;
			textRect.X += w + HeaderIconLeftTopPadding*2;
			graphics.DrawString(_text,AdornerFont, new SolidBrush(Color.Black), textRect,TextFormat);
			return new Rectangle(bounds.X,bounds.Y+HeaderHeight, bounds.Width, bounds.Height - HeaderHeight);
		}

		/// <summary>
		/// If the measured widths, plus one spacing between each pair of items and the horizontal
		/// padding, reach maxWidth, every item gets the same width. That width is (maxWidth minus
		/// spacings and padding) divided by count+1. For example, maxWidth 200, three items,
		/// spacing 1 and padding 3 give (200-2-3)/4 = 48 each. A result of exactly zero becomes two
		/// spacings, and an empty list yields an empty array.
		/// </summary>
		protected int[] GetItemWidths(List<string> itemTexts, int maxWidth)
		{
			int[] widths;

			var totalWidth = MeasureStringsHorizontally(itemTexts, out widths);
			if (widths.Length > 0 && totalWidth + ((itemTexts.Count - 1) * FieldItemsHorzSpace) + FieldItemsHorzPadding >= maxWidth)
			{
				widths[0] = (maxWidth - ((itemTexts.Count - 1) * FieldItemsHorzSpace) - FieldItemsHorzPadding) / (itemTexts.Count + 1);

				if (widths[0] == 0)
				{
					widths[0] = 2 * FieldItemsHorzSpace;
				}

				for (var i = 1; i < widths.Length; i++)
				{
					widths[i] = widths[0];
				}
			}

			return widths;
		}

		/// <summary>
		/// The base value is a single item height. Derived glyphs override this to make the canvas
		/// taller.
		/// </summary>
		protected virtual int GetItemsHeight()
		{
			return GetItemHeight();
		}

		/// <summary>
		/// A chart width of zero or less is passed through unchanged. Any positive width yields the
		/// fixed adorner width, whatever the chart's actual width.
		/// </summary>
		protected int GetItemWidth(Rectangle chartBounds)
		{
			if (chartBounds.Width <= 0)
				return chartBounds.Width;
			return DataAdornerWidth;
		}

		protected int GetItemHeight()
		{
			return (int)((float)AdornerFont.Height * 3 / 2);
		}

		/// <summary>
		/// Returns 0 with an empty array when there are no strings or no behavior service.
		/// Otherwise each width is the text width plus padding on both sides, measured in pixel
		/// units. The shared adorner graphics has its state saved and restored because PageUnit is
		/// changed here.
		/// </summary>
		private int MeasureStringsHorizontally(List<string> strings, out int[] widths)
		{
			widths = new int[0];

			if (strings == null || strings.Count == 0)
			{
				return 0;
			}

			if (_designer.BehaviorService == null)
			{
				return 0;
			}

			widths = new int[strings.Count];
			var totalWidth = 0;
			var graphics = _designer.BehaviorService.AdornerWindowGraphics;
			var state = graphics.Save();

			try
			{
				graphics.PageUnit = GraphicsUnit.Pixel;
				for (var i = 0; i < strings.Count; i++)
				{
					widths[i] = MeasureStringHorizontally(graphics, strings[i]) + ItemTextPadding.Width*2;
					totalWidth += widths[i];
				}
			}
			finally
			{
				graphics.Restore(state);
			}

			return totalWidth;
		}

		/// <summary>
		/// Returns 0 for null text or null graphics. Otherwise it returns the rounded-up measured
		/// width, but never less than MinWidth (10).
		/// </summary>
		protected int MeasureStringHorizontally(Graphics graphics, string itemText)
		{
			if ((itemText == null) || (graphics == null))
				return 0;

			return System.Math.Max(MinWidth, (int) System.Math.Ceiling(graphics.MeasureString(itemText, AdornerFont, new PointF(), HorizontalTextFormat).Width));
		}

		/// <summary>
		/// Every read builds a new format: left-aligned, vertically centred, with ellipsis
		/// trimming. It is used for header captions.
		/// </summary>
		protected StringFormat TextFormat
		{
			get
			{
				var sf = StringFormat.GenericDefault.Clone() as StringFormat;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = StringAlignment.Near;
				return sf;
			}
		}

		/// <summary>
		/// This centred, non-wrapping format is used both to measure and to draw item text, so the
		/// measured widths match what is drawn.
		/// </summary>
		protected StringFormat HorizontalTextFormat
		{
			get
			{
				var sf = StringFormat.GenericDefault.Clone() as StringFormat;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				return sf;
			}
		}
	}
}
