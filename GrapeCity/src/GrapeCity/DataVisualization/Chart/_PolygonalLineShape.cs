/*
 * Holds a polyline shape's geometry, given as a center, a radius and a list of angles, plus a
 * stroke width; it is set once in the constructor and read through getters. Hit testing reports no
 * containment and no intersection. Equality compares centers through their own equalsWith and the
 * numbers exactly, but it compares the angle lists by reference.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PolygonalLineShape : _BaseShape, IPolygonalLineShape, IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>
    {
        public IPoint center
        {
            get
            {
                return this._center;
            }
        }
        public double radius
        {
            get
            {
                return this._radius;
            }
        }
        public List<double> angles
        {
            get
            {
                return this._angles;
            }
        }
        /// <summary>
        /// Returns the same stored value as strokeWidth.
        /// </summary>
        [Obsolete("The \"IPolygonalLineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
        public double width
        {
            get
            {
                return this._strokeWidth;
            }
        }
        public double strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
        }
        /// <summary>
        /// Stores the arguments unchecked and keeps the caller's angles list itself, not a copy.
        /// </summary>
        public _PolygonalLineShape(IPoint center, double radius, List<double> angles, double strokeWidth)
        {
            this._center = center;
            this._radius = radius;
            this._angles = angles;
            this._strokeWidth = strokeWidth;
        }
        /// <summary>
        /// Always false, so no point ever falls inside this shape.
        /// </summary>
        public override bool _contains(IPoint point)
        {
            return false;
        }
        public override bool _intersectsWith(IShape other)
        {
            return false;
        }
        public override string type
        {
            get
            {
                return "PolygonalLine";
            }
        }
        /// <summary>
        /// The name "IPolygonalLineShape" resolves to this object; any other name goes to
        /// _BaseShape.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IPolygonalLineShape")
            {
                return this;
            }
            return base.queryInterface(name);
        }
        public override bool equalsWith(IShape other)
        {
            _PolygonalLineShape _polygonalLineShape;
            if (this == other)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            _polygonalLineShape = (other as _PolygonalLineShape);
            // Angles match only when both shapes hold the same list instance, so separate lists
            // with equal values give false. A clone passes this check.
            return _polygonalLineShape != null && (_polygonalLineShape.center.equalsWith(this.center) && _polygonalLineShape.radius == this.radius && _polygonalLineShape.angles == this.angles && _polygonalLineShape.strokeWidth == this.strokeWidth);
        }
        public override IShape clone()
        {
            // The clone shares the center and the angles list with this shape.
            return new _PolygonalLineShape(this.center, this.radius, this.angles, this.strokeWidth);
        }
        private readonly IPoint _center;
        private readonly double _radius;
        private readonly List<double> _angles;
        private readonly double _strokeWidth;
    }
}
