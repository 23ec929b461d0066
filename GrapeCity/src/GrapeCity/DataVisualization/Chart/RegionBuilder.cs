/*
 * Builds region objects from nullable geometric inputs, returning null instead of throwing when an
 * input is missing or unusable. Callers can share the static default instance, and each build
 * method passes the checked values straight to the matching region constructor.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class RegionBuilder : IRegionBuilder
	{
		public static readonly RegionBuilder defaultRegionBuilder = new RegionBuilder();

		public IRegion buildRectangleRegion(double? left, double? top, double? width, double? height)
		{
			// Writing !(width >= 0) also rejects NaN, because every comparison with NaN is false.
			// A width or height of zero still produces a region.
			if (left == null || top == null || width == null || height == null || !(width >= 0) || !(height >= 0))
			{
				return null;
			}
			else
			{
				return new _RectangleRegion(left.Value, top.Value, width.Value, height.Value);
			}
		}

		public IRegion buildPathRegion(IPath path)
		{
			if (path == null)
			{
				return null;
			}
			else
			{
				return new _PathRegion(path);
			}
		}

		public IRegion buildEllipseRegion(double? cx, double? cy, double? rx, double? ry)
		{
			// Unlike the rectangle, the radii are not checked for sign or NaN here.
			if (cx == null || cy == null || rx == null || ry == null)
			{
				return null;
			}
			else
			{
				return new _EllipseRegion(cx.Value, cy.Value, rx.Value, ry.Value);
			}
		}

		public IRegion buildPolygonRegion(List<IPoint> points)
		{
			// An empty point list gives null rather than an empty polygon.
			if (points == null || points.Count <= 0)
			{
				return null;
			}
			else
			{
				return new _PolygonRegion(points);
			}
		}

		public IRegion buildIntersectionRegion(List<IRegion> regions)
		{
			// Combining needs at least two regions, so a list of zero or one gives null.
			if (regions == null || regions.Count <= 1)
			{
				return null;
			}
			else
			{
				return new _IntersectionRegion(regions);
			}
		}

		public IRegion buildUnionRegion(List<IRegion> regions)
		{
			if (regions == null || regions.Count <= 1)
			{
				return null;
			}
			else
			{
				return new _UnionRegion(regions);
			}
		}
	}
}
