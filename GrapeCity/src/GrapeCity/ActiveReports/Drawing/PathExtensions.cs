/*
 * Lets code that holds System.Drawing PointF values call PathEx, whose methods take
 * System.Numerics Vector2, by converting each point component by component and then forwarding the
 * call. ToVector/ToPoint and ToVectors/ToPoints convert single points and whole arrays in both
 * directions.
 */
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing
{
	public static class PathExtensions
	{
		public static bool IsVisible(this PathEx path, PointF pt) => path.IsVisible(new Vector2(pt.X, pt.Y));

		public static void AddLines(this PathEx path, PointF[] linePoints) => path.AddLines(ToVectors(linePoints));

		public static void AddCurve(this PathEx path, PointF[] points, float tension) =>
			path.AddCurve(ToVectors(points), tension);

		public static PointF ToPoint(this Vector2 pt) => new PointF(pt.X, pt.Y);

		public static Vector2 ToVector(this PointF pt) => new Vector2(pt.X, pt.Y);

		/// <summary>
		/// Allocates a new array of the same length and copies X and Y element by element, so the
		/// caller's array is left as it was; an empty array gives an empty array, and a null array
		/// throws when Length is read.
		/// </summary>
		public static Vector2[] ToVectors(this PointF[] pts)
		{
			var vectors = new Vector2[pts.Length];
			for (var i = 0; i < vectors.Length; i++)
			{
				var pt = pts[i];
				vectors[i] = new Vector2(pt.X, pt.Y);
			}
			return vectors;
		}

		public static PointF[] ToPoints(this Vector2[] pts)
		{
			var points = new PointF[pts.Length];
			for (var i = 0; i < points.Length; i++)
			{
				var pt = pts[i];
				points[i] = new PointF(pt.X, pt.Y);
			}
			return points;
		}

		public static void AddBeziers(this PathEx path, PointF[] points) => path.AddBeziers(points.ToVectors());

		public static void AddPolygon(this PathEx path, PointF[] pointData) => path.AddPolygon(pointData.ToVectors());

		public static void AddLineTo(this PathEx path, PointF point) => path.AddLineTo(new Vector2(point.X, point.Y));

		public static void AddLine(this PathEx path, PointF point1, PointF point2) =>
			path.AddLine(new Vector2(point1.X, point1.Y), new Vector2(point2.X, point2.Y));
	}
}
