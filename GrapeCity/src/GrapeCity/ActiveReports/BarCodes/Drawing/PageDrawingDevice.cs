/*
 * Draws barcode shapes straight onto a shared DrawCanvas page. Each shape's twip coordinates are
 * first rotated by the base device and then converted to the canvas's inch units. Rectangles,
 * ellipses and text become native canvas calls. Polygons are converted to pixels, written into a
 * small SVG document and placed on the page as an SVG image. The constructor switches the canvas
 * to inches and Dispose restores the previous units, so drawing calls belong between the two, and
 * each call overwrites the shared canvas's color, pen or text settings.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;
using VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;

namespace GrapeCity.ActiveReports.BarCodes.Drawing
{
	public sealed class PageDrawingDevice : DrawingDeviceBase, IDrawingDevice, ITextMeasurer, IDisposable
	{
		private const int TwipsPerInch = 1440;
		/// <summary>
		/// Twips in one 96-DPI pixel: 1440 / 96 = 15, used to turn polygon coordinates into pixels.
		/// </summary>
		private const int TwipsPerPixel = TwipsPerInch / 96;
		private const int PixelsPerInch = 96;

		private readonly ITextLayoutService _textLayout;
		private readonly DrawCanvas _page;
		private readonly Document.Drawing.Font _font;
		private readonly Color _color;
		private readonly TextAlignment _captionAlignment;

		private readonly PointF _offset;

		/// <summary>
		/// Restores the canvas units when disposed; cleared afterwards so a second Dispose does not
		/// restore them again.
		/// </summary>
		private IDisposable _updater;

		public PageDrawingDevice(ITextLayoutService textLayout, DrawCanvas page, TextAlignment captionAlignment, Document.Drawing.Font font, Color color, Direction direction, RectangleF bounds) :
			base(direction, bounds)
		{
			_textLayout = textLayout;
			_page = page;
			_font = font;
			_color = color;
			_captionAlignment = captionAlignment;
			_offset = bounds.Location;

			// Done in the constructor so the canvas is already in inches before any drawing call;
			// the device must be disposed to put the old units back.
			_updater = new UnitsScope(_page);
		}

		/// <summary>
		/// Lays the text out on one unbounded line, left aligned, and scales the layout size by the
		/// base class's twips-per-inch factor, so the measure comes back in the twip units the
		/// drawing methods take.
		/// </summary>
		public SizeF MeasureString(string text)
		{
			var layoutResult = _textLayout.Layout(text, _font, int.MaxValue, new GrapeCity.ActiveReports.Core.Document.TextLayoutParams(TextAlignment.Left));
			var s = layoutResult.Size;
			return new SizeF(s.Width * DrawingDeviceBase.TwipsPerInch, s.Height * DrawingDeviceBase.TwipsPerInch);
		}

		public void FillRectangle(RectangleF bounds)
		{
			// Rotation is applied in twips before the conversion to inches; the fill color is set
			// on the shared canvas every time because other calls change it.
			bounds = RotateRectangle(bounds);
			_page.BackColor = _color;
			_page.FillRect(RectangleFromTwips(bounds, DrawingDeviceBase.TwipsPerInch, DrawingDeviceBase.TwipsPerInch));
		}

		public void FillPolygon(PointF[] points)
		{
			// Rotated, then divided by 15 twips per pixel; both helpers return the array they were
			// given, so the caller's array is rewritten. At least one point is needed, since the
			// first one seeds the bounding box.
			points = PointsFromTwips(RotatePoints(points), TwipsPerPixel, TwipsPerPixel);

			var bounds = new RectangleF(points[0].X, points[0].Y, 0, 0);
			// The lambda widens the box point by point; ToList forces every step to run and Last
			// is the final union. Pixel points (10,20), (30,20), (20,40) give X 10, Y 20, width
			// 20, height 20.
			bounds = points.Select(p => bounds = RectangleF.Union(bounds, new RectangleF(p.X, p.Y, 0, 0))).ToList().Last();

			var pointsStringBuilder = new System.Text.StringBuilder();
			// Each lambda call appends to one shared builder, so Last returns that builder holding
			// the whole list, e.g. 0,0 20,0 10,20 for the points above, in invariant culture with
			// at most two decimals.
			pointsStringBuilder = points.Select(p =>
			{
				if (pointsStringBuilder.Length > 0)
					pointsStringBuilder.Append(' ');
				// rebase the points to the beginning of the bounding box, then render the points.
				pointsStringBuilder.Append((p.X - bounds.X).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
				pointsStringBuilder.Append(',');
				pointsStringBuilder.Append((p.Y - bounds.Y).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
				return pointsStringBuilder;
			})
			.ToList()
			.Last();

			// BitConverter gives pairs like FF-00-10 for R 255, G 0, B 16; removing the dashes
			// yields #FF0010. Alpha becomes the SVG opacity separately, e.g. 128 / 255 is written
			// as 0.5.
			var fillColor = "#" + BitConverter.ToString(new [] { _color.R, _color.G, _color.B }).Replace("-", string.Empty);
			var fillOpacity = (_color.A / 255.0f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

			var svgPoly = "<?xml version='1.0' encoding='utf-8'?>" +
				"<svg version='1.1' " +
				"xmlns='http://www.w3.org/2000/svg' " +
				"width='" + bounds.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "' " +
				"height='" + bounds.Height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'>" +
				"<polygon points='" + pointsStringBuilder.ToString() +
				"' fill='" + fillColor +
				"' fill-opacity='" + fillOpacity + "' " +
				"stroke='none' shape-rendering='crispEdges' />" +
				"</svg>";

			// The SVG's own coordinates are pixels, so the box is divided by 96 to place it in the
			// canvas's inch units; in the example it sits at 10/96 inch.
			_page.DrawSvg(bounds.X / PixelsPerInch, bounds.Y / PixelsPerInch, bounds.Width / PixelsPerInch, bounds.Height / PixelsPerInch, svgPoly);
		}

		public void DrawEllipse(PointF center, float rx, float ry, float width)
		{
			// Builds the bounding box from the center and radii, rotates it, then converts it to
			// inches.
			var bounds = RectangleFromTwips(RotateRectangle(new RectangleF(center.X - rx, center.Y - ry, rx * 2, ry * 2)), DrawingDeviceBase.TwipsPerInch, DrawingDeviceBase.TwipsPerInch);
			_page.ForeColor = _color;
			_page.BackColor = Color.Transparent;
			_page.PenStyle = PenStyles.Solid;
			// Stroke width is a tenth of the given width truncated to short, e.g. 25 becomes 2.
			_page.PenWidth = (short)(width / 10);
			_page.DrawEllipse(bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		public void DrawString(string text, RectangleF bounds)
		{
			// Null or empty text draws nothing and leaves the canvas settings untouched.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			bounds = RectangleFromTwips(RotateRectangle(bounds), DrawingDeviceBase.TwipsPerInch, DrawingDeviceBase.TwipsPerInch);
			_page.Font = _font;
			_page.ForeColor = _color;
			_page.RightToLeft = false;
			_page.TextAlignment = _captionAlignment;
			_page.WrapMode = WrapMode.NoWrap;
			_page.CharacterSpacing = 0;
			_page.LineSpacing = 0;
			// Angle 90 gives (360 - 90) % 360 * 10 = 2700 and so -2700; Angle 0 gives 0.
			_page.TextAngle = -(int)Math.Round((360 - Angle) % 360 * 10f);
			_page.TextRenderHint = TextRenderHint.None;
			_page.VerticalTextAlignment = VerticalTextAlignment.Top;
			_page.VerticalText = false;
			_page.BackColor = Color.Transparent;

			_page.DrawText(new[] { text }, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			// Reset so later text on the shared canvas is not rotated.
			_page.TextAngle = 0;
		}

		public void Dispose()
		{
			_updater?.Dispose();
			_updater = null;
			base.Dispose();
		}

		private PointF[] RotatePoints(PointF[] a)
		{
			// An identity transform leaves the points as they are and skips the matrix call.
			if (!Transform.IsIdentity)
			{
				MatrixEx.TransformPoints(Transform, a);
			}
			return a;
		}

		private sealed class UnitsScope : IDisposable
		{
			private readonly DrawCanvas _page;
			private readonly Units _units;

			public UnitsScope(DrawCanvas page)
			{
				_page = page;
				_units = _page.Units;
				_page.Units = Units.Inches;
			}

			public void Dispose()
			{
				// Puts back whatever units the canvas had when the scope was created.
				_page.Units = _units;
			}
		}

		/// <summary>
		/// Divides the coordinates in place; the returned array is the one passed in.
		/// </summary>
		private static PointF[] PointsFromTwips(PointF[] a, float b, float c)
		{
			for (var index = 0; index < a.Length; index++)
			{
				a[index] = new PointF(a[index].X / b, a[index].Y / c);
			}
			return a;
		}

		private static RectangleF RectangleFromTwips(RectangleF a, float b, float c)
		{
			return new RectangleF(a.X / b, a.Y / c, a.Width / b, a.Height / c);
		}
	}
}
