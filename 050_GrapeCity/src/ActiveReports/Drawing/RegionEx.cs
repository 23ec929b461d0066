/*
 * Records a region as an ordered list of entries, each a rectangle, path or nested region tagged
 * include, exclude or intersect, instead of computing the combined shape. `IsVisible` replays the
 * list in order, `GetBounds` uses the first include entry, and `Transform` maps each entry.
 * `RegionEntity` constructors clone incoming paths and regions, so later changes to the caller's
 * objects do not reach the region. Call order matters: a union added after an exclude brings back
 * points the exclude removed.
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
        /// A read-only wrapper over the live list, so entries added later show through it.
        /// </summary>
        public IReadOnlyCollection<RegionEntity> Entities => _entities.AsReadOnly();
        private List<RegionEntity> _entities = new List<RegionEntity>();
        public RegionEx Clone()
        {
            // Path and region entities are copied as well, so a path or region transformed in
            // place through one copy is not seen through the other.
            return new RegionEx
            {
                _entities = _entities.Select(e => e.Type == EntityType.Path ? new RegionEntity(e.Path, e.Action)
                    : e.Type == EntityType.Region ? new RegionEntity(e.Region, e.Action) : e).ToList()
            };
        }
        public static RegionEx CreateRegion(RectangleF rect)
        {
            var r = new RegionEx();
            r.Union(rect);
            return r;
        }

        public static RegionEx CreateRegion(PathEx path)
        {
            var r = new RegionEx();
            r.Union(path);
            return r;
        }

        /// <summary>
        /// With no entries, `IsVisible` is false for every point and `GetBounds` returns
        /// `RectangleF.Empty`.
        /// </summary>
        public static RegionEx CreateRegion()
        {
            return new RegionEx();
        }

        /// <summary>
        /// Exclude operations only append an entry; earlier entries are kept and their effect is
        /// cancelled later by replay in `IsVisible`.
        /// </summary>
        public void Exclude(PathEx path)
        {
            _entities.Add(new RegionEntity(path, EntityAction.Exclude));
        }

        public void Exclude(RectangleF rect)
        {
            _entities.Add(new RegionEntity(rect, EntityAction.Exclude));
        }

        public void Exclude(RegionEx regionToExclude)
        {
            _entities.Add(new RegionEntity(regionToExclude, EntityAction.Exclude));
        }

        public void Union(RectangleF rect)
        {
            _entities.Add(new RegionEntity(rect, EntityAction.Include));
        }

        public void Union(PathEx path)
        {
            _entities.Add(new RegionEntity(path, EntityAction.Include));
        }

        /// <summary>
        /// The other region is cloned and added as a single include entry, so its excludes and
        /// intersects act only on the other region's own shapes.
        /// </summary>
        public void Union(RegionEx region)
        {
            _entities.Add(new RegionEntity(region, EntityAction.Include));
        }

        public void Intersect(RectangleF rect)
        {
            _entities.Add(new RegionEntity(rect, EntityAction.Intersect));
        }

        public void Intersect(PathEx path)
        {
            _entities.Add(new RegionEntity(path, EntityAction.Intersect));
        }

        public void Intersect(RegionEx regionEx)
        {
            _entities.Add(new RegionEntity(regionEx, EntityAction.Intersect));
        }

        /// <summary>
        /// Only the first include entry counts; later includes, excludes and intersects are
        /// ignored. `Union((0,0,10,10))` then `Union((20,20,5,5))` gives (0,0,10,10), and a region
        /// with no include entry gives `Empty`.
        /// </summary>
        public RectangleF GetBounds()
        {
            foreach (var item in _entities)
            {
                if (item.Action != EntityAction.Include) continue;
                if (item.Type == EntityType.Rectangle)
                    return item.Rectangle;
                if (item.Type == EntityType.Path)
                    return item.Path.GetBounds();
                if (item.Type != EntityType.Region) continue;

                return item.Region.GetBounds();
            }

            return RectangleF.Empty;
        }

        /// <summary>
        /// Replays entries in order. An include containing the point sets true, an exclude
        /// containing it sets false, and an intersect keeps true only if the point is inside. With
        /// `Union((0,0,10,10))` then `Exclude((5,5,10,10))`, the point (7,7) goes true then false.
        /// </summary>
        public bool IsVisible(PointF point)
        {
            var isVisible = false;
            foreach (var item in _entities)
            {
                if (item.Action == EntityAction.Include && IsIn(item, point))
                    isVisible = true;
                if (item.Action == EntityAction.Exclude && IsIn(item, point))
                    isVisible = false;

                // The `&&` skips the containment test once the point is already outside, so an
                // intersect can only narrow the result.
                if (item.Action == EntityAction.Intersect)
                    isVisible = isVisible && IsIn(item, point);
            }
            return isVisible;
        }

        public void Transform(Matrix3x2 matrix)
        {
            for (var i = 0; i < _entities.Count; i++)
            {
                // Region and path entities are transformed in place. Clones own their own
                // copies, so a transform does not change those shapes in any clone.
                var entitiy = _entities[i];
                if (entitiy.Type == EntityType.Region)
                    entitiy.Region.Transform(matrix);
                else if (entitiy.Type == EntityType.Path)
                    entitiy.Path.Transform(matrix);
                else if (entitiy.Type == EntityType.Rectangle)
                {
                    // With no rotation or shear terms, the rectangle stays axis-aligned and is
                    // mapped directly. Rect (1,2,3,4) with M11 2, M22 -1, M31 10 and M32 0 gives
                    // location (12,-2) and size (6,-4), which `CreateRectangle` turns into
                    // (12,-6,6,4).
                    if (Math.Abs(matrix.M12) < float.Epsilon && Math.Abs(matrix.M21) < float.Epsilon)
                    {
                        var loc = new PointF(entitiy.Rectangle.Left * matrix.M11 + matrix.M31,
                            entitiy.Rectangle.Top * matrix.M22 + matrix.M32);
                        var size = new SizeF(entitiy.Rectangle.Width * matrix.M11, entitiy.Rectangle.Height * matrix.M22);
                        _entities[i] = new RegionEntity(CreateRectangle(loc, size), entitiy.Action);
                    }
                    else
                    {
                        // Rotation or shear would make the rectangle non-axis-aligned, so it
                        // becomes a path entry with the same action before transforming.
                        var path = new PathEx();
                        path.AddRectangle(entitiy.Rectangle);
                        path.Transform(matrix);
                        _entities[i] = new RegionEntity(path, entitiy.Action);
                    }
                }
            }
        }

        /// <summary>
        /// Rectangle containment uses `RectangleF.Contains`, which includes the left and top edges
        /// but not the right and bottom ones.
        /// </summary>
        private static bool IsIn(RegionEntity obj, PointF point)
        {
            switch (obj.Type)
            {
                case EntityType.Rectangle:
                    return obj.Rectangle.Contains(point);
                case EntityType.Region:
                    return obj.Region.IsVisible(point);
                case EntityType.Path:
                    return obj.Path.IsVisible(point);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Normalizes negative sizes produced by mirroring scale factors, so the stored rectangle
        /// always has a non-negative width and height.
        /// </summary>
        private static RectangleF CreateRectangle(PointF location, SizeF size)
        {
            return new RectangleF(Math.Min(location.X, location.X + size.Width),
                Math.Min(location.Y, location.Y + size.Height), Math.Abs(size.Width), Math.Abs(size.Height));
        }

        /// <summary>
        /// Immutable entry in which only the field matching `Type` is set and the other shape
        /// fields keep their defaults.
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
            /// <summary>
            /// Cloning here fixes the nested region's current entries, so later calls on the passed
            /// region do not change this entry.
            /// </summary>
            public RegionEntity(RegionEx regionEx, EntityAction action)
            {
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
    }
}
