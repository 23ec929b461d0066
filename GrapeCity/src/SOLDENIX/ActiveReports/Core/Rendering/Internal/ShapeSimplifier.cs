/*
 * Reduces the vertex count of map geometry by removing points that lie close to the straight chord
 * between kept points, in the manner of Douglas–Peucker. Process dispatches on the shape's type
 * and rebuilds curves, polygons, surfaces and collections from simplified point lists, dropping
 * members that come out empty. Each point list passes through Simplify: it is converted to PointF,
 * split recursively at its farthest vertex, and converted back. The keptPoints set and the
 * projections dictionary persist for the life of the instance, so vertices met in earlier shapes
 * affect how later shapes are emitted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class ShapeSimplifier
{
    private readonly double threshold;

    /// <summary>
    /// Holds the endpoints of every range SimplifyRange has accepted; an interior point found here
    /// is emitted unchanged rather than dropped.
    /// </summary>
    private readonly HashSet<PointF> keptPoints = new HashSet<PointF>();

    /// <summary>
    /// Maps each dropped vertex to its projection onto the chord it was first dropped from; any
    /// later occurrence of that vertex is emitted at the projected spot.
    /// </summary>
    private readonly Dictionary<PointF, PointProjection> projections = new Dictionary<PointF, PointProjection>();

    public ShapeSimplifier(double tolerance)
    {
        // Worked example: tolerance 3 gives scaled 6 and threshold 36. SimplifyRange compares
        // squared distances, so points within 6 units of a chord are removed. The threshold is
        // zero only for a zero tolerance, and then Process returns shapes unchanged.
        double scaled = tolerance * tolerance / 1.5;
        threshold = scaled * scaled;
    }

    public GeoShape Process(GeoShape shape)
    {
        if (threshold <= 0.0)
        {
            return shape;
        }

        // Any exception thrown while rebuilding makes the whole input shape come back
        // unsimplified.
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

            return shape;
        }
        catch
        {
            return shape;
        }
    }

    private GeoCurve SimplifyCurve(GeoCurve curve)
    {
        var simplify = new Func<IEnumerable<GeoPoint>, IEnumerable<GeoPoint>>(SimplifyPoints);
        if (curve is GeoLinearRing)
        {
            return new GeoLinearRing(simplify(((GeoLinearRing)curve).Points));
        }

        if (curve is GeoLineString)
        {
            return new GeoLineString(simplify(((GeoLineString)curve).Points));
        }

        return curve;
    }

    private GeoGeometryCollection SimplifyCollection(GeoGeometryCollection collection)
    {
        if (collection is GeoMultiLineString)
        {
            // OfType keeps only line-string results, and lines that simplified away to no points
            // are dropped.
            return new GeoMultiLineString(((GeoMultiLineString)collection).Lines.Select(SimplifyLineString).OfType<GeoLineString>()
                .Where(line => !line.IsEmpty));
        }

        if (collection is GeoMultiPolygon)
        {
            return new GeoMultiPolygon(((GeoMultiPolygon)collection).Polygons.Select(SimplifyMemberPolygon).Where(polygon => !polygon.IsEmpty));
        }

        if (collection is GeoMultiPoint)
        {
            // Points have no segments, so there is nothing to simplify.
            return collection;
        }

        // Other collections recurse through Process one member at a time, so nested collections
        // are handled at any depth.
        return new GeoGeometryCollection(collection.Shapes.Select(ProcessMember).Where(shape => !shape.IsEmpty));
    }

    private GeoSurface SimplifySurface(GeoSurface surface)
    {
        if (surface is GeoPolygon)
        {
            return SimplifyPolygon(surface as GeoPolygon);
        }

        if (surface is GeoPolyhedralSurface)
        {
            return SimplifyPolyhedralSurface(surface as GeoPolyhedralSurface);
        }

        return surface;
    }

    private GeoPolygon SimplifyPolygon(GeoPolygon polygon)
    {
        var simplify = new Func<IEnumerable<GeoLinearRing>, IEnumerable<GeoLinearRing>>(SimplifyRings);
        if (polygon is GeoTriangle)
        {
            return new GeoTriangle(simplify(((GeoTriangle)polygon).Rings));
        }

        if (polygon != null)
        {
            return new GeoPolygon(simplify(polygon.Rings));
        }

        return null;
    }

    private GeoPolyhedralSurface SimplifyPolyhedralSurface(GeoPolyhedralSurface surface)
    {
        if (surface is GeoTin)
        {
            // Empty triangles are dropped, and OfType narrows the results back to GeoTriangle for
            // the GeoTin constructor.
            return new GeoTin(((GeoTin)surface).Triangles.Select(SimplifyTriangle).Where(polygon => !polygon.IsEmpty).OfType<GeoTriangle>());
        }

        if (surface != null)
        {
            return new GeoPolyhedralSurface(surface.Polygons.Select(SimplifySurfacePolygon).Where(polygon => !polygon.IsEmpty));
        }

        return null;
    }

    private static IEnumerable<PointF> ToPointsF(IEnumerable<GeoPoint> points)
    {
        // Coordinates are narrowed from double to float here, so the output carries float
        // precision.
        return points.Select(point => new PointF((float)point.X, (float)point.Y));
    }

    private static IEnumerable<GeoPoint> ToGeoPoints(IEnumerable<PointF> points)
    {
        // Copying into a List forces the lazy pipeline to run immediately.
        return new List<GeoPoint>(points.Select(point => new GeoPoint(point.X, point.Y)));
    }

    public IEnumerable<PointF> Simplify(IEnumerable<PointF> source)
    {
        IItemCollection<PointF> points = source.ToItemCollection();
        if (points.Count < 2)
        {
            return points;
        }

        PointF first = points[0];
        PointF last = points[points.Count - 1];
        // A ring repeats its first point at the end. Those closing copies are trimmed before
        // simplification, and one copy is appended again at the end.
        bool closed = object.Equals(first, last);
        int lastIndex = (closed ? FindLastDistinctIndex(points, first) : (points.Count - 1));
        // A result of -1 means every point equals the first one, so nothing remains.
        if (lastIndex == -1)
        {
            return Enumerable.Empty<PointF>();
        }

        IItemCollection<PointF> simplified = SimplifyRange(points, 0, lastIndex, recursiveCall: false).ToLazyItemCollection();
        // A closed ring needs at least three distinct vertices. For example, A,B,A gives lastIndex
        // 1 and only two points, so the ring becomes empty.
        if (simplified.Count < 2 || (closed && simplified.Count < 3))
        {
            return Enumerable.Empty<PointF>();
        }

        if (!closed)
        {
            IEnumerable<PointF> result = simplified;
            return result;
        }

        return simplified.Concat(new PointF[1] { simplified[0] });
    }

    private IEnumerable<PointF> SimplifyRange(IItemCollection<PointF> points, int start, int end, bool recursiveCall)
    {
        PointF startPoint = points[start];
        PointF endPoint = points[end];
        int farthestIndex = start;
        double maxDistance = 0.0;
        for (int i = start + 1; i < end; i++)
        {
            PointF point = points[i];
            // This is the absolute cross product, which equals the perpendicular distance to the
            // chord times the chord length. Comparing its square with threshold times the squared
            // length therefore tests the squared distance against threshold without taking a
            // square root.
            double distance = Math.Abs(point.X * (startPoint.Y - endPoint.Y) + point.Y * (endPoint.X - startPoint.X) + (startPoint.X * endPoint.Y - endPoint.X * startPoint.Y));
            if (distance > maxDistance)
            {
                maxDistance = distance;
                farthestIndex = i;
            }
        }

        float lengthSquared = (endPoint.X - startPoint.X) * (endPoint.X - startPoint.X) + (endPoint.Y - startPoint.Y) * (endPoint.Y - startPoint.Y);
        // At the top level, a range is accepted only when no interior point lies off the chord
        // (farthestIndex then stays at start; it can never equal end). Otherwise the first call
        // always splits at the farthest vertex. Recursive sub-ranges are accepted whenever they
        // are within tolerance.
        if (maxDistance * maxDistance <= threshold * (double)lengthSquared && (recursiveCall || start == farthestIndex || end == farthestIndex))
        {
            // ProjectRange is an iterator, so its body runs only when the result is enumerated. By
            // then the recursion has already added every chosen endpoint to keptPoints.
            IEnumerable<PointF> projected = ProjectRange(points, start, end);
            keptPoints.Add(startPoint);
            keptPoints.Add(endPoint);
            return projected;
        }

        // Skip(1) drops the farthest vertex from the second half, because the first half already
        // ends with it.
        return SimplifyRange(points, start, farthestIndex, recursiveCall: true).Concat(SimplifyRange(points, farthestIndex, end, recursiveCall: true).Skip(1));
    }

    private IEnumerable<PointF> ProjectRange(IItemCollection<PointF> points, int start, int end)
    {
        PointF startPoint = points[start];
        PointF endPoint = points[end];
        // An endpoint that was dropped in an earlier range or shape is moved to its recorded
        // projection, so repeated vertices line up.
        startPoint = GetProjected(startPoint);
        endPoint = GetProjected(endPoint);
        yield return startPoint;
        for (int i = start + 1; i < end; i++)
        {
            PointF point = points[i];
            // The chord is passed end-first; the order does not change the projection onto the
            // infinite line.
            PointF? projected = ProjectInnerPoint(point, endPoint, startPoint);
            if (projected.HasValue)
            {
                yield return projected.Value;
            }
        }

        yield return endPoint;
    }

    private PointF GetProjected(PointF point)
    {
        if (projections.TryGetValue(point, out var projection))
        {
            return projection.Projection;
        }

        return point;
    }

    private PointF? ProjectInnerPoint(PointF point, PointF lineFrom, PointF lineTo)
    {
        // Interior copies of either endpoint are omitted so they are not emitted twice.
        if (object.Equals(point, lineFrom) || object.Equals(point, lineTo))
        {
            return null;
        }

        if (keptPoints.Contains(point))
        {
            return point;
        }

        if (projections.TryGetValue(point, out var projection))
        {
            return projection.Projection;
        }

        // On the first sighting, the point is left out of this output, but its projection is
        // recorded for any later occurrence.
        projections.Add(point, new PointProjection(point, lineFrom, lineTo));
        return null;
    }

    private static int FindLastDistinctIndex(IItemCollection<PointF> points, PointF point)
    {
        for (int i = points.Count - 1; i >= 0; i--)
        {
            if (!object.Equals(points[i], point))
            {
                return i;
            }
        }

        return -1;
    }

    private IEnumerable<GeoPoint> SimplifyPoints(IEnumerable<GeoPoint> points)
    {
        return ToGeoPoints(Simplify(ToPointsF(points)));
    }

    private GeoCurve SimplifyLineString(GeoLineString line)
    {
        return SimplifyCurve(line);
    }

    private GeoPolygon SimplifyMemberPolygon(GeoPolygon polygon)
    {
        return SimplifyPolygon(polygon);
    }

    private GeoShape ProcessMember(GeoShape shape)
    {
        return Process(shape);
    }

    private IEnumerable<GeoLinearRing> SimplifyRings(IEnumerable<GeoLinearRing> rings)
    {
        // The first ring is kept even when it simplifies to empty, while empty later rings are
        // removed. OfType also discards any non-ring result.
        return rings.Select(SimplifyRing).Where((ring, index) => index == 0 || !ring.IsEmpty).OfType<GeoLinearRing>();
    }

    private GeoCurve SimplifyRing(GeoLinearRing ring)
    {
        return SimplifyCurve(ring);
    }

    private GeoPolygon SimplifyTriangle(GeoTriangle triangle)
    {
        return SimplifyPolygon(triangle);
    }

    private GeoPolygon SimplifySurfacePolygon(GeoPolygon polygon)
    {
        return SimplifyPolygon(polygon);
    }

    /// <summary>
    /// Pairs a dropped vertex with the chord it was dropped from, and computes the projection
    /// lazily on first access, then caches it.
    /// </summary>
    private class PointProjection
    {
        private readonly PointF lineFrom;

        private readonly PointF lineTo;

        private readonly PointF point;

        private PointF? projection;

        public PointProjection(PointF point, PointF lineFrom, PointF lineTo)
        {
            this.point = point;
            this.lineFrom = lineFrom;
            this.lineTo = lineTo;
        }

        public PointF Projection
        {
            get
            {
                if (!projection.HasValue)
                {
                    float dx = lineTo.X - lineFrom.X;
                    float dy = lineTo.Y - lineFrom.Y;
                    float lengthSquared = dx * dx + dy * dy;
                    // factor is the dot product of (point − lineFrom) with the chord direction,
                    // divided by the squared length. For example, with lineFrom (0,0), lineTo
                    // (4,0) and point (1,2), factor = 4/16 = 0.25, which gives the projection
                    // (1,0).
                    float factor = ((point.X - lineFrom.X) * dx + (point.Y - lineFrom.Y) * dy) / lengthSquared;
                    float x = lineFrom.X + dx * factor;
                    float y = lineFrom.Y + dy * factor;
                    projection = new PointF(x, y);
                }

                return projection.Value;
            }
        }
    }
}
