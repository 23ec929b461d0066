/*
 * Draws barcode bars, polygons, ellipses and text onto a GDI+ Graphics. Every coordinate comes in
 * as twips and is turned into device pixels using the Graphics DPI. The constructor saves the
 * Graphics state and applies the base class Transform, which is built from the barcode rotation
 * and its pixel bounds, through GraphicsStateScope. Dispose restores that state, so all drawing
 * must happen between the two calls. Fills, outlines and text share one brush in the barcode
 * ForeColor. Text goes either straight to GDI+ or through a canvas, depending on the barcode
 * compatibility mode.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.SectionReportModel;
using DrawingGraphicsState = System.Drawing.Drawing2D.GraphicsState;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class BarcodeDrawingDevice : DrawingDeviceBase, IDrawingDevice, ITextMeasurer
	{
		/// <summary>
		/// Target surface. Its DpiX and DpiY drive every twips-to-pixel conversion, and its state
		/// stays changed until Dispose.
		/// </summary>
		private readonly Graphics _graphics;
		private readonly GrapeCity.ActiveReports.Document.Drawing.Font _font;
		private SolidBrush _fillBrush;
		/// <summary>
		/// Holds the saved Graphics state; disposing it undoes the page unit, scale and transform
		/// changes made in the constructor.
		/// </summary>
		private GraphicsStateScope _updater;
		/// <summary>
		/// Typographic copy carrying the barcode alignment; in canvas mode only its alignment, line
		/// alignment and trimming are passed on.
		/// </summary>
		private StringFormat _format;
		private CompatibilityModes _mode;

		public BarcodeDrawingDevice(Graphics graphics, GrapeCity.ActiveReports.SectionReportModel.Barcode barcode, RectangleF bounds)
			: base((Direction)barcode.Rotation, RectangleFromTwipsToPixels(bounds, graphics))
		{
			_graphics = graphics;
			_font = barcode.Font;
			_mode = barcode.CompatibilityMode;
			_fillBrush = new SolidBrush(barcode.ForeColor);
			_format = new StringFormat(StringFormat.GenericTypographic) { Alignment = barcode.Alignment.ToGdi() };
			// Created last because the scope multiplies the base-computed Transform into the
			// Graphics, which needs base construction to be finished.
			_updater = new GraphicsStateScope(_graphics, Transform);
		}

		public SizeF MeasureString(string text)
		{
			// GDI+ measures in pixels, and the result is divided back into twips so callers stay
			// in one unit. Example: if TwipsPerInch is 1440 and DpiX is 96, a 48-pixel width gives
			// 720 twips.
			var s = _graphics.MeasureString(text, _font.ToGdi());
			return new SizeF(s.Width * TwipsPerInch / _graphics.DpiX, s.Height * TwipsPerInch / _graphics.DpiY);
		}

		public void FillRectangle(RectangleF rectangle)
		{
			_graphics.FillRectangle(_fillBrush, RectangleFromTwipsToPixels(rectangle, _graphics));
		}

		public void FillPolygon(PointF[] points)
		{
			_graphics.FillPolygon(_fillBrush, PolygonFromTwipsToPixels(points, _graphics));
		}

		public void DrawEllipse(PointF center, float width, float height, float lineWidth)
		{
			// The line width is converted from twips to pixels using DpiX only.
			using (var pen = new Pen(_fillBrush, lineWidth / TwipsPerInch * _graphics.DpiX))
			{
				// width and height act as half-sizes: the rectangle starts at the center minus
				// each and spans twice each. Example: center (100,100), width 30, height 20 gives
				// X 70, Y 80 and a size of 60 by 40 twips.
				_graphics.DrawEllipse(pen, RectangleFromTwipsToPixels(new RectangleF(center.X - width, center.Y - height, width * 2, height * 2), _graphics));
			}
		}

		public void DrawString(string text, RectangleF bounds)
		{
			// Null or empty text draws nothing and creates no canvas or brush.
			if (string.IsNullOrEmpty(text))
				return;

			if (_mode == CompatibilityModes.GDI)
			{
				_graphics.DrawString(text, _font.ToGdi(), _fillBrush, RectangleFromTwipsToPixels(bounds, _graphics), _format);
			}
			else
			{
				// In non-GDI mode a new canvas is made on each call with the configured line
				// breaking; its brush is released at the end of the using block.
				var canvas = GraphicsCanvasFactory.Create(_graphics, FontsFactoryProvider.Instance, new GraphicsCanvasFactory.CanvasSettings { LineBreaking = SettingsExtensions.LineBreaking });
				var canvasFormat = new StringFormatEx { Alignment = (StringAlignmentEx)_format.Alignment, LineAlignment = (StringLineAlignmentEx)_format.LineAlignment, Trimming = (StringTrimmingEx)_format.Trimming };
				using (var canvasBrush = canvas.CreateSolidBrush(_fillBrush.Color))
				{
					FontDecoration decoration = FontDecoration.None;

					// The strikeout and underline bits map to decorations and can combine; italic
					// and bold are mapped separately into FontInfo below.
					if ((_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout) != 0)
						decoration |= FontDecoration.Linethrough;
					if ((_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline) != 0)
						decoration |= FontDecoration.Underline;

					// Uses OriginalFontName when it is set, otherwise Name.
					var fontInfo = new FontInfo(
						string.IsNullOrEmpty(_font.OriginalFontName) ? _font.Name : _font.OriginalFontName,
						_font.SizeInPoints,
						(_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic) != 0 ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.Normal,
						(_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold) != 0 ? FontWeight.Bold : FontWeight.Normal,
						decoration);

					canvas.DrawString(text, fontInfo, canvasBrush, bounds, canvasFormat);
				}
			}
		}

		public override void Dispose()
		{
			// Each field is disposed once and then set to null, so a second Dispose skips it; the
			// Graphics state is restored before base.Dispose runs.
			if (_format != null)
			{
				_format.Dispose();
				_format = null;
			}
			if (_fillBrush != null)
			{
				_fillBrush.Dispose();
				_fillBrush = null;
			}
			if (_updater != null)
			{
				_updater.Dispose();
				_updater = null;
			}
			base.Dispose();
		}

		private static RectangleF RectangleFromTwipsToPixels(RectangleF rectInTwips, Graphics graphics)
		{
			// Each axis uses its own DPI: twips divided by TwipsPerInch gives inches, and inches
			// times DPI gives pixels.
			return new RectangleF(
				rectInTwips.X / TwipsPerInch * graphics.DpiX,
				rectInTwips.Y / TwipsPerInch * graphics.DpiY,
				rectInTwips.Width / TwipsPerInch * graphics.DpiX,
				rectInTwips.Height / TwipsPerInch * graphics.DpiY);
		}

		private static PointF[] PolygonFromTwipsToPixels(PointF[] points, Graphics graphics)
		{
			// Returns a new array and leaves the input points unchanged; an empty input gives an
			// empty result.
			var resultPoints = new PointF[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				var pointInTwips = points[i];
				resultPoints[i] = new PointF(
					pointInTwips.X / TwipsPerInch * graphics.DpiX,
					pointInTwips.Y / TwipsPerInch * graphics.DpiY);
			}
			return resultPoints;
		}

		private sealed class GraphicsStateScope : System.IDisposable
		{
			private readonly Graphics _g;
			private readonly DrawingGraphicsState _state;

			public GraphicsStateScope(Graphics graphics, Matrix3x2 transform)
			{
				_g = graphics;
				// Save has to happen before the page unit, scale and transform change, so that
				// Restore brings back the caller's settings.
				_state = graphics.Save();
				_g.PageScale = 1;
				_g.PageUnit = GraphicsUnit.Display;
				// The 3x2 matrix elements map to the GDI Matrix in the same order;
				// MultiplyTransform prepends it to any transform already on the Graphics.
				graphics.MultiplyTransform(new Matrix(transform.M11, transform.M12, transform.M21, transform.M22, transform.M31, transform.M32));
				if ((_g.SmoothingMode & SmoothingMode.AntiAlias) != 0)
				{
					_g.SmoothingMode |= SmoothingMode.AntiAlias;
				}
			}

			public void Dispose()
			{
				_g.Restore(_state);
			}
		}
	}
}
