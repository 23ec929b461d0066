/*
 * Wraps a GdiDrawingCanvas so that callers can draw in their page units on a Graphics that has
 * been switched to plain pixels; GraphicsCanvasFactory uses it off Windows. The constructor turns
 * the Graphics' page unit and page scale into one pixels-per-unit factor, resets the Graphics to
 * pixels and builds the inner canvas on it. Each geometric call then multiplies positions, sizes,
 * pen widths, radii and path points by that factor before forwarding. Transform scales only the
 * translation, in both directions, so the caller's view and the inner canvas stay consistent.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Image;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal;

internal class ScaledDrawingCanvas : GrapeCity.ActiveReports.Drawing.IDrawingCanvas
{
	/// <summary>
	/// All drawing is forwarded to this inner canvas, which works in pixels.
	/// </summary>
	private readonly GrapeCity.ActiveReports.Drawing.IDrawingCanvas _canvas;
	/// <summary>
	/// Pixels per caller unit; it is fixed once the constructor has run.
	/// </summary>
	private readonly float _scale;

	public ScaledDrawingCanvas(Graphics graphics, IFontsFactory fontsFactory, IImageConverterService imageConverterService, LineBreakingAlgorithm lineBreaking)
	{
		// Starts from PageScale and multiplies in the device pixels per page unit, using DpiX for
		// both axes. Example: PageUnit Point, PageScale 1 and DpiX 96 give 96/72 ≈ 1.333, so a
		// 72-point line becomes 96 pixels.
		var scale = graphics.PageScale;
		// Units without a case here, such as Pixel, keep the bare PageScale as the factor.
		switch (graphics.PageUnit)
		{
		case GraphicsUnit.Inch:
			scale *= graphics.DpiX;
			break;
		case GraphicsUnit.Point:
			scale = scale * graphics.DpiX / 72f;
			break;
		case GraphicsUnit.Millimeter:
			scale = scale * graphics.DpiX / 25.4f;
			break;
		case GraphicsUnit.Document:
			scale = scale * graphics.DpiX / 300f;
			break;
		}
		// The Graphics is reset before the inner canvas is built, so that canvas sees pixel units
		// with no page scaling. The caller's Graphics stays in this state afterwards.
		graphics.PageScale = 1;
		graphics.PageUnit = GraphicsUnit.Pixel;
		_canvas = new GdiDrawingCanvas(graphics, fontsFactory, imageConverterService, lineBreaking);
		// Only the translation of the inner canvas's starting transform is scaled, because the
		// linear part acts on coordinates that are already in pixels.
		var mat = _canvas.Transform;
		_canvas.Transform = new(mat.M11, mat.M12, mat.M21, mat.M22, mat.M31 * scale, mat.M32 * scale);
		_scale = scale;
	}

	#region Scale Graphics helper methods

	/// <summary>
	/// Works on a clone, so the caller's path keeps its own coordinates and can be reused.
	/// </summary>
	private GrapeCity.ActiveReports.Drawing.PathEx ScalePath(GrapeCity.ActiveReports.Drawing.PathEx path)
	{
		var clone = path.Clone();
		clone.Transform(System.Numerics.Matrix3x2.CreateScale(_scale));
		return clone;
	}

	private RectangleF UnscaleRectangle(RectangleF rect)
	{
		return new(rect.X / _scale, rect.Y / _scale, rect.Width / _scale, rect.Height / _scale);
	}

	private RectangleF ScaleRectangle(RectangleF rect)
	{
		return new(ScalePoint(rect.Location), ScaleSize(rect.Size));
	}

	private PointF ScalePoint(PointF point)
	{
		return new(point.X * _scale, point.Y * _scale);
	}

	private SizeF ScaleSize(SizeF size)
	{
		return new(size.Width * _scale, size.Height * _scale);
	}
	#endregion

	#region IDrawingCanvas
	/// <summary>
	/// Gradient endpoints are positions, so they are scaled; the blend is forwarded unchanged.
	/// </summary>
	public GrapeCity.ActiveReports.Drawing.BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, System.Drawing.Color color1, System.Drawing.Color color2, GrapeCity.ActiveReports.Drawing.BlendEx blend = null)
	{
		return _canvas.CreateLinearGradientBrush(ScalePoint(point1), ScalePoint(point2), color1, color2, blend);
	}

	public GrapeCity.ActiveReports.Drawing.BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, System.Drawing.Color centerColor, System.Drawing.Color surroundingColor)
	{
		// The radii are lengths in caller units, so they get the same factor as positions.
		return _canvas.CreateRadialGradientBrush(ScalePoint(centerPoint), radiusX * _scale, radiusY * _scale, centerColor, surroundingColor);
	}

	public GrapeCity.ActiveReports.Drawing.BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, System.Drawing.Color color1, System.Drawing.Color color2, IEnumerable<GrapeCity.ActiveReports.Drawing.GradientStopColor> stops)
	{
		return _canvas.CreateLinearGradientBrush(ScalePoint(point1), ScalePoint(point2), color1, color2, stops);
	}

	public GrapeCity.ActiveReports.Drawing.BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, System.Drawing.Color centerColor, System.Drawing.Color surroundingColor, IEnumerable<GrapeCity.ActiveReports.Drawing.GradientStopColor> stops, RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
	{
		// centerRadius goes through ScalePoint, so both radii are scaled; brushBounds and
		// brushTransform are passed on unchanged.
		return _canvas.CreateRadialGradientBrush(ScalePoint(centerPoint), ScalePoint(focusPoint), ScalePoint(centerRadius), centerColor, surroundingColor, stops, brushBounds, brushTransform);
	}

	public GrapeCity.ActiveReports.Drawing.BrushEx CreateHatchBrush(GrapeCity.ActiveReports.Drawing.HatchStyleEx hatchStyle, System.Drawing.Color foreColor, System.Drawing.Color backColor)
	{
		return _canvas.CreateHatchBrush(hatchStyle, foreColor, backColor);
	}

	public GrapeCity.ActiveReports.Drawing.PenEx CreatePen(System.Drawing.Color color, float width)
	{
		// Pen width is a length, so it is scaled as well; for example, width 1 at a factor of
		// 1.333 draws about 1.33 pixels wide.
		return _canvas.CreatePen(color, width * _scale);
	}

	public GrapeCity.ActiveReports.Drawing.PenEx CreatePen(System.Drawing.Color color)
	{
		return _canvas.CreatePen(color);
	}

	public GrapeCity.ActiveReports.Drawing.ImageEx CreateImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo image)
	{
		return _canvas.CreateImage(image);
	}

	public GrapeCity.ActiveReports.Drawing.ImageEx CreateImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo image, string cacheID)
	{
		return _canvas.CreateImage(image, cacheID);
	}

	public GrapeCity.ActiveReports.Drawing.BrushEx CreateSolidBrush(System.Drawing.Color color)
	{
		return _canvas.CreateSolidBrush(color);
	}

	public RectangleF ClipBounds => RectangleF.Empty;

	public void DrawImage(GrapeCity.ActiveReports.Drawing.ImageEx image, float x, float y, float width, float height, float opacity = 100)
	{
		_canvas.DrawImage(image, x * _scale, y * _scale, width * _scale, height * _scale, opacity);
	}

	public void DrawLine(GrapeCity.ActiveReports.Drawing.PenEx pen, PointF from, PointF to)
	{
		_canvas.DrawLine(pen, ScalePoint(from), ScalePoint(to));
	}

	public void DrawString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, GrapeCity.ActiveReports.Drawing.BrushEx brush, RectangleF rectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format)
	{
		// The GDI canvas's text renderer takes its rectangle in twips and converts it to page units itself.
		_canvas.DrawString(value, font, brush, rectangle, format);
	}

	public GrapeCity.ActiveReports.Drawing.TextRenderingHintEx TextRenderingHint
	{
		get => _canvas.TextRenderingHint;
		set => _canvas.TextRenderingHint = value;
	}

	public GrapeCity.ActiveReports.Drawing.SmoothingModeEx SmoothingMode
	{
		get => _canvas.SmoothingMode;
		set => _canvas.SmoothingMode = value;
	}

	public void DrawRectangle(GrapeCity.ActiveReports.Drawing.PenEx pen, RectangleF rect)
	{
		_canvas.DrawRectangle(pen, ScaleRectangle(rect));
	}

	public void FillRectangle(GrapeCity.ActiveReports.Drawing.BrushEx brush, RectangleF rect)
	{
		_canvas.FillRectangle(brush, ScaleRectangle(rect));
	}

	public void IntersectClip(RectangleF rect)
	{
		_canvas.IntersectClip(ScaleRectangle(rect));
	}

	public void IntersectClip(GrapeCity.ActiveReports.Drawing.PathEx path)
	{
		// The scaled path itself is clipped, so non-rectangular paths clip to their outline.
		_canvas.IntersectClip(ScalePath(path));
	}

	public void PushState()
	{
		_canvas.PushState();
	}

	public void PopState()
	{
		_canvas.PopState();
	}

	public void DrawEllipse(GrapeCity.ActiveReports.Drawing.PenEx pen, RectangleF rect)
	{
		_canvas.DrawEllipse(pen, ScaleRectangle(rect));
	}

	public void FillEllipse(GrapeCity.ActiveReports.Drawing.BrushEx brush, RectangleF rect)
	{
		_canvas.FillEllipse(brush, ScaleRectangle(rect));
	}

	public void DrawPolygon(GrapeCity.ActiveReports.Drawing.PenEx pen, PointF[] polygon)
	{
		// Select builds new arrays, so the caller's point arrays are never modified.
		_canvas.DrawPolygon(pen, polygon.Select(ScalePoint).ToArray());
	}

	public void FillPolygon(GrapeCity.ActiveReports.Drawing.BrushEx brush, PointF[] polygon)
	{
		_canvas.FillPolygon(brush, polygon.Select(ScalePoint).ToArray());
	}

	public void DrawLines(GrapeCity.ActiveReports.Drawing.PenEx pen, PointF[] polyLine)
	{
		_canvas.DrawLines(pen, polyLine.Select(ScalePoint).ToArray());
	}

	public void DrawAndFillPath(GrapeCity.ActiveReports.Drawing.PenEx pen, GrapeCity.ActiveReports.Drawing.BrushEx brush, GrapeCity.ActiveReports.Drawing.PathEx path)
	{
		_canvas.DrawAndFillPath(pen, brush, ScalePath(path));
	}

	/// <summary>
	/// The getter divides the translation by the factor and the setter multiplies it, so a value
	/// that is set and read back returns the same translation in caller units.
	/// </summary>
	public System.Numerics.Matrix3x2 Transform
	{
		get
		{
			var mat = _canvas.Transform;
			return new(mat.M11, mat.M12, mat.M21, mat.M22, mat.M31 / _scale, mat.M32 / _scale);
		}
		set => _canvas.Transform = new(value.M11, value.M12, value.M21, value.M22, value.M31 * _scale, value.M32 * _scale);
	}
	#endregion
}
