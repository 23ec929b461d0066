/*
 * Draws barcode shapes into an off-screen 192-dpi bitmap and then places that bitmap on the report
 * page as one image. The constructor takes the rotated barcode bounds in twips, sizes the bitmap
 * from them and creates a graphics object. It also creates a PageDrawingDevice on the same page;
 * that device draws caption text directly on the canvas, and its constructor switches the page to
 * inches. Fill and ellipse calls rotate twip coordinates, make them relative to the image's
 * top-left corner and convert them to bitmap pixels. Dispose finishes the bitmap, encodes it as
 * PNG and draws it at the image bounds in inches.
 */
using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;
using Pen = GrapeCity.Documents.Drawing.Pen;
using MatrixEx = GrapeCity.ActiveReports.Drawing.MatrixEx;

namespace GrapeCity.ActiveReports.Internal
{
	using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
	/// <summary>
	/// Represents a device for drawing barcodes on the report pages.
	/// </summary>
	internal sealed class BitmapDrawingDevice : DrawingDeviceBase, IDrawingDevice
	{
		private readonly ITextLayoutService _textLayout;
		private readonly DrawCanvas _page;
		private readonly Document.Drawing.Font _font;
		private readonly Color _color;
		private readonly TextAlignment _captionAlignment;
		/// <summary>
		/// Rotated bounds in twips: they are divided by 1440 for inches and scaled by 192 for
		/// pixels.
		/// </summary>
		private readonly RectangleF _imageBounds; //in points
		private readonly GcBitmap _imageCache;
		private readonly GcGraphics _graphicsCache;
		private readonly BarCodes.Drawing.PageDrawingDevice _pageDrawingCache; //For operations that do not affect _imageCache

		/// <summary>
		/// Initializes a new instance of the <see cref="BitmapDrawingDevice">BitmapDrawingDevice</see> class.
		/// </summary>
		/// <param name="textLayout">Text layout service to use for font measurements.</param>
		/// <param name="page">Page to draw the barcode on.</param>
		/// <param name="captionAlignment">Barcode caption alignment.</param>
		/// <param name="font">The font to use with a barcode caption.</param>
		/// <param name="color">The color to use with a barcode caption.</param>
		/// <param name="direction">The direction in which a barcode will be rendered.</param>
		/// <param name="bounds">Image bounds in points.</param>
		public BitmapDrawingDevice(ITextLayoutService textLayout, DrawCanvas page, TextAlignment captionAlignment,
			Document.Drawing.Font font, Color color,
			BarCodes.Direction direction, RectangleF bounds) : base(direction, bounds)
		{
			_textLayout = textLayout;
			_page = page;
			_font = font;
			_color = color;
			_captionAlignment = captionAlignment;
			_imageBounds = RotateRectangle(bounds);
			// Width in pixels is twips / 1440 × 192, rounded up. For example, 2880 twips gives 384
			// pixels and 2881 twips gives 385 pixels.
			_imageCache = new GcBitmap((int)Math.Ceiling(_imageBounds.Width / 1440f * 192f),
				(int)Math.Ceiling(_imageBounds.Height / 1440f * 192f), false, 192, 192, false);
			_imageCache.ApplyLicenseKey("YOUR-LICENSE-KEY");
			_graphicsCache = _imageCache.CreateGraphics(System.Drawing.Color.Transparent);
			_pageDrawingCache = new BarCodes.Drawing.PageDrawingDevice(textLayout, page, captionAlignment, font, color, direction, bounds);
		}

		/// <inheritdoc />
		public SizeF MeasureString(string text)
		{
			var size = _textLayout.Layout(text, _font, int.MaxValue).Size;
			return new SizeF(size.Width * 1440, size.Height * 1440);
		}

		/// <inheritdoc />
		public void FillRectangle(RectangleF bounds)
		{
			bounds = RotateRectangle(bounds);
			var rotatedBounds = new RectangleF(bounds.X - _imageBounds.X, bounds.Y - _imageBounds.Y, bounds.Width, bounds.Height);
			// Dividing by 1440 / Resolution means 7.5 twips per pixel at 192 dpi, so a 720-twip
			// offset lands 96 pixels from the image edge.
			var fillBounds = RectangleFromTwips(rotatedBounds, 1440 / _graphicsCache.Resolution, 1440 / _graphicsCache.Resolution);
			_graphicsCache.FillRectangle(fillBounds, new SolidBrush(_color));
		}

		/// <inheritdoc />
		public void FillPolygon(PointF[] bounds)
		{
			var points = new PointF[bounds.Length];
			// Works on a copy so the caller's array keeps its twip values.
			Array.Copy(bounds, points, bounds.Length);
			if (!Transform.IsIdentity)
				MatrixEx.TransformPoints(Transform, points);
			for (int i = 0; i < points.Length; i++)
				points[i] = new PointF((points[i].X - _imageBounds.X) / 1440f * _graphicsCache.Resolution,
					(points[i].Y - _imageBounds.Y) / 1440f * _graphicsCache.Resolution);
			_graphicsCache.FillPolygon(points, new SolidBrush(_color));
		}

		/// <inheritdoc />
		public void DrawEllipse(PointF center, float rx, float ry, float width)
		{
			var rotatedBounds = RotateRectangle(new RectangleF(center.X - rx, center.Y - ry, rx * 2, ry * 2));
			var rotatedOffset = new RectangleF(rotatedBounds.X - _imageBounds.X, rotatedBounds.Y - _imageBounds.Y, rotatedBounds.Width, rotatedBounds.Height);
			// The stroke width is converted the same way: 15 twips becomes 2 pixels at 192 dpi.
			var pen = new Pen(_color, width / 1440 * _graphicsCache.Resolution);
			_graphicsCache.DrawEllipse(
				RectangleFromTwips(rotatedOffset, 1440 / _graphicsCache.Resolution, 1440 / _graphicsCache.Resolution),
				pen);
		}

		/// <inheritdoc />
		public void DrawString(string text, RectangleF bounds)
		{
			// Text with empty bounds is skipped too, and text is never painted into the bitmap.
			if (string.IsNullOrEmpty(text) || bounds.IsEmpty)
				return;
			// Caption text goes straight onto the page canvas, outside the bitmap.
			_pageDrawingCache.DrawString(text, bounds);
		}

		/// <inheritdoc />
		public override void Dispose()
		{
			// The graphics object is disposed before saving so all drawing is in the bitmap when
			// it is encoded.
			_graphicsCache.Dispose();
			var data = new MemoryStream();
			_imageCache.SaveAsPng(data);
			_imageCache.Dispose();
			// Rewinds the stream so the image is read from the PNG's first byte.
			data.Position = 0;
			var img = Document.Drawing.Image.FromStream(data);
			// The page is in inches because the inner page device switched it, so twips are
			// divided by 1440 here.
			_page.DrawImage(img, RectangleFromTwips(_imageBounds, 1440f, 1440f), "", "", "");
		}

		private static RectangleF RectangleFromTwips(RectangleF bounds, float twipsX, float twipsY) =>
			new RectangleF(bounds.X / twipsX, bounds.Y / twipsY, bounds.Width / twipsX, bounds.Height / twipsY);
	}
}
