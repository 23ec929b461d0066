/*
 * Draws one map polygon element, which is either a single polygon or a multipolygon, and handles
 * one layer level per call to Render. Render first folds the element's offset and scale factor
 * into the geo-to-point transform, and every pass then uses that adjusted transform. The shadow
 * and element passes both go through DrawShape, which builds one path per polygon with each ring
 * closed. The marker and label passes anchor at the center of one polygon; for a multipolygon that
 * is the part with the largest bounding-box area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using ColorExtension = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Its only state is the element, so one instance can be asked to render each level in turn.
	/// </summary>
	internal sealed class PolygonElementRenderer : IMapLayerRenderer
	{
		private readonly IMapPolygonElement element;
		public PolygonElementRenderer(IMapPolygonElement polygon)
		{
			if (polygon == null)
			{
				throw new ArgumentNullException("polygon");
			}
			element = polygon;
		}
		public void Render(IMapRenderDevice renderDevice, IPointTransform geoToPointTransformer, MapLayerLevel level)
		{
			float scale = (float)element.ScaleFactor;
			float offsetX = (float)element.OffsetX;
			float offsetY = (float)element.OffsetY;
			// The offset is prepended before the scale is, so it is applied after any scaling, and
			// scaling is not done around a point that has already moved.
			if (Math.Abs(offsetX) > float.Epsilon || Math.Abs(offsetY) > float.Epsilon)
			{
				geoToPointTransformer = TransformHelper.PrependOffset(geoToPointTransformer, offsetX, offsetY);
			}
			// A scale of zero or below, or one within float epsilon of 1, leaves the transform
			// unscaled.
			if (scale > 0f && Math.Abs(scale - 1f) > float.Epsilon)
			{
				RectangleF bounds = element.Shape.Bounds;
				float centerX = bounds.X + bounds.Width / 2f;
				float centerY = bounds.Y + bounds.Height / 2f;
				// The matrix scales about the center of the shape's bounds, x' = s*x + (c - s*c);
				// with s = 2 and c = 10, x = 10 stays 10 and x = 12 becomes 14.
				geoToPointTransformer = TransformHelper.Concat(new MatrixTransform(new Matrix3x2(scale, 0f, 0f, scale, -scale * centerX + centerX, -scale * centerY + centerY)), geoToPointTransformer);
			}
			// Levels other than these three draw nothing.
			switch (level)
			{
			case MapLayerLevel.Shadow:
				RenderShadow(renderDevice.Canvas, geoToPointTransformer);
				break;
			case MapLayerLevel.Element:
				RenderElement(renderDevice, geoToPointTransformer);
				break;
			case MapLayerLevel.MarkerAndLabel:
				RenderMarker(renderDevice, geoToPointTransformer);
				RenderLabel(renderDevice, geoToPointTransformer);
				break;
			}
		}
		private void RenderShadow(IDrawingCanvas drawingCanvas, IPointTransform geoToPointTransformer)
		{
			float shadowOffset = element.Style.ShadowOffset.ToTwips();
			// A zero or negative shadow offset turns the shadow off.
			if (shadowOffset <= 0f)
			{
				return;
			}
			// ShadowIntensity is a percentage that becomes the alpha of a black colour; 50 gives
			// 127.5, which the cast truncates to 127.
			System.Drawing.Color color = System.Drawing.Color.FromArgb((int)(byte)((double)element.ShadowIntensity * 255.0 / 100.0), 0, 0, 0);
			// The shadow is the same shape moved by the same offset on both axes.
			geoToPointTransformer = TransformHelper.AppendOffset(geoToPointTransformer, shadowOffset, shadowOffset);
			using BrushEx brush = drawingCanvas.CreateBrush(color, element.Transparency);
			// With a null pen the shadow is filled only, with no border.
			DrawShape(drawingCanvas, geoToPointTransformer, null, brush);
		}
		private void RenderElement(IMapRenderDevice renderDevice, IPointTransform geoToPointTransformer)
		{
			IDrawingCanvas canvas = renderDevice.Canvas;
			// The using scope keeps the interactive area open while the shape below is drawn; the
			// flag passed is whether the element's resolved action is empty.
			using var interactiveArea = renderDevice.TrackInteractiveArea((object)element, Map.ResolveElementAction(element).IsActionEmpty());
			using PenEx pen = canvas.CreateBorderPen(element.Style, element.Transparency);
			using BrushEx brush = RenderHelpers2.CreateBrush(canvas, element.Style, GetFillBounds(geoToPointTransformer), element.Transparency);
			// Round caps and joins keep thick borders from spiking at sharp polygon corners.
			pen.EndCap = LineCap.Round;
			pen.StartCap = LineCap.Round;
			pen.LineJoin = LineJoin.Round;
			DrawShape(canvas, geoToPointTransformer, pen, brush);
		}
		/// <summary>
		/// Only exterior rings are measured. Shapes that are neither polygon nor multipolygon yield
		/// an empty rectangle.
		/// </summary>
		private RectangleF GetFillBounds(IPointTransform geoToPointTransformer)
		{
			RectangleF result = default(RectangleF);
			if (element.Shape is GeoPolygon geoPolygon)
			{
				result = GetBounds(TransformPoints(geoToPointTransformer, geoPolygon.ExteriorRing.Points));
			}
			else if (element.Shape is GeoMultiPolygon geoMultiPolygon)
			{
				result = GetBounds(TransformPoints(geoToPointTransformer, geoMultiPolygon.Polygons.SelectMany((GeoPolygon polygon) => polygon.ExteriorRing.Points)));
			}
			return result;
		}
		/// <summary>
		/// Example: points (1,5) and (4,2) give the rectangle at (1,2) with width 3 and height 3.
		/// With no points, the extremes keep their starting values.
		/// </summary>
		private static RectangleF GetBounds(IEnumerable<PointF> points)
		{
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			foreach (PointF point in points)
			{
				if (point.X < minX)
				{
					minX = point.X;
				}
				if (point.X > maxX)
				{
					maxX = point.X;
				}
				if (point.Y < minY)
				{
					minY = point.Y;
				}
				if (point.Y > maxY)
				{
					maxY = point.Y;
				}
			}
			return new RectangleF((float)minX, (float)minY, (float)(maxX - minX), (float)(maxY - minY));
		}
		private void RenderMarker(IMapRenderDevice renderDevice, IPointTransform geoToPointTransformer)
		{
			IMapMarker marker = element.Marker;
			// A missing or hidden marker draws nothing.
			if (marker == null || marker.Hidden)
			{
				return;
			}
			GeoShape shape = element.Shape;
			GeoPolygon geoPolygon = null;
			if (shape is GeoPolygon)
			{
				geoPolygon = shape as GeoPolygon;
			}
			else if (shape is GeoMultiPolygon { Polygons: var polygons } && polygons.Any())
			{
				// Picks the part whose bounds have the largest width times height, so the marker
				// lands on the biggest piece of the multipolygon.
				geoPolygon = ExtremeFinder.MaxObject(polygons, (GeoPolygon polygon) => polygon.Bounds.Height * polygon.Bounds.Width);
			}
			if (geoPolygon == null)
			{
				return;
			}
			PointF point = geoToPointTransformer.Transform(new PointF[1] { geoPolygon.Center }).First();
			// A center that maps to NaN cannot be placed, so the marker is skipped.
			if (float.IsNaN(point.X) || float.IsNaN(point.Y))
			{
				return;
			}
			// OffsetY is subtracted, so a positive value moves the marker toward smaller Y, while
			// OffsetX is added.
			PointF location = new PointF(point.X + (float)marker.OffsetX * 1f, point.Y - (float)marker.OffsetY * 1f);
			// The marker symbol is drawn at the anchor that includes the element's center point
			// offset, but its own label uses the location without it.
			PointF offsetAnchor = new PointF(location.X + (float)element.CenterPointOffsetX * 1f, location.Y + (float)element.CenterPointOffsetY * 1f);
			MarkerRenderer.Render(marker, renderDevice, offsetAnchor, element.Transparency, element.ShadowIntensity);
			MarkerRenderer.DrawLabel(marker, renderDevice, location, element.Transparency);
		}
		private void RenderLabel(IMapRenderDevice renderDevice, IPointTransform geoToPointTransformer)
		{
			string label = element.Label;
			// An empty label or Hidden visibility draws nothing. The polygon choice below matches
			// RenderMarker, so the label and the marker share a center.
			if (string.IsNullOrEmpty(label) || element.LabelVisibility == MapPolygonLabelVisibility.Hidden)
			{
				return;
			}
			GeoShape shape = element.Shape;
			GeoPolygon geoPolygon = null;
			if (shape is GeoPolygon)
			{
				geoPolygon = shape as GeoPolygon;
			}
			else if (shape is GeoMultiPolygon { Polygons: var polygons } && polygons.Any())
			{
				geoPolygon = ExtremeFinder.MaxObject(polygons, (GeoPolygon polygon) => polygon.Bounds.Height * polygon.Bounds.Width);
			}
			if (geoPolygon == null)
			{
				return;
			}
			PointF point = geoToPointTransformer.Transform(new PointF[1] { geoPolygon.Center }).First();
			if (float.IsNaN(point.X) || float.IsNaN(point.Y))
			{
				return;
			}
			PointF location = point;
			IDrawingCanvas drawingCanvas = renderDevice.Canvas;
			System.Drawing.Color color = ColorExtension.ApplyTransparency(ColorExtension.ToColor(element.Style.Color), element.Transparency);
			FontInfo fontInfo = StyleTextExtensions.CreateFontInfo(element.Style);
			using BrushEx brush = drawingCanvas.CreateSolidBrush(color);
			StringFormatEx stringFormatEx = new StringFormatEx
			{
				Alignment = GetAlignment(element.LabelPlacement),
				LineAlignment = GetLineAlignment(element.LabelPlacement)
			};
			// Measured with no width or height limit, so the size is that of the unwrapped text.
			TextMetrics textMetrics = renderDevice.TextMetricsProvider.MeasureString(fontInfo, label, element.Style, stringFormatEx, float.MaxValue, float.MaxValue, (CultureInfo)null);
			float width = textMetrics.Width;
			float height = textMetrics.Height;
			if (element.LabelVisibility == MapPolygonLabelVisibility.Auto)
			{
				// Both corners of the chosen polygon's bounds are transformed, and Min and Max are
				// then taken, because the transform may reverse either axis.
				PointF[] array = geoToPointTransformer.Transform(new PointF[2]
				{
					new PointF(geoPolygon.Bounds.X, geoPolygon.Bounds.Y),
					new PointF(geoPolygon.Bounds.X + geoPolygon.Bounds.Width, geoPolygon.Bounds.Y + geoPolygon.Bounds.Height)
				}).ToArray();
				float minX = array.Min((PointF corner) => corner.X);
				float maxX = array.Max((PointF corner) => corner.X);
				float minY = array.Min((PointF corner) => corner.Y);
				float maxY = array.Max((PointF corner) => corner.Y);
				// In Auto mode, a label wider or taller than its polygon on screen is dropped
				// rather than spilling outside it.
				if (width > maxX - minX || height > maxY - minY)
				{
					return;
				}
			}
			// The rectangle is twice the text size and centered on the polygon center, so the
			// placement alignments move the text to a side of that point. Example: a 100 by 40
			// label at (500,300) gives the rectangle (400,260,200,80), and TopLeft puts the text's
			// top-left corner at (400,260).
			float rectWidth = 2f * width;
			float rectHeight = 2f * height;
			IMapMarker marker = element.Marker;
			if (marker != null)
			{
				// When there is a marker, half its size widens the rectangle so that edge-aligned
				// text clears more of the marker.
				float markerHalfSize = marker.Size.ToTwips() / 2f;
				rectWidth += markerHalfSize;
				rectHeight += markerHalfSize;
			}
			// Each value is truncated toward zero to whole units.
			RectangleF rect = new RectangleF((int)(location.X - rectWidth / 2f), (int)(location.Y - rectHeight / 2f), (int)rectWidth, (int)rectHeight);
			drawingCanvas.DrawString(label, fontInfo, brush, rect, stringFormatEx);
		}
		private static StringLineAlignmentEx GetLineAlignment(MapPolygonLabelPlacement placement)
		{
			// The vertical position comes from the row of the placement; unknown values center.
			switch (placement)
			{
			case MapPolygonLabelPlacement.TopCenter:
			case MapPolygonLabelPlacement.TopLeft:
			case MapPolygonLabelPlacement.TopRight:
				return StringLineAlignmentEx.Near;
			case MapPolygonLabelPlacement.MiddleCenter:
			case MapPolygonLabelPlacement.MiddleLeft:
			case MapPolygonLabelPlacement.MiddleRight:
				return StringLineAlignmentEx.Center;
			case MapPolygonLabelPlacement.BottomCenter:
			case MapPolygonLabelPlacement.BottomLeft:
			case MapPolygonLabelPlacement.BottomRight:
				return StringLineAlignmentEx.Far;
			default:
				return StringLineAlignmentEx.Center;
			}
		}
		private static StringAlignmentEx GetAlignment(MapPolygonLabelPlacement placement)
		{
			// The horizontal position comes from the column of the placement; unknown values
			// center.
			switch (placement)
			{
			case MapPolygonLabelPlacement.MiddleLeft:
			case MapPolygonLabelPlacement.TopLeft:
			case MapPolygonLabelPlacement.BottomLeft:
				return StringAlignmentEx.Near;
			case MapPolygonLabelPlacement.MiddleCenter:
			case MapPolygonLabelPlacement.TopCenter:
			case MapPolygonLabelPlacement.BottomCenter:
				return StringAlignmentEx.Center;
			case MapPolygonLabelPlacement.MiddleRight:
			case MapPolygonLabelPlacement.TopRight:
			case MapPolygonLabelPlacement.BottomRight:
				return StringAlignmentEx.Far;
			default:
				return StringAlignmentEx.Center;
			}
		}
		private void DrawShape(IDrawingCanvas drawingCanvas, IPointTransform geoToPointTransformer, PenEx borderPen, BrushEx fillBrush)
		{
			GeoShape shape = element.Shape;
			// Any other shape type draws nothing.
			if (shape is GeoPolygon)
			{
				DrawPolygon(shape as GeoPolygon, drawingCanvas, geoToPointTransformer, borderPen, fillBrush);
			}
			else if (shape is GeoMultiPolygon)
			{
				DrawMultiPolygon(shape as GeoMultiPolygon, drawingCanvas, geoToPointTransformer, borderPen, fillBrush);
			}
		}
		private static void DrawPolygon(GeoPolygon polygon, IDrawingCanvas drawingCanvas, IPointTransform geoToPointTransformer, PenEx borderPen, BrushEx fillBrush)
		{
			PathEx path = new PathEx();
			// All rings, holes included, go into one path, and each is closed as its own figure so
			// no line joins one ring to the next.
			foreach (GeoLinearRing ring in polygon.Rings)
			{
				path.AddLines(TransformPoints(geoToPointTransformer, ring.Points).ToArray());
				path.CloseAllFigures();
			}
			drawingCanvas.DrawAndFillPath(borderPen, fillBrush, path);
		}
		private static void DrawMultiPolygon(GeoMultiPolygon multiPolygon, IDrawingCanvas drawingCanvas, IPointTransform geoToPointTransformer, PenEx borderPen, BrushEx fillBrush)
		{
			// Each part gets its own path and draw call, so the border and fill are applied per
			// part.
			foreach (GeoPolygon polygon in multiPolygon.Polygons)
			{
				DrawPolygon(polygon, drawingCanvas, geoToPointTransformer, borderPen, fillBrush);
			}
		}
		private static IEnumerable<PointF> TransformPoints(IPointTransform geoToPointTransformer, IEnumerable<GeoPoint> points)
		{
			// Geo coordinates are narrowed to float before the transform, so very precise
			// coordinates lose digits.
			return geoToPointTransformer.Transform(points.Select((GeoPoint point) => new PointF((float)point.X, (float)point.Y)));
		}
	}
}
