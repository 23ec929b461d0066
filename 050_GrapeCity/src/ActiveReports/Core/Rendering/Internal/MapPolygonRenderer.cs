/*
 * Draws one map polygon element, built from a single polygon or a multi-polygon, on a map render
 * device, one layer level per call. Render first wraps the incoming point transform with the
 * element's own offset and its scale about the shape's bounds center. It then sends the result to
 * the shadow, element, or marker-and-label drawing step, depending on the level. Every step reads
 * the shape, style and transparency from the one element held since construction. The
 * outline-and-fill steps share DrawPolygon, while the marker and label anchor on the center of the
 * largest polygon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class MapPolygonRenderer : IMapLayerRenderer
	{
		/// <summary>
		/// The element being drawn; the constructor rejects null, so every method can read it
		/// without a check.
		/// </summary>
		private readonly Extensibility.Rendering.Components.Map.IMapPolygonElement _polygon;

		public MapPolygonRenderer(Extensibility.Rendering.Components.Map.IMapPolygonElement polygon)
		{
			if (polygon == null)
			{
				throw new ArgumentNullException(nameof(polygon));
			}

			_polygon = polygon;
		}

		public void Render(IMapRenderDevice device, IPointTransform transform, MapLayerLevel level)
		{
			var shapeScale = (float)_polygon.ScaleFactor;
			var offsetX = (float)_polygon.OffsetX;
			var offsetY = (float)_polygon.OffsetY;

			// The offset is applied only when either component differs from zero by more than
			// float.Epsilon, which leaves the transform untouched in the common case.
			if (Math.Abs(offsetX) > float.Epsilon || Math.Abs(offsetY) > float.Epsilon)
			{
				// The offset is prepended before the scale is, so it is added after the scale and
				// before the map transform.
				transform = MapTransforms.PrependOffset(transform, offsetX, offsetY);
			}

			// A scale of zero or less, or one of exactly 1, skips this step, so the shape is never
			// collapsed or mirrored here.
			if (shapeScale > 0 && Math.Abs(shapeScale - 1) > float.Epsilon)
			{
				var shapeBounds = _polygon.Shape.Bounds;
				var centerX = shapeBounds.X + (shapeBounds.Width / 2);
				var centerY = shapeBounds.Y + (shapeBounds.Height / 2);

				// This matrix scales about the bounds center, giving x' = s*x + (c - s*c). For
				// example, with s = 2 and center 10, the point 10 stays at 10 and the point 12
				// moves to 14.
				var scaleMatrix = new Matrix3x2(shapeScale, 0, 0, shapeScale, -(shapeScale * centerX) + centerX, -(shapeScale * centerY) + centerY);
				var scaleTransform = new AffineTransform(scaleMatrix);
				transform = MapTransforms.Concat(scaleTransform, transform);
			}

			switch (level)
			{
				case MapLayerLevel.Shadow:
					// Each level is a separate Render call, so the shadow, the element and the
					// marker/label are drawn in whatever order the caller issues the levels.
					DrawShadow(device.Canvas, transform);
					break;
				case MapLayerLevel.Element:
					DrawElement(device, transform);
					break;
				case MapLayerLevel.MarkerAndLabel:
					// The marker is drawn before the label within the same level, so the label is
					// painted over it.
					DrawMarker(device, transform);
					DrawLabel(device, transform);
					break;
				default:
					break;
			}
		}

		private void DrawShadow(IDrawingCanvas canvas, IPointTransform transform)
		{
			// A shadow offset of zero or less turns the shadow off completely.
			var offset = _polygon.Style.ShadowOffset.ToTwips();
			if (offset <= 0)
			{
				return;
			}

			// ShadowIntensity is scaled from 0–100 to a 0–255 alpha on black. For example, an
			// intensity of 50 gives 127.5, which the cast truncates to 127.
			var shadowColor = Color.FromArgb((byte)(_polygon.ShadowIntensity * 255d / 100d), 0, 0, 0);
			// The offset is added to the same amount in X and Y after the map transform, so the
			// shadow shifts diagonally in output space.
			transform = MapTransforms.AppendOffset(transform, offset, offset);
			using (var brush = canvas.CreateBrush(shadowColor, _polygon.Transparency))
			{
				// A null pen means the shadow is only filled and gets no outline.
				DrawPolygon(canvas, transform, null, brush);
			}
		}

		private void DrawElement(IMapRenderDevice device, IPointTransform transform)
		{
			var canvas = device.Canvas;
			// The drawing inside this scope is registered as an interactive area for the polygon.
			// The flag passed in tells whether the element's resolved action is empty.
			using (device.TrackInteractiveArea(_polygon, Map.ResolveElementAction(_polygon).IsActionEmpty()))
			{
				using (var pen = canvas.CreateBorderPen(_polygon.Style, _polygon.Transparency))
				using (var brush = GraphicalUtils.CreateBrush(canvas, _polygon.Style, OriginalBounds(transform), _polygon.Transparency))
				{
					// Round caps and joins keep outline corners from spiking where ring segments
					// meet at sharp angles.
					pen.StartCap = pen.EndCap = LineCap.Round;
					pen.LineJoin = LineJoin.Round;
					DrawPolygon(canvas, transform, pen, brush);
				}
			}
		}

		/// <summary>
		/// Computes, in output space, the rectangle handed to the style brush. It uses only the
		/// exterior rings, transformed with the same transform used for drawing. Any shape other
		/// than a polygon or a multi-polygon yields an empty rectangle.
		/// </summary>
		private RectangleF OriginalBounds(IPointTransform transform)
		{
			var originalBounds = new RectangleF();
			var shape = _polygon.Shape;
			if (shape is GeoPolygon polygon)
			{
				originalBounds = GetBoundingRectangle(GetPoints(transform, polygon.ExteriorRing.Points));
			}
			else if (shape is GeoMultiPolygon multiPolygon)
			{
				originalBounds = GetBoundingRectangle(GetPoints(transform, multiPolygon.Polygons.SelectMany(p => p.ExteriorRing.Points)));
			}

			return originalBounds;
		}

		/// <summary>
		/// A single pass tracks the min and max X and Y of the points and returns them as an origin
		/// plus a width and height.
		/// </summary>
		private static RectangleF GetBoundingRectangle(IEnumerable<PointF> points)
		{
			var minX = double.MaxValue;
			var maxX = double.MinValue;
			var minY = double.MaxValue;
			var maxY = double.MinValue;
			foreach (var point in points)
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

			var width = maxX - minX;
			var maxHeight = maxY - minY;
			return new RectangleF((float)minX, (float)minY, (float)width, (float)maxHeight);
		}

		private void DrawMarker(IMapRenderDevice device, IPointTransform transform)
		{
			var marker = _polygon.Marker;
			if (marker == null || marker.Hidden)
			{
				return;
			}

			var shape = _polygon.Shape;
			GeoPolygon largestPolygon = null;
			if (shape is GeoPolygon polygon)
			{
				largestPolygon = polygon;
			}
			else if (shape is GeoMultiPolygon multiPolygon && multiPolygon.Polygons.Any())
			{
				// For a multi-polygon, the polygon with the greatest bounds area (height times
				// width) is chosen. The Any() guard above ensures the sequence is not empty.
				largestPolygon = EnumerableExtensions3.MaxObject(multiPolygon.Polygons, p => p.Bounds.Height * p.Bounds.Width);
			}

			if (largestPolygon == null)
			{
				return;
			}

			// Only the center of the chosen polygon is transformed. A NaN in either coordinate
			// aborts the drawing, so nothing is placed at an undefined position.
			var location = transform.Transform(new[] { largestPolygon.Center }).First();
			if (float.IsNaN(location.X) || float.IsNaN(location.Y))
			{
				return;
			}

			// The marker offset is added in X but subtracted in Y. The center-point offset is then
			// added on top to give the second position.
			var dotPosition = new PointF(location.X + (float)marker.OffsetX, location.Y - (float)marker.OffsetY);
			var textPosition = new PointF(dotPosition.X + (float)_polygon.CenterPointOffsetX, dotPosition.Y + (float)_polygon.CenterPointOffsetY);
			MarkerRenderer.Render(marker, device, textPosition, _polygon.Transparency, _polygon.ShadowIntensity);
			MarkerRenderer.DrawLabel(marker, device, dotPosition, _polygon.Transparency);
		}

		private void DrawLabel(IMapRenderDevice device, IPointTransform transform)
		{
			var text = _polygon.Label;
			// A label is drawn only when it is non-empty and its visibility is not Hidden.
			if (string.IsNullOrEmpty(text) || _polygon.LabelVisibility == Extensibility.Rendering.Components.Map.MapPolygonLabelVisibility.Hidden)
			{
				return;
			}

			var shape = _polygon.Shape;
			GeoPolygon largestPolygon = null;
			if (shape is GeoPolygon polygon)
			{
				largestPolygon = polygon;
			}
			else if (shape is GeoMultiPolygon multiPolygon && multiPolygon.Polygons.Any())
			{
				largestPolygon = EnumerableExtensions3.MaxObject(multiPolygon.Polygons, p => p.Bounds.Height * p.Bounds.Width);
			}

			if (largestPolygon == null)
			{
				return;
			}

			var location = transform.Transform(new[] { largestPolygon.Center }).First();
			if (float.IsNaN(location.X) || float.IsNaN(location.Y))
			{
				return;
			}

			var textPosition = location;

			var canvas = device.Canvas;
			var foreColor = _polygon.Style.Color.ToColor().ApplyTransparency(_polygon.Transparency);
			var font = TextMeasurementExtensions.CreateFontInfo(_polygon.Style);
			using (var brush = canvas.CreateSolidBrush(foreColor))
			{
				var textFormat = new StringFormatEx
				{
					Alignment = GetAlignmentX(_polygon.LabelPlacement),
					LineAlignment = GetAlignmentY(_polygon.LabelPlacement),
				};

				// The text is measured with no width or height limit, so the result is its natural
				// single-layout size.
				var metrics = device.TextMetricsProvider.MeasureString(font, text, _polygon.Style, textFormat, float.MaxValue, float.MaxValue, (CultureInfo)null);
				var textWidth = metrics.Width;
				var textHeight = metrics.Height;

				if (_polygon.LabelVisibility == Extensibility.Rendering.Components.Map.MapPolygonLabelVisibility.VisibleIfEnoughRoom)
				{
					// Two opposite corners of the polygon's bounds are transformed. Min/max are
					// taken because the transform may swap which corner ends up smaller on either
					// axis.
					var bounds = transform.Transform(new[] { new PointF(largestPolygon.Bounds.X, largestPolygon.Bounds.Y), new PointF(largestPolygon.Bounds.X + largestPolygon.Bounds.Width, largestPolygon.Bounds.Y + largestPolygon.Bounds.Height) }).ToArray();
					var totalMinX = bounds.Min(p => p.X);
					var totalMaxX = bounds.Max(p => p.X);
					var totalMinY = bounds.Min(p => p.Y);
					var totalMaxY = bounds.Max(p => p.Y);
					// With VisibleIfEnoughRoom, the label is dropped when the text is wider or
					// taller than the polygon's transformed bounds.
					if (textWidth > totalMaxX - totalMinX || textHeight > totalMaxY - totalMinY)
					{
						return;
					}
				}

				// The layout box is twice the text size, plus half the marker size when a marker
				// exists. For example, text measuring 100×40 with a marker Size of 60 twips gives
				// a 230×110 box.
				var markerWidth = 2 * textWidth;
				var markerHeight = 2 * textHeight;

				var marker = _polygon.Marker;
				if (marker != null)
				{
					var markerRadius = marker.Size.ToTwips() / 2;
					markerWidth += markerRadius;
					markerHeight += markerRadius;
				}

				// The box is centered on the polygon center and truncated to whole units.
				// Alignment inside the box then places the text according to LabelPlacement.
				var labelBounds = new RectangleF((int)(textPosition.X - (markerWidth / 2)), (int)(textPosition.Y - (markerHeight / 2)), (int)markerWidth, (int)markerHeight);
				canvas.DrawString(text, font, brush, labelBounds, textFormat);
			}
		}

		/// <summary>
		/// Maps the vertical part of the placement: Bottom goes to Far, Middle to Center, Top to
		/// Near, and any other value to Center.
		/// </summary>
		private static StringLineAlignmentEx GetAlignmentY(Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement placement)
		{
			switch (placement)
			{
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.BottomCenter:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.BottomLeft:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.BottomRight:
					return StringLineAlignmentEx.Far;

				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.MiddleCenter:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.MiddleLeft:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.MiddleRight:
					return StringLineAlignmentEx.Center;

				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.TopCenter:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.TopLeft:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.TopRight:
					return StringLineAlignmentEx.Near;

				default:
					return StringLineAlignmentEx.Center;
			}
		}

		/// <summary>
		/// Maps the horizontal part of the placement: Left goes to Near, Center to Center, Right to
		/// Far, and any other value to Center.
		/// </summary>
		private static StringAlignmentEx GetAlignmentX(Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement placement)
		{
			switch (placement)
			{
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.TopLeft:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.BottomLeft:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.MiddleLeft:
					return StringAlignmentEx.Near;

				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.BottomCenter:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.MiddleCenter:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.TopCenter:
					return StringAlignmentEx.Center;

				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.TopRight:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.BottomRight:
				case Extensibility.Rendering.Components.Map.MapPolygonLabelPlacement.MiddleRight:
					return StringAlignmentEx.Far;

				default:
					return StringAlignmentEx.Center;
			}
		}

		/// <summary>
		/// Shapes that are neither a polygon nor a multi-polygon are silently not drawn.
		/// </summary>
		private void DrawPolygon(IDrawingCanvas canvas, IPointTransform transform, PenEx pen, BrushEx brush)
		{
			var shape = _polygon.Shape;
			if (shape is GeoPolygon polygon)
			{
				DrawPolygon(polygon, canvas, transform, pen, brush);
			}
			else if (shape is GeoMultiPolygon multiPolygon)
			{
				DrawMultiPolygon(multiPolygon, canvas, transform, pen, brush);
			}
		}

		private static void DrawPolygon(GeoPolygon polygon, IDrawingCanvas canvas, IPointTransform transform, PenEx pen, BrushEx brush)
		{
			var path = new PathEx();
			// Each ring is added as a closed figure in one path, so the exterior and interior
			// rings are stroked and filled together in a single call.
			foreach (var ring in polygon.Rings)
			{
				path.AddLines(GetPoints(transform, ring.Points).ToArray());
				path.CloseAllFigures();
			}

			canvas.DrawAndFillPath(pen, brush, path);
		}

		private static void DrawMultiPolygon(GeoMultiPolygon multiPolygon, IDrawingCanvas canvas, IPointTransform transform, PenEx pen, BrushEx brush)
		{
			// Each member polygon is drawn with its own path, reusing the same pen and brush.
			foreach (var polygon in multiPolygon.Polygons)
			{
				DrawPolygon(polygon, canvas, transform, pen, brush);
			}
		}

		private static IEnumerable<PointF> GetPoints(IPointTransform transform, IEnumerable<GeoPoint> points)
		{
			// The geo coordinates are narrowed to float before transforming, and the result is
			// produced lazily by the transform.
			return transform.Transform(points.Select(p => new PointF((float)p.X, (float)p.Y)));
		}
	}
}
