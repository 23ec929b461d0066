/*
 * Turns geographic coordinates into projected map coordinates: Create picks a transform for a
 * MapProjection, and each projection re-centres X (longitude), clamps both values, converts
 * degrees to radians, applies its formula and scales the radian result back by 180/pi. Results are
 * lazy Select sequences, so points are recomputed on every enumeration. Unrecognised projections
 * pass points through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class Projections
	{
		/// <summary>
		/// Outputs are multiplied by DegreesInRad so projected values stay on a degree-like scale.
		/// </summary>
		const double RadsInDegree = 1 * Math.PI / 180;
		const double DegreesInRad = 1 * 180 / Math.PI;
		/// <summary>
		/// Latitude matters only to Wagner3 and Bonne, which treat it as their standard parallel;
		/// the other projections ignore it.
		/// </summary>
		public static IPointTransform Create(MapProjection projection, float longitude, float latitude)
		{
			switch (projection)
			{
				case MapProjection.Mercator:
					return new MercatorProjection(longitude);
				case MapProjection.Robinson:
					return new RobinsonProjection(longitude);
				case MapProjection.Eckert1:
					return new EckertProjection(longitude);
				case MapProjection.Eckert3:
					return new EckertProjection3(longitude);
				case MapProjection.Fahey:
					return new FaheyProjection(longitude);
				case MapProjection.HammerAitoff:
					return new HammerProjection(longitude);
				case MapProjection.Wagner3:
					return new WagnerProjection(longitude, latitude);
				case MapProjection.Bonne:
					return new BonneProjection(longitude, latitude);
				default:
					return UntransformedCoordinateTransformation.Instance;
			}
		}

		/// <summary>
		/// Subclasses supply only DoTransform on already-corrected degree values and may override
		/// the correction steps.
		/// </summary>
		private abstract class BaseProjection : IPointTransform
		{
			private readonly float _longitude;

			protected BaseProjection(float longitude)
			{
				_longitude = longitude;
			}

			protected abstract PointF DoTransform(double x, double y);

			/// <summary>
			/// Deferred: nothing is computed until the caller enumerates, and every enumeration
			/// repeats the work.
			/// </summary>
			public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
			{
				return points.Select(TransformPoint);
			}

			private PointF TransformPoint(PointF p)
			{
				return DoTransform(CorrectedLongitude(p.X), CorrectedLatitude(p.Y));
			}

			protected static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
			{
				return value.CompareTo(min) < 0 ? min : (value.CompareTo(max) > 0 ? max : value);
			}

			protected virtual float CorrectedLongitude(float x)
			{
				// Points are re-centred, not wrapped: with a center of 30, longitude -170 becomes
				// -200 and clamps to -180.
				return Clamp((x - _longitude), -180, 180);
			}

			protected virtual float CorrectedLatitude(float y)
			{
				// Keeping latitude within plus or minus 89 keeps the formulas away from the poles,
				// where tangents and divisions degenerate.
				return Clamp(y, -89, 89);
			}
		}

		private class UntransformedCoordinateTransformation : IPointTransform
		{
			public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
			{
				return points;
			}

			public static readonly UntransformedCoordinateTransformation Instance = new UntransformedCoordinateTransformation();
		}

		private class EckertProjection : BaseProjection
		{
			public EckertProjection(float longitude) : base(longitude)
			{
			}

			protected override PointF DoTransform(double x, double y)
			{
				double xRad = x * RadsInDegree;
				double yRad = y * RadsInDegree;

				// k is about 0.921, so on the equator longitude 180 maps to roughly 165.8, and x
				// shrinks linearly toward the poles.
				double k = Math.Sqrt(8d / (3d * Math.PI));

				double rx = k * xRad * (1 - Math.Abs(yRad) / Math.PI);
				double ry = k * yRad;

				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}
		}

		private class EckertProjection3 : BaseProjection
		{
			public EckertProjection3(float longitude) : base(longitude)
			{
			}

			protected override PointF DoTransform(double x, double y)
			{
				double xRad = x * RadsInDegree;
				double yRad = y * RadsInDegree;
				// k is about 4.737, giving a scale near 0.844 on both axes at the equator; the
				// square root stays real because latitude is clamped below 90.
				double k = Math.Sqrt(Math.PI * (4d + Math.PI));
				double rx = 2d / k * xRad * (1d + Math.Sqrt(1 - (4 * yRad * yRad) / (Math.PI * Math.PI)));
				double ry = 4d / k * yRad;

				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}
		}

		private class FaheyProjection : BaseProjection
		{
			private static readonly double FaheyK = Math.Cos(Math.PI * 35 / 180);

			public FaheyProjection(float longitude) : base(longitude)
			{
			}

			private double SafeSqrt(double x)
			{
				return x > 0 ? Math.Sqrt(x) : 0;
			}

			protected override PointF DoTransform(double x, double y)
			{
				double xRad = x * RadsInDegree;
				// tan of half the latitude stays below 1 for clamped latitudes, so 1 - tht squared
				// is positive.
				double tht = Math.Tan(y * RadsInDegree / 2d);
				double rx = FaheyK * xRad * SafeSqrt(1d - tht * tht);
				double ry = (1d + FaheyK) * tht;

				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}
		}

		private class HammerProjection : BaseProjection
		{
			public HammerProjection(float longitude) : base(longitude)
			{
			}

			protected override PointF DoTransform(double x, double y)
			{
				double xRad = x * RadsInDegree;
				double yRad = y * RadsInDegree;
				// d is at least 1 because cos(latitude) is positive and cos(longitude/2) is
				// non-negative in the clamped ranges, so the divisions never hit zero; on the
				// equator at longitude 180, rx is 2 radians, about 114.6 after scaling.
				double d = Math.Sqrt(1d + Math.Cos(yRad) * Math.Cos(xRad / 2d));
				double rx = (2d * Math.Cos(yRad) * Math.Sin(xRad / 2d) / d);
				double ry = Math.Sin(yRad) / d;

				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}
		}

		private class MercatorProjection : BaseProjection
		{
			/// <summary>
			/// At 85.05113 degrees ln(tan(45 + lat/2)) equals pi, so Y reaches 180 and the map
			/// spans the same range on both axes.
			/// </summary>
			const float MaxLatitude = 85.05113f;

			public MercatorProjection(float longitude) : base(longitude)
			{
			}

			/// <summary>
			/// Unlike the base, the center longitude is not subtracted, only clamped.
			/// </summary>
			protected override float CorrectedLongitude(float x)
			{
				return Clamp(x, -180, 180);
			}

			protected override float CorrectedLatitude(float y)
			{
				return Clamp(y, -MaxLatitude, MaxLatitude);
			}

			protected override PointF DoTransform(double x, double y)
			{
				var result = new PointF();

				result.X = (float)x; 
				// X passes through unchanged; Y is ln(tan(pi/4 + lat/2)) scaled back to degrees,
				// positive north of the equator.
				result.Y = (float)((Math.Log(Math.Tan(y * RadsInDegree / 2d + (45 * RadsInDegree))) * DegreesInRad)); 

				return result;
			}
		}
		private class RobinsonProjection : BaseProjection
		{
			public RobinsonProjection(float longitude) : base(longitude)
			{
			}

			protected override PointF DoTransform(double x, double y)
			{
				var pi = Math.PI;

				double xRad = x * RadsInDegree;
				double yRad = y * RadsInDegree;

				// i is the absolute latitude in 5-degree steps, capped at 18; table row k+1 holds
				// latitude 5k, and row 0 mirrors 5 degrees so the equator has a neighbour below.
				var i = Math.Min(
					RobinsonConstants.Length - 2,
					Math.Abs(yRad) * 36d / pi);
				int x0 = (int)Math.Floor(i);
				var x1 = i - x0;

				var x0Values = RobinsonConstants[x0+0];
				var v1_0 = x0Values[0];
				var v2_0 = x0Values[1];

				var x1Values = RobinsonConstants[x0+1];
				var v1_1 = x1Values[0];
				var v2_1 = x1Values[1];

				// The third row is capped at the last entry, which matters only when i reaches its
				// cap of 18.
				var x2Values = RobinsonConstants[Math.Min(RobinsonConstants.Length - 1, x0+2)];
				var v1_2 = x2Values[0];
				var v2_2 = x2Values[1];

				// Quadratic interpolation centred on row x0+1 at offset x1: latitude 12.5 gives i
				// = 2.5, uses rows 2 to 4 and lands halfway between the 10 and 15 degree rows.
				double rx = xRad * (v1_1 + x1 * (v1_2 - v1_0) / 2d + x1 * x1 * (v1_2 - 2d * v1_1 + v1_0) / 2d);
				// The second column gives |Y| as a fraction of pi/2, with the sign taken from the
				// latitude, so the equator maps to 0.
				double ry = (yRad > 0 ? pi : -pi) / 2 * (v2_1 + x1 * (v2_2 - v2_0) / 2d + x1 * x1 * (v2_2 - 2d * v2_1 + v2_0) / 2d);
				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}

			private static readonly double[][] RobinsonConstants = new[]
			{								
				new [] { 0.9986, -0.0620 },
				new [] { 1.0000, +0.0000 },
				new [] { 0.9986, +0.0620 },
				new [] { 0.9954, +0.1240 },
				new [] { 0.9900, +0.1860 },
				new [] { 0.9822, +0.2480 },
				new [] { 0.9730, +0.3100 },
				new [] { 0.9600, +0.3720 },
				new [] { 0.9427, +0.4340 },
				new [] { 0.9216, +0.4958 },
				new [] { 0.8962, +0.5571 },
				new [] { 0.8679, +0.6176 },
				new [] { 0.8350, +0.6769 },
				new [] { 0.7986, +0.7346 },
				new [] { 0.7597, +0.7903 },
				new [] { 0.7186, +0.8435 },
				new [] { 0.6732, +0.8936 },
				new [] { 0.6213, +0.9394 },
				new [] { 0.5722, +0.9761 },
				new [] { 0.5322, +1.0000 }
			};

			/// <summary>
			/// Runs once, after the field initializer, scaling every second-column value by 1.0144
			/// in place; all instances share the scaled table.
			/// </summary>
			static RobinsonProjection()
			{
				foreach (var item in RobinsonConstants)
				{
					item[1] = item[1] * 1.0144;
				}
			}
		}
		private class WagnerProjection : BaseProjection
		{
			private double _latitude;
			public WagnerProjection(float longitude, float latitude) : base(longitude)
			{
				_latitude = latitude * RadsInDegree;
			}

			protected override PointF DoTransform(double x, double y)
			{
				double xRad = x * RadsInDegree;
				double yRad = y * RadsInDegree;
				// The parallel-dependent factor is fixed per instance; for a standard parallel of
				// 0 it is 1, leaving longitude times cos(2*lat/3).
				double rx = Math.Cos(_latitude) / Math.Cos(2.0 * _latitude / 3.0) * xRad * Math.Cos(2.0 * yRad / 3);
				double ry = yRad;
				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}
		}
		private class BonneProjection : BaseProjection
		{
			private double _latitude;
			private double _latitudeSin;
			public BonneProjection(float longitude, float latitude) : base(longitude)
			{
				_latitude = latitude * RadsInDegree;

				// For a zero parallel the constructor stops early, _latitudeSin stays 0 and
				// DoTransform takes the sinusoidal branch.
				if (Math.Abs(_latitude) <= double.Epsilon)
				{
					return;
				}

				// Holds the cotangent of the parallel, or 0 when the parallel's magnitude exceeds
				// 90 degrees.
				_latitudeSin = Math.Abs(this._latitude) - (Math.PI / 2) > double.Epsilon
					? 0
					: 1.0 / Math.Tan(this._latitude);
			}

			protected override PointF DoTransform(double x, double y)
			{
				double xRad = x * RadsInDegree;
				double yRad = y * RadsInDegree;

				// boundary condition: parallel = 0
				if (Math.Abs(_latitude) < double.Epsilon)
				{
					return TransformNone(xRad, yRad);
				}

				double d = _latitudeSin + _latitude - yRad;
				// When d is within epsilon of zero, e takes d instead of dividing by it.
				double e = Math.Abs(d) > double.Epsilon ? xRad * Math.Cos(yRad) / d : d;
				double rx = d * Math.Sin(e);
				// A point on the standard parallel at the central meridian maps to the origin,
				// since d then equals _latitudeSin and e is 0.
				double ry = _latitudeSin - d * Math.Cos(e);

				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}

			/// <summary>
			/// Sinusoidal form. Like the other branch, it converts the result back to degrees.
			/// </summary>
			private PointF TransformNone(double x, double y)
			{
				double rx = x * Math.Cos(y);
				double ry = y;

				return new PointF((float)(rx * DegreesInRad), (float)(ry * DegreesInRad));
			}
		}
	}
}
