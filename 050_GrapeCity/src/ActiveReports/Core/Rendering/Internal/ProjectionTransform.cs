/*
 * Builds geographic map projections that turn longitude/latitude points in degrees into planar
 * coordinates, chosen by the MapProjection value passed to Create. Each projection derives from
 * ProjectionBase, which lazily maps every point: it first normalizes it (longitude shifted by the
 * center and clamped, latitude clamped) and then calls the subclass's Project. Project
 * implementations work in radians and scale results back by DegreesInRad, so output stays in
 * degree-sized units. Unknown values fall back to an identity transform that leaves points
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    // http://en.wikipedia.org/wiki/Map_projection
    internal static class ProjectionTransform
    {
        private const double RadsInDegree = Math.PI / 180;
        private const double DegreesInRad = 180 / Math.PI;

        /// <summary>
        /// Only Wagner3 and Bonne use projectionCenterY. A value without a case gets
        /// IdentityProjection, which does no centering or clamping.
        /// </summary>
        public static IPointTransform Create(MapProjection projection, float projectionCenterX, float projectionCenterY)
        {
            switch (projection)
            {
                case MapProjection.Mercator:
                    return new MercatorProjection(projectionCenterX);
                case MapProjection.Robinson:
                    return new RobinsonProjection(projectionCenterX);
                case MapProjection.Eckert1:
                    return new Eckert1Projection(projectionCenterX);
                case MapProjection.Eckert3:
                    return new Eckert3Projection(projectionCenterX);
                case MapProjection.Fahey:
                    return new FaheyProjection(projectionCenterX);
                case MapProjection.HammerAitoff:
                    return new HammerAitoffProjection(projectionCenterX);
                case MapProjection.Wagner3:
                    return new Wagner3Projection(projectionCenterX, projectionCenterY);
                case MapProjection.Bonne:
                    return new BonneProjection(projectionCenterX, projectionCenterY);
                default:
                    return IdentityProjection.Instance;
            }
        }

        private class BonneProjection : ProjectionBase
        {
            /// <summary>
            /// Center latitude in radians; a zero value selects the simplified path in Project.
            /// </summary>
            private double _crla;
            /// <summary>
            /// Cotangent of the center latitude. It stays 0 when the center is zero or lies beyond
            /// 90 degrees in magnitude.
            /// </summary>
            private double _cotcrla;

            public BonneProjection(float projectionCenterX, float projectionCenterY)
                : base(projectionCenterX)
            {
                _crla = projectionCenterY * RadsInDegree;

                if (Math.Abs(_crla) > double.Epsilon)
                {
                    _cotcrla = Math.Abs(_crla) - Math.PI / 2 > double.Epsilon ? 0 : 1 / Math.Tan(_crla); // avoid tan near zero (pole)
                }
            }

            protected override PointF Project(double x, double y)
            {
                var lng = x * RadsInDegree;
                var lat = y * RadsInDegree;
                if (Math.Abs(_crla) < double.Epsilon)
                {
                    return SimpleProject(lng, lat);
                }

                // rho is the radius from the cone apex and e the angle along the parallel. Example
                // with center 45: crla = π/4 and cot = 1, so the point (0, 45) gives rho = 1 and e
                // = 0 and lands at (0, 0).
                var rho = _cotcrla + _crla - lat;
                var e = Math.Abs(rho) > double.Epsilon ? lng * Math.Cos(lat) / rho : rho; // avoid division by near zero (pole)

                var resX = rho * Math.Sin(e);
                var resY = _cotcrla - rho * Math.Cos(e);

                return new PointF((float)(resX * DegreesInRad), (float)(resY * DegreesInRad));
            }

            /// <summary>
            /// Like Project, this result is scaled back to degrees by DegreesInRad.
            /// </summary>
            private PointF SimpleProject(double lng, double lat)
            {
                // With a zero center the projection reduces to x = lng * cos(lat) and y = lat, so
                // the equator keeps full width and x shrinks toward the poles.
                var x = lng * Math.Cos(lat);
                var y = lat;

                return new PointF((float)(x * DegreesInRad), (float)(y * DegreesInRad));
            }
        }

        private class Eckert1Projection : ProjectionBase
        {
            public Eckert1Projection(float projectionCenterX)
                : base(projectionCenterX)
            {
            }

            protected override PointF Project(double lngDeg, double latDeg)
            {
                var lng = lngDeg * RadsInDegree;
                var lat = latDeg * RadsInDegree;

                // k = sqrt(8/(3π)) ≈ 0.921, and x shrinks linearly with |lat|. Example: (180, 0)
                // gives x ≈ 0.921 * 180 ≈ 165.8 and y = 0.
                var k = Math.Sqrt(8 / (3 * Math.PI));
                var x = k * lng * (1 - Math.Abs(lat) / Math.PI);
                var y = k * lat;

                return new PointF((float)(x * DegreesInRad), (float)(y * DegreesInRad));
            }
        }

        private class Eckert3Projection : ProjectionBase
        {
            public Eckert3Projection(float projectionCenterX)
                : base(projectionCenterX)
            {
            }

            protected override PointF Project(double lngDeg, double latDeg)
            {
                var lng = lngDeg * RadsInDegree;
                var lat = latDeg * RadsInDegree;

                // k = sqrt(4π + π²) ≈ 4.737. The inner square root stays real because latitude is
                // clamped below 90 degrees. Example: (180, 0) gives x ≈ 2/k * 360 ≈ 152.0, and
                // latitude 89 gives y ≈ 4/k * 89 ≈ 75.2.
                var k = Math.Sqrt(4 * Math.PI + Math.PI * Math.PI);
                var x = 2 / k * lng * (1 + Math.Sqrt(1 - 4 * lat * lat / (Math.PI * Math.PI)));
                var y = 4 / k * lat;

                return new PointF((float)(x * DegreesInRad), (float)(y * DegreesInRad));
            }
        }

        private class IdentityProjection : IPointTransform
        {
            /// <summary>
            /// A shared stateless instance whose Transform returns the very sequence it receives.
            /// </summary>
            public static readonly IdentityProjection Instance = new IdentityProjection();

            public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
            {
                return points;
            }
        }

        private class FaheyProjection : ProjectionBase
        {
            /// <summary>
            /// Cosine of 35 degrees, about 0.819, used both as the width factor and in the y scale.
            /// </summary>
            private static readonly double FaheyK = Math.Cos(35 * RadsInDegree);

            public FaheyProjection(float projectionCenterX)
                : base(projectionCenterX)
            {
            }

            private double SqrtOrZero(double d)
            {
                // Returns 0 instead of NaN for zero or negative input.
                return d > 0 ? Math.Sqrt(d) : 0;
            }

            protected override PointF Project(double lngDeg, double latDeg)
            {
                var lng = lngDeg * RadsInDegree;
                // k = tan(lat/2). With latitude clamped to ±89, |k| < 1, so 1 - k² stays positive.
                // Example: latitude 0 gives k = 0, x ≈ 0.819 * lng and y = 0.
                var k = Math.Tan(latDeg * RadsInDegree / 2);
                var x = lng * FaheyK * SqrtOrZero(1 - k * k);
                var y = (1 + FaheyK) * k;

                return new PointF((float)(x * DegreesInRad), (float)(y * DegreesInRad));
            }
        }

        private abstract class ProjectionBase : IPointTransform
        {
            /// <summary>
            /// Center longitude in degrees, subtracted before clamping.
            /// </summary>
            private readonly float _projectionCenterX;

            protected ProjectionBase(float loncenter)
            {
                _projectionCenterX = loncenter;
            }

            public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
            {
                // The mapping is deferred, so the projection runs again each time the result is
                // enumerated.
                return points.Select(ProjectPoint);
            }

            /// <summary>
            /// Receives the normalized longitude and latitude in degrees.
            /// </summary>
            protected abstract PointF Project(double x, double y);

            protected static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
            {
                if (value.CompareTo(min) < 0)
                {
                    return min;
                }

                if (value.CompareTo(max) > 0)
                {
                    return max;
                }

                return value;
            }

            protected virtual float NormalizeLongitude(float x)
            {
                // Shifts by the center, then clamps rather than wraps. With center 30, longitude
                // 200 becomes 170; with center 0 it becomes 180.
                return Clamp(x - _projectionCenterX, -180f, 180f);
            }

            protected virtual float NormalizeLatitude(float y)
            {
                // Stopping at ±89 keeps every subclass formula away from latitude ±90.
                return Clamp(y, -89f, 89f);
            }

            private PointF ProjectPoint(PointF point)
            {
                return Project(NormalizeLongitude(point.X), NormalizeLatitude(point.Y));
            }
        }

        private class HammerAitoffProjection : ProjectionBase
        {
            public HammerAitoffProjection(float projectionCenterX)
                : base(projectionCenterX)
            {
            }

            protected override PointF Project(double lngDeg, double latDeg)
            {
                var lng = lngDeg * RadsInDegree;
                var lat = latDeg * RadsInDegree;
                // After normalization lng/2 lies within ±90 degrees, so cos(lng/2) ≥ 0 and z ≥ 1,
                // never zero. Example: (180, 0) gives z = 1, x = 2 rad ≈ 114.6 and y = 0.
                var z = Math.Sqrt(1 + Math.Cos(lat) * Math.Cos(lng / 2));

                var x = 2 * Math.Cos(lat) * Math.Sin(lng / 2) / z;
                var y = Math.Sin(lat) / z;

                return new PointF((float)(x * DegreesInRad), (float)(y * DegreesInRad));
            }
        }

        private class MercatorProjection : ProjectionBase
        {
            /// <summary>
            /// Latitude limit for this projection; it keeps Tan and Log finite.
            /// </summary>
            private const float MaxLatitude = 85.05113f;

            public MercatorProjection(float projectionCenterX)
                : base(projectionCenterX)
            {
            } 

            protected override float NormalizeLongitude(float x)
            {
                // Unlike the base, this does not subtract the projection center, so longitude is
                // only clamped and is passed to the output unchanged.
                return ProjectionBase.Clamp(x, -180f, 180);
            }

            protected override float NormalizeLatitude(float y)
            {
                return ProjectionBase.Clamp(y, -MaxLatitude, MaxLatitude);
            }

            protected override PointF Project(double lng, double lat)
            {
                // y = ln(tan(lat/2 + π/4)) scaled to degrees. Latitude 0 gives tan(π/4) = 1 and y
                // = 0, and y grows faster than latitude toward the limit.
                var y = Math.Log(Math.Tan(lat * RadsInDegree / 2 + Math.PI / 4)) * DegreesInRad;
                return new PointF((float)lng, (float)y);
            }
        }

        private class RobinsonProjection : ProjectionBase
        {
            // http://en.wikipedia.org/wiki/Robinson_projection
            private static readonly double[][] RobinsonConstants = new[]
            {
                new[] { 0.9986, -0.062 },
                new[] { 1.0000, 0.0000 },
                new[] { 0.9986, 0.0620 },
                new[] { 0.9954, 0.1240 },
                new[] { 0.9900, 0.1860 },
                new[] { 0.9822, 0.2480 },
                new[] { 0.9730, 0.3100 },
                new[] { 0.9600, 0.3720 },
                new[] { 0.9427, 0.4340 },
                new[] { 0.9216, 0.4958 },
                new[] { 0.8962, 0.5571 },
                new[] { 0.8679, 0.6176 },
                new[] { 0.8350, 0.6769 },
                new[] { 0.7986, 0.7346 },
                new[] { 0.7597, 0.7903 },
                new[] { 0.7186, 0.8435 },
                new[] { 0.6732, 0.8936 },
                new[] { 0.6213, 0.9394 },
                new[] { 0.5722, 0.9761 },
                new[] { 0.5322, 1.0000 }
            };

            /// <summary>
            /// Runs once per type before first use and scales the second column of every row in
            /// place by XAdjust.
            /// </summary>
            static RobinsonProjection()
            {
                const double XAdjust = 1.0144;
                foreach (var d in RobinsonConstants)
                {
                    d[1] *= XAdjust;
                }
            }

            public RobinsonProjection(float projectionCenterX)
                : base(projectionCenterX)
            {
            }

            protected override PointF Project(double x, double y)
            {
                const double half_pi = Math.PI / 2;

                var _x = x * RadsInDegree;
                var _y = y * RadsInDegree;

                // fi counts 5-degree latitude steps (|lat| in degrees / 5), capped at 18. Row k +
                // 1 holds the values for latitude 5k. Row 0 mirrors row 2 with a negated second
                // value, so the equator has a neighbour on both sides. Example: latitude 12 gives
                // fi = 2.4, i = 2 and dfi = 0.4, using rows 2, 3 and 4.
                var fi = Math.Min(18, Math.Abs(_y) * 36 / Math.PI);
                var i = (int)Math.Floor(fi);
                var dfi = fi - i;

                var ci0 = RobinsonConstants[i];
                var c0 = ci0[0];
                var d0 = ci0[1];

                var ci1 = RobinsonConstants[++i];
                var c1 = ci1[0];
                var d1 = ci1[1];

                // Min(19, …) keeps the third row inside the table at the cap fi = 18.
                var ci2 = RobinsonConstants[Math.Min(19, ++i)];
                var c2 = ci2[0];
                var d2 = ci2[1];

                // Quadratic interpolation centred on row i + 1 using its two neighbours: the first
                // column scales x, the second column gives y. At latitude 0 the factor is 1, so x
                // equals the longitude.
                var newx = _x * (c1 + dfi * (c2 - c0) * .5 + dfi * dfi * (c2 - 2 * c1 + c0) * .5);
                // y is built from the magnitude and takes its sign here. At latitude 0 the second
                // column is 0, so the sign chosen has no effect.
                var sign = _y > 0 ? half_pi : -half_pi;
                var newy = sign * (d1 + dfi * (d2 - d0) * .5 + dfi * dfi * (d2 - 2 * d1 + d0) * .5);

                return new PointF((float)(newx * DegreesInRad), (float)(newy * DegreesInRad));
            }
        }

        private class Wagner3Projection : ProjectionBase
        {
            /// <summary>
            /// Center latitude in radians. It sets the factor cos(crla) / cos(2*crla/3), which is 1
            /// for center 0.
            /// </summary>
            private readonly double _crla;

            public Wagner3Projection(float projectionCenterX, float projectionCenterY)
                : base(projectionCenterX)
            {
                _crla = projectionCenterY * RadsInDegree;
            }

            protected override PointF Project(double x, double y)
            {
                var lng = x * RadsInDegree;
                var lat = y * RadsInDegree;
                // Parallels shrink by cos(2*lat/3) while y keeps the latitude. With center 0,
                // latitude 60 gives x ≈ 0.766 times the longitude.
                var resX = Math.Cos(_crla) / Math.Cos(2 * _crla / 3) * lng * Math.Cos(2 * lat / 3);
                var resY = lat;
                return new PointF((float)(resX * DegreesInRad), (float)(resY * DegreesInRad));
            }
        }
    }
}
