/*
 * Keeps a region as a list of shapes, either axis-aligned rectangles or polygons, and reshapes it
 * with union, intersect and exclude operations. Union only appends a shape. Intersect and exclude
 * are applied to each stored shape and then replace the list. Rectangles clipped by a rectangle
 * use rectangle arithmetic. Every other combination goes through PolygonClipper, so rectangles
 * turn into polygons there.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public class CompiledRegion
	{
		public struct Entity
		{
			/// <summary>
			/// A rectangle is stored as two points, its location and then its width and height; any
			/// other point count is a polygon.
			/// </summary>
			public readonly PointF[] Points;

			public Entity(PointF[] points)
			{
				Points = points;
			}

			public Entity(RectangleF rect)
			{
				Points = new[] { rect.Location, new PointF(rect.Width, rect.Height) };
			}

			public bool IsRect => Points.Length == 2;
			/// <summary>
			/// Normalizes negative sizes. For example, location (10,10) with size (-4,6) gives X=6,
			/// Y=10, W=4, H=6.
			/// </summary>
			public RectangleF Rectangle => new RectangleF(System.Math.Min(Points[0].X, Points[0].X + Points[1].X), System.Math.Min(Points[0].Y, Points[0].Y + Points[1].Y), System.Math.Abs(Points[1].X), System.Math.Abs(Points[1].Y));
		}

		/// <summary>
		/// Exposes the list that is current at the moment of the call; later operations assign a
		/// new list, so a collection obtained earlier keeps the old shapes.
		/// </summary>
		public IReadOnlyCollection<Entity> Entities => _entities;

		private List<Entity> _entities = new List<Entity>();

		public CompiledRegion() { }

		public CompiledRegion(List<Entity> entities)
		{
			// Copies the entries, so later changes to the caller's list do not affect this region.
			entities.ForEach(_entities.Add);
		}

		public void Union(RectangleF rect)
		{
			_entities.Add(new Entity(rect));
		}

		public void Exclude(RectangleF rect)
		{
			if (_entities.Count == 0)
			{
				return;
			}

			List<Entity> res = new List<Entity>();

			foreach (Entity ent in Entities)
			{
				if (ent.IsRect)
				{
					RectangleF intersection = ent.Rectangle;
					intersection.Intersect(rect);

					// A rectangle that does not overlap passes through unchanged, because its
					// intersection is empty.
					res.AddRange(Exclude(ent.Rectangle, intersection).Select(x => new Entity(x)));
				}
				else
				{
					res.AddRange(Exclude(ent.Points, AsPolygon(rect)).Select(x => new Entity(x)));
				}
			}

			_entities = res;
		}

		private IEnumerable<RectangleF> Exclude(RectangleF from, RectangleF intersect)
		{
			// With no overlap the piece is kept whole; an overlap equal to the piece yields
			// nothing.
			if (intersect.IsEmpty)
			{
				yield return from;
				yield break;
			}

			if (!from.Equals(intersect))
			{
				// Splits into full-width bands above and below the hole, plus left and right
				// strips beside it. For example, from (0,0,10,10) minus (2,3,4,4) gives
				// (0,0,10,3), (0,7,10,3), (0,3,2,4) and (6,3,4,4).
				float yDelta = intersect.Top - from.Top;
				if (yDelta > float.Epsilon)
					yield return new RectangleF(from.Left, from.Top, from.Width, yDelta);
				float xDelta = from.Bottom - intersect.Bottom;
				if (xDelta > float.Epsilon)
					yield return new RectangleF(from.Left, intersect.Bottom, from.Width, xDelta);
				xDelta = intersect.Left - from.Left;
				if (xDelta > float.Epsilon)
					yield return new RectangleF(from.Left, intersect.Top, xDelta, intersect.Height);
				xDelta = from.Right - intersect.Right;
				if (xDelta > float.Epsilon)
					yield return new RectangleF(intersect.Right, intersect.Top, xDelta, intersect.Height);
			}
		}

		public void Intersect(RectangleF rect)
		{
			if (_entities.Count == 0)
			{
				return;
			}

			List<Entity> res = new List<Entity>();

			foreach (Entity ent in Entities)
			{
				if (ent.IsRect)
				{
					RectangleF intersection = ent.Rectangle;
					intersection.Intersect(rect);
					if (!intersection.IsEmpty)
						res.Add(new Entity(intersection));
				}
				else
				{
					res.AddRange(Intersect(ent.Points, AsPolygon(rect)).Select(x => new Entity(x)));
				}
			}
			_entities = res;
		}

		public void Union(PointF[] polygonPoints)
		{
			_entities.Add(new Entity(polygonPoints));
		}

		public void Intersect(PointF[] polygonPoints)
		{
			if (_entities.Count == 0)
				return;

			// ToList evaluates every clip before the list is replaced.
			_entities = Entities.SelectMany(entity =>
			{
				if (entity.IsRect)
					return Intersect(AsPolygon(entity.Rectangle), polygonPoints).Select(x => new Entity(x));
				return Intersect(entity.Points, polygonPoints).Select(x => new Entity(x));
			}).ToList();
		}

		public void Exclude(PointF[] polygonPoints)
		{
			if (_entities.Count == 0)
				return;

			_entities = Entities.SelectMany(entity =>
			{
				if (entity.IsRect)
					return Exclude(AsPolygon(entity.Rectangle), polygonPoints).Select(x => new Entity(x));
				return Exclude(entity.Points, polygonPoints).Select(x => new Entity(x));
			}).ToList();
		}

		private PointF[] AsPolygon(RectangleF rect)
		{
			// Lists the corners as top-left, top-right, bottom-right, bottom-left, which is the
			// vertex order the clipper receives for rectangles.
			return new[] { rect.Location, new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) };
		}

		private IEnumerable<PointF[]> Exclude(PointF[] from, PointF[] exclude)
		{
			return PolygonClipper.Process(from, exclude, PolygonClipper.Operation.Exclude);
		}
		private IEnumerable<PointF[]> Intersect(PointF[] from, PointF[] exclude)
		{
			return PolygonClipper.Process(from, exclude, PolygonClipper.Operation.Intersect);
		}
	}
}
