/*
 * Rectangle helpers compute the bounding union, the overlap, and inflated or centre-scaled
 * versions of IRectangle values, working on clone() results instead of the arguments.
 * RegionBuilder checks its nullable arguments and returns a concrete region, or null when an
 * argument is missing or out of range, so callers must handle null. Ellipse and intersection
 * regions hold their values in read-only fields and compare by content through equalsWith. An
 * intersection compares its child list with the shared array comparer, which compares elements
 * with the region comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{

	public class _RectangleUtility
	{
		/// <summary>
		/// Finds the smallest enclosing rectangle from the minimum left and top and the maximum
		/// right and bottom. For example, (0,0,2,2) and (1,1,3,3) as left, top, width, height give
		/// right 4 and bottom 4, so the result is Rect(0,0,4,4).
		/// </summary>
		public static IRectangle _unionOfRectangles(params IRectangle[] rectangles)
		{
			// An empty array has no first rectangle to seed the bounds, so it throws.
			if(rectangles.Length == 0)
			{

				throw new AssertError(ErrorCode.UnexpectedEmptyArray);
			}

			var left = rectangles[0].left;
			var top = rectangles[0].top;
			var right = rectangles[0].right;
			var bottom = rectangles[0].bottom;

			for(var i = 1; i < rectangles.Length; i++)
			{
				var current = rectangles[i];
				left = System.Math.Min(left, current.left);
				top = System.Math.Min(top, current.top);
				right = System.Math.Max(right, current.right);
				bottom = System.Math.Max(bottom, current.bottom);
			}

			return new Rect(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Shrinks to the common area by taking the maximum left and top and the minimum right and
		/// bottom. The same two inputs give left 1, top 1, right 2 and bottom 2, so the result is
		/// Rect(1,1,1,1).
		/// </summary>
		public static IRectangle _intersectionOfRectangle(params IRectangle[] rectangles)
		{
			if(rectangles.Length == 0)
			{

				throw new AssertError(ErrorCode.UnexpectedEmptyArray);
			}

			var left = rectangles[0].left;
			var top = rectangles[0].top;
			var right = rectangles[0].right;
			var bottom = rectangles[0].bottom;

			for(var i = 1; i < rectangles.Length; i++)
			{
				var current = rectangles[i];
				left = System.Math.Max(left, current.left);
				top = System.Math.Max(top, current.top);
				right = System.Math.Min(right, current.right);
				bottom = System.Math.Min(bottom, current.bottom);
			}

			// The negated comparisons also reject NaN bounds. Disjoint inputs return an empty
			// rectangle at the origin rather than one with negative size. Edges that only touch
			// still produce a zero-width rectangle at its real position.
			if(!(right >= left) || !(bottom >= top))
			{
				return new Rect(0, 0, 0, 0);
			}
			else
			{
				return new Rect(left, top, right - left, bottom - top);
			}
		}

		public static IRectangle _inflateRectangle(IRectangle rectangle, double dx, double dy)
		{
			// inflate is called on the clone, not on the argument.
			rectangle = rectangle.clone();
			rectangle.inflate(dx, dy);
			return rectangle;
		}

		public static IRectangle _scaleRectangle(IRectangle rectangle, double scale)
		{
			rectangle = rectangle.clone();

			// Grows or shrinks about the centre. With width 10 and scale 2, scaledWidth is 20 and
			// left moves back by 5. A zero or negative scale returns the clone unchanged.
			if(scale > 0)
			{
				var scaledWidth = rectangle.width * scale;
				var scaledHeight = rectangle.height * scale;
				rectangle.left -= ( scaledWidth - rectangle.width ) / 2;
				rectangle.top -= ( scaledHeight - rectangle.height ) / 2;
				rectangle.width = scaledWidth;
				rectangle.height = scaledHeight;
			}

			return rectangle;
		}
	}



	public class RegionBuilder: IRegionBuilder
	{
		/// <summary>
		/// Shared instance, since the builder holds no state.
		/// </summary>
		public static readonly RegionBuilder defaultRegionBuilder = new RegionBuilder();

		public IRegion buildRectangleRegion(double? left, double? top, double? width, double? height)
		{

			// Left and top may be any value, but a negative width or height yields null.
			if(left != null && top != null && width != null && height != null && width.Value >= 0 && height.Value >= 0)
			{
				return new _RectangleRegion(left.Value, top.Value, width.Value, height.Value);
			}
			else
			{
				return null;
			}
		}

		public IRegion buildPathRegion(IPath path)
		{
			if(path != null)
			{
				return new _PathRegion(path);
			}

			return null;
		}

		public IRegion buildEllipseRegion(double? cx, double? cy, double? rx, double? ry)
		{

			// Only null is checked, and the radii are passed on without a sign check.
			if(cx != null && cy != null && rx != null && ry != null)
			{
				return new _EllipseRegion(cx.Value, cy.Value, rx.Value, ry.Value);
			}
			else
			{
				return null;
			}
		}

		public IRegion buildPolygonRegion(List<IPoint> points)
		{
			if(points != null && points.Count > 0)
			{
				return new _PolygonRegion(points);
			}

			return null;
		}

		public IRegion buildIntersectionRegion(List<IRegion> regions)
		{
			// At least two regions are required. A null list, an empty list or a single region
			// yields null.
			if(regions != null && regions.Count > 1)
			{
				return new _IntersectionRegion(regions);
			}

			return null;
		}

		public IRegion buildUnionRegion(List<IRegion> regions)
		{
			if(regions != null && regions.Count > 1)
			{
				return new _UnionRegion(regions);
			}

			return null;
		}
	}

}

namespace GrapeCity.DataVisualization.Chart
{

	public class _RegionEqualityComparer:  _ObjectEqualityComparer<IRegion>
 {
		public static readonly _RegionEqualityComparer _regionEqualityComparer = new _RegionEqualityComparer();

		/// <summary>
		/// Compares region lists element by element using the region comparer above.
		/// </summary>
		public static readonly _ArrayEqualityComparer<IRegion> _regionArrayEqualityComparer = new _ArrayEqualityComparer<IRegion >(_regionEqualityComparer);
	}

}

namespace GrapeCity.DataVisualization.Chart
{
	public class _EllipseRegion:  IEllipseRegion
	{
		private readonly RegionType _type;

		private readonly double _cx;

		private readonly double _cy;

		private readonly double _rx;

		private readonly double _ry;

		public _EllipseRegion(double cx, double cy, double rx, double ry)
		{
			_type = RegionType.EllipseRegion;
			_cx = cx;
			_cy = cy;
			_rx = rx;
			_ry = ry;
		}

		public RegionType type
		{
			get
			{
				return _type;
			}
		}

		public double cx
		{
			get
			{
				return _cx;
			}
		}

		public double cy
		{
			get
			{
				return _cy;
			}
		}

		public double rx
		{
			get
			{
				return _rx;
			}
		}

		public double ry
		{
			get
			{
				return _ry;
			}
		}

		/// <summary>
		/// Checks that the type matches, then requires exact double equality for centre and radii.
		/// A NaN field makes the region unequal to everything except itself by reference.
		/// </summary>
		public bool equalsWith(IRegion other)
		{
			if(ReferenceEquals(this, other))
			{
				return true;
			}
			else if(other is IEllipseRegion )
			{
				var otherEllipse = other as IEllipseRegion ;

				if(type != otherEllipse.type)
				{
					return false;
				}

				if(cx != otherEllipse.cx)
				{
					return false;
				}

				if(cy != otherEllipse.cy)
				{
					return false;
				}

				if(rx != otherEllipse.rx)
				{
					return false;
				}

				if(ry != otherEllipse.ry)
				{
					return false;
				}


				return true;
			}
			else
			{
				return false;
			}
		}
	}

}

namespace GrapeCity.DataVisualization.Chart
{
	public class _IntersectionRegion:  IIntersectionRegion
	{
		private readonly RegionType _type;

		private readonly List<IRegion> _regions;

		public _IntersectionRegion(List<IRegion> regions)
		{
			_type = RegionType.IntersectionRegion;
			// Keeps the list reference it is given.
			_regions = regions;
		}

		public RegionType type
		{
			get
			{
				return _type;
			}
		}

		public List<IRegion> regions
		{
			get
			{
				return _regions;
			}
		}

		public bool equalsWith(IRegion other)
		{
			if(ReferenceEquals(this, other))
			{
				return true;
			}
			else if(other is IIntersectionRegion )
			{
				var otherIntersection = other as IIntersectionRegion ;

				return _RegionEqualityComparer._regionArrayEqualityComparer._equalsWith(regions, otherIntersection.regions);
			}
			else
			{
				return false;
			}
		}
	}

}
