/*
 * Holds a stroked polygonal line given by a center, radius and angle list, and exposes it through
 * the shape interfaces; it never reports containing a point or intersecting a shape, and equality
 * and cloning use the four stored values.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonalLineShape : _BaseShape, IPolygonalLineShape
	{
		readonly IPoint _center;
		readonly double _radius;
		/// <summary>
		/// Stores the caller's list itself, so later changes to that list show through angles.
		/// </summary>
		readonly List<double> _angles;
		readonly double _width;

		public IPoint center { get { return _center; } }
		public double radius { get { return _radius; } }
		public List<double> angles { get { return _angles; } }
		[Obsolete("The \"IPolygonalLineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
		public double width { get { return _width; } }
		/// <summary>
		/// Reads the same backing value as the obsolete width.
		/// </summary>
		public double strokeWidth { get { return _width; } }

		public _PolygonalLineShape(IPoint center, double radius, List<double> angles, double strokeWidth)
		{
			this._center = center;
			this._radius = radius;
			this._angles = angles;
			this._width = strokeWidth;
		}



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

		public override IQueryInterface queryInterface(string name)
		{
			// Any other name falls through to the base lookup.
			if ("IPolygonalLineShape" == name) { return this; }
			return base.queryInterface(name);
		}

		public override bool equalsWith(IShape other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;
			if (!(other is _PolygonalLineShape))
				return false;

			var shape = other as _PolygonalLineShape;
			if (!shape.center.equalsWith(center))
				return false;
			if (radius != shape.radius)
				return false;
			// Lists compare by reference, so two shapes holding equal but separate angle lists are
			// unequal.
			if (angles != shape.angles)
				return false;
			if (strokeWidth != shape.strokeWidth)
				return false;
			return true;
		}

		public override IShape clone()
		{
			// Reuses the same center and angles list, so the clone compares equal to this shape.
			return new _PolygonalLineShape(center, radius, angles, strokeWidth);
		}
	}
}
