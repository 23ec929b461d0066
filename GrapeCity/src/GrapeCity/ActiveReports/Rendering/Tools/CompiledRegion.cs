/*
 * Keeps a region as a flat list of entities, each an axis-aligned rectangle or a polygon. Union
 * only appends, so entities may overlap. Intersect and Exclude rebuild the list entity by entity.
 * Rectangle-with-rectangle cases use rectangle arithmetic. Any case involving a polygon turns
 * rectangles into four-corner polygons and goes through PolygonClipper, which can return several
 * polygons per entity. Intersect and Exclude do nothing on an empty region.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public class CompiledRegion
	{
		public struct Entity
		{
			public readonly PointF[] Points;

			public Entity(PointF[] points)
			{
				Points = points;
			}

			public Entity(RectangleF rect)
			{
				// A rectangle is stored as its location plus a second point holding width and
				// height, and an entity counts as a rectangle exactly when it holds two points.
				Points = new[] {rect.Location, new PointF(rect.Width, rect.Height)};
			}

			public bool IsRect => Points.Length == 2;

			/// <summary>
			/// Negative sizes are normalised: points (10,10) and (-4,6) give X 6, Y 10, width 4 and
			/// height 6.
			/// </summary>
			public RectangleF Rectangle => new RectangleF(
				Math.Min(Points[0].X, Points[0].X + Points[1].X),
				Math.Min(Points[0].Y, Points[0].Y + Points[1].Y),
				Math.Abs(Points[1].X),
				Math.Abs(Points[1].Y));
		}

		private List<Entity> _entities = new List<Entity>();

		public IReadOnlyCollection<Entity> Entities => _entities;
		
		public CompiledRegion()
		{
			
		}

		public CompiledRegion(List<Entity> entities)
		{
			entities.ForEach(_entities.Add);
		}

		public void Union(RectangleF rect)
		{
			_entities.Add(new Entity(rect));
		}

		public void Exclude(RectangleF rect)
		{
			if (_entities.Count == 0)
				return;
			
			List<Entity> newEnt = new List<Entity>();
			foreach (Entity entity in Entities)
			{
				if (entity.IsRect)
				{
					var intersect = entity.Rectangle; 
					intersect.Intersect(rect);
					newEnt.AddRange(Exclude(entity.Rectangle, intersect).Select(a => new Entity(a)));
				}
				else
				{
					newEnt.AddRange(Exclude(entity.Points, AsPolygon(rect)).Select(a => new Entity(a)));
				}
			}
			_entities = newEnt;
		}

		private IEnumerable<RectangleF> Exclude(RectangleF from, RectangleF intersect)
		{
			// An empty overlap returns the rectangle whole, so entities the excluded rectangle
			// misses survive unchanged.
			if (intersect.IsEmpty)
			{
				yield return from;
				yield break;
			}

			if (from.Equals(intersect))
				yield break;

			{
				// The remainder is cut into at most four non-overlapping pieces: full-width bands
				// above and below the hole, then left and right strips only as tall as the hole.
				// Example: (0,0,10,10) minus (3,4,2,2) gives (0,0,10,4), (0,6,10,4), (0,4,3,2) and
				// (5,4,5,2).
				var h = intersect.Top - from.Top;
				if (h > float.Epsilon)
					yield return new RectangleF(from.Left, from.Top, from.Width, h);
			}
			{
				var h = from.Bottom - intersect.Bottom;
				if (h > float.Epsilon)
					yield return new RectangleF(from.Left, intersect.Bottom, from.Width, h);
			}

			{
				var w = intersect.Left - from.Left;
				if (w > float.Epsilon)
					yield return new RectangleF(from.Left, intersect.Top, w, intersect.Height);
			}
			{
				var w = from.Right - intersect.Right;
				if (w > float.Epsilon)
					yield return new RectangleF(intersect.Right, intersect.Top, w, intersect.Height);
			}
		}

		public void Intersect(RectangleF rect)
		{
			if (_entities.Count == 0)
				return;
			
			List<Entity> newEnt = new List<Entity>();
			foreach (Entity entity in Entities)
			{
				if (entity.IsRect)
				{
					var intersect = entity.Rectangle;
					intersect.Intersect(rect);
					// Entities with no overlap are dropped.
					if (!intersect.IsEmpty)
					{
						newEnt.Add(new Entity(intersect));
					}
				}
				else
				{
					newEnt.AddRange(Intersect(entity.Points, AsPolygon(rect)).Select(a => new Entity(a)));
				}
			}
			_entities = newEnt;
		}

		
		public void Union(PointF[] polygonPoints)
		{
			_entities.Add(new Entity(polygonPoints));
		}

		public void Intersect(PointF[] polygonPoints)
		{
			if (_entities.Count == 0)
				return;
			
			// Rectangle entities are clipped here as four-corner polygons, not with rectangle
			// arithmetic.
			_entities = Entities.SelectMany(a =>
			{
				if (a.IsRect)
					return Intersect(AsPolygon(a.Rectangle), polygonPoints).Select(b => new Entity(b));
				return Intersect(a.Points, polygonPoints).Select(b => new Entity(b));
			}).ToList();
		}

		public void Exclude(PointF[] polygonPoints)
		{
			if (_entities.Count == 0)
				return;
			
			_entities = Entities.SelectMany(a =>
			{
				if (a.IsRect)
					return Exclude(AsPolygon(a.Rectangle), polygonPoints).Select(b => new Entity(b));
				return Exclude(a.Points, polygonPoints).Select(b => new Entity(b));
			}).ToList();
		}

		private PointF[] AsPolygon(RectangleF a)
		{
			// Corners run top-left, top-right, bottom-right, bottom-left, which is clockwise in
			// y-down coordinates.
			return new[]
			{
				a.Location,
				new PointF(a.Right, a.Top),
				new PointF(a.Right, a.Bottom),
				new PointF(a.Left, a.Bottom),
			};
		}

		private IEnumerable<PointF[]> Exclude(PointF[] a, PointF[] b)
		{
			return PolygonClipper.Process(a, b, PolygonClipper.Operation.Exclude);
		}

		private IEnumerable<PointF[]> Intersect(PointF[] a, PointF[] b)
		{
			return PolygonClipper.Process(a, b, PolygonClipper.Operation.Intersect);
		}
	}
}
