/*
 * Draws one map marker and, separately, its text label onto a map render device. Render draws an
 * optional offset shadow first and then the marker itself inside an interactive-area scope. Both
 * go through the same style dispatch: Image markers draw a bitmap centered on the location, None
 * draws nothing, and every other style fills a path from MarkerGeometry.CreateMarker. DrawLabel
 * recomputes the same marker bounds, grows them by the measured text size and aligns the text
 * inside according to the label placement. Sizes and the shadow offset are converted to twips
 * before use.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class MarkerRenderer
	{

		/// <summary>
		/// Returns silently for a null marker. The shadow is drawn before the marker so the marker
		/// paints over it, and only when the offset is non-zero. The same offset is added to X and
		/// Y, so the shadow shifts diagonally.
		/// </summary>
		public static void Render(this IMapMarker marker, IMapRenderDevice device, PointF location, double transparency, double shadowIntensity)
		{
			if (marker == null)
				return;
			var shadowOffset = marker.Style.ShadowOffset.ToTwips();
			if (Math.Abs(shadowOffset) > float.Epsilon)
				DrawShadow(device, marker, new PointF(location.X + shadowOffset, location.Y + shadowOffset), transparency, shadowIntensity);
			// Only the marker, not its shadow, is drawn inside the tracked interactive area; the
			// second argument is whether the marker's resolved action is empty.
			using (device.TrackInteractiveArea(marker, Map.ResolveElementAction(marker).IsActionEmpty()))
				DrawMarker(device, marker, location, transparency);
		}

		/// <summary>
		/// None is excluded before CreateMarker is called, so the null path that CreateMarker
		/// returns for None is never dereferenced here.
		/// </summary>
		private static void DrawMarker(IMapRenderDevice device, IMapMarker marker, PointF location, double transparency)
		{
			var size = marker.Size.ToTwips();
			if (marker.MarkerStyle == MapMarkerStyle.Image)
			{
				var image = marker.MarkerImage.CreateMarkerImage(device.Canvas, size, transparency);
				DrawImageCentered(device, image, location, size);
			}
			else if (marker.MarkerStyle != MapMarkerStyle.None)
			{
				var path = device.Canvas.CreateMarker(marker.MarkerStyle, location, size);

				// Pen and brush come from the marker's style, and the brush is built over the
				// path's bounding box; both are disposed after the single draw call.
				using (var pen = device.Canvas.CreateBorderPen(marker.Style, transparency))
				using (var brush = RenderHelpers2.CreateBrush(device.Canvas, marker.Style, path.GetBounds(), transparency))
					device.Canvas.DrawAndFillPath(pen, brush, path);
			}
		}

		private static void DrawShadow(IMapRenderDevice device, IMapMarker marker, PointF location, double transparency, double shadowIntensity)
		{
			// shadowIntensity is read as a percentage of full alpha: 50 gives 127.5, which the
			// byte cast truncates to 127. The color is always black.
			var shadowColor = Color.FromArgb((byte)((shadowIntensity * 255) / 100d), 0, 0, 0);
			var size = marker.Size.ToTwips();
			if (marker.MarkerStyle == MapMarkerStyle.Image)
			{
				var image = marker.MarkerImage.CreateMarkerImageShadow(device.Canvas, size, transparency, shadowColor);
				DrawImageCentered(device, image, location, size);
			}
			else if (marker.MarkerStyle != MapMarkerStyle.None)
			{
				var path = device.Canvas.CreateMarker(marker.MarkerStyle, location, size);

				// A null pen means the shadow is only filled, with no outline.
				using (var brush = DrawingCanvasExtension.CreateBrush(device.Canvas, shadowColor, transparency))
					device.Canvas.DrawAndFillPath(null, brush, path);
			}
		}

		/// <summary>
		/// Draws the image at its own Size with its center on location; e.g. a 200x100 image at
		/// (1000,1000) covers (900,950) to (1100,1050). A null image draws nothing.
		/// </summary>
		private static void DrawImageCentered(IMapRenderDevice device, GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageInfo, PointF location, float size)
		{
			if (imageInfo == null)
				return;
			using (var image = device.Canvas.CreateImage(imageInfo))
			{
				var imageSize = image.Size;
				var left = location.X - (imageSize.Width / 2);
				var top = location.Y - (imageSize.Height / 2);
				device.Canvas.DrawImage(image, left, top, imageSize.Width, imageSize.Height, 100f);
			}
		}

		public static void DrawLabel(this IMapMarker marker, IMapRenderDevice device, PointF location, double transparency)
		{
			if (marker == null)
				return;
			var label = marker.Label;
			if (string.IsNullOrEmpty(label))
				return;
			var canvas = device.Canvas;
			var textMetrics = device.TextMetricsProvider;
			var size = marker.Size.ToTwips();
			// bounds reproduces the area the marker covers: the image rectangle, a zero-size
			// rectangle at location for None or a missing image, or the shape path's bounds.
			RectangleF bounds;
			switch (marker.MarkerStyle)
			{
				case MapMarkerStyle.Image:
					{
						var imageInfo = marker.MarkerImage.CreateMarkerImage(canvas, size, transparency);
						if (imageInfo == null)
						{
							bounds = new RectangleF(location.X, location.Y, 0, 0);
							break;
						}
						using (var image = canvas.CreateImage(imageInfo))
						{
							var imageSize = image.Size;
							var left = location.X - (imageSize.Width / 2);
							var top = location.Y - (imageSize.Height / 2);
							bounds = new RectangleF(left, top, imageSize.Width, imageSize.Height);
						}

						break;
					}
				case MapMarkerStyle.None:
					bounds = new RectangleF(location.X, location.Y, 0, 0);
					break;
				default:
					bounds = canvas.CreateMarker(marker.MarkerStyle, location, size).GetBounds();
					break;
			}
			var font = StyleTextExtensions.CreateFontInfo(marker.Style);
			using (var brush = DrawingCanvasExtension.CreateBrush(canvas, marker.Style.Color.ToColor(), transparency))
			{
				var format = new GrapeCity.ActiveReports.Drawing.StringFormatEx() { Alignment = GetAlignment(marker.LabelPlacement), LineAlignment = GetLineAlignment(marker.LabelPlacement) };
				var textSize = StyleTextExtensions.MeasureString(marker.Style, textMetrics, label);
				// Inflate grows every side by the text size, so the text fits exactly in the band
				// beside the marker that the alignment picks. E.g. marker bounds (0,0,100,100) and
				// text 300x50 give (-300,-50,700,200); with Left placement (Near), the text spans
				// X -300 to 0 and ends at the marker's left edge.
				bounds.Inflate(textSize.Width, textSize.Height);
				canvas.DrawString(label, font, brush, bounds, format);
			}
		}

		/// <summary>
		/// Left maps to Near and Right to Far, so the label sits beside the marker on that side;
		/// every other placement centers horizontally.
		/// </summary>
		private static GrapeCity.ActiveReports.Drawing.StringAlignmentEx GetAlignment(MapMarkerLabelPlacement placement)
		{
			switch (placement)
			{
				case MapMarkerLabelPlacement.Left:
					return GrapeCity.ActiveReports.Drawing.StringAlignmentEx.Near;
				case MapMarkerLabelPlacement.Right:
					return GrapeCity.ActiveReports.Drawing.StringAlignmentEx.Far;
				default:
					return GrapeCity.ActiveReports.Drawing.StringAlignmentEx.Center;
			}
		}

		/// <summary>
		/// Top maps to Near and Bottom to Far vertically. Left, Right and any other placement
		/// center vertically, so a side label lines up with the marker's middle.
		/// </summary>
		private static GrapeCity.ActiveReports.Drawing.StringLineAlignmentEx GetLineAlignment(MapMarkerLabelPlacement placement)
		{
			switch (placement)
			{
				case MapMarkerLabelPlacement.Bottom:
					return GrapeCity.ActiveReports.Drawing.StringLineAlignmentEx.Far;
				case MapMarkerLabelPlacement.Center:
					return GrapeCity.ActiveReports.Drawing.StringLineAlignmentEx.Center;
				case MapMarkerLabelPlacement.Top:
					return GrapeCity.ActiveReports.Drawing.StringLineAlignmentEx.Near;
				default:
					return GrapeCity.ActiveReports.Drawing.StringLineAlignmentEx.Center;
			}
		}
	}
}
