/*
 * Wraps another IDrawingCanvas and forwards drawing calls to it, giving subclasses two hooks.
 * TranslateColor is applied to each color passed to the brush and pen factories, including
 * gradient stops. PrepareText is applied to text in DrawString. Some calls filter input first:
 * strings with a negative layout size, polygons and polylines with fewer than two points, and
 * empty paths are dropped. Four-point polygons that form an axis-aligned rectangle are sent as
 * rectangle calls instead. Transform, clip, smoothing and text hint state live only in the inner
 * canvas, and disposing the wrapper disposes the inner canvas once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Rendering.Export
{
    /// <summary>
    /// Abstract base class for drawing canvas.
    /// </summary>
    public abstract class DrawingCanvasBase : IDrawingCanvas, IDisposable
    {
        /// <summary>
        /// Never null, because the constructor throws on null, so members dereference it without
        /// checks.
        /// </summary>
        private readonly IDrawingCanvas _canvas;
        /// <summary>
        /// Set once disposal has run, so later Dispose calls return without touching the inner
        /// canvas again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Gets the inner drawing context.
        /// </summary>
        protected IDrawingCanvas Canvas => _canvas;

        /// <summary>
        /// Initialize canvas wrapper.
        /// </summary>
        /// <param name="canvas">The inner canvas.</param>
        /// <exception cref="ArgumentNullException">canvas parameter is null.</exception>
        protected DrawingCanvasBase(IDrawingCanvas canvas)
        {
            _canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
        }

        /// <summary>
        /// Managed color to the format acceptable to underlying canvas.
        /// </summary>
        protected virtual Color TranslateColor(Color c)
        {
            // The default keeps the color unchanged; overrides receive every color passed to this
            // class's brush and pen factories, but not colors inside images.
            return c;
        }

        /// <summary>
        /// Transforms text string to acceptable format.
        /// </summary>
        protected virtual string PrepareText(string txt)
        {
            // The default keeps text unchanged; in this class only DrawString calls this hook.
            return txt;
        }

        #region IDrawingCanvas Members

        public BrushEx CreateSolidBrush(Color color)
        {
            return _canvas.CreateSolidBrush(TranslateColor(color));
        }

        public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null)
        {
            return _canvas.CreateLinearGradientBrush(point1, point2, TranslateColor(color1), TranslateColor(color2), blend);
        }

        public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
        {
            return _canvas.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, TranslateColor(centerColor), TranslateColor(surroundingColor));
        }

        public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
        {
            // A null stops sequence stays null; otherwise each stop is rebuilt with its color
            // translated and its offset kept. Select is lazy, so TranslateColor runs when the
            // inner canvas enumerates the stops.
            return _canvas.CreateLinearGradientBrush(point1, point2, TranslateColor(color1), TranslateColor(color2),
                stops?.Select(a => new GradientStopColor(TranslateColor(a.Color), a.Offset)));
        }

        public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform)
        {
            // Stops are rebuilt lazily with translated colors and unchanged offsets; bounds and
            // transform pass through as given.
            return _canvas.CreateRadialGradientBrush(centerPoint, focusPoint, centerRadius,
                TranslateColor(centerColor), TranslateColor(surroundingColor),
                stops.Select(a => new GradientStopColor(TranslateColor(a.Color), a.Offset)),
                brushBounds,
                brushTransform);
        }

        public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
        {
            return _canvas.CreateHatchBrush(hatchStyle, TranslateColor(foreColor), TranslateColor(backColor));
        }

        public PenEx CreatePen(Color color, float width)
        {
            return _canvas.CreatePen(TranslateColor(color), width);
        }

        public PenEx CreatePen(Color color)
        {
            return _canvas.CreatePen(TranslateColor(color));
        }

        public ImageEx CreateImage(ImageInfo image)
        {
            return _canvas.CreateImage(image);
        }

        public ImageEx CreateImage(ImageInfo image, string cacheId)
        {
            return _canvas.CreateImage(image, cacheId);
        }

        /// <summary>
        /// Virtual so subclasses can intercept image drawing; the default opacity of 100 is
        /// forwarded unchanged.
        /// </summary>
        public virtual void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f)
        {
            _canvas.DrawImage(image, x, y, width, height, opacity);
        }

        public void DrawLine(PenEx pen, PointF from, PointF to)
        {
            _canvas.DrawLine(pen, from, to);
        }

        public virtual void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
        {
            // Rectangles with a negative width or height are dropped without drawing, while a zero
            // width or height still reaches the inner canvas.
            if (layoutRectangle.Width < 0 || layoutRectangle.Height < 0)
                return;
            _canvas.DrawString(PrepareText(value), font, brush, layoutRectangle, format);
        }

        public TextRenderingHintEx TextRenderingHint
        {
            get { return _canvas.TextRenderingHint; }
            set { _canvas.TextRenderingHint = value; }
        }

        public SmoothingModeEx SmoothingMode
        {
            get { return _canvas.SmoothingMode; }
            set { _canvas.SmoothingMode = value; }
        }

        public void DrawRectangle(PenEx pen, RectangleF rect)
        {
            _canvas.DrawRectangle(pen, rect);
        }

        public void FillRectangle(BrushEx brush, RectangleF rect)
        {
            _canvas.FillRectangle(brush, rect);
        }

        public void IntersectClip(RectangleF rect)
        {
            _canvas.IntersectClip(rect);
        }

        public void IntersectClip(PathEx path)
        {
            _canvas.IntersectClip(path);
        }

        /// <summary>
        /// State push and pop go straight to the inner canvas, so callers have to keep them
        /// balanced there.
        /// </summary>
        public void PushState()
        {
            _canvas.PushState();
        }

        public void PopState()
        {
            _canvas.PopState();
        }

        public void DrawEllipse(PenEx pen, RectangleF rect)
        {
            _canvas.DrawEllipse(pen, rect);
        }

        public void FillEllipse(BrushEx brush, RectangleF rect)
        {
            _canvas.FillEllipse(brush, rect);
        }

        public void DrawPolygon(PenEx pen, PointF[] polygon)
        {
            // Fewer than two points give no outline, so nothing is drawn.
            if (polygon.Length < 2)
                return;
            RectangleF rect;
            // A four-point polygon whose edges run along the axes is drawn as a rectangle; any
            // other shape goes to DrawPolygon.
            if (IsRectangle(polygon, out rect))
            {
                _canvas.DrawRectangle(pen, rect);
                return;
            }
            _canvas.DrawPolygon(pen, polygon);
        }

        public void FillPolygon(BrushEx brush, PointF[] polygon)
        {
            if (polygon.Length < 2)
                return;
            RectangleF rect;
            // Uses the same rectangle detection as DrawPolygon, so rectangular polygons become
            // FillRectangle calls.
            if (IsRectangle(polygon, out rect))
            {
                _canvas.FillRectangle(brush, rect);
                return;
            }
            _canvas.FillPolygon(brush, polygon);
        }

        public void DrawLines(PenEx pen, PointF[] polyLine)
        {
            if (polyLine.Length < 2)
                return;
            _canvas.DrawLines(pen, polyLine);
        }

        /// <summary>
        /// Gets or sets the current transform.
        /// </summary>
        public Matrix3x2 Transform
        {
            get { return _canvas.Transform; }
            set { _canvas.Transform = value; }
        }

        public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
        {
            // Empty paths are skipped before reaching the inner canvas.
            if (path.IsEmpty)
                return;
            _canvas.DrawAndFillPath(pen, brush, path);
        }

        public void Dispose()
        {
            // All disposal logic sits in OnDispose so subclasses can extend it; an override that
            // skips the base call leaves the inner canvas undisposed.
            OnDispose();
        }

        /// <summary>
        /// Disposes the wrapper. Also tries to dispose the underlying drawing context.
        /// </summary>
        protected virtual void OnDispose()
        {
            if (_disposed)
                return;
            // The inner canvas is disposed only if it implements IDisposable, but the flag is set
            // either way, so repeated calls return early.
            var disposable = _canvas as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            _disposed = true;
        }

        #endregion

        /// <summary>
        /// Accepts exactly four points whose edges run along the axes, in either of two point
        /// orders, and returns their bounding rectangle; anything else yields false and
        /// RectangleF.Empty.
        /// </summary>
        private static bool IsRectangle(PointF[] a, out RectangleF b)
        {
            b = RectangleF.Empty;
            if (a == null || a.Length != 4)
                return false;
            // In the first order, edges 0-1 and 2-3 are vertical. Example: (0,0),(0,5),(4,5),(4,0)
            // passes and gives X 0, Y 0, width 4, height 5.
            if (a[0].X == a[1].X && a[2].X == a[3].X && a[0].Y == a[3].Y && a[1].Y == a[2].Y)
            {
                // Min and Abs keep the rectangle valid whichever direction the points run, and
                // four coincident points give a zero-size rectangle.
                b = new RectangleF(Math.Min(a[0].X, a[2].X), Math.Min(a[0].Y, a[1].Y), Math.Abs(a[0].X - a[2].X), Math.Abs(a[0].Y - a[1].Y));
                return true;
            }
            // In the second order, edges 0-1 and 2-3 are horizontal. For example,
            // (0,0),(4,0),(4,5),(0,5) gives the same rectangle 0, 0, 4, 5.
            if (a[0].X == a[3].X && a[1].X == a[2].X && a[0].Y == a[1].Y && a[2].Y == a[3].Y)
            {
                b = new RectangleF(Math.Min(a[0].X, a[1].X), Math.Min(a[0].Y, a[2].Y), Math.Abs(a[0].X - a[1].X), Math.Abs(a[0].Y - a[2].Y));
                return true;
            }
            return false;
        }
    }
}
