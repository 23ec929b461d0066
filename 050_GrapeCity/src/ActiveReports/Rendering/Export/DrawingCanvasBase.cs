/*
 * Forwards every drawing call to a wrapped canvas and offers two hooks. TranslateColor is applied
 * to each color given to the brush and pen factories, and PrepareText is applied to the text in
 * DrawString. It also filters degenerate input: text with a negative-size rectangle, polygons and
 * polylines with fewer than two points, and empty paths are skipped. A four-point axis-aligned
 * polygon is drawn as a rectangle. Dispose releases the wrapped canvas at most once.
 */
using GrapeCity.ActiveReports.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	/// <summary>
	/// Base class for exportable canvases with helper methods.
	/// </summary>
	public abstract class DrawingCanvasBase : IDrawingCanvas, IDisposable
	{
		private readonly IDrawingCanvas _canvas;
		/// <summary>
		/// Guards OnDispose so that repeated Dispose calls do not dispose the wrapped canvas again.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Gets the associated canvas.
		/// </summary>
		protected IDrawingCanvas Canvas { get => _canvas; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingCanvasBase"/> class.
		/// </summary>
		/// <param name="canvas">The canvas associated with this instance.</param>
		protected DrawingCanvasBase(IDrawingCanvas canvas)
		{
			// The wrapped canvas is required; every member dereferences it.
			_canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
		}

		/// <summary>
		/// Allows to transform colors before drawing.
		/// </summary>
		/// <param name="c">The original color.</param>
		/// <returns>The color to be rendered.</returns>
		protected virtual Color TranslateColor(Color c)
		{
			// Identity by default. An override changes colors only for brushes and pens created
			// here; images and existing brushes pass through untouched.
			return c;
		}

		/// <summary>
		/// Allows to transform string before drawing.
		/// </summary>
		/// <param name="txt">Original string.</param>
		/// <returns>String to be drawn.</returns>
		protected virtual string PrepareText(string txt)
		{
			// Only the base DrawString calls this, so an override of DrawString that skips base
			// also skips this hook.
			return txt;
		}

		/// <inheritdoc/>
		public BrushEx CreateSolidBrush(Color color)
		{
			return _canvas.CreateSolidBrush(TranslateColor(color));
		}

		/// <inheritdoc/>
		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null)
		{
			return _canvas.CreateLinearGradientBrush(point1, point2, TranslateColor(color1), TranslateColor(color2), blend);
		}
		/// <inheritdoc/>
		public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
		{
			return _canvas.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, TranslateColor(centerColor), TranslateColor(surroundingColor));
		}
		/// <inheritdoc/>
		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
		{
			return _canvas.CreateLinearGradientBrush(point1, point2, TranslateColor(color1), TranslateColor(color2), stops);
		}

		/// <inheritdoc/>
		public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
		{
			return _canvas.CreateHatchBrush(hatchStyle, TranslateColor(foreColor), TranslateColor(backColor));
		}

		/// <inheritdoc/>
		public PenEx CreatePen(Color color, float width)
		{
			return _canvas.CreatePen(TranslateColor(color), width);
		}

		/// <inheritdoc/>
		public PenEx CreatePen(Color color)
		{
			return _canvas.CreatePen(TranslateColor(color));
		}

		/// <inheritdoc/>
		public ImageEx CreateImage(Extensibility.Rendering.ImageInfo image)
		{
			// Image creation is not routed through TranslateColor.
			return _canvas.CreateImage(image);
		}

		/// <inheritdoc/>
		public ImageEx CreateImage(Extensibility.Rendering.ImageInfo image, string cacheId)
		{
			return _canvas.CreateImage(image, cacheId);
		}

		/// <inheritdoc/>
		public virtual void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f)
		{
			_canvas.DrawImage(image, x, y, width, height, opacity);
		}

		/// <inheritdoc/>
		public void DrawLine(PenEx pen, PointF from, PointF to)
		{
			_canvas.DrawLine(pen, from, to);
		}

		/// <inheritdoc/>
		public virtual void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
		{
			// Only negative sizes are rejected; a zero-width or zero-height rectangle is still
			// forwarded.
			if (layoutRectangle.Width < 0 || layoutRectangle.Height < 0)
			{
				return;
			}
			_canvas.DrawString(PrepareText(value), font, brush, layoutRectangle, format);
		}

		/// <inheritdoc/>
		public TextRenderingHintEx TextRenderingHint
		{
			get => _canvas.TextRenderingHint;
			set => _canvas.TextRenderingHint = value;
		}

		/// <inheritdoc/>
		public SmoothingModeEx SmoothingMode
		{
			get => _canvas.SmoothingMode;
			set => _canvas.SmoothingMode = value;
		}

		/// <inheritdoc/>
		public void DrawRectangle(PenEx pen, RectangleF rect)
		{
			_canvas.DrawRectangle(pen, rect);
		}

		/// <inheritdoc/>
		public void FillRectangle(BrushEx brush, RectangleF rect)
		{
			_canvas.FillRectangle(brush, rect);
		}

		/// <inheritdoc/>
		public void IntersectClip(RectangleF rect)
		{
			_canvas.IntersectClip(rect);
		}

		/// <inheritdoc/>
		public void IntersectClip(PathEx path)
		{
			_canvas.IntersectClip(path);
		}

		/// <inheritdoc/>
		public void PushState()
		{
			_canvas.PushState();
		}

		/// <inheritdoc/>
		public void PopState()
		{
			_canvas.PopState();
		}

		/// <inheritdoc/>
		public void DrawEllipse(PenEx pen, RectangleF rect)
		{
			_canvas.DrawEllipse(pen, rect);
		}

		/// <inheritdoc/>
		public void FillEllipse(BrushEx brush, RectangleF rect)
		{
			_canvas.FillEllipse(brush, rect);
		}

		/// <inheritdoc/>
		public void DrawPolygon(PenEx pen, PointF[] polygon)
		{
			// A polygon that forms an axis-aligned rectangle becomes a DrawRectangle call on the
			// wrapped canvas.
			if (polygon.Length < 2)
				return;
			if (IsRectangle(polygon, out var rect))
			{
				_canvas.DrawRectangle(pen, rect);
			}
			else
			{
				_canvas.DrawPolygon(pen, polygon);
			}
		}

		/// <inheritdoc/>
		public void FillPolygon(BrushEx brush, PointF[] polygon)
		{
			// Same filtering as DrawPolygon, except that a matched rectangle is filled.
			if (polygon.Length < 2)
				return;
			if (IsRectangle(polygon, out var rect))
			{
				_canvas.FillRectangle(brush, rect);
			}
			else
			{
				_canvas.FillPolygon(brush, polygon);
			}
		}

		/// <inheritdoc/>
		public void DrawLines(PenEx pen, PointF[] polyLine)
		{
			// A polyline needs at least two points to form a segment; shorter ones are dropped.
			if (polyLine.Length < 2)
				return;
			_canvas.DrawLines(pen, polyLine);
		}

		/// <inheritdoc/>
		public Matrix3x2 Transform { get => _canvas.Transform; set => _canvas.Transform = value; }

		/// <inheritdoc/>
		public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
		{
			// Empty paths are skipped before the wrapped canvas sees them.
			if (path.IsEmpty)
				return;
			_canvas.DrawAndFillPath(pen, brush, path);
		}

		/// <inheritdoc/>
		public void Dispose()
		{
			// Disposal is delegated to the virtual OnDispose; an override that does not call base
			// leaves the wrapped canvas undisposed.
			OnDispose();
		}

		/// <summary>
		/// Performs dispose actions.
		/// </summary>
		protected virtual void OnDispose()
		{
			if (_disposed)
				return;
			// The wrapped canvas is disposed only if it implements IDisposable; the flag is set
			// either way.
			if (_canvas is IDisposable disposableCanvas)
			{
				disposableCanvas.Dispose();
			}
			_disposed = true;
		}

		/// <summary>
		/// Accepts exactly four points in either of two vertex orders. Four identical points also
		/// pass, as a zero-size rectangle.
		/// </summary>
		private static bool IsRectangle(PointF[] polyLine, out RectangleF rect)
		{
			//calculates bounding box (rectangle) and compares others point to points of calculated rectangle to determine that result is actually rectangle.
			rect = RectangleF.Empty;

			if (polyLine == null || polyLine.Length != 4)
				return false;

			//Is incoming shape actually rectangle?
			if (polyLine[0].X == polyLine[1].X && polyLine[2].X == polyLine[3].X && polyLine[0].Y == polyLine[3].Y && polyLine[1].Y == polyLine[2].Y)
			{
				rect = new RectangleF(
					Math.Min(polyLine[0].X, polyLine[2].X),
					Math.Min(polyLine[0].Y, polyLine[1].Y),
					Math.Abs(polyLine[0].X - polyLine[2].X),
					Math.Abs(polyLine[0].Y - polyLine[1].Y));
				return true;
			}
			// This order starts with a horizontal edge: (0,0),(4,0),(4,5),(0,5) gives the same 4×5
			// rectangle at (0,0).
			if (polyLine[0].X == polyLine[3].X && polyLine[1].X == polyLine[2].X && polyLine[0].Y == polyLine[1].Y && polyLine[2].Y == polyLine[3].Y)
			{
				rect = new RectangleF(Math.Min(polyLine[0].X, polyLine[1].X),
					Math.Min(polyLine[0].Y, polyLine[2].Y),
					Math.Abs(polyLine[0].X - polyLine[1].X),
					Math.Abs(polyLine[0].Y - polyLine[2].Y));
				return true;
			}
			// Rotated or irregular quadrilaterals fall back to the general polygon call.
			return false;
		}
	}
}
