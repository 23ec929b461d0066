/*
 * Drawing surface independent of the output device. Callers set the text rendering hint, the
 * smoothing and a 2D transform, then create brushes, pens and images from colors and image info.
 * With these they draw or fill lines, rectangles, ellipses, polygons, paths, text and images.
 * IntersectClip only narrows the clip, and PushState and PopState are the paired calls around such
 * scoped changes.
 */
#nullable disable
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Drawing;

public interface IDrawingCanvas
{
	TextRenderingHintEx TextRenderingHint { get; set; }

	SmoothingModeEx SmoothingMode { get; set; }

	/// <summary>
	/// Transform is a System.Numerics Matrix3x2, which holds an affine 2D transform in six values.
	/// </summary>
	Matrix3x2 Transform { get; set; }

	BrushEx CreateSolidBrush(Color color);

	/// <summary>
	/// blend is optional and can be left out.
	/// </summary>
	BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null);

	BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor);

	BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops);

	/// <summary>
	/// brushBounds and brushTransform are nullable, so a caller can pass null for either of them.
	/// </summary>
	BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform);

	BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor);

	PenEx CreatePen(Color color, float width);

	PenEx CreatePen(Color color);

	ImageEx CreateImage(ImageInfo image);

	/// <summary>
	/// Same as the one-argument overload, with an added cacheID string.
	/// </summary>
	ImageEx CreateImage(ImageInfo image, string cacheID);

	/// <summary>
	/// opacity can be left out, in which case it is 100f.
	/// </summary>
	void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f);

	void DrawLine(PenEx pen, PointF from, PointF to);

	/// <summary>
	/// Text is laid out within layoutRectangle using the given StringFormatEx.
	/// </summary>
	void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format);

	void DrawRectangle(PenEx pen, RectangleF rect);

	void FillRectangle(BrushEx brush, RectangleF rect);

	void IntersectClip(RectangleF rect);

	void IntersectClip(PathEx path);

	void PushState();

	void PopState();

	void DrawEllipse(PenEx pen, RectangleF rect);

	void FillEllipse(BrushEx brush, RectangleF rect);

	void DrawPolygon(PenEx pen, PointF[] polygon);

	void FillPolygon(BrushEx brush, PointF[] polygon);

	void DrawLines(PenEx pen, PointF[] polyLine);

	/// <summary>
	/// Strokes the path with pen and fills it with brush in one call.
	/// </summary>
	void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path);
}
