/*
 * Declares a drawing surface whose factory methods create brushes, pens and images that the draw,
 * fill and clip methods then take, with coordinates placed through the Transform matrix. Smoothing
 * and text rendering hints are read-write properties on the same surface.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing
{
	public interface IDrawingCanvas
	{
		BrushEx CreateSolidBrush(Color color);

		/// <summary>
		/// This overload takes an optional BlendEx that defaults to null; the overload below takes
		/// a sequence of gradient stops instead.
		/// </summary>
		BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null);

		BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor);

		BrushEx CreateLinearGradientBrush(
		PointF point1,
		PointF point2,
		Color color1,
		Color color2,
		IEnumerable<GradientStopColor> stops);

		BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor);

		PenEx CreatePen(Color color, float width);

		PenEx CreatePen(Color color);

		ImageEx CreateImage(ImageInfo image);

		/// <summary>
		/// Same as the plain CreateImage, plus a cache ID string.
		/// </summary>
		ImageEx CreateImage(ImageInfo image, string cacheID);

		/// <summary>
		/// Opacity defaults to 100 when the caller omits it.
		/// </summary>
		void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100.0f);

		void DrawLine(PenEx pen, PointF from, PointF to);

		void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format);

		TextRenderingHintEx TextRenderingHint { get; set; }

		SmoothingModeEx SmoothingMode { get; set; }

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

		Matrix3x2 Transform { get; set; }

		/// <summary>
		/// Takes a pen and a brush for one path, where ellipses, rectangles and polygons use
		/// separate draw and fill calls.
		/// </summary>
		void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path);
	}
}
