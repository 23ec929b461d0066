/*
 * Adds a cached centroid to a line string treated as a closed ring.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoLinearRing.xml' path='doc/type[@name="GeoLinearRing"]/*'/>
	public sealed class GeoLinearRing : GeoLineString
	{
		private PointF? _center;

		/// <include file='Doc/GeoLinearRing.xml' path='doc/member[@name="GeoLinearRing.#ctor(IEnumerable{GeoPoint})"]/*'/>
		public GeoLinearRing(IEnumerable<GeoPoint> points)
			: base(points)
		{
		}

		/// <include file='Doc/GeoLinearRing.xml' path='doc/member[@name="GeoLinearRing.Center"]/*'/>
		public override PointF Center => _center ?? (_center = PolygonCentroid(Points as IList<GeoPoint> ?? Points.ToList())).Value;

		private PointF PolygonCentroid(IList<GeoPoint> points)
		{
			if (points == null) throw new ArgumentNullException(nameof(points));

			//http://stackoverflow.com/questions/2792443/finding-the-centroid-of-a-polygon?rq=1
			// Currently we pass only outer ring of each polygon.
			double signedArea = 0;
			double x = 0;
			double y = 0;
			int count = points.Count;
			// With under two points there is no area, so the bounds center is used: the single
			// point itself, or the center of an empty rectangle when there are none.
			if (count <= 1)
			{
				var bounds = GetPointsBounds(points);
				return new PointF((float)(bounds.X + bounds.Width / 2), (float)(bounds.Y + bounds.Height / 2));
			}

			for (var i = 0; i < count; i++)
			{
				// Wrapping back to index 0 closes the ring, so a repeated first point is not
				// required.
				var j = (i + 1) % count;
				var d = points[i].X * points[j].Y - points[j].X * points[i].Y;
				signedArea += d;
				x += (points[i].X + points[j].X) * d;
				y += (points[i].Y + points[j].Y) * d;
			}

			if (signedArea == 0)
			{
				// special case when all points are on one line
				return new PointF((float)points[0].X, (float)points[0].Y);
			}

			// The sum is twice the signed area, so this divides by six times the area; for the
			// square (0,0),(2,0),(2,2),(0,2) the sums are 8, 24 and 24, giving (1,1).
			double scale = 1 / (signedArea * 3);
			x *= scale;
			y *= scale;

			return new PointF((float)x, (float)y);
		}
	}
}
