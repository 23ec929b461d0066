/*
 * Describes a region as an ordered list of steps (include, exclude or intersect) over rectangles,
 * paths or nested regions, and never merges them into one shape. IsVisible replays the steps in
 * order for a single point, and Transform maps every step by a matrix. Each step owns a copy of
 * the path or region it was given, so later changes to the caller's object do not reach it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing
{
	public sealed class RegionEx
	{
		/// <summary>
		/// Order matters: it is the order in which IsVisible applies the steps.
		/// </summary>
		private List<RegionEntity> _entities = new List<RegionEntity>();

		/// <summary>
		/// A read-only view over the live list, so steps added later show up in it.
		/// </summary>
		public IReadOnlyCollection<RegionEntity> Entities => _entities.AsReadOnly();

		/// <summary>
		/// Copies the list and the path or region of each entry, since Transform mutates those in
		/// place; rectangle entries are replaced, not changed, so they are shared.
		/// </summary>
		public RegionEx Clone() => new RegionEx {_entities = _entities.Select(a => a.Type == EntityType.Path ? new RegionEntity(a.Path, a.Action)
			: a.Type == EntityType.Region ? new RegionEntity(a.Region, a.Action) : a).ToList()};

		public static RegionEx CreateRegion(RectangleF rect)
		{
			var region = new RegionEx();
			region.Union(rect);
			return region;
		}

		public static RegionEx CreateRegion(PathEx path)
		{
			var region = new RegionEx();
			region.Union(path);
			return region;
		}

		public static RegionEx CreateRegion() => new RegionEx();

		public void Exclude(PathEx path) => _entities.Add(new RegionEntity(path, EntityAction.Exclude));

		public void Exclude(RectangleF rect) => _entities.Add(new RegionEntity(rect, EntityAction.Exclude));

		public void Exclude(RegionEx regionToExclude) =>
			_entities.Add(new RegionEntity(regionToExclude, EntityAction.Exclude));

		public void Union(RectangleF rect) => _entities.Add(new RegionEntity(rect, EntityAction.Include));

		public void Union(PathEx path) => _entities.Add(new RegionEntity(path, EntityAction.Include));

		/// <summary>
		/// Adds a copy of the other region as one include step, so its excludes and intersects act
		/// only on its own shapes.
		/// </summary>
		public void Union(RegionEx region) => _entities.Add(new RegionEntity(region, EntityAction.Include));

		public void Intersect(RectangleF rect) => _entities.Add(new RegionEntity(rect, EntityAction.Intersect));

		public void Intersect(PathEx path) => _entities.Add(new RegionEntity(path, EntityAction.Intersect));

		public void Intersect(RegionEx regionEx) => _entities.Add(new RegionEntity(regionEx, EntityAction.Intersect));

		/// <summary>
		/// Returns the bounds of the first Include step only; excludes, intersects and any later
		/// includes do not change the result, and a list with no Include step gives
		/// RectangleF.Empty.
		/// </summary>
		public RectangleF GetBounds()
		{
			foreach (var entity in _entities)
			{
				if (entity.Action != EntityAction.Include) continue;
				if (entity.Type == EntityType.Rectangle) return entity.Rectangle;
				if (entity.Type == EntityType.Path) return entity.Path.GetBounds();
				if (entity.Type == EntityType.Region) return entity.Region.GetBounds();
			}
			return RectangleF.Empty;
		}

		/// <summary>
		/// Example: include rect A, then exclude rect B; a point inside both becomes true, then
		/// false, so the result is false.
		/// </summary>
		public bool IsVisible(PointF point)
		{
			bool result = false;
			foreach (var regionEntity in _entities)
			{
				if (regionEntity.Action == EntityAction.Include && IsIn(regionEntity, point)) result = true;
				if (regionEntity.Action == EntityAction.Exclude && IsIn(regionEntity, point)) result = false;
				// An intersect step can only keep or clear the result, so an intersect with
				// nothing before it always yields false.
				if (regionEntity.Action == EntityAction.Intersect) result = result && IsIn(regionEntity, point);
			}
			return result;
		}

		/// <summary>
		/// Nested regions and path copies are changed in place, while rectangle steps are replaced
		/// in the list.
		/// </summary>
		public void Transform(Matrix3x2 matrix)
		{
			for (int i = 0; i < _entities.Count; i++)
			{
				RegionEntity entity = _entities[i];
				if (entity.Type == EntityType.Region) entity.Region.Transform(matrix);
				else
				{
					if (entity.Type == EntityType.Path) entity.Path.Transform(matrix);
					else
					{
						if (entity.Type == EntityType.Rectangle)
						{
							// With no rotation or shear terms, a rectangle stays axis-aligned: x'
							// = x*M11 + M31 and y' = y*M22 + M32. For rect (10,20,30,40) with
							// M11=2, M22=-1, M31=5, M32=0, this gives corner (25,-20) and size
							// (60,-40), which CreateRectangle turns into (25,-60,60,40).
							if (Math.Abs(matrix.M12) < float.Epsilon && Math.Abs(matrix.M21) < float.Epsilon)
							{
								var pt1 = new PointF(entity.Rectangle.Left * matrix.M11 + matrix.M31,
									entity.Rectangle.Top * matrix.M22 + matrix.M32);
								var pt2 = new SizeF(entity.Rectangle.Width * matrix.M11,
									entity.Rectangle.Height * matrix.M22);
								_entities[i] = new RegionEntity(CreateRectangle(pt1, pt2), entity.Action);
							}
							else
							{
								// A rotated or sheared rectangle cannot stay a RectangleF, so the
								// step becomes a Path step holding the transformed outline.
								var path = new PathEx();
								path.AddRectangle(entity.Rectangle);
								path.Transform(matrix);
								_entities[i] = new RegionEntity(path, entity.Action);
							}
						}
					}
				}
			}
		}

		private static bool IsIn(RegionEntity a, PointF b)
		{
			switch (a.Type)
			{
				case EntityType.Rectangle:
					return a.Rectangle.Contains(b);
				case EntityType.Region:
					return a.Region.IsVisible(b);
				case EntityType.Path:
					return a.Path.IsVisible(b);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Mirroring (a negative M11 or M22) gives a negative size; this moves the corner to the
		/// smaller coordinate and takes absolute sizes.
		/// </summary>
		private static RectangleF CreateRectangle(PointF a, SizeF b) =>
			new RectangleF(Math.Min(a.X, a.X + b.Width), Math.Min(a.Y, a.Y + b.Height), Math.Abs(b.Width),
				Math.Abs(b.Height));

		public enum EntityAction : byte
		{
			Include,
			Exclude,
			Intersect
		}

		public enum EntityType : byte
		{
			Rectangle,
			Region,
			Path
		}
		
		/// <summary>
		/// One step of the region. Its fields are readonly, and only the field that matches Type is
		/// set.
		/// </summary>
		public class RegionEntity
		{
			private readonly bool _initialized;
			public readonly EntityAction Action;
			public readonly EntityType Type;
			public readonly RectangleF Rectangle;
			public readonly RegionEx Region;
			public readonly PathEx Path;

			public RegionEntity(RectangleF rect, EntityAction action)
			{
				Rectangle = rect;
				Action = action;
				Type = EntityType.Rectangle;
				_initialized = true;
			}

			public RegionEntity(RegionEx regionEx, EntityAction action)
			{
				// Copies the region, so the caller's later edits do not reach this step, and
				// Transform on this step does not change the caller's object.
				Region = regionEx.Clone();
				Action = action;
				Type = EntityType.Region;
				_initialized = true;
			}

			public RegionEntity(PathEx path, EntityAction action)
			{
				Path = path.Clone();
				Action = action;
				Type = EntityType.Path;
				_initialized = true;
			}

			public bool IsEmpty => !_initialized;
		}
	}
}
