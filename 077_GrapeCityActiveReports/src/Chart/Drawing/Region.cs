using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Drawing
{
	/// <preliminary/>
	public sealed class Region : IDisposable
	{
		#region public methods

		public Region()
		{
		}

		private Region(IEnumerable<RegionEntity> regionEntities)
		{
			// The copy shares the entity objects with its source; those entities have only
			// readonly fields.
			_entities.AddRange(regionEntities);
		}

		public Region Clone() => new Region(_entities);

		/// <summary>
		/// Initializes a new instance of the Region class from the specified GraphicsPath.
		/// </summary>
		/// <param name="path">GraphicsPath that defines the interior of the new Region.</param>
		public static Region CreateRegion(GraphicsPath path)
		{
			var result = new Region();
			result.Union(path);
			return result;
		}

		/// <summary>
		/// Initializes this Region object to an empty interior.
		/// </summary>
		public void MakeEmpty()
		{
			_entities.Clear();
		}

		/// <summary>
		/// Updates this Region object to the union of itself and the specified GraphicsPath.
		/// </summary>
		public void Union(GraphicsPath path)
		{
			// The entity stores a clone of the path, so later edits to the caller's path do not
			// alter the region.
			_entities.Add(new RegionEntity(path, EntityAction.Include));
		}

		/// <summary>
		/// Gets a bounding RectangleF structure that bounds this Region.
		/// </summary>
		public RectangleF GetBounds()
		{
			// Seeded with Empty so a region without entities reports empty bounds.
			var bounds = new List<RectangleF> { RectangleF.Empty };

			foreach (var entity in _entities)
			{
				// Only included shapes widen the bounds; excluded or intersected ones never shrink
				// them.
				if (entity.Action != EntityAction.Include)
					continue;

				// A rectangle entity returns at once, ignoring all other entities.
				if (entity.Type == EntityType.Rectangle)
					return entity.Rectangle;
				if (entity.Type == EntityType.Path)
					bounds.Add(entity.Path.GetBounds());
				if (entity.Type == EntityType.Region)
					bounds.Add(entity.Region.GetBounds());
			}

			return GetOuterRect(bounds);
		}

		private RectangleF GetOuterRect(List<RectangleF> bounds)
		{
			//remove empty bounds if list contains non-empty bound
			if (bounds.Count > 1)
			{
				// Empty rectangles are dropped so they do not pull the bounds to the origin; if
				// all are empty, the result is Empty.
				bounds = bounds.Where(b => !b.IsEmpty).ToList();

				if (!bounds.Any())
					return RectangleF.Empty;
			}

			var left = bounds.Min(b => b.Left);
			var top = bounds.Min(b => b.Top);
			var bottom = bounds.Max(b => b.Bottom);
			var right = bounds.Max(b => b.Right);

			return new RectangleF(left, top, right - left, bottom - top);
		}

		public bool IsVisible(float x, float y)
		{
			return IsVisible(new PointF(x, y));
		}

		/// <summary>
		/// Tests whether the specified point is contained within this Region object.
		/// </summary>
		public bool IsVisible(PointF point)
		{
			// Entities apply in order, and later ones override: include sets the point inside,
			// exclude clears it, intersect keeps it only if the point is also inside.
			var isVisible = false;

			foreach (var entity in _entities)
			{
				if (entity.Action == EntityAction.Include && IsIn(entity, point))
					isVisible = true;

				if (entity.Action == EntityAction.Exclude && IsIn(entity, point))
					isVisible = false;

				if (entity.Action == EntityAction.Intersect)
					isVisible = isVisible && IsIn(entity, point);
			}

			return isVisible;
		}

		private static bool IsIn(RegionEntity obj, PointF point)
		{
			switch (obj.Type)
			{
				case EntityType.Rectangle:
				{
					return obj.Rectangle.Contains(point);
				}
				case EntityType.Region:
				{
					return obj.Region.IsVisible(point);
				}
				case EntityType.Path:
				{
					return obj.Path.IsVisible(point);
				}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion

		public void Dispose()
		{
		}

		#region RegionEntity

		private enum EntityAction : byte
		{
			Include = 0,
			Exclude = 1,
			Intersect = 2
		}

		private enum EntityType : byte
		{
			Rectangle = 0,
			Region = 1,
			Path = 2
		}

		private class RegionEntity
		{
			public readonly EntityAction Action;
			private readonly bool _initialized;
			public readonly GraphicsPath Path;
			public readonly Region Region;
			public readonly RectangleF Rectangle;
			public readonly EntityType Type;

			public RegionEntity(RectangleF rect, EntityAction action)
			{
				Rectangle = rect;
				Action = action;
				Type = EntityType.Rectangle;
				_initialized = true;
			}

			public RegionEntity(Region regionEx, EntityAction action)
			{
				Region = regionEx.Clone();
				Action = action;
				Type = EntityType.Region;
				_initialized = true;
			}

			public RegionEntity(GraphicsPath path, EntityAction action)
			{
				Path = path.Clone();
				Action = action;
				Type = EntityType.Path;
				_initialized = true;
			}

			public bool IsEmpty => !_initialized;
		}

		#endregion RegionEntity

		#region Fields

		private readonly List<RegionEntity> _entities = new List<RegionEntity>();


		#endregion
	}
}
