using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using static GrapeCity.ActiveReports.Drawing.RegionEx;
using Rect = System.Drawing.RectangleF;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Provides extension methods for <see cref="CompiledRegion"/> type.
    /// </summary>
    public static class CompiledRegionExtensions
    {
        /// <summary>
        /// Compiles a <see cref="RegionEx"/> instance into <see cref="CompiledRegion"/> instance.
        /// </summary>
        /// <param name="region">A <see cref="RegionEx"/> instance to compile.</param>
        /// <returns>A compiled region.</returns>
        public static CompiledRegion Compile(this RegionEx region)
        {
            return Compile(region.Entities);
        }

        /// <summary>
        /// Folds the entity list left to right into one region, so each entity acts on the result
        /// of all earlier ones and reordering entities changes the outcome. An empty list yields a
        /// new, empty CompiledRegion.
        /// </summary>
        private static CompiledRegion Compile(IReadOnlyCollection<RegionEx.RegionEntity> entities)
        {
            var rgn = new CompiledRegion();

            foreach (var entity in entities)
            {
                switch (entity.Action)
                {
                    case EntityAction.Exclude:
                        switch (entity.Type)
                        {
                            case EntityType.Rectangle:
                                rgn.Exclude(entity.Rectangle);
                                break;
                            case EntityType.Region:
                                // A nested region is compiled on its own first and its flattened
                                // parts are then excluded one by one; excluding each part in turn
                                // removes their union.
                                var region = Compile(entity.Region);
                                foreach (var squashEntity in region.Entities)
                                {
                                    if (squashEntity.IsRect)
                                        rgn.Exclude(squashEntity.Rectangle);
                                    else
                                        rgn.Exclude(squashEntity.Points);
                                }
                                break;
                            case EntityType.Path:
                                rgn.Exclude(entity.Path);
                                break;
                        }
                        break;
                    case EntityAction.Intersect:
                        switch (entity.Type)
                        {
                            case EntityType.Rectangle:
                                rgn.Intersect(entity.Rectangle);
                                break;
                            case EntityType.Region:
                                // Intersecting with a nested region cannot be done part by part on
                                // rgn, because each intersection would narrow the previous one and
                                // keep only the common area of all parts. Instead each part is
                                // intersected with a fresh copy of rgn and the pieces are unioned.
                                var newRegion = new CompiledRegion();
                                var region = Compile(entity.Region);
                                foreach (var squashEntity in region.Entities)
                                {
                                    // The copy keeps rgn untouched for the next part; a new list
                                    // is built so changes to tempRegion do not reach rgn's
                                    // entities.
                                    var tempRegion = new CompiledRegion(new List<CompiledRegion.Entity>(rgn.Entities));
                                    if (squashEntity.IsRect)
                                        tempRegion.Intersect(squashEntity.Rectangle);
                                    else
                                        tempRegion.Intersect(squashEntity.Points);
                                    foreach (var tempEntity in tempRegion.Entities)
                                    {
                                        if (tempEntity.IsRect)
                                            newRegion.Union(tempEntity.Rectangle);
                                        else
                                            newRegion.Union(tempEntity.Points);
                                    }
                                }
                                // Replaces rgn only after every part is handled, since each
                                // iteration still reads the original rgn.
                                rgn = newRegion;
                                break;
                            case EntityType.Path:
                                rgn.Intersect(entity.Path);
                                break;
                        }
                        break;
                    case EntityAction.Union:
                        switch (entity.Type)
                        {
                            case EntityType.Rectangle:
                                rgn.Union(entity.Rectangle);
                                break;
                            case EntityType.Region:
                                // Unioning each part of the compiled nested region in turn gives
                                // the union of the whole nested region.
                                var region = Compile(entity.Region);
                                foreach (var squashEntity in region.Entities)
                                {
                                    if (squashEntity.IsRect)
                                        rgn.Union(squashEntity.Rectangle);
                                    else
                                        rgn.Union(squashEntity.Points);
                                }
                                break;
                            case EntityType.Path:
                                rgn.Union(entity.Path);
                                break;
                        }
                        break;
                }
            }

            return rgn;
        }

        /// <summary>
        /// Excludes path from region.
        /// </summary>
        /// <param name="rgn">Region to perform excluding with a path.</param>
        /// <param name="path">Path to exclude.</param>
        public static void Exclude(this CompiledRegion rgn, PathEx path)
        {
            // Each closed figure of the path is handled as a separate polygon, so a path with
            // several figures is excluded figure by figure.
            foreach (var pts in GetPolygons(path))
            {
                rgn.Exclude(pts.ToArray());
            }
        }

        /// <summary>
        /// Unions path with region.
        /// </summary>
        /// <param name="rgn">Region to perform union with a path.</param>
        /// <param name="path">Path to union.</param>
        public static void Union(this CompiledRegion rgn, PathEx path)
        {
            foreach (var pts in GetPolygons(path))
            {
                rgn.Union(pts.ToArray());
            }
        }

        /// <summary>
        /// Intersects region with a path.
        /// </summary>
        /// <param name="rgn">Region to perform intersection with the path.</param>
        /// <param name="path">Path to intersect.</param>
        public static void Intersect(this CompiledRegion rgn, PathEx path)
        {
            // A path with one figure or none is intersected directly.
            var polygons = new List<List<PointF>>(GetPolygons(path));
            if (polygons.Count < 2)
            {
                foreach (var pts in polygons)
                    rgn.Intersect(pts.ToArray());
                return;
            }
            // With several figures the part of rgn outside all figures is collected on a copy and
            // then removed from rgn, which keeps the part of rgn inside the union of the figures.
            var outside = new CompiledRegion(new List<CompiledRegion.Entity>(rgn.Entities));
            foreach (var pts in polygons)
            {
                outside.Exclude(pts.ToArray());
            }
            foreach (var outsideEntity in outside.Entities)
            {
                if (outsideEntity.IsRect)
                    rgn.Exclude(outsideEntity.Rectangle);
                else
                    rgn.Exclude(outsideEntity.Points);
            }
        }

        /// <summary>
        /// Represents path as enumerable. Every figure has separate polygon - List of points.
        /// </summary>
        /// <param name="path">Path to enumerate.</param>
        /// <returns>Path as enumerable of polygons.</returns>
        private static IEnumerable<List<PointF>> GetPolygons(PathEx path)
        {
            var pts = new List<PointF>();
            // Flattening changes the path, so it runs on a clone and leaves the caller's path
            // unchanged.
            path = path.Clone();
            // Curves become straight segments here; the loop below relies on it and throws if a
            // BezierTo segment remains.
            path.Flatten(10);
            foreach (var segment in path.Segments)
            {
                if (segment.Type == PathEx.SegmentType.BezierTo)
                    throw new Exception("Path should be flatten");
                if (segment.Type == PathEx.SegmentType.FigureEnd)
                {
                    // Skips empty figures, so consecutive figure ends never yield a polygon with
                    // no points.
                    if (pts.Count > 0)
                        yield return pts;
                    pts = new List<PointF>();
                    continue;
                }
                // Every non-end segment contributes only its Point1 as the next vertex.
                pts.Add(new PointF(segment.Point1.X, segment.Point1.Y));
            }
            // A last figure with no closing FigureEnd is still returned.
            if (pts.Count > 0)
                yield return pts;
        }
    }
}
