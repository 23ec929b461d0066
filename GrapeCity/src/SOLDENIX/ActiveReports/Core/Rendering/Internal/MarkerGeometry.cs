/*
 * Builds the vector outline of a map marker for a given style, centered on a point and scaled by a
 * size, and exposes the stored image for image markers. CreateMarker is the single dispatch point:
 * it allocates a fresh PathEx, hands it to one private builder per shape, and that builder adds
 * closed figures and returns the same path. Most shapes fit inside a size-by-size square around
 * the center; the push pin instead hangs its head from a tip at the center and is tilted. The
 * Image style is not handled here, so callers route it to the image helpers before calling
 * CreateMarker.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class MarkerGeometry
	{
		/// <summary>
		/// Angles in radians for 36 and 72 degrees, the steps between a star's alternating points
		/// and between a pentagon's vertices.
		/// </summary>
		private const double Ang36 = 36 * Math.PI / 180;
		private const double Ang72 = 2 * Ang36;

		/// <summary>
		/// Returns null for None, so callers must skip drawing. Any style without a case, Image
		/// included, throws NotSupportedException. The canvas is only forwarded to the push-pin
		/// builder.
		/// </summary>
		public static PathEx CreateMarker(this IDrawingCanvas canvas, MapMarkerStyle markerStyle, PointF center, float size)
		{
			// Each call of this factory yields a new empty path, so every marker gets its own path
			// object.
			var createPath = new Func<PathEx>(() => new PathEx());
			switch (markerStyle)
			{
				case MapMarkerStyle.Rectangle:
					return CreateRectangle(createPath(), center, size);
				case MapMarkerStyle.Circle:
					return CreateCircle(createPath(), center, size);
				case MapMarkerStyle.Diamond:
					return CreateDiamond(createPath(), center, size);
				case MapMarkerStyle.Pentagon:
					return CreatePentagon(createPath(), center, size);
				case MapMarkerStyle.PushPin:
					return CreatePushPin(canvas, createPath(), center, size);
				case MapMarkerStyle.Star:
					return CreateStar(createPath(), center, size);
				case MapMarkerStyle.Trapezoid:
					return CreateTrapezoid(createPath(), center, size);
				case MapMarkerStyle.Triangle:
					return CreateTriangle(createPath(), center, size);
				case MapMarkerStyle.Wedge:
					return CreateWedge(createPath(), center, size);
				case MapMarkerStyle.None:
					return null;
				default:
					throw new NotSupportedException(nameof(markerStyle));
			}
		}

		/// <summary>
		/// Axis-aligned square of side size centered on center; e.g. center (100,100) and size 40
		/// give the rectangle from (80,80) to (120,120).
		/// </summary>
		private static PathEx CreateRectangle(PathEx path, PointF center, float size)
		{
			var rect = new RectangleF(center.X - (size / 2), center.Y - (size / 2), size, size);
			path.AddRectangle(rect);
			return path;
		}

		/// <summary>
		/// Circle inscribed in the same square that the rectangle marker uses.
		/// </summary>
		private static PathEx CreateCircle(PathEx path, PointF center, float size)
		{
			path.AddEllipse(center.X - (size / 2), center.Y - (size / 2), size, size);
			return path;
		}

		/// <summary>
		/// Isosceles triangle filling the marker square, with its base along the larger-Y edge and
		/// its apex at the middle of the smaller-Y edge. CloseAllFigures joins the last vertex back
		/// to the first.
		/// </summary>
		private static PathEx CreateTriangle(PathEx path, PointF center, float size)
		{
			path.AddLines(
				new Vector2(center.X - (size / 2), center.Y + (size / 2)),
				new Vector2(center.X, center.Y - (size / 2)),
				new Vector2(center.X + (size / 2), center.Y + (size / 2)));
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Vertices sit at the midpoints of the marker square's four edges, giving a square turned
		/// 45 degrees.
		/// </summary>
		private static PathEx CreateDiamond(PathEx path, PointF center, float size)
		{
			path.AddLines(
				new Vector2(center.X - (size / 2), center.Y),
				new Vector2(center.X, center.Y - (size / 2)),
				new Vector2(center.X + (size / 2), center.Y),
				new Vector2(center.X, center.Y + (size / 2)));
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Full-width edge at the larger Y, and a half-width edge at the smaller Y running from
		/// center.X - size/4 to center.X + size/4.
		/// </summary>
		private static PathEx CreateTrapezoid(PathEx path, PointF center, float size)
		{
			path.AddLines(
				new Vector2(center.X - (size / 2), center.Y + (size / 2)),
				new Vector2(center.X - (size / 4), center.Y - (size / 2)),
				new Vector2(center.X + (size / 4), center.Y - (size / 2)),
				new Vector2(center.X + (size / 2), center.Y + (size / 2)));
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Ten-point star that alternates between outer radius size/2 and inner radius size/4.
		/// pts[0] to pts[5] run at 0, 36, 72, 108, 144 and 180 degrees from the smaller-Y tip on
		/// the right-hand side, and pts[6] to pts[9] are their mirror images.
		/// </summary>
		private static PathEx CreateStar(PathEx path, PointF center, float size)
		{
			var outerRadius = size / 2;
			var innerRadius = size / 4;
			var origin = new Vector2(center.X, center.Y);
			var sin36 = (float)Math.Sin(Ang36);
			var sin72 = (float)Math.Sin(Ang72);
			var cos36 = (float)Math.Cos(Ang36);
			var cos72 = (float)Math.Cos(Ang72);
			// All ten vertices start at the center and are then shifted; Vector2 is a struct, so
			// the pts[i].X += edits change the array elements in place.
			var pts = new[] { origin, origin, origin, origin, origin, origin, origin, origin, origin, origin };

			// With size 20 at (0,0): pts[0] = (0,-10), pts[1] ≈ (2.94,-4.05), pts[2] ≈
			// (9.51,-3.09), pts[3] ≈ (4.76,1.55), pts[4] ≈ (5.88,8.09), pts[5] = (0,5).
			pts[0].Y -= outerRadius;
			pts[1].X += innerRadius * sin36;
			pts[1].Y -= innerRadius * cos36;
			pts[2].X += outerRadius * sin72;
			pts[2].Y -= outerRadius * cos72;
			pts[3].X += innerRadius * sin72;
			pts[3].Y += innerRadius * cos72;
			pts[4].X += outerRadius * sin36;
			pts[4].Y += outerRadius * cos36;
			pts[5].Y += innerRadius;
			// mirror operation
			pts[6].X += pts[6].X - pts[4].X;
			pts[6].Y = pts[4].Y;
			pts[7].X += pts[7].X - pts[3].X;
			pts[7].Y = pts[3].Y;
			pts[8].X += pts[8].X - pts[2].X;
			pts[8].Y = pts[2].Y;
			pts[9].X += pts[9].X - pts[1].X;
			pts[9].Y = pts[1].Y;

			path.AddLines(pts);
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Produces exactly the triangle geometry, so Wedge and Triangle markers look the same.
		/// </summary>
		private static PathEx CreateWedge(PathEx path, PointF center, float size)
		{
			// like triangle
			return CreateTriangle(path, center, size);
		}

		/// <summary>
		/// Regular pentagon of circumradius size/2 with one vertex at the smaller-Y tip. pts[1] and
		/// pts[2] sit at 72 and 144 degrees, and pts[3] and pts[4] mirror them across the vertical
		/// line through center. It is about 0.95*size wide and 0.9*size tall, so it fits inside the
		/// marker square.
		/// </summary>
		private static PathEx CreatePentagon(PathEx path, PointF center, float size)
		{
			var radius = size / 2;
			var origin = new Vector2(center.X, center.Y);
			var sin36 = (float)Math.Sin(Ang36);
			var sin72 = (float)Math.Sin(Ang72);
			var cos36 = (float)Math.Cos(Ang36);
			var cos72 = (float)Math.Cos(Ang72);
			var pts = new[] { origin, origin, origin, origin, origin };

			pts[0].Y -= radius;
			pts[1].X += radius * sin72;
			pts[1].Y -= radius * cos72;
			pts[2].X += radius * sin36;
			pts[2].Y += radius * cos36;
			pts[3].X += pts[3].X - pts[2].X;
			pts[3].Y = pts[2].Y;
			pts[4].X += pts[4].X - pts[1].X;
			pts[4].Y = pts[1].Y;

			path.AddLines(pts);
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Pin whose needle tip is at center and whose head extends size units toward smaller Y, so
		/// the marker's location is the point of the pin rather than its middle. The needle base is
		/// size/8 wide and the widest head part is size/2.
		/// </summary>
		private static PathEx CreatePushPin(IDrawingCanvas canvas, PathEx path, PointF center, float size)
		{
			float width = size;
			float height = size;
			var pts = new Vector2[11];
			pts[0] = new Vector2(center.X, center.Y);
			pts[1] = new Vector2(center.X - width / 16, center.Y - height / 2);
			pts[2] = new Vector2(center.X - width / 4, center.Y - height / 2);
			pts[3] = new Vector2(center.X - width / 8, center.Y - height / 8 * 5);
			pts[4] = new Vector2(center.X - width / 16, center.Y - height / 8 * 7);
			pts[5] = new Vector2(center.X - width / 8, center.Y - height);
			pts[6] = new Vector2(center.X + width / 8, center.Y - height);
			pts[7] = new Vector2(center.X + width / 16, center.Y - height / 8 * 7);
			pts[8] = new Vector2(center.X + width / 8, center.Y - height / 8 * 5);
			pts[9] = new Vector2(center.X + width / 4, center.Y - height / 2);
			pts[10] = new Vector2(center.X + width / 16, center.Y - height / 2);

			// Rotates all eleven points by -30 degrees about the tip pts[0], so the tip stays at
			// center while the whole pin tilts.
			var rotation = MatrixEx.RotateAt(Matrix3x2.Identity, -30, pts[0], MatrixOrderEx.Prepend);
			MatrixEx.TransformPoints(rotation, pts);

			// Four closed outlines follow: the needle triangle and three stacked quadrilaterals
			// forming the head. They share edges, and Winding fill keeps overlapping areas filled.
			path.FillMode = FillModeEx.Winding;
			path.AddLines(pts[1], pts[10], pts[0], pts[1]);
			path.AddLines(pts[2], pts[3], pts[8], pts[9], pts[2]);
			path.AddLines(pts[3], pts[4], pts[7], pts[8], pts[3]);
			path.AddLines(pts[4], pts[5], pts[6], pts[7], pts[4]);
			return path;
		}

		/// <summary>
		/// Throws when markerImage is null and otherwise returns its stored Image as is; callers
		/// still check the result for null.
		/// </summary>
		public static ImageInfo CreateMarkerImage(this IMapMarkerImage markerImage, IDrawingCanvas canvas, float size, double transparency)
		{
			if (markerImage == null)
				throw new ArgumentNullException(nameof(markerImage));
			return markerImage.Image;
		}

		/// <summary>
		/// Returns the same ImageInfo as CreateMarkerImage, or null when that is null. The caller
		/// draws it at the shadow's offset position.
		/// </summary>
		public static ImageInfo CreateMarkerImageShadow(this IMapMarkerImage markerImage, IDrawingCanvas canvas, float size, double transparency, Color shadowColor)
		{
			var image = markerImage.CreateMarkerImage(canvas, size, transparency);
			if (image == null)
				return null;
			return image;
		}
	}
}
