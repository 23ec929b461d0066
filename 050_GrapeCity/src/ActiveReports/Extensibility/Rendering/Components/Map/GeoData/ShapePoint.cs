using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
    /// <summary>
    /// Represents a defined point on a coordinate plane.
    /// </summary>
    [Obsolete("This is not used anywhere, and should be removed")]
    public class ShapePoint
    {
        /// <summary>
        /// The coordinates are read-only, so a point never changes after construction.
        /// </summary>
        private readonly double _x;
        private readonly double _y;

        /// <summary>
        /// Initializes a new instance of <see cref="ShapePoint"/> class.
        /// </summary>
        public ShapePoint(double x, double y)
        {
            this._x = x;
            this._y = y;
        }

        /// <summary>
        /// Gets X coordinate.
        /// </summary>
        public double X => this._x;

        /// <summary>
        /// Gets Y coordinate.
        /// </summary>
        public double Y => this._y;
    }

    /// <summary>
    /// Represents a 3D point.
    /// </summary>
    [Obsolete("This is not used anywhere, and should be removed")]
    public sealed class ShapePointZ : ShapePoint
    {
        /// <summary>
        /// This subclass adds a Z coordinate to the base point.
        /// </summary>
        private readonly double _z;

        /// <summary>
        /// Initializes a new instance of <see cref="ShapePointZ"/> class.
        /// </summary>
        public ShapePointZ(double x, double y, double z) : base(x, y)
        {
            this._z = z;
        }

        /// <summary>
        /// Gets Z coordinate.
        /// </summary>
        public double Z => this._z;
    }

    /// <summary>
    /// Represents a 2D point with measure value.
    /// </summary>
    [Obsolete("This is not used anywhere, and should be removed")]
    public sealed class ShapePointM : ShapePoint
    {
        /// <summary>
        /// The M field holds a measure value stored next to the 2D coordinates.
        /// </summary>
        private readonly double _m;

        /// <summary>
        /// Initializes a new instance of <see cref="ShapePointM"/> class.
        /// </summary>
        public ShapePointM(double x, double y, double m) : base(x, y)
        {
            this._m = m;
        }

        /// <summary>
        /// Gets M coordinate.
        /// </summary>
        public double M => this._m;
    }

    /// <summary>
    /// Represents a 3D point with measure value.
    /// </summary>
    [Obsolete("This is not used anywhere, and should be removed")]
    public sealed class ShapePointZM : ShapePoint
    {
        /// <summary>
        /// Both Z and M are stored, so this type covers points that have height and a measure.
        /// </summary>
        private readonly double _z;
        private readonly double _m;

        /// <summary>
        /// Initializes a new instance of <see cref="ShapePointZM"/> class.
        /// </summary>
        public ShapePointZM(double x, double y, double z, double m) : base(x, y)
        {
            this._z = z;
            this._m = m;
        }

        /// <summary>
        /// Gets Z coordinate.
        /// </summary>
        public double Z => this._z;

        /// <summary>
        /// Gets M coordinate.
        /// </summary>
        public double M => this._m;
    }
}
