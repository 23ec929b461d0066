/*
 * Four immutable region shapes (path, polygon, rectangle and a union of other regions), each
 * tagged with a fixed RegionType at construction. Each equalsWith follows the same order: same
 * reference, null, a check that the other side implements the matching interface, then a
 * shape-specific value comparison. Because of that interface check, an instance of another class
 * implementing that interface can compare equal. Polygon and union comparisons hand their list
 * matching to shared comparer instances.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PathRegion : IPathRegion, IRegion, IEquatable<IRegion>
	{
		readonly RegionType _type;
		readonly IPath _path;

		public _PathRegion(IPath path)
		{
			this._type = RegionType.PathRegion;
			this._path = path;
		}

		public RegionType type => this._type;

		public IPath path
		{
			get
			{
				return this._path;
			}
		}

		public bool equalsWith(IRegion other)
		{
			if (this == other) { return true; }
			if (other == null) { return false; }
			if (!(other is IPathRegion)) { return false; }
			var _other = other as IPathRegion;
			// Only the paths are compared, through the path's own equalsWith.
			return this.path.equalsWith(_other.path);
		}
	}

	public class _PolygonRegion : IPolygonRegion, IRegion, IEquatable<IRegion>
	{
		readonly RegionType _type;
		readonly List<IPoint> _points;

		public _PolygonRegion(System.Collections.Generic.List<IPoint> points)
		{
			this._type = RegionType.PolygonRegion;
			// The caller's list is stored without copying, so later changes to it alter this
			// region and its equality results.
			this._points = points;
		}

		public RegionType type => this._type;

		public System.Collections.Generic.List<IPoint> points => this._points;

		public bool equalsWith(IRegion other)
		{
			if (this == other) { return true; }
			if (other == null) { return false; }
			if (!(other is IPolygonRegion)) { return false; }
			var _other = other as IPolygonRegion;
			return _PointEqualityComparer._pointArrayEqualityComparer._equalsWith(this.points, _other.points);
		}
	}

	public class _RectangleRegion : IRectangleRegion, IRegion, IEquatable<IRegion>
	{
		readonly RegionType _type;
		readonly double _left;
		readonly double _top;
		readonly double _width;
		readonly double _height;

		public _RectangleRegion(double left, double top, double width, double height)
		{
			this._type = RegionType.RectangleRegion;
			this._left = left;
			this._top = top;
			this._width = width;
			this._height = height;
		}

		public RegionType type => this._type;

		public double left => this._left;

		public double top => this._top;

		public double width => this._width;

		public double height => this._height;

		public bool equalsWith(IRegion other)
		{
			IRectangleRegion _other = default(IRectangleRegion);

			if (this == other) { return true; }
			if (other == null) { return false; }
			if (!(other is IRectangleRegion)) { return false; }
			_other = other as IRectangleRegion;

			// Fields are compared with exact double equality, so (0, 0, 10, 5) and (0, 0,
			// 10.0000001, 5) are unequal. A NaN field makes two distinct instances unequal even
			// when their values match.
			if (this.left == _other.left
				&& this.top == _other.top
				&& this.width == _other.width
				&& this.height == _other.height)
			{ return true; }

			return false;
		}
	}

	public class _UnionRegion : IUnionRegion, IRegion, IEquatable<IRegion>
	{
		readonly RegionType _type;
		readonly System.Collections.Generic.List<IRegion> _regions;

		public _UnionRegion(System.Collections.Generic.List<IRegion> regions)
		{
			this._type = RegionType.UnionRegion;
			this._regions = regions;
		}

		public RegionType type => this._type;

		public System.Collections.Generic.List<IRegion> regions => this._regions;

		public bool equalsWith(IRegion other)
		{
			if (this == other) { return true; }
			if (other == null) { return false; }
			if (!(other is IUnionRegion)) { return false; }
			var _other = other as IUnionRegion;
			// Member regions are compared as whole lists by the shared region comparer rather than
			// element by element here.
			return _RegionEqualityComparer._regionArrayEqualityComparer._equalsWith(this.regions, _other.regions);
		}
	}

}
