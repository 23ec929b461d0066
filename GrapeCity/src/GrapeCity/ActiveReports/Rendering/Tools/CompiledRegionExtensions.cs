/*
 * Compiles a RegionEx into a CompiledRegion by replaying its entity list in order on one
 * accumulator. Nested regions are compiled recursively first and their pieces applied one by one,
 * and paths are flattened into polygons. Because Exclude and Intersect do nothing on an empty
 * region, an Exclude or Intersect that comes before the first Include has no effect; for example,
 * Exclude A then Include B compiles to B alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	using static RegionEx;
	using static PathEx;

	public static class CompiledRegionExtensions
	{
		public static CompiledRegion Compile(this RegionEx region)
		{
			return Compile(region.Entities);
		}

		private static CompiledRegion Compile(IReadOnlyCollection<RegionEntity> entities)
		{
			var ret = new CompiledRegion();
			foreach (var entity in entities)
			{
				if (entity.Action == EntityAction.Exclude)
				{
					if (entity.Type == EntityType.Rectangle)
					{
						ret.Exclude(entity.Rectangle);
					}
					else if (entity.Type == EntityType.Region)
					{
						var nested = Compile(entity.Region);
						// Excluding each nested piece in turn removes their whole union, since
						// subtracting pieces one after another equals subtracting their union.
						foreach(var e in nested.Entities)
						{
							if (e.IsRect)
								ret.Exclude(e.Rectangle);
							else 
								ret.Exclude(e.Points);
						}
					}
					else if (entity.Type == EntityType.Path)
					{
						ret.Exclude(entity.Path);
					}
				}
				else if (entity.Action == EntityAction.Intersect)
				{
					if (entity.Type == EntityType.Rectangle)
					{
						ret.Intersect(entity.Rectangle);
					}
					else if (entity.Type == EntityType.Region)
					{
						var nested = Compile(entity.Region);
						var compiled = new CompiledRegion();
						// Intersecting ret with each piece in turn would leave only what lies in
						// every piece. Instead each piece is intersected with a fresh copy of ret
						// and the results are unioned, giving the part of ret inside the union of
						// the pieces.
						foreach (var e in nested.Entities)
						{
							var intersection = new CompiledRegion(new List<CompiledRegion.Entity>(ret.Entities));
							if (e.IsRect)
								intersection.Intersect(e.Rectangle);
							else 
								intersection.Intersect(e.Points);
							foreach (var ee in intersection.Entities)
							{
								if (ee.IsRect)
									compiled.Union(ee.Rectangle);
								else 
									compiled.Union(ee.Points);
							}
						}
						ret = compiled;
					}
					else if (entity.Type == EntityType.Path)
					{
						ret.Intersect(entity.Path);
					}
				}
				else if (entity.Action == EntityAction.Include)
				{
					if (entity.Type == EntityType.Rectangle)
					{
						ret.Union(entity.Rectangle);
					}
					else if (entity.Type == EntityType.Region)
					{
						var nested = Compile(entity.Region);
						foreach (var e in nested.Entities)
						{
							if (e.IsRect)
								ret.Union(e.Rectangle);
							else 
								ret.Union(e.Points);
						}
					}
					else
					{
						// Every entity type other than Rectangle and Region is treated as a path
						// here.
						ret.Union(entity.Path);
					}
				}
			}
			return ret;
		}

		public static void Exclude(this CompiledRegion rgn, PathEx path)
		{
			foreach (var poly in path.GetPolygons())
			{
				rgn.Exclude(poly.ToArray());
			}
		}

		public static void Union(this CompiledRegion rgn, PathEx path)
		{
			foreach (var poly in path.GetPolygons())
			{
				rgn.Union(poly.ToArray());
			}
		}

		/// <summary>
		/// A path with one figure is intersected directly. With several figures the part of the
		/// region outside all figures is collected on a copy and then excluded, which keeps the
		/// part inside the union of the figures.
		/// </summary>
		public static void Intersect(this CompiledRegion rgn, PathEx path)
		{
			var polygons = new List<List<PointF>>(path.GetPolygons());
			// With no figures the loop does nothing and the region is left unchanged.
			if (polygons.Count < 2)
			{
				foreach (var poly in polygons)
				{
					rgn.Intersect(poly.ToArray());
				}
				return;
			}
			var outside = new CompiledRegion(new List<CompiledRegion.Entity>(rgn.Entities));
			foreach (var poly in polygons)
			{
				outside.Exclude(poly.ToArray());
			}
			foreach (var entity in outside.Entities)
			{
				if (entity.IsRect)
					rgn.Exclude(entity.Rectangle);
				else
					rgn.Exclude(entity.Points);
			}
		}

		private static IEnumerable<List<PointF>> GetPolygons(this PathEx path)
		{
			var points = new List<PointF>(); 
			// Flattening works on a clone so the caller's path keeps its curves; any BezierTo left
			// afterwards throws.
			var flattened = path.Clone();
			flattened.Flatten(10);
			foreach (var segment in flattened.Segments)
			{
				switch (segment.Type)
				{
					case SegmentType.BezierTo:
						throw new Exception("Path should be flatten");

					// A figure end closes the current polygon; empty figures are skipped and the
					// figure-end segment adds no vertex.
					case SegmentType.FigureEnd:
						if (points.Count > 0)
						{
							yield return points;
							points = new List<PointF>();
						}
						break;
					default:
						points.Add(new PointF(segment.Point1.X, segment.Point1.Y));
						break;
				}
			}

			// Points after the last figure end still form a final polygon.
			if (points.Count > 0)
			{
				yield return points;
			}
		}
	}
}
