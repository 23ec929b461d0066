/*
 * Reduces the vertex count of geographic shapes with a Douglas–Peucker style split of each point
 * sequence. It dispatches by shape type down to individual line strings and rings, then rebuilds
 * each container from the simplified parts and drops parts that became empty. Coordinates become
 * float points, go through Simplify and SimplifyRange, and are converted back to geo points. A
 * range accepted within tolerance keeps its endpoints, which are recorded as fixed, and drops its
 * inner points after caching their projection onto the chord. Both caches live as long as the
 * instance, so later shapes that share coordinates reuse them, and results depend on the order in
 * which shapes are processed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ShapeSimplifier
    {
        /// <summary>
        /// Square of the allowed perpendicular distance from a chord; SimplifyRange compares it
        /// against squared cross products scaled by the squared chord length.
        /// </summary>
        private readonly double squaredTolerance;

        /// <summary>
        /// Endpoints of every range accepted without further splitting; such points are kept when
        /// they appear inside a later range.
        /// </summary>
        private readonly HashSet<PointF> fixedPoints = new HashSet<PointF>();

        /// <summary>
        /// Maps each dropped inner point to its projection onto the chord that replaced it, so
        /// later ranges meeting the same point emit the projection instead.
        /// </summary>
        private readonly Dictionary<PointF, PointProjection> projections = new Dictionary<PointF, PointProjection>();

        public ShapeSimplifier(double ratio)
        {
            // The distance limit is ratio squared divided by 1.5, stored squared: ratio 3 gives 9
            // / 1.5 = 6, so squaredTolerance is 36.
            double num = ratio * ratio / 1.5;
            squaredTolerance = num * num;
        }

        public GeoShape Process(GeoShape shape)
        {
            // A ratio of zero gives zero tolerance and leaves every shape untouched.
            if (!(squaredTolerance <= 0.0))
            {
                // An exception anywhere in the recursive rebuild makes the whole input shape come
                // back unchanged.
                try
                {
                    if (shape is GeoCurve)
                    {
                        return SimplifyCurve(shape as GeoCurve);
                    }
                    if (shape is GeoSurface)
                    {
                        return SimplifySurface(shape as GeoSurface);
                    }
                    if (shape is GeoGeometryCollection)
                    {
                        return SimplifyCollection(shape as GeoGeometryCollection);
                    }
                    // Types other than curves, surfaces and collections pass through.
                    return shape;
                }
                catch
                {
                    return shape;
                }
            }
            return shape;
        }

        private GeoCurve SimplifyCurve(GeoCurve a)
        {
            Func<IEnumerable<GeoPoint>, IEnumerable<GeoPoint>> b = SimplifyPoints;
            // Only rings and line strings carry point lists here; any other curve type is returned
            // as is.
            if (a is GeoLinearRing)
            {
                return new GeoLinearRing(b((a as GeoLinearRing).Points));
            }
            if (a is GeoLineString)
            {
                return new GeoLineString(b((a as GeoLineString).Points));
            }
            return a;
        }

        private GeoGeometryCollection SimplifyCollection(GeoGeometryCollection a)
        {
            if (a is GeoMultiLineString)
            {
                // Empty lines are removed, and OfType drops any result that is not a
                // GeoLineString.
                return new GeoMultiLineString(from line in (a as GeoMultiLineString).Lines.Select(SimplifyLineString).OfType<GeoLineString>()
                                              where !line.IsEmpty
                                              select line);
            }
            if (a is GeoMultiPolygon)
            {
                return new GeoMultiPolygon(from d in (from e in (a as GeoMultiPolygon).Polygons
                                                      select SimplifyPolygonItem(e))
                                           where !d.IsEmpty
                                           select d);
            }
            // Isolated points have nothing to simplify.
            if (a is GeoMultiPoint)
            {
                return a;
            }
            // Other collections recurse through Process per member, so nested collections use the
            // same tolerance and shared caches.
            return new GeoGeometryCollection(from b in (from c in a.Shapes
                                                        select ProcessShape(c))
                                             where !b.IsEmpty
                                             select b);
        }

        private GeoSurface SimplifySurface(GeoSurface a)
        {
            if (a is GeoPolygon)
            {
                return SimplifyPolygon(a as GeoPolygon);
            }
            if (a is GeoPolyhedralSurface)
            {
                return SimplifyPolyhedralSurface(a as GeoPolyhedralSurface);
            }
            return a;
        }

        private GeoPolygon SimplifyPolygon(GeoPolygon a)
        {
            Func<IEnumerable<GeoLinearRing>, IEnumerable<GeoLinearRing>> b = SimplifyRings;
            // GeoTriangle is tested first because it is also a GeoPolygon (SimplifyTriangle passes
            // one as such); the general branch would otherwise rebuild it as a plain polygon.
            if (a is GeoTriangle)
            {
                return new GeoTriangle(b((a as GeoTriangle).Rings));
            }
            if (a != null)
            {
                return new GeoPolygon(b(a.Rings));
            }
            return null;
        }

        private GeoPolyhedralSurface SimplifyPolyhedralSurface(GeoPolyhedralSurface a)
        {
            // Each triangle is rebuilt by SimplifyPolygon as a GeoTriangle; empty ones are dropped
            // and OfType keeps only triangles.
            if (a is GeoTin)
            {
                return new GeoTin((from polygon in (from triangle in (a as GeoTin).Triangles
                                                    select SimplifyTriangle(triangle))
                                   where !polygon.IsEmpty
                                   select polygon).OfType<GeoTriangle>());
            }
            if (a != null)
            {
                return new GeoPolyhedralSurface(from d in (from e in a.Polygons
                                                           select SimplifySurfacePolygon(e))
                                                where !d.IsEmpty
                                                select d);
            }
            return null;
        }

        private static IEnumerable<PointF> ToPointFs(IEnumerable<GeoPoint> a)
        {
            // Narrows coordinates to float; the caches compare these float values, so two inputs
            // share a cache entry only when they agree after this conversion.
            return a.Select((GeoPoint point) => new PointF((float)point.X, (float)point.Y));
        }

        private static IEnumerable<GeoPoint> ToGeoPoints(IEnumerable<PointF> a)
        {
            // Copied into a list so consumers enumerate finished points rather than the lazy
            // Select chain.
            return new List<GeoPoint>(a.Select((PointF point) => new GeoPoint(point.X, point.Y)));
        }

        /// <summary>
        /// Simplifies one point sequence. A sequence whose first and last points are equal counts
        /// as closed: trailing copies of the start are cut off, the rest is simplified, and the
        /// first output point is appended again. Example: A,B,C,D,A simplifies indices 0..3 and
        /// then repeats the first result point.
        /// </summary>
        public IEnumerable<PointF> Simplify(IEnumerable<PointF> source)
        {
            IItemCollection<PointF> itemCollection = source.ToItemCollection();
            // Zero or one point is returned without simplification.
            if (itemCollection.Count < 2)
            {
                return itemCollection;
            }
            PointF pointF = itemCollection[0];
            PointF pointF2 = itemCollection[itemCollection.Count - 1];
            bool flag = pointF.Equals(pointF2);
            int num = (flag ? FindLastDistinctIndex(itemCollection, pointF) : (itemCollection.Count - 1));
            // Every point equals the first, so there is no segment to keep.
            if (num == -1)
            {
                return Enumerable.Empty<PointF>();
            }
            IItemCollection<PointF> itemCollection2 = SimplifyRange(itemCollection, 0, num, isNested: false).ToLazyItemCollection();
            // An open result needs two points and a closed one three before closing; anything
            // shorter becomes empty, which callers filter out.
            if (itemCollection2.Count < 2 || (flag && itemCollection2.Count < 3))
            {
                return Enumerable.Empty<PointF>();
            }
            if (!flag)
            {
                return itemCollection2;
            }
            return itemCollection2.Concat(new PointF[1]
            {
                itemCollection2[0]
            });
        }

        /// <summary>
        /// Recursive step over indices b..c inclusive. Each inner point's absolute cross product
        /// equals its distance from the line through a[b] and a[c] times the chord length, so
        /// comparing its square with squaredTolerance times the squared length tests squared
        /// distance without a square root. Example: chord (0,0)-(10,0), point (5,2): cross product
        /// 20, and 400 &lt;= 36 * 100, so it lies within distance 6.
        /// </summary>
        private IEnumerable<PointF> SimplifyRange(IItemCollection<PointF> a, int b, int c, bool isNested)
        {
            PointF point = a[b];
            PointF point2 = a[c];
            int index = b;
            double num = 0.0;
            for (int i = b + 1; i < c; i++)
            {
                PointF pointF = a[i];
                double num2 = Math.Abs(pointF.X * (point.Y - point2.Y) + pointF.Y * (point2.X - point.X) + (point.X * point2.Y - point2.X * point.Y));
                if (num2 > num)
                {
                    num = num2;
                    index = i;
                }
            }
            float num3 = (point2.X - point.X) * (point2.X - point.X) + (point2.Y - point.Y) * (point2.Y - point.Y);
            // At the top level a range is accepted whole only when index is still b, meaning no
            // inner point deviates at all; otherwise the first call splits at the farthest point,
            // keeping at least the endpoints and that point. Nested calls accept any range within
            // tolerance.
            if (num * num <= squaredTolerance * (double)num3 && (isNested || b == index || c == index))
            {
                // ProjectRange is an iterator and runs only when enumerated; because SimplifyRange
                // recurses eagerly, every endpoint of the sequence is in fixedPoints before any
                // inner point is examined.
                IEnumerable<PointF> result = ProjectRange(a, b, c);
                fixedPoints.Add(point);
                fixedPoints.Add(point2);
                return result;
            }
            // Skip(1) removes the split point from the second half, since the first half already
            // ends with it.
            return SimplifyRange(a, b, index, isNested: true).Concat(SimplifyRange(a, index, c, isNested: true).Skip(1));
        }

        /// <summary>
        /// Emits an accepted range: its endpoints, replaced by a cached projection if one exists,
        /// plus the inner points that must stay.
        /// </summary>
        private IEnumerable<PointF> ProjectRange(IItemCollection<PointF> a, int b, int c)
        {
            PointF start = a[b];
            PointF end = a[c];
            PointF start2 = GetProjection(start);
            PointF end2 = GetProjection(end);
            yield return start2;
            for (int d = b + 1; d < c; d++)
            {
                PointF? pointF = ProjectInnerPoint(a[d], end2, start2);
                if (pointF.HasValue)
                {
                    yield return pointF.Value;
                }
            }
            yield return end2;
        }

        private PointF GetProjection(PointF a)
        {
            PointProjection value;
            if (projections.TryGetValue(a, out value))
            {
                return value.Projection;
            }
            return a;
        }

        private PointF? ProjectInnerPoint(PointF a, PointF b, PointF c)
        {
            // Points equal to the emitted endpoints would duplicate them.
            if (a.Equals(b) || a.Equals(c))
            {
                return null;
            }
            // A point that ends some accepted range, in this shape or an earlier one, keeps its
            // position.
            if (fixedPoints.Contains(a))
            {
                return a;
            }
            // Dropped earlier in another range, so the position it was projected to then is
            // emitted.
            if (projections.TryGetValue(a, out PointProjection value))
            {
                return value.Projection;
            }
            // First sighting: record its projection onto this chord (the endpoints arrive
            // reversed, which gives the same foot point) and drop it.
            projections.Add(a, new PointProjection(a, b, c));
            return null;
        }

        private static int FindLastDistinctIndex(IItemCollection<PointF> a, PointF b)
        {
            // Scans backward for the last point differing from the first; -1 when all points are
            // equal.
            for (int num = a.Count - 1; num >= 0; num--)
            {
                if (!a[num].Equals(b))
                {
                    return num;
                }
            }
            return -1;
        }

        /// <summary>
        /// Round trip from geo points to float points and back around Simplify.
        /// </summary>
        private IEnumerable<GeoPoint> SimplifyPoints(IEnumerable<GeoPoint> a)
        {
            return ToGeoPoints(Simplify(ToPointFs(a)));
        }

        private GeoCurve SimplifyLineString(GeoLineString a)
        {
            return SimplifyCurve(a);
        }

        private GeoPolygon SimplifyPolygonItem(GeoPolygon a)
        {
            return SimplifyPolygon(a);
        }

        /// <summary>
        /// Adapter so the LINQ query can recurse into Process for each member.
        /// </summary>
        private GeoShape ProcessShape(GeoShape a)
        {
            return Process(a);
        }

        private IEnumerable<GeoLinearRing> SimplifyRings(IEnumerable<GeoLinearRing> a)
        {
            // The first ring is kept even when empty; later rings that simplify to empty are
            // dropped.
            return a.Select(SimplifyRing)
                    .Where((GeoCurve c, int index) => index == 0 || !c.IsEmpty)
                    .OfType<GeoLinearRing>();
        }

        private GeoCurve SimplifyRing(GeoLinearRing a)
        {
            return SimplifyCurve(a);
        }

        private GeoPolygon SimplifyTriangle(GeoTriangle a)
        {
            return SimplifyPolygon(a);
        }

        private GeoPolygon SimplifySurfacePolygon(GeoPolygon a)
        {
            return SimplifyPolygon(a);
        }

        /// <summary>
        /// Lazily computed foot of the perpendicular from original onto the line through start and
        /// end.
        /// </summary>
        private sealed class PointProjection
        {
            private readonly PointF start;

            private readonly PointF end;

            private readonly PointF original;

            private PointF? projection;

            public PointF Projection
            {
                get
                {
                    // t = ((original − start) · d) / |d|², foot = start + t·d; example: start
                    // (0,0), end (10,0), original (3,4) gives t = 30/100 = 0.3 and foot (3,0). It
                    // is computed once and then cached.
                    if (!projection.HasValue)
                    {
                        float num = end.X - start.X;
                        float num2 = end.Y - start.Y;
                        float num3 = num * num + num2 * num2;
                        float num4 = ((original.X - start.X) * num + (original.Y - start.Y) * num2) / num3;
                        float x = start.X + num * num4;
                        float y = start.Y + num2 * num4;
                        projection = new PointF(x, y);
                    }
                    return projection.Value;
                }
            }

            public PointProjection(PointF original, PointF start, PointF end)
            {
                this.original = original;
                this.start = start;
                this.end = end;
            }
        }
    }
}
