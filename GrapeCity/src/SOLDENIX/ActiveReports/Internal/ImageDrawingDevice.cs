/*
 * Renders barcode shapes into an off-screen 192-DPI bitmap that covers the rotated barcode area.
 * When disposed, it places that bitmap on the canvas as a PNG image. Rectangles, polygons and
 * ellipses are rotated, shifted so the area's corner is the bitmap origin, and converted from
 * twips to bitmap pixels. Text is handed to an inner PageDrawingDevice that writes it directly
 * onto the same canvas. All drawing must happen before Dispose, which encodes and frees the
 * bitmap.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;
using Pen = GrapeCity.Documents.Drawing.Pen;
using GrapeCity.ActiveReports.AR.BarCodes;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.BarCodes.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class ImageDrawingDevice : DrawingDeviceBase, IDrawingDevice, ITextMeasurer, IDisposable
	{
		private const int TwipsPerInch = 1440;

		private readonly ITextLayoutService _textLayout;
		private readonly DrawCanvas _page;
		private readonly GrapeCity.ActiveReports.Document.Drawing.Font _font;
		private readonly Color _color;
		private readonly GrapeCity.ActiveReports.Document.Section.TextAlignment _captionAlignment;
		private readonly RectangleF _imageBounds;
		private readonly GcBitmap _imageCache;
		private readonly GcGraphics _graphicsCache;
		private readonly PageDrawingDevice _pageDrawingCache;

		public ImageDrawingDevice(ITextLayoutService textLayout, DrawCanvas page, GrapeCity.ActiveReports.Document.Section.TextAlignment captionAlignment, GrapeCity.ActiveReports.Document.Drawing.Font font, Color color, GrapeCity.ActiveReports.BarCodes.Direction direction, RectangleF bounds) :
			base(direction, bounds)
		{
			_textLayout = textLayout;
			_page = page;
			_font = font;
			_color = color;
			_captionAlignment = captionAlignment;
			// Rotated once here; every shape is then drawn relative to this rectangle's corner.
			_imageBounds = RotateRectangle(bounds);

			// Twips become inches and then 192 pixels per inch, rounded up so a partial pixel is
			// kept, e.g. 1.3 inches gives 249.6 and so 250 pixels.
			_imageCache = new GcBitmap((int)Math.Ceiling(_imageBounds.Width / DrawingDeviceBase.TwipsPerInch * 192f), (int)Math.Ceiling(_imageBounds.Height / DrawingDeviceBase.TwipsPerInch * 192f),
				false, 192f, 192f, false);
			_imageCache.ApplyLicenseKey("YOUR_LICENSE_KEY");

			_graphicsCache = _imageCache.CreateGraphics(Color.Transparent);
			// Built from the same arguments so captions match the page device's output; its
			// constructor also switches the canvas to inches.
			_pageDrawingCache = new PageDrawingDevice(textLayout, page, captionAlignment, font, color, direction, bounds);
		}

		public SizeF MeasureString(string s)
		{
			var layoutResult = _textLayout.Layout(s, _font, int.MaxValue, new GrapeCity.ActiveReports.Core.Document.TextLayoutParams(GrapeCity.ActiveReports.Document.Section.TextAlignment.Left));
			var ls = layoutResult.Size;
			return new SizeF(ls.Width * DrawingDeviceBase.TwipsPerInch, ls.Height * DrawingDeviceBase.TwipsPerInch);
		}

		public void FillRectangle(RectangleF bounds)
		{
			bounds = RotateRectangle(bounds);
			// After the image corner is subtracted, dividing by twips-per-inch over the bitmap
			// resolution turns twips into pixels.
			_graphicsCache.FillRectangle(RectangleFromTwips(new RectangleF(bounds.X - _imageBounds.X, bounds.Y - _imageBounds.Y, bounds.Width, bounds.Height), DrawingDeviceBase.TwipsPerInch / _graphicsCache.Resolution, DrawingDeviceBase.TwipsPerInch / _graphicsCache.Resolution), new SolidBrush(_color));
		}

		public void FillPolygon(PointF[] points)
		{
			// Copied so the transform and the pixel conversion leave the caller's points
			// unchanged.
			var transformedPoints = new PointF[points.Length];
			Array.Copy(points, transformedPoints, points.Length);
			if (!Transform.IsIdentity)
			{
				GrapeCity.ActiveReports.Drawing.MatrixEx.TransformPoints(Transform, transformedPoints);
			}

			for (int i = 0; i < transformedPoints.Length; i++)
			{
				// Shift to the image corner, then go from twips to inches to pixels at the bitmap
				// resolution.
				transformedPoints[i] = new PointF((transformedPoints[i].X - _imageBounds.X) / DrawingDeviceBase.TwipsPerInch * _graphicsCache.Resolution, (transformedPoints[i].Y - _imageBounds.Y) / DrawingDeviceBase.TwipsPerInch * _graphicsCache.Resolution);
			}

			_graphicsCache.FillPolygon(transformedPoints, new SolidBrush(_color));
		}

		public void DrawEllipse(PointF center, float rx, float ry, float width)
		{
			var bounds = RotateRectangle(new RectangleF(center.X - rx, center.Y - ry, rx * 2, ry * 2));

			// The pen width goes from twips to pixels the same way as the coordinates.
			_graphicsCache.DrawEllipse(RectangleFromTwips(new RectangleF(bounds.X - _imageBounds.X, bounds.Y - _imageBounds.Y, bounds.Width, bounds.Height), DrawingDeviceBase.TwipsPerInch / _graphicsCache.Resolution, DrawingDeviceBase.TwipsPerInch / _graphicsCache.Resolution), new Pen(_color, width / DrawingDeviceBase.TwipsPerInch * _graphicsCache.Resolution));
		}

		public void DrawString(string s, RectangleF bounds)
		{
			// Empty bounds are skipped here as well as empty text.
			if (string.IsNullOrEmpty(s) || bounds.IsEmpty)
			{
				return;
			}
			// Text reaches the canvas right away, ahead of the bitmap, which is added only in
			// Dispose.
			_pageDrawingCache.DrawString(s, bounds);
		}

		public void Dispose()
		{
			// Graphics is disposed first so all drawing is in the bitmap before it is encoded.
			_graphicsCache.Dispose();
			var streamImageCache = new System.IO.MemoryStream();
			_imageCache.SaveAsPng(streamImageCache);
			_imageCache.Dispose();
			// Rewound so the image is read from the start of the PNG data.
			streamImageCache.Position = 0;

			var cachedImage = Image.FromStream(streamImageCache);
			// Placement is given in inches, the unit the inner page device set on the canvas.
			_page.DrawImage(cachedImage, RectangleFromTwips(_imageBounds, DrawingDeviceBase.TwipsPerInch, DrawingDeviceBase.TwipsPerInch), "", "", "");
		}

		private static RectangleF RectangleFromTwips(RectangleF a, float b, float c)
		{
			return new RectangleF(a.X / b, a.Y / c, a.Width / b, a.Height / c);
		}
	}
}
