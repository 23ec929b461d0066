/*
 * Supplies GDI+ drawing helpers for wizard preview bitmaps built from report style values, and
 * leaves Render to subclasses. Report lengths become device pixels through LengthToPixels, which
 * both FontFromStyle and the border pens use, so ScaleFactor shrinks or grows fonts and borders
 * together. DrawRectangle fills a box and strokes each edge whose colour, style and width are all
 * set. RenderText pads, clips and aligns a string inside a box. The default style given to the
 * constructor supplies font size and family whenever a style is null.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Padding = System.Windows.Forms.Padding;
using TextAlign = GrapeCity.ActiveReports.PageReportModel.TextAlign;
using VerticalAlign = GrapeCity.ActiveReports.PageReportModel.VerticalAlign;
using Rectangle = System.Drawing.Rectangle;
using FontStyle = System.Drawing.FontStyle;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
using static GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal abstract class BasePreviewRenderer : IPreviewRenderer
	{
		/// <summary>
		/// An inch is 1440 twips, so at 96 pixels per inch one pixel is 15 twips.
		/// </summary>
		private const int TwipsPerPixel = 15;
		private readonly StyleValues _defaultStyle;

		protected Size PreviewSize { get; set; }

		/// <summary>
		/// LengthToPixels divides by this value, so a subclass returning 2 halves every
		/// style-derived font size and border width.
		/// </summary>
		protected virtual float ScaleFactor { get; } = 1f;

		protected static readonly int DefaultMargin = Scaling.Scale(8);

		protected virtual Size InitialSize { get; } = new Size(290, 290);

		public BasePreviewRenderer(StyleValues defaultStyle)
		{
			_defaultStyle = defaultStyle;
			// Subclasses override InitialSize to change the starting preview size, which is passed
			// through Scaling.Scale before it is stored.
			PreviewSize = Scaling.Scale(InitialSize);
		}

		/// <summary>
		/// Returns without drawing when style is null. The edges are drawn after the fill so the
		/// background does not paint over them.
		/// </summary>
		protected void DrawRectangle(Graphics graphics, StyleValues style, int width, int height, Point offset)
		{
			if(style == null)
			{
				return;
			}
			var backBrush = GetBrush(style.BackgroundColor);
			graphics.FillRectangle(backBrush, new Rectangle(offset.X, offset.Y, width, height));
			
			DrawBorderEdge(graphics, style.TopBorderColor, style.TopBorderStyle, style.TopBorderWidth, offset.X, offset.Y, offset.X + width, offset.Y);
			DrawBorderEdge(graphics, style.BottomBorderColor, style.BottomBorderStyle, style.BottomBorderWidth, offset.X, offset.Y + height, offset.X + width, offset.Y + height);
			DrawBorderEdge(graphics, style.LeftBorderColor, style.LeftBorderStyle, style.LeftBorderWidth, offset.X, offset.Y, offset.X, offset.Y + height);
			DrawBorderEdge(graphics, style.RightBorderColor, style.RightBorderStyle, style.RightBorderWidth, offset.X + width, offset.Y, offset.X + width, offset.Y + height);
		}

		/// <summary>
		/// A zero width or height means measure to fit: that side becomes the measured text size
		/// plus one pixel, and the padding on that axis is ignored. Otherwise the padding shrinks
		/// the box and shifts it inward. Drawing is clipped to the resulting box, and the clip is
		/// reset after the string is drawn.
		/// </summary>
		protected void RenderText(Graphics graphics, string text, Rectangle bounds, Font font, Brush brush, Padding padding, TextAlign hAlign = 0, VerticalAlign vAlign = 0)
		{
			var size = graphics.MeasureString(text, font);

			if (bounds.Width == 0)
			{
				bounds.Width = (int)size.Width + 1;
			}
			else
			{
				bounds.Width = bounds.Width - padding.Left - padding.Right;
				bounds.Offset(padding.Left, 0);
			}
			if (bounds.Height == 0)
			{
				bounds.Height = (int)size.Height + 1;
			}
			else
			{
				bounds.Height = bounds.Height - padding.Top - padding.Bottom;
				bounds.Offset(0, padding.Top);
			}

			graphics.SetClip(bounds);

			var top = bounds.Top;
			switch (vAlign)
			{
				case VerticalAlign.Middle:
					// For example, a 40-pixel box holding text measured 15 pixels high gives top
					// += (40 - 15 - 1) / 2 = 12.
					top += (int)((bounds.Height - size.Height - 1) / 2f);
					break;
				case VerticalAlign.Bottom:
					top = (int)(bounds.Bottom - size.Height - 1);
					break;
			}

			// Text wider than the box loses centre or right alignment and is laid out from the
			// box's left edge.
			if (size.Width > bounds.Width)
			{
				hAlign = TextAlign.General;
			}

			switch (hAlign)
			{
				case TextAlign.Center:
					// For example, a 92-pixel box and 50-pixel text give left = bounds.Left + (92
					// - 50) / 2 - 1 = bounds.Left + 20.
					var left = (int)(bounds.Left + (bounds.Width - size.Width) / 2 - 1);
					bounds = new Rectangle(left, top, (int)size.Width + 1, (int)size.Height + 1);
					break;
				case TextAlign.Right:
					// The text's right edge ends one pixel inside bounds.Right.
					var regionWidth = (int)(bounds.Right - size.Width - 1);
					bounds = new Rectangle(regionWidth, top, (int)size.Width + 1, (int)size.Height + 1);
					break;
				default:
					bounds.Y = top;
					break;
			}
			graphics.DrawString(text, font, brush, bounds);

			graphics.ResetClip();
		}

		/// <summary>
		/// When newSize is positive it replaces the style's size as a pixel value and does not pass
		/// through LengthToPixels. A null or unrecognised FontStyle string gives Regular.
		/// </summary>
		protected Font FontFromStyle(StyleValues style, float newSize = 0)
		{
			float fontSize = LengthToPixels(style == null ? _defaultStyle.FontSize : style.FontSize);
			if (newSize > 0)
			{
				fontSize = newSize;
			}
			var fontStyle = Enum.TryParse<FontStyle>(style?.FontStyle, true, out var value) ? value : FontStyle.Regular;

			var family = style == null ? _defaultStyle.FontFamily : style.FontFamily;
			// An unknown family falls back to the default style's family, and that, when the machine lacks it too, to the
			// machine's sans serif family.
			var font = FontFamily.Families.FirstOrDefault(f => f.Name == family) ?? FontFamily.Families.FirstOrDefault(f => f.Name == _defaultStyle.FontFamily) ?? FontFamily.GenericSansSerif;
			return new Font(font, fontSize, fontStyle, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Results are never below 1. For example, a 10pt length is 200 twips, and at ScaleFactor 1
		/// that gives 200 / 15 = 13.33, truncated to 13 before Scaling.Scale.
		/// </summary>
		protected int LengthToPixels(Length value) => Math.Max(1, Scaling.Scale((int)(value.ToTwips() / (TwipsPerPixel * ScaleFactor))));

		protected Brush GetBrush(string color) => new SolidBrush(ColorFromString(color));

		private Color ColorFromString(string value) => ColorTranslator.FromHtml(value);

		/// <summary>
		/// An empty colour returns the shared transparent pen. The style name is parsed
		/// case-sensitively, and any value other than the four dotted or dashed cases keeps the
		/// pen's solid dash.
		/// </summary>
		private Pen GetPen(string color, string style, Length width)
		{
			if (string.IsNullOrEmpty(color))
			{
				return Pens.Transparent;
			}
			var pen = new Pen(ColorFromString(color), LengthToPixels(width));
			Enum.TryParse(style, false, out BorderDrawingStyle dashStyle);
			switch (dashStyle)
			{
				case BorderDrawingStyle.Dotted:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					break;
				case BorderDrawingStyle.Dashed:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					break;
				case BorderDrawingStyle.DotDash:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
					break;
				case BorderDrawingStyle.DotDotDash:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
					break;
			}

			return pen;
		}

		private void DrawBorderEdge(Graphics graphics, string color, string style, Length width, int x1, int y1, int x2, int y2)
		{
			// An edge is skipped when its colour or style is empty, its style is None in any
			// letter case, or its width is zero. Double is compared case-sensitively and only an
			// exact match uses DrawDoubleLine.
			if (string.IsNullOrEmpty(color) || string.IsNullOrEmpty(style) ||
				style.Equals(BorderDrawingStyle.None.ToString(), StringComparison.InvariantCultureIgnoreCase) || width.IsZero)
			{
				return;
			}

			var pen = GetPen(color, style, width);
			if (style == BorderDrawingStyle.Double.ToString())
			{
				graphics.DrawDoubleLine(pen, x1, y1, x2, y2);
				return;
			}

			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		public abstract Bitmap Render(StyleTree styleTree);
	}
}
