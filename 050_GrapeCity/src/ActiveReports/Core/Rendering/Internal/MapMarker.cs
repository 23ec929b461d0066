/*
 * Draws map point markers: each marker is either a geometric path built around its position or an
 * image centred on it, optionally preceded by an offset shadow, and its label is laid out relative
 * to the marker's bounds. MarkerRenderer does the drawing and calls MarkerShapes for outline paths
 * and image lookups, so marker and label bounds come from the same geometry. Marker size and
 * shadow offset are converted with ToTwips before any geometry is built.
 */
using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extension methods that render map markers.
	/// </summary>
	internal static class MarkerRenderer
	{
		#region Public Static Methods

		/// <summary>
		/// Renders the marker and its shadow.
		/// </summary>
		/// <param name="marker">Marker definition.</param>
		/// <param name="device">Render device.</param>
		/// <param name="position">Marker position.</param>
		/// <param name="transparency">Marker transparency/alpha.</param>
		/// <param name="shadowIntensity">Shadow transparency/alpha.</param>
		public static void Render(this IMapMarker marker, IMapRenderDevice device, PointF position, double transparency, double shadowIntensity)
		{
			if (marker == null)
			{
				return;
			}

			// The shadow is drawn first and shifted by the same amount on both axes, so the marker
			// painted afterwards covers it; an offset of 0 draws no shadow. For example, an offset
			// of 60 twips at (1000, 1000) puts the shadow at (1060, 1060).
			var shadowOffset = marker.Style.ShadowOffset.ToTwips();
			if (Math.Abs(shadowOffset) > float.Epsilon)
			{
				Render(device, marker, new PointF(position.X + shadowOffset, position.Y + shadowOffset), transparency, shadowIntensity);
			}

			// Only the marker itself, not its shadow, is drawn inside the interactive-area scope;
			// the second argument tells the device whether the marker's resolved action is empty.
			using (device.TrackInteractiveArea(marker, Map.ResolveElementAction(marker).IsActionEmpty()))
			{
				Render(device, marker, position, transparency);
			}
		}

		/// <summary>
		/// Draws the visible marker. Image markers are centred images and return early, None draws
		/// nothing, and every other style fills and outlines the path from CreateMarker using the
		/// marker's style and transparency.
		/// </summary>
		private static void Render(IMapRenderDevice device, IMapMarker marker, PointF position, double transparency)
		{
			var size = marker.Size.ToTwips();

			if (marker.MarkerStyle == MapMarkerStyle.Image)
			{
				var image = marker.MarkerImage.CreateMarkerImage(device.Canvas, size, transparency);

				DrawImage(device, image, position, size);
				return;
			}

			if (marker.MarkerStyle != MapMarkerStyle.None)
			{
				var path = device.Canvas.CreateMarker(marker.MarkerStyle, position, size);

				using (var pen = device.Canvas.CreateBorderPen(marker.Style, transparency))
				using (var brush = GraphicalUtils.CreateBrush(device.Canvas, marker.Style, path.GetBounds(), transparency))
				{
					device.Canvas.DrawAndFillPath(pen, brush, path);
				}
			}
		}

		/// <summary>
		/// Draws the shadow using the same shapes, filled with black whose alpha comes from
		/// shadowIntensity read as a percentage, with no outline pen.
		/// </summary>
		private static void Render(IMapRenderDevice device, IMapMarker marker, PointF position, double transparency, double shadowIntensity)
		{
			// Example: a shadowIntensity of 50 gives 50 * 255 / 100 = 127.5, which the byte cast
			// turns into 127.
			var shadowColor = Color.FromArgb((byte)((shadowIntensity * 255) / 100d), 0, 0, 0);
			var size = marker.Size.ToTwips();

			if (marker.MarkerStyle == MapMarkerStyle.Image)
			{
				var markerImageShadow = marker.MarkerImage.CreateMarkerImageShadow(device.Canvas, size, transparency, shadowColor);
				DrawImage(device, markerImageShadow, position, size);
				return;
			}

			if (marker.MarkerStyle != MapMarkerStyle.None)
			{
				var path = device.Canvas.CreateMarker(marker.MarkerStyle, position, size);

				using (var brush = device.Canvas.CreateBrush(shadowColor, transparency))
				{
					device.Canvas.DrawAndFillPath(null, brush, path);
				}
			}
		}

		/// <summary>
		/// Centres the image on position using the image's own size from CreateImage, and draws
		/// nothing for a null image. For a 32x32 image at (100, 100), the top-left corner is (84,
		/// 84).
		/// </summary>
		private static void DrawImage(IMapRenderDevice device, ImageInfo image, PointF position, float size)
		{
			if (image == null)
			{
				return;
			}

			using (var img = device.Canvas.CreateImage(image))
			{
				var imageSize = img.Size;
				var x = position.X - (imageSize.Width / 2);
				var y = position.Y - (imageSize.Height / 2);

				device.Canvas.DrawImage(img, x, y, imageSize.Width, imageSize.Height, 100);
			}
		}

		/// <summary>
		/// Draws the marker's label beside the marker. It first finds the marker's bounds the same
		/// way the marker is drawn, then grows them by the text size and lets the alignment from
		/// LabelPlacement push the text to one side. A null marker or an empty label draws nothing.
		/// </summary>
		public static void DrawLabel(this IMapMarker marker, IMapRenderDevice device, PointF position, double transparency)
		{
			if (marker == null)
			{
				return;
			}

			var text = marker.Label;

			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			var canvas = device.Canvas;
			var textMetricsProvider = device.TextMetricsProvider;
			var size = marker.Size.ToTwips();

			RectangleF bounds;

			// Image bounds repeat the centring in DrawImage. A missing image or the None style
			// collapses to a zero-size rectangle at position, so the label is placed around the
			// point itself.
			if (marker.MarkerStyle == MapMarkerStyle.Image)
			{
				var image = marker.MarkerImage.CreateMarkerImage(canvas, size, transparency);

				if (image == null)
				{
					bounds = new RectangleF(position.X, position.Y, 0, 0);
				}
				else
				{
					using (var img = canvas.CreateImage(image))
					{
						var imageSize = img.Size;
						var x = position.X - (imageSize.Width / 2);
						var y = position.Y - (imageSize.Height / 2);

						bounds = new RectangleF(x, y, imageSize.Width, imageSize.Height);
					}
				}
			}
			else if (marker.MarkerStyle == MapMarkerStyle.None)
			{
				bounds = new RectangleF(position.X, position.Y, 0, 0);
			}
			else
			{
				bounds = canvas.CreateMarker(marker.MarkerStyle, position, size).GetBounds();
			}

			var fontInfo = marker.Style.CreateFontInfo();

			using (var brush = canvas.CreateBrush(marker.Style.Color.ToColor(), transparency))
			{
				var sf = new StringFormatEx
				{
					Alignment = marker.LabelPlacement.Horizontal(),
					LineAlignment = marker.LabelPlacement.Vertical(),
				};

				var textSize = marker.Style.MeasureString(textMetricsProvider, text);

				// Inflate adds the text width on both the left and the right, and the text height
				// on the top and the bottom. Example: marker bounds (0, 0, 100, 100) and text
				// 40x20 give (-40, -20, 180, 140). Left placement then uses Near alignment and
				// puts the text in x -40..0, just left of the marker. Top placement puts it in y
				// -20..0, just above it.
				bounds.Inflate(textSize.Width, textSize.Height);
				canvas.DrawString(text, fontInfo, brush, bounds, sf);
			}
		}

		/// <summary>
		/// Left maps to Near and Right to Far; every other placement, including Top and Bottom,
		/// centres the text horizontally.
		/// </summary>
		private static StringAlignmentEx Horizontal(this MapMarkerLabelPlacement labelPlacement)
		{
			switch (labelPlacement)
			{
				default:
					return StringAlignmentEx.Center;
				case MapMarkerLabelPlacement.Left:
					return StringAlignmentEx.Near;
				case MapMarkerLabelPlacement.Right:
					return StringAlignmentEx.Far;
			}
		}

		/// <summary>
		/// Top maps to Near and Bottom to Far; all others, including Left and Right, centre the
		/// text vertically.
		/// </summary>
		private static StringLineAlignmentEx Vertical(this MapMarkerLabelPlacement labelPlacement)
		{
			switch (labelPlacement)
			{
				default:
					return StringLineAlignmentEx.Center;
				case MapMarkerLabelPlacement.Bottom:
					return StringLineAlignmentEx.Far;
				case MapMarkerLabelPlacement.Center:
					return StringLineAlignmentEx.Center;
				case MapMarkerLabelPlacement.Top:
					return StringLineAlignmentEx.Near;
			}
		}

		#endregion
	}

	/// <summary>
	/// Creates the shapes and images of map markers.
	/// </summary>
	internal static class MarkerShapes
	{
		/// <summary>
		/// These are angles in radians used by the star and the pentagon, whose outer points lie 72
		/// degrees apart around the centre.
		/// </summary>
		const double Ang36 = 0.6283185307179586d; // 36 * PI / 180
		const double Ang72 = 1.2566370614359172d; // 72 * PI / 180

		#region Public Static Methods

		/// <summary>
		/// Creates the path for the marker.
		/// </summary>
		/// <param name="canvas">Drawing canvas.</param>
		/// <param name="markerStyle">Marker style.</param>
		/// <param name="point">Marker position.</param>
		/// <param name="size">Marker size.</param>
		public static PathEx CreateMarker(this IDrawingCanvas canvas, MapMarkerStyle markerStyle, PointF point, float size)
		{
			// Each call returns a new path centred on point and fitting a size-by-size square,
			// except PushPin, whose tip sits on point. None returns null, so callers check the
			// style first, and an unlisted style throws NotSupportedException.
			PathEx CreatePathEx() => new PathEx();

			switch (markerStyle)
			{
				case MapMarkerStyle.Rectangle: return CreateRectangle(CreatePathEx(), point, size);
				case MapMarkerStyle.Circle: return CreateCircle(CreatePathEx(), point, size);
				case MapMarkerStyle.Diamond: return CreateDiamond(CreatePathEx(), point, size);
				case MapMarkerStyle.Pentagon: return CreatePentagon(CreatePathEx(), point, size);
				case MapMarkerStyle.PushPin: return CreatePushPin(canvas, CreatePathEx(), point, size);
				case MapMarkerStyle.Star: return CreateStar(CreatePathEx(), point, size);
				case MapMarkerStyle.Trapezoid: return CreateTrapezoid(CreatePathEx(), point, size);
				case MapMarkerStyle.Triangle: return CreateTriangle(CreatePathEx(), point, size);
				case MapMarkerStyle.Wedge: return CreateWedge(CreatePathEx(), point, size);
				case MapMarkerStyle.None: return null;
				default: throw new NotSupportedException(nameof(markerStyle));
			}
		}

		private static PathEx CreateRectangle(PathEx path, PointF point, float size)
		{
			// Size 100 at (500, 500) gives the square (450, 450, 100, 100).
			var rect = new RectangleF(point.X - (size / 2), point.Y - (size / 2), size, size);

			path.AddRectangle(rect);
			return path;
		}

		private static PathEx CreateCircle(PathEx path, PointF point, float size)
		{
			path.AddEllipse(point.X - (size / 2), point.Y - (size / 2), size, size);
			return path;
		}

		private static PathEx CreateTriangle(PathEx path, PointF point, float size)
		{
			// The apex is at top centre and the base runs along the bottom edge; screen Y grows
			// downward, so subtracting size/2 moves a point up.
			path.AddLines(new Vector2[]
			{
				new Vector2(point.X - (size / 2), point.Y + (size / 2)),
				new Vector2(point.X, point.Y - (size / 2)),
				new Vector2(point.X + (size / 2), point.Y + (size / 2)),
			});

			path.CloseAllFigures();
			return path;
		}

		private static PathEx CreateDiamond(PathEx path, PointF point, float size)
		{
			path.AddLines(new Vector2[]
			{
				new Vector2(point.X - (size / 2), point.Y),
				new Vector2(point.X, point.Y - (size / 2)),
				new Vector2(point.X + (size / 2), point.Y),
				new Vector2(point.X, point.Y + (size / 2)),
			});

			path.CloseAllFigures();
			return path;
		}

		private static PathEx CreateTrapezoid(PathEx path, PointF point, float size)
		{
			// The bottom edge spans the full size and the top edge only half of it, centred.
			path.AddLines(new Vector2[]
			{
				new Vector2(point.X - (size / 2), point.Y + (size / 2)),
				new Vector2(point.X - (size / 4), point.Y - (size / 2)),
				new Vector2(point.X + (size / 4), point.Y - (size / 2)),
				new Vector2(point.X + (size / 2), point.Y + (size / 2)),
			});

			path.CloseAllFigures();
			return path;
		}

		private static PathEx CreateStar(PathEx path, PointF point, float size)
		{
			float R = size / 2; // Outer radius = half of your chosen baseline square's size
			float r = size / 4; // Inner radius - somewhat arbitrarily chosen 
			var P = new Vector2(point.X, point.Y); // Calculate from this point
			var SAng36 = (float)Math.Sin(Ang36);
			var SAng72 = (float)Math.Sin(Ang72);
			var CAng36 = (float)Math.Cos(Ang36);
			var CAng72 = (float)Math.Cos(Ang72);
			// Vector2 is a struct, so each array slot is an independent copy of the centre that is
			// then offset in place.
			var points = new[] { P, P, P, P, P, P, P, P, P, P };

			// Even indices are outer tips at radius R and odd indices are inner corners at radius
			// r. The points start at the top and run clockwise down the right side.
			points[0].Y -= R;      //              +
			points[1].X += r * SAng36; points[1].Y -= r * CAng36; // inner point
			points[2].X += R * SAng72; points[2].Y -= R * CAng72; //          +   +
			points[3].X += r * SAng72; points[3].Y += r * CAng72; // inner point
			points[4].X += R * SAng36; points[4].Y += R * CAng36; //            +
			points[5].Y += r;                                     // inner point
			// Indices 6 to 9 mirror indices 4 down to 1 across the vertical line through the
			// centre, so X becomes 2 * P.X - X. With size 100 at (0, 0), point 2 is about (47.6,
			// -15.5) and point 8 is about (-47.6, -15.5).
			points[6].X += points[6].X - points[4].X;             //        +  +
			points[6].Y = points[4].Y;                            // inner point
			points[7].X += points[7].X - points[3].X;             //        +
			points[7].Y = points[3].Y;                            // inner point
			points[8].X += points[8].X - points[2].X;             //      +   +
			points[8].Y = points[2].Y;                            // inner point
			points[9].X += points[9].X - points[1].X;             //          +
			points[9].Y = points[1].Y;                            // inner point

			path.AddLines(points);
			path.CloseAllFigures();
			return path;
		}

		private static PathEx CreateWedge(PathEx path, PointF point, float size)
		{
			// A wedge is drawn with exactly the triangle's geometry.
			return CreateTriangle(path, point, size);
		}

		private static PathEx CreatePentagon(PathEx path, PointF point, float size)
		{
			float R = size / 2; // Radius = half of your chosen baseline square's size
			var P = new Vector2(point.X, point.Y); // Calculate from this point
			var SAng36 = (float)Math.Sin(Ang36);
			var SAng72 = (float)Math.Sin(Ang72);
			var CAng36 = (float)Math.Cos(Ang36);
			var CAng72 = (float)Math.Cos(Ang72);
			var points = new[] { P, P, P, P, P };

			// The vertices sit at radius R, 72 degrees apart starting from the top; points 3 and 4
			// mirror points 2 and 1 across the centre line.
			points[0].Y -= R;
			points[1].X += R * SAng72; points[1].Y -= R * CAng72;
			points[2].X += R * SAng36; points[2].Y += R * CAng36;
			points[3].X += points[3].X - points[2].X; points[3].Y = points[2].Y;
			points[4].X += points[4].X - points[1].X; points[4].Y = points[1].Y;

			path.AddLines(points);
			path.CloseAllFigures();
			return path;
		}

		private static PathEx CreatePushPin(IDrawingCanvas canvas, PathEx path, PointF point, float size)
		{
			float width = size;
			float height = size;
			var vectorX = new Vector2(point.X, point.Y);
			var points = new Vector2[11];

			// The tip sits on point, and the head is built upward from it in tiers reaching a full
			// size above the tip, with width up to size/4 on each side.
			points[0] = new Vector2(point.X, point.Y);
			points[1] = new Vector2(vectorX.X - width / 16, vectorX.Y - height / 2);
			points[2] = new Vector2(vectorX.X - width / 4, vectorX.Y - height / 2);
			points[3] = new Vector2(vectorX.X - width / 8, vectorX.Y - height / 8 * 5);
			points[4] = new Vector2(vectorX.X - width / 16, vectorX.Y - height / 8 * 7);
			points[5] = new Vector2(vectorX.X - width / 8, vectorX.Y - height);
			points[6] = new Vector2(vectorX.X + width / 8, vectorX.Y - height);
			points[7] = new Vector2(vectorX.X + width / 16, vectorX.Y - height / 8 * 7);
			points[8] = new Vector2(vectorX.X + width / 8, vectorX.Y - height / 8 * 5);
			points[9] = new Vector2(vectorX.X + width / 4, vectorX.Y - height / 2);
			points[10] = new Vector2(vectorX.X + width / 16, vectorX.Y - height / 2);

			// Rotates all points by -30 about the tip, so the pin leans while its tip stays on the
			// marker position.
			MatrixEx.TransformPoints(MatrixEx.RotateAt(Matrix3x2.Identity, -30, points[0], MatrixOrderEx.Prepend), points);

			// Four closed figures are added: the needle triangle 1-10-0 and three stacked
			// quadrilaterals forming the head, which share edges 3-8 and 4-7. Winding fill mode is
			// set before they are added.
			path.FillMode = FillModeEx.Winding;
			path.AddLines(new[] { points[1], points[10], points[0], points[1] });
			path.AddLines(new[] { points[2], points[3], points[8], points[9], points[2] });
			path.AddLines(new[] { points[3], points[4], points[7], points[8], points[3] });
			path.AddLines(new[] { points[4], points[5], points[6], points[7], points[4] });

			return path;
		}

		/// <summary>
		/// Returns the marker's Image unchanged. A null markerImage throws ArgumentNullException,
		/// while a null Image is passed back to callers, which then skip drawing or use zero-size
		/// bounds.
		/// </summary>
		public static ImageInfo CreateMarkerImage(this IMapMarkerImage markerImage, IDrawingCanvas canvas, float size, double transparency)
		{
			if (markerImage == null)
			{
				throw new ArgumentNullException(nameof(markerImage));
			}

			return markerImage.Image;
		}

		public static ImageInfo CreateMarkerImageShadow(this IMapMarkerImage markerImage, IDrawingCanvas canvas, float size, double transparency, Color shadowColor)
		{
			// Yields the same image as CreateMarkerImage, or null when there is none.
			var image = markerImage.CreateMarkerImage(canvas, size, transparency);

			if (image == null)
			{
				return null;
			}

			return image;
		}

		#endregion
	}
}
