/*
 * Draws barcode output onto a GDI+ Graphics for the designer. Every coordinate and size arrives in
 * twips and is converted to pixels with the Graphics DPI. The constructor passes the rotation and
 * the converted bounds to the base class, then opens a GraphicsStateScope that saves the Graphics
 * state and applies base.Transform, so later fills and text are drawn in that frame. The barcode's
 * compatibility mode decides whether text goes through Graphics.DrawString or through a canvas.
 * Dispose must run to restore the saved Graphics state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using Barcode = GrapeCity.ActiveReports.SectionReportModel.Barcode;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using StringFormat = System.Drawing.StringFormat;
    internal class BarcodeDrawingDevice : DrawingDeviceBase, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.ITextMeasurer
    {
        private readonly Graphics _graphics;
        /// <summary>
        /// Font taken from the barcode at construction and used by both text paths and by
        /// MeasureString.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Document.Drawing.Font _font;
        /// <summary>
        /// One brush in the barcode's fore color serves fills, ellipse pens and text; the canvas
        /// path reuses only its color.
        /// </summary>
        private SolidBrush _fillBrush;
        /// <summary>
        /// Holds the saved Graphics state; disposing it puts back the caller's transform, page unit
        /// and scale.
        /// </summary>
        private GraphicsStateScope _updater;
        private StringFormat _format;
        private CompatibilityModes _mode;

        public BarcodeDrawingDevice(Graphics graphics, Barcode barcode, RectangleF bounds)
            : base((Direction)barcode.Rotation, RectangleFromTwipsToPixels(bounds, graphics))
        {
            _graphics = graphics;
            _font = barcode.Font;
            _mode = barcode.CompatibilityMode;
            _fillBrush = new SolidBrush(barcode.ForeColor);

            // A copy of GenericTypographic, so the shared instance is never modified; only
            // Alignment is taken from the barcode.
            _format = new StringFormat(StringFormat.GenericTypographic);
            _format.Alignment = barcode.Alignment.ToGdi();

            // Created after the base constructor has run, so base.Transform is available; the
            // Graphics keeps these changes until Dispose.
            _updater = new GraphicsStateScope(_graphics, base.Transform);
        }

        public SizeF MeasureString(string text)
        {
            // Measures in the Graphics' current units and converts back to twips with the inverse
            // of the pixel conversion, e.g. a 48-pixel width at 96 DPI gives 48 * 1440 / 96 = 720
            // twips.
            var measuredString = _graphics.MeasureString(text, _font.ToGdi());

            return new SizeF(
                measuredString.Width * 1440 / _graphics.DpiX,
                measuredString.Height * 1440 / _graphics.DpiY);
        }

        public void FillRectangle(RectangleF bounds)
        {
            _graphics.FillRectangle(_fillBrush, RectangleFromTwipsToPixels(bounds, _graphics));
        }

        public void FillPolygon(PointF[] bounds)
        {
            _graphics.FillPolygon(_fillBrush, PolygonFromTwipsToPixels(bounds, _graphics));
        }

        public void DrawEllipse(PointF center, float rx, float ry, float width)
        {
            // Stroke width is given in twips and scaled by horizontal DPI only, e.g. 15 twips at
            // 96 DPI gives a 1-pixel pen.
            using (var pen = new Pen(_fillBrush, width / 1440 * _graphics.DpiX))
            {
                // Turns center and radii into a bounding box first, e.g. center (720,720) with rx
                // = ry = 360 gives (360,360,720,720) twips, which is (24,24,48,48) pixels at 96
                // DPI.
                _graphics.DrawEllipse(pen,
                    RectangleFromTwipsToPixels(new RectangleF(center.X - rx, center.Y - ry, rx * 2, ry * 2), _graphics));
            }
        }

        public void DrawString(string text, RectangleF bounds)
        {
            // Null or empty text draws nothing in either mode.
            if (string.IsNullOrEmpty(text))
                return;

            // GDI mode draws through Graphics in pixels; the other path hands the bounds to the
            // canvas, also converted to pixels.
            if (_mode == CompatibilityModes.GDI)
            {
                _graphics.DrawString(text, _font.ToGdi(), _fillBrush, RectangleFromTwipsToPixels(bounds, _graphics), _format);
            }
            else
            {
                // A new canvas and its settings are built on each call, using the configured line
                // breaking.
                var configuration = new GraphicsCanvasFactory.CanvasSettings { LineBreaking = SettingsExtensions.LineBreaking };
                var canvas = GraphicsCanvasFactory.Create(_graphics, FontsFactoryProvider.Instance, configuration);

                // The enum values are cast directly, so this relies on the Ex enums having the
                // same numeric values as their GDI counterparts.
                var format = new StringFormatEx
                {
                    Alignment = (StringAlignmentEx)_format.Alignment,
                    LineAlignment = (StringLineAlignmentEx)_format.LineAlignment,
                    Trimming = (StringTrimmingEx)_format.Trimming
                };
                using (var brush = canvas.CreateSolidBrush(_fillBrush.Color))
                {
                    // Strikeout and underline become decoration flags that can combine; italic and
                    // bold become style and weight below.
                    var fontDecoration = FontDecoration.None;
                    if ((_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout) != 0)
                        fontDecoration |= FontDecoration.Linethrough;
                    if ((_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline) != 0)
                        fontDecoration |= FontDecoration.Underline;
                    // OriginalFontName is used when it is set; otherwise the font's Name is used.
                    var info = new GrapeCity.ActiveReports.Drawing.FontInfo(
                        string.IsNullOrEmpty(_font.OriginalFontName) ? _font.Name : _font.OriginalFontName,
                        _font.SizeInPoints,
                        (_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic) != 0 ? Drawing.FontStyle.Italic : Drawing.FontStyle.Normal,
                        (_font.Style & GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold) != 0 ? Drawing.FontWeight.Bold : Drawing.FontWeight.Normal,
                        fontDecoration);

                    canvas.DrawString(text, info, brush, RectangleFromTwipsToPixels(bounds, _graphics), format);
                }
            }
        }

        /// <summary>
        /// Releases the format and brush, then restores the Graphics state before base cleanup;
        /// each field is nulled, so a second call skips it.
        /// </summary>
        public override void Dispose()
        {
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

        /// <summary>
        /// Converts twips to pixels by dividing by 1440 per inch and multiplying by the DPI of each
        /// axis, e.g. X = 2880 at 96 DPI becomes 192.
        /// </summary>
        private static RectangleF RectangleFromTwipsToPixels(RectangleF bounds, Graphics graphics)
        {
            return new RectangleF(
                bounds.X / 1440 * graphics.DpiX,
                bounds.Y / 1440 * graphics.DpiY,
                bounds.Width / 1440 * graphics.DpiX,
                bounds.Height / 1440 * graphics.DpiY);
        }

        /// <summary>
        /// Returns a new array and leaves the input points unchanged; an empty array gives an empty
        /// array.
        /// </summary>
        private static PointF[] PolygonFromTwipsToPixels(PointF[] bounds, Graphics graphics)
        {
            var result = new PointF[bounds.Length];

            for (int i = 0; i < bounds.Length; i++)
            {
                var point = bounds[i];
                result[i] = new PointF(
                    point.X / 1440 * graphics.DpiX,
                    point.Y / 1440 * graphics.DpiY
                );
            }
            return result;
        }

        /// <summary>
        /// Saves the Graphics state when created and restores it on Dispose, so the unit, scale and
        /// transform changes made here last only while the device is alive.
        /// </summary>
        private sealed class GraphicsStateScope : IDisposable
        {
            private readonly Graphics _g;
            private readonly GraphicsState _state;

            public GraphicsStateScope(Graphics g, System.Numerics.Matrix3x2 transform)
            {
                _g = g;
                _state = g.Save();

                // Resets page unit and scale so the pixel values from the twips conversion are
                // used directly as page coordinates.
                _g.PageScale = 1f;
                _g.PageUnit = System.Drawing.GraphicsUnit.Display;

                // Multiplies the base transform into the transform the caller already set rather
                // than replacing it.
                g.MultiplyTransform(new System.Drawing.Drawing2D.Matrix(
                        transform.M11,
                        transform.M12,
                        transform.M21,
                        transform.M22,
                        transform.M31,
                        transform.M32));

                if ((_g.SmoothingMode & SmoothingMode.AntiAlias) != 0)
                    _g.SmoothingMode = _g.SmoothingMode | SmoothingMode.AntiAlias;
            }

            public void Dispose()
            {
                _g.Restore(_state);
            }
        }
    }
}
