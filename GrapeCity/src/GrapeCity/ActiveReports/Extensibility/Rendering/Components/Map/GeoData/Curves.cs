/*
 * Declares geometry types for map data. GeoGeometryCollection groups shapes and derives its
 * emptiness, 3D and measured flags and point count from its members, computing each one on first
 * request and keeping the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
    /// <remarks>
    /// StartPoint -> FirstPoints[1..N]-> EndPoint
    /// </remarks>
    public sealed class GeoLine : GeoLineString
    {
        //line is a simple linestring with the 2-points
        public GeoLine(IEnumerable<GeoPoint> points) : base(points) {}
    }

    /// <summary>
    /// Represents a base class for all curves.
    /// </summary>
    public abstract class GeoCurve : GeoShape
    {
        protected GeoCurve(GeometryType type)
            : base(type)
        {
        }
    }

    public class GeoGeometryCollection: GeoShape
    {
        private readonly IList<GeoShape> _shapes;
        /// <summary>
        /// Nullable caches: null means not yet computed, and each property fills its own field on
        /// first access.
        /// </summary>
        private bool? _isEmpty, _is3D, _isMeasured;
        private int? _pointsCount;

        /// <summary>
        /// Lets derived collection types pass their own GeometryType while sharing the shape list
        /// and caches.
        /// </summary>
        protected GeoGeometryCollection(GeometryType type, IEnumerable<GeoShape> shapes): base(type)
        {
            if (shapes == null)
                throw new ArgumentNullException("shapes");
            // The sequence is copied into a new list, so changes to the caller's sequence after
            // construction do not reach the collection.
            this._shapes = shapes.ToList();
        }

        public GeoGeometryCollection(IEnumerable<GeoShape> shapes): this(GeometryType.GeometryCollection, shapes)
        {
        }

        /// <summary>
        /// Iterates shapes of collection without any order.
        /// </summary>
        /// <returns>Shapes collection.</returns>
        public IEnumerable<GeoShape> Shapes
        {
            get { return _shapes; }
        }
        
        public override bool IsEmpty
        {
            // True with no shapes or when every shape is empty. The value is computed once and not
            // recomputed if member shapes change later.
            get { return _isEmpty ?? (_isEmpty = _shapes.Count == 0 || Shapes.All(a => a.IsEmpty)).Value; }
        }
        
        public override bool Is3D
        {
            get { return _is3D ?? (_is3D = Shapes.Any(a => a.Is3D)).Value; }
        }
        
        public override bool IsMeasured
        {
            get { return _isMeasured ?? (_isMeasured = Shapes.Any(a => a.IsMeasured)).Value; }
        }
        
        public override int PointsCount
        {
            // Example: members with 3 and 5 points give 8, which is stored for later calls.
            get { return _pointsCount ?? (_pointsCount = Shapes.Sum(a => a.PointsCount)).Value; }
        }
    }
}
