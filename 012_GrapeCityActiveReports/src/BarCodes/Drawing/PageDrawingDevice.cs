/*
 * Draws barcode parts straight onto a report page canvas. Callers pass coordinates in twips, and
 * the page is switched to inches for as long as the device lives. Rectangles, ellipses and text
 * are turned into inches through the device transform and drawn with canvas calls. Polygons are
 * turned into pixels, wrapped in a small SVG image and placed by their pixel bounding box. Every
 * drawing call sets the canvas colour, pen and text state it needs, because the canvas is shared
 * with other drawing code. Dispose puts the earlier page units back.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using MatrixEx = GrapeCity.ActiveReports.Drawing.MatrixEx;

namespace GrapeCity.ActiveReports.BarCodes.Drawing
{
	/// <summary>
	/// Represents a device for drawing barcodes on the report pages.
	/// </summary>
	public sealed class PageDrawingDevice : DrawingDeviceBase, IDrawingDevice
	{
		/// <summary>
		/// Twips per pixel at 96 pixels per inch: 1440 / 96 = 15.
		/// </summary>
		private const int TwipsPerPixel = 15;
		private const int PixelsPerInch = 96;

		private readonly ITextLayoutService _textLayout;
		private readonly DrawCanvas _page;
		private readonly Document.Drawing.Font _font;
		private readonly Color _color;
		private readonly TextAlignment _captionAlignment;
		private readonly PointF _offset;
		/// <summary>
		/// Holds the page's earlier units until Dispose; it is set to null afterwards so a second
		/// Dispose does nothing.
		/// </summary>
		private StateUpdater _updater;

		/// <summary>
		/// Initializes a new instance of the <see cref="PageDrawingDevice">PageDrawingDevice</see> class.
		/// </summary>
		/// <param name="textLayout">Text layout service to use for font measurements.</param>
		/// <param name="page">Page to draw the barcode on.</param>
		/// <param name="captionAlignment">Barcode caption alignment.</param>
		/// <param name="font">The font to use with a barcode caption.</param>
		/// <param name="color">The color to use with a barcode caption.</param>
		/// <param name="direction">The direction in which a barcode will be rendered.</param>
		/// <param name="bounds">Image bounds in points.</param>
		public PageDrawingDevice(ITextLayoutService textLayout, DrawCanvas page, TextAlignment captionAlignment, 
			Document.Drawing.Font font, Color color,
			Direction direction, RectangleF bounds) : base(direction, bounds)
		{
			_textLayout = textLayout;
			_page = page;
			_font = font;
			_color = color;
			_captionAlignment = captionAlignment;
			_offset = bounds.Location;
			// From here on, every canvas coordinate is taken in inches, which is why the draw
			// methods divide twips by 1440.
			_updater = new StateUpdater(_page);
		}

		/// <inheritdoc />
		public SizeF MeasureString(string text)
		{
			var size = _textLayout.Layout(text, _font, int.MaxValue).Size;
			// Scales the layout size by 1440, the same factor the draw methods divide by, so
			// callers measure and draw in one unit.
			return new SizeF(size.Width * 1440, size.Height * 1440);
		}

		/// <inheritdoc />
		public void FillRectangle(RectangleF bounds)
		{
			_page.BackColor = _color;
			// The rectangle is rotated first and then converted, so 1440 twips becomes 1 inch on
			// the canvas.
			_page.FillRect(RectangleFromTwips(RotateRectangle(bounds), 1440f, 1440f));
		}

		/// <inheritdoc />
		public void FillPolygon(PointF[] points)
		{
			// Overwrites the caller's array: RotatePoints returns the array it was given, and
			// PointsFromTwips writes the pixel values back into it. For example, 1440 twips
			// becomes 96 pixels.
			var rotatedPoints = PointsFromTwips(RotatePoints(points), TwipsPerPixel, TwipsPerPixel);
			var bounds = new RectangleF(rotatedPoints[0].X, rotatedPoints[0].Y, 0f, 0f);
			// Grows a zero-size rectangle at the first point into the bounding box of all points.
			// The Select callback updates bounds as it runs, and ToList().Last() forces that to
			// happen and keeps the final union.
			bounds = rotatedPoints.Select(p => bounds = RectangleF.Union(bounds, new RectangleF(p.X, p.Y, 0, 0))).ToList().Last();
			var pointsStringBuilder = new StringBuilder();
			// Writes each point as "x,y" relative to the box's top-left corner, with spaces
			// between points and up to two decimals in invariant culture, so the SVG starts at
			// 0,0.
			pointsStringBuilder = rotatedPoints
				.Select(p =>
				{
					if (pointsStringBuilder.Length > 0)
						pointsStringBuilder.Append(' ');
					pointsStringBuilder.Append((p.X - bounds.X).ToString(@"0.##", System.Globalization.CultureInfo.InvariantCulture));
					pointsStringBuilder.Append(',');
					pointsStringBuilder.Append((p.Y - bounds.Y).ToString(@"0.##", System.Globalization.CultureInfo.InvariantCulture));
					return pointsStringBuilder;
				}).ToList().Last();

			// BitConverter gives hyphen-separated hex, so R=255, G=0, B=128 gives "FF-00-80",
			// which becomes "#FF0080".
			string fillcolor = "#" + BitConverter.ToString(new[] { _color.R, _color.G, _color.B }).Replace("-", string.Empty);
			// Alpha is written as a 0–1 fraction: A=128 gives 0.50196, written as "0.5".
			string opacity = (_color.A / 255f).ToString(@"0.##", System.Globalization.CultureInfo.InvariantCulture);
			var svg = "<?xml version='1.0' encoding='utf-8'?>" +
					  "<svg version='1.1' xmlns='http://www.w3.org/2000/svg' " +
						"width='" + bounds.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "' height='" +
						bounds.Height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'><polygon " +
						"points='" + pointsStringBuilder + "' " +
						"fill='" + fillcolor + "' " +
						"fill-opacity='" + opacity + "' " +
						"stroke='none' " +
						"shape-rendering='crispEdges'" +
					  " /></svg>";
			// Dividing pixels by 96 gives the inches the canvas expects, so a box 96 pixels wide
			// is placed 1 inch wide.
			_page.DrawSvg(bounds.X / 96f, bounds.Y / 96f, bounds.Width / 96f, bounds.Height / 96f, svg);
		}

		/// <inheritdoc />
		public void DrawEllipse(PointF center, float rx, float ry, float width)
		{
			var rotatedBounds = RectangleFromTwips(RotateRectangle(new RectangleF(center.X - rx, center.Y - ry, rx * 2, ry * 2)), 1440f, 1440f);
			_page.ForeColor = _color;
			_page.BackColor = Color.Transparent;
			_page.PenStyle = PenStyles.Solid;
			// The stroke width is divided by 10 and cut to a short, so any fractional part is
			// dropped.
			_page.PenWidth = (short)(width / 10);
			_page.DrawEllipse(rotatedBounds.X, rotatedBounds.Y, rotatedBounds.Width, rotatedBounds.Height);
		}

		/// <inheritdoc/>
		public void DrawString(string text, RectangleF bounds)
		{
			if (string.IsNullOrEmpty(text))
				return;

			var rotatedBounds = RectangleFromTwips(RotateRectangle(bounds), 1440f, 1440f);

			_page.Font = _font;
			_page.ForeColor = _color;
			_page.RightToLeft = false;
			_page.TextAlignment = _captionAlignment;
			_page.WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode.Overflow;
			_page.CharacterSpacing = 0.0f;
			_page.LineSpacing = 0.0f;
			// Example: an Angle of 90 gives (360 − 90) % 360 = 270, times 10 is 2700, so TextAngle
			// is −2700. An Angle of 0 gives 0.
			_page.TextAngle = -(int)Math.Round(((360f - Angle) % 360) * 10);
			_page.TextRenderHint = GrapeCity.ActiveReports.Document.Section.TextRenderHint.Standard;
			_page.VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top;
			_page.VerticalText = false;
			_page.BackColor = Color.Transparent;
			_page.DrawText(new[] {text}, rotatedBounds.Left, rotatedBounds.Top, rotatedBounds.Width, rotatedBounds.Height);
			// Sets the angle back to 0 so later text drawn on the shared canvas is not rotated.
			_page.TextAngle = 0;
		}

		/// <inheritdoc/>
		public override void Dispose()
		{
			// Units go back before base disposal; the null-conditional call lets Dispose run more
			// than once.
			_updater?.Dispose();
			_updater = null;
			base.Dispose();
		}

		private PointF[] RotatePoints(PointF[] points)
		{
			// When the transform is the identity, the points are left untouched.
			if (!Transform.IsIdentity)
				MatrixEx.TransformPoints(Transform, points);
			return points;
		}

		private static PointF[] PointsFromTwips(PointF[] points, float twipsX, float twipsY)
		{
			for (int i = 0; i < points.Length; i++)
				points[i] = new PointF(points[i].X / twipsX, points[i].Y / twipsY);
			return points;
		}

		/// <summary>
		/// Divides position and size by the given per-unit factors, for example 1440 for inches or
		/// 15 for pixels.
		/// </summary>
		private static RectangleF RectangleFromTwips(RectangleF bounds, float twipsX, float twipsY) =>
			new RectangleF(bounds.X / twipsX, bounds.Y / twipsY, bounds.Width / twipsX, bounds.Height / twipsY);

		/// <summary>
		/// Switches the page to inches for the device's lifetime and puts the earlier units back on
		/// Dispose.
		/// </summary>
		private sealed class StateUpdater : IDisposable
		{
			private readonly DrawCanvas _page;
			private readonly Units _units;

			public StateUpdater(DrawCanvas page)
			{
				// The constructor must run before any drawing, because it saves the current units
				// and then sets inches.
				_page = page;

				_units = _page.Units;
				_page.Units = Units.Inches;
			}

			public void Dispose()
			{
				_page.Units = _units;
			}
		}
	}
}
