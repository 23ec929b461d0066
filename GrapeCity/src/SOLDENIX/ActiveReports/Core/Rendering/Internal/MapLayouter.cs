/*
 * Computes rectangles for a map's main sub-item and its dockable sub-items inside given bounds,
 * and returns them keyed by item. Layout splits the dockable items three ways. Floating items are
 * placed at their own offsets. Docked items flagged DockOutsideViewport are placed against the
 * full bounds first. The main item then takes either its explicit rectangle or the space those
 * items leave, and the remaining docked items are placed inside the main item's content box. Each
 * docked item starts at an anchored rectangle from GetOriginalRect; if that spot collides or
 * leaves the area, FindFreePosition walks candidate coordinates that CreateCandidate derives from
 * the edges of items already in itemRects. The itemRects field is the shared state: every
 * placement is added to it and later searches read it, so placement order decides which item
 * yields.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Only the measurer persists between calls; each non-empty Layout call starts a fresh
    /// itemRects.
    /// </summary>
    internal class MapLayouter
    {
        /// <summary>
        /// Returns an item's content size for the space offered. Measure hands it space with
        /// margins already removed and adds the margins back to its result.
        /// </summary>
        readonly Func<IMapSubItem, SizeF, SizeF> measurer;
        /// <summary>
        /// Rectangles recorded so far in the current Layout call. CreateCandidate passes this same
        /// dictionary to PositionCandidate, which reads it for edge coordinates and collision
        /// tests.
        /// </summary>
        Dictionary<IMapSubItem, RectangleF> itemRects;
        public MapLayouter(Func<IMapSubItem, SizeF, SizeF> measurer)
        {
            if (measurer == null)
            {
                throw new ArgumentNullException(
                    "measurer");
            }
            this.measurer = measurer;
        }
        /// <summary>
        /// Keeps margins outside the measurer by taking them off the offered size and adding them
        /// back to the result. With available width 4000 and left and right margins of 100 each,
        /// the measurer sees 3800, and a returned width of 1500 becomes 1700. The reduced size is
        /// not clamped, so margins larger than the space reach the measurer as negative values.
        /// </summary>
        private SizeF Measure(IMapSubItem item, SizeF available)
        {
            var horizontal = item.LeftMargin.ToTwips() + item.RightMargin.ToTwips();
            var vertical = item.TopMargin.ToTwips() + item.BottomMargin.ToTwips();
            var measured = measurer(item, new SizeF(available.Width - horizontal, available.Height - vertical));
            return new SizeF(measured.Width + horizontal, measured.Height + vertical);
        }
        /// <summary>
        /// Chooses the space offered to an auto-sized item. A legend on a left or right side may
        /// take half the bounds' width, and one on the top or bottom half the height. Corner
        /// positions such as TopLeft count as top only, so with bounds of 8000 by 6000 a TopLeft
        /// legend gets 8000 by 3000 and a RightCenter legend gets 4000 by 6000. Any other item is
        /// offered the whole area.
        /// </summary>
        private SizeF Measure(IMapSubItem item, RectangleF bounds, RectangleF area)
        {
            if (item is IMapLegend ml)
            {
                var wScale = IsRight(ml.Position) || IsLeft(ml.Position) ? 0.5f : 1f;
                var hScale = IsTop(ml.Position) || IsBottom(ml.Position) ? 0.5f : 1f;
                return Measure(item, new SizeF(bounds.Width * wScale, bounds.Height * hScale));
            }
            return Measure(item, new SizeF(area.Width, area.Height));
        }

        /// <summary>
        /// Returns rectangles for the main item and each given item, with margins removed. Order
        /// matters: floating items are recorded first, then outside-viewport docked items, then the
        /// main item, then the rest. Each docked item avoids everything recorded before it.
        /// </summary>
        public IDictionary<IMapSubItem, RectangleF> Layout(
            RectangleF bounds,
            IMapSubItem mainItem,
            IEnumerable<IMapDockableSubItem> items)
        {
            // A rectangle with no positive width or height yields an empty result and leaves
            // itemRects untouched.
            if (bounds.IsEmpty)
            {
                return new Dictionary<IMapSubItem, RectangleF>();
            }
            itemRects = new Dictionary<IMapSubItem, RectangleF>();
            var nonOverlappedItems = new List<IMapDockableSubItem>();
            var overlappedItems = new List<IMapDockableSubItem>();
            // Each item takes exactly one of three routes: recorded at once as floating, or queued
            // for one of the two docking passes.
            foreach (var item in items)
            {
                if (MapSubItemExtensions.IsDocked(item))
                {
                    if (!item.DockOutsideViewport)
                    {
                        nonOverlappedItems.Add(item);
                    }
                    else
                    {
                        overlappedItems.Add(item);
                    }
                }
                else
                {
                    // Floating items go into itemRects before any docked item is placed, so docked
                    // items steer around them.
                    itemRects[item] = LayoutFloatingItem(item, bounds);
                }
            }

            // Items docked outside the viewport are placed against the full bounds. The returned
            // rectangle is what remains after their intrusions are cut from each side.
            var availableRect = LayoutDockedItems(bounds, bounds, overlappedItems);

            // GetBounds' Left and Top are used as offsets from the bounds' origin, giving the main
            // item's explicit rectangle in absolute coordinates.
            var autoSizedItemRect = MapSubItemExtensions.GetBounds(
                mainItem,
                bounds);
            var tempRect = new RectangleF(
                bounds.X + autoSizedItemRect.Left,
                bounds.Y + autoSizedItemRect.Top,
                autoSizedItemRect.Width,
                autoSizedItemRect.Height);

            // An auto-sized docked main item fills the space the outside items left. Otherwise it
            // keeps its explicit rectangle, which may overlap those items.
            RectangleF itemRect = MapSubItemExtensions.HasAutoSize(mainItem) &&
                MapSubItemExtensions.IsDocked(mainItem) ? availableRect : tempRect;
            itemRects[mainItem] = itemRect;
            // Inner docked items are anchored inside the main item's margin-reduced box. Legend
            // sizing uses the main item's full rectangle, passed as bounds.
            var contentRect = ApplyMargins(mainItem, itemRect);

            // The shrunken rectangle returned here is discarded: inner docked items overlay the
            // main item rather than reducing it.
            LayoutDockedItems(itemRect, contentRect, nonOverlappedItems);

            // Every stored rectangle, the main item's included, is treated as an outer box.
            // Margins are stripped only in this copy, so itemRects keeps the outer boxes that
            // collision tests used.
            return itemRects.ToDictionary(kvp => kvp.Key, kvp => ApplyMargins(kvp.Key, kvp.Value));
        }

        /// <summary>
        /// Shrinks a rectangle by the item's four margins. With rect (0, 0, 1000, 500) and margins
        /// left 50, top 20, right 30, bottom 10, the result is (50, 20, 920, 470). Size is not
        /// clamped, so oversized margins give a negative width or height.
        /// </summary>
        private static RectangleF ApplyMargins(IMapSubItem item, RectangleF rect)
        {
            var left = item.LeftMargin.ToTwips();
            var top = item.TopMargin.ToTwips();

            var right = item.RightMargin.ToTwips();
            var bottom = item.BottomMargin.ToTwips();

            var horizontal = left + right;
            var vertical = top + bottom;

            return new RectangleF(
                rect.Left + left,
                rect.Top + top,
                rect.Width - horizontal,
                rect.Height - vertical);
        }

        /// <summary>
        /// Searches for a spot for one docked item in two phases. Phase one runs if the anchored
        /// rectangle overlaps any recorded dockable item or leaves the area: it tries each
        /// orthogonal coordinate with the start and then the end coordinates, and returns the first
        /// rectangle that is clear and valid. Phase two retests the anchored rectangle against
        /// same-side items only, sliding it along the orthogonal axis. If both phases fail, the
        /// anchored rectangle is returned even though it overlaps.
        /// </summary>
        private static RectangleF FindFreePosition(PositionCandidate candidate)
        {
            RectangleF r = candidate.OriginalRect;
            // A clear, valid anchored spot skips this phase. It then also passes the same-side
            // test, so it falls through to the final return unchanged.
            if (candidate.IntersectedWithAnyItems(r))
            {
                // The outer loop fixes the offset from the docked edge, and the inner loops try
                // positions along that edge. A free slot on the current row or column therefore
                // wins over moving further inward. Index 0 of each list is the anchored
                // coordinate, so the first attempt is the original spot.
                foreach (var v in candidate.CommonOrthogonalCoordinates)
                {
                    foreach (var f in candidate.StartCoordinates)
                    {
                        r = candidate.CreateRectangle(f, v);

                        if (!candidate.IntersectedWithAnyItems(r))
                        {
                            return r;
                        }
                    }
                    // Only center positions build end coordinates; corners use the shorter
                    // constructor and leave this null. End coordinates place the item on the
                    // opposite side of existing items, for TopCenter to their left.
                    if (candidate.EndCoordinates != null)
                    {
                        foreach (var f in candidate.EndCoordinates)
                        {
                            r = candidate.CreateRectangle(f, v);

                            if (!candidate.IntersectedWithAnyItems(r))
                            {
                                return r;
                            }
                        }
                    }
                }
            }
            // Phase two ignores items on other sides. A rectangle that overlaps only, say, a
            // left-docked item is accepted here if it clears same-side items and passes the area
            // check.
            r = candidate.OriginalRect;
            if (candidate.IntersectedWithCurrentGroupItems(r))
            {
                foreach (var v in candidate.CurrentCroupOrthogonalCoordinates)
                {
                    // Index 0 of StartCoordinates is the anchored start, so only the offset from
                    // the docked edge varies in this phase.
                    var f = candidate.StartCoordinates[0];
                    r = candidate.CreateRectangle(f, v);

                    if (!candidate.IntersectedWithCurrentGroupItems(r))
                    {
                        return r;
                    }
                }
            }
            // No clear position was found, so the item keeps its anchored rectangle and may
            // overlap others.
            return candidate.OriginalRect;
        }

        /// <summary>
        /// Builds the search setup for one docked item from its position. Each case supplies the
        /// anchored rectangle and an origin: X is the anchored coordinate along the docked edge
        /// (start), Y the anchored offset from that edge (orthogonal). It also supplies a factory
        /// that turns a start and an orthogonal value into a rectangle of the anchored size,
        /// comparers and position filters for which recorded items contribute coordinates and in
        /// what order, selectors that read those coordinates, an area-leaving test and the
        /// same-side filter.
        /// </summary>
        private PositionCandidate CreateCandidate(IMapDockableSubItem item, RectangleF bounds, RectangleF area)
        {
            var context = new
            {
                availableRect = area,
                originalRect = GetOriginalRect(item, bounds, area)
            };
            switch (item.Position)
            {
                // Rows move down through the bottom edges of top, left and right items, in
                // ascending order. Along each row, x is tried at the anchor, then moving right to
                // the right edges of TopCenter, TopLeft and left items, then moving left of
                // TopCenter, TopRight and right items, largest first. Example: anchored at (3000,
                // 0) with size 2000 by 600, a TopLeft item at (0, 0, 3500, 600) yields start 3500,
                // so (3500, 0) is tried second.
                case MapPosition.TopCenter:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Left,
                            context.originalRect.Top),
                        (v, f) => new RectangleF(
                            v,
                            f,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Top, true),
                        new CoordinateComparer(context.originalRect.Left +
                            context.originalRect.Width, true),
                        new CoordinateComparer(context.originalRect.Left, false),
                        p => IsTop(p) || IsLeft(p) || IsRight(p),
                        p => p == MapPosition.TopCenter || p == MapPosition.TopLeft || IsLeft(p),
                        p => p == MapPosition.TopCenter || p == MapPosition.TopRight || IsRight(p),
                        r => r.Top + r.Height,
                        r => r.Left + r.Width,
                        r => r.Left - context.originalRect.Width,
                        r => r.Left + r.Width > context.availableRect.Left + context.availableRect.Width ||
                             r.Left < context.availableRect.Left ||
                             r.Top + r.Height > context.availableRect.Top + context.availableRect.Height,
                        p => IsTop(p));
                // Corner variant with no end coordinates: rows move down through bottom edges, and
                // along each row the item only moves right, past the right edges of TopLeft and
                // left items. Only the area's right and bottom limits are checked.
                case MapPosition.TopLeft:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Left,
                            context.originalRect.Top),
                        (v, f) => new RectangleF(
                            v,
                            f,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Top, true),
                        new CoordinateComparer(context.originalRect.Left, true),
                        p => IsTop(p) || IsLeft(p) || IsRight(p),
                        p => p == MapPosition.TopLeft || IsLeft(p),
                        r => r.Top + r.Height,
                        r => r.Left + r.Width,
                        r => r.Left + r.Width > context.availableRect.Left + context.availableRect.Width || r.Top + r.Height > context.availableRect.Top + context.availableRect.Height,
                        p => IsTop(p));
                // Mirror of TopLeft. The start list holds each TopRight or right item's left edge
                // minus this item's width, largest first, so the item only slides left. Only the
                // left and bottom limits are checked.
                case MapPosition.TopRight:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Left,
                            context.originalRect.Top),
                        (v, f) => new RectangleF(
                            v,
                            f,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Top, true),
                        new CoordinateComparer(context.originalRect.Left + context.originalRect.Width, false),
                        p => IsTop(p) || IsLeft(p) || IsRight(p),
                        p => p == MapPosition.TopRight || IsRight(p),
                        r => r.Top + r.Height,
                        r => r.Left - context.originalRect.Width,
                        r => r.Left < context.availableRect.Left || r.Top + r.Height > context.availableRect.Top + context.availableRect.Height,
                        p => IsTop(p));
                // Here origin.Y is the anchored bottom edge and the factory subtracts the height,
                // so orthogonal values are bottom edges. They come from the tops of bottom, left
                // and right items, largest first, which moves the item up. Along each row it
                // behaves like TopCenter, with the top limit checked instead of the bottom one.
                case MapPosition.BottomCenter:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Left,
                            context.originalRect.Top + context.originalRect.Height),
                        (v, f) => new RectangleF(
                            v,
                            f - context.originalRect.Height,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, false),
                        new CoordinateComparer(context.originalRect.Left + context.originalRect.Width, true),
                        new CoordinateComparer(context.originalRect.Left, false),
                        p => IsBottom(p) || IsLeft(p) || IsRight(p),
                        p => p == MapPosition.BottomLeft || p == MapPosition.BottomCenter || IsLeft(p),
                        p => p == MapPosition.BottomRight || p == MapPosition.BottomCenter || IsRight(p),
                        r => r.Top,
                        r => r.Left + r.Width,
                        r => r.Left - context.originalRect.Width,
                        r => r.Left + r.Width > context.availableRect.Left + context.availableRect.Width ||
                             r.Left < context.availableRect.Left ||
                             r.Top < context.availableRect.Top,
                        p => IsBottom(p));
                // Bottom counterpart of TopLeft: rows rise through the tops of other items, and
                // the item moves right only.
                case MapPosition.BottomLeft:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Left,
                            context.originalRect.Top + context.originalRect.Height),
                        (v, f) => new RectangleF(
                            v,
                            f - context.originalRect.Height,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, false),
                        new CoordinateComparer(context.originalRect.Left, true),
                        p => IsBottom(p) || IsLeft(p) || IsRight(p),
                        p => p == MapPosition.BottomLeft || IsLeft(p),
                        r => r.Top,
                        r => r.Left + r.Width,
                        r => r.Left + r.Width > context.availableRect.Left + context.availableRect.Width ||
                             r.Top < context.availableRect.Top,
                        p => IsBottom(p));
                // Bottom counterpart of TopRight: rows rise through the tops of other items, and
                // the item moves left only.
                case MapPosition.BottomRight:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Left,
                            context.originalRect.Top + context.originalRect.Height),
                        (v, f) => new RectangleF(
                            v,
                            f - context.originalRect.Height,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, false),
                        new CoordinateComparer(context.originalRect.Left, false),
                        p => IsBottom(p) || IsLeft(p) || IsRight(p),
                        p => p == MapPosition.BottomRight || IsRight(p),
                        r => r.Top,
                        r => r.Left - context.originalRect.Width,
                        r => r.Left < context.availableRect.Left ||
                             r.Top < context.availableRect.Top,
                        p => IsBottom(p));
                // For left-side positions the axes swap: origin.X holds the anchored bottom edge
                // and origin.Y the left edge. The factory puts the orthogonal value in x and
                // subtracts the height from the start value. Columns move right through the right
                // edges of left, top and bottom items. Along each column, the item's bottom is
                // first tried at the tops of LeftCenter, LeftBottom and bottom items, moving up.
                // Its top is then tried at the bottoms of LeftCenter, LeftTop and top items.
                case MapPosition.LeftCenter:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Top + context.originalRect.Height,
                            context.originalRect.Left),
                        (v, f) => new RectangleF(
                            f,
                            v - context.originalRect.Height,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Left, true),
                        new CoordinateComparer(context.originalRect.Top, false),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, true),
                        p => IsLeft(p) || IsTop(p) || IsBottom(p),
                        p => p == MapPosition.LeftCenter || p == MapPosition.LeftBottom || IsBottom(p),
                        p => p == MapPosition.LeftCenter || p == MapPosition.LeftTop || IsTop(p),
                        r => r.Left + r.Width,
                        r => r.Top,
                        r => r.Top + r.Height + context.originalRect.Height,
                        r => r.Top + r.Height > context.availableRect.Top + context.availableRect.Height ||
                             r.Top < context.availableRect.Top ||
                             r.Left + r.Width > context.availableRect.Left + context.availableRect.Width,
                        p => IsLeft(p));
                // The start value is the top edge, set to the bottom edges of LeftTop and top
                // items in ascending order, so the item only moves down. The bottom and right
                // limits are checked.
                case MapPosition.LeftTop:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Top,
                            context.originalRect.Left),
                        (v, f) => new RectangleF(
                            f,
                            v,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Left, true),
                        new CoordinateComparer(context.originalRect.Top, true),
                        p => IsLeft(p) || IsTop(p) || IsBottom(p),
                        p => p == MapPosition.LeftTop || IsTop(p),
                        r => r.Left + r.Width,
                        r => r.Top + r.Height,
                        r => r.Top + r.Height > context.availableRect.Top + context.availableRect.Height ||
                             r.Left + r.Width > context.availableRect.Left + context.availableRect.Width,
                        p => IsLeft(p));
                // The start value is the top edge, set to each LeftBottom or bottom item's top
                // minus this item's height, largest first, so the item only moves up.
                case MapPosition.LeftBottom:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Top,
                            context.originalRect.Left),
                        (v, f) => new RectangleF(
                            f,
                            v,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Left, true),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, false),
                        p => IsLeft(p) || IsTop(p) || IsBottom(p),
                        p => p == MapPosition.LeftBottom || IsBottom(p),
                        r => r.Left + r.Width,
                        r => r.Top - context.originalRect.Height,
                        r => r.Top < context.availableRect.Top ||
                             r.Left + r.Width > context.availableRect.Left + context.availableRect.Width,
                        p => IsLeft(p));
                // Right-side positions mirror the left ones, but the start value is the top edge
                // rather than the bottom. The factory subtracts the width from the orthogonal
                // value, which is a right edge. Columns move left to the left edges of right, top
                // and bottom items, largest first. Along each column, the item first goes above
                // RightCenter, RightBottom and bottom items, then below RightCenter, RightTop and
                // top items.
                case MapPosition.RightCenter:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Top,
                            context.originalRect.Left + context.originalRect.Width),
                        (v, f) => new RectangleF(
                            f - context.originalRect.Width,
                            v,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Left + context.originalRect.Width, false),
                        new CoordinateComparer(context.originalRect.Top, false),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, true),
                        p => IsRight(p) || IsTop(p) || IsBottom(p),
                        p => p == MapPosition.RightCenter || p == MapPosition.RightBottom || IsBottom(p),
                        p => p == MapPosition.RightCenter || p == MapPosition.RightTop || IsTop(p),
                        r => r.Left,
                        r => r.Top - context.originalRect.Height,
                        r => r.Top + r.Height,
                        r => r.Top + r.Height > context.availableRect.Top + context.availableRect.Height ||
                             r.Top < context.availableRect.Top ||
                             r.Left < context.availableRect.Left,
                        p => IsRight(p));
                // Moves down only, below RightTop and top items, checking the bottom and left
                // limits.
                case MapPosition.RightTop:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Top,
                            context.originalRect.Left + context.originalRect.Width),
                        (v, f) => new RectangleF(
                            f - context.originalRect.Width,
                            v,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Left + context.originalRect.Width, false),
                        new CoordinateComparer(context.originalRect.Top, true),
                        p => IsRight(p) || IsTop(p) || IsBottom(p),
                        p => p == MapPosition.RightTop || IsTop(p),
                        r => r.Left,
                        r => r.Top + r.Height,
                        r => r.Top + r.Height > context.availableRect.Top + context.availableRect.Height ||
                             r.Left < context.availableRect.Left,
                        p => IsRight(p));
                // Moves up only, above RightBottom and bottom items, checking the top and left
                // limits.
                case MapPosition.RightBottom:
                    return new PositionCandidate(
                        itemRects,
                        context.originalRect,
                        new System.Drawing.PointF(
                            context.originalRect.Top,
                            context.originalRect.Left + context.originalRect.Width),
                        (v, f) => new RectangleF(
                            f - context.originalRect.Width,
                            v,
                            context.originalRect.Width,
                            context.originalRect.Height),
                        new CoordinateComparer(context.originalRect.Left + context.originalRect.Width, false),
                        new CoordinateComparer(context.originalRect.Top + context.originalRect.Height, false),
                        p => IsRight(p) || IsTop(p) || IsBottom(p),
                        p => p == MapPosition.RightBottom || IsBottom(p),
                        r => r.Left,
                        r => r.Top - context.originalRect.Height,
                        r => r.Top < context.availableRect.Top ||
                             r.Left < context.availableRect.Left,
                        p => IsRight(p));
                // Positions outside these twelve produce no candidate. FindFreePosition
                // dereferences the candidate, so only items with one of these positions may reach
                // LayoutDockedItems.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sorts coordinates by their signed offset from origin, ascending or descending. Both
        /// values are shifted by the same origin, so the order follows the raw values apart from
        /// float rounding.
        /// </summary>
        private class CoordinateComparer : IComparer<float>
        {
            readonly float origin;
            readonly bool ascending;

            public CoordinateComparer(float origin, bool ascending)
            {
                this.origin = origin;
                this.ascending = ascending;
            }

            /// <summary>
            /// Example with origin 100 and values 150 and 120: the offsets are 50 and 20. Ascending
            /// returns 1 and puts 120 first; descending returns -1 and puts 150 first. Equal
            /// offsets return 0.
            /// </summary>
            public int Compare(float x, float y)
            {
                var dx = x - origin;
                var dy = y - origin;
                if (!ascending)
                {
                    if (dx < dy)
                    {
                        return 1;
                    }
                    if (dx > dy)
                    {
                        return -1;
                    }
                    return 0;
                }
                else
                {
                    if (dx > dy)
                    {
                        return 1;
                    }
                    if (dx < dy)
                    {
                        return -1;
                    }
                    return 0;
                }
            }
        }


        /// <summary>
        /// Search data for one docked item. The coordinate lists are snapshots of itemRects taken
        /// at construction, each sorted and prefixed with the anchored coordinate. The two
        /// intersection tests query the dictionary each time they run. Only entries whose key is an
        /// IMapDockableSubItem take part.
        /// </summary>
        private class PositionCandidate
        {
            readonly Func<RectangleF, bool> intersectsAnyItems;
            readonly Func<RectangleF, bool> intersectsCurrentGroupItems;
            readonly Func<float, float, RectangleF> rectangleFactory;
            List<float> commonOrthogonalCoordinates;
            List<float> currentGroupOrthogonalCoordinates;
            List<float> startCoordinates;
            List<float> endCoordinates;
            RectangleF originalRect;

            /// <summary>
            /// Corner form: passes a null end comparer, filter and selector, so EndCoordinates
            /// stays null and FindFreePosition skips the end pass.
            /// </summary>
            public PositionCandidate(
Dictionary<IMapSubItem, RectangleF> items,
RectangleF rect,
PointF origin,
Func<float, float, RectangleF> factory,
IComparer<float> orthogonalComparer,
IComparer<float> startComparer,
Func<MapPosition, bool> orthogonalWhere,
Func<MapPosition, bool> fromWhere,
Func<RectangleF, float> orthogonalSelect,
Func<RectangleF, float> fromSelect,
Func<RectangleF, bool> validate,
Func<MapPosition, bool> sameSide)
                : this(items, rect, origin, factory, orthogonalComparer, startComparer, null, orthogonalWhere, fromWhere, null, orthogonalSelect, fromSelect, null, validate, sameSide) { }

            /// <summary>
            /// orthogonalComparer orders both orthogonal lists, and startComparer and endComparer
            /// order the start and end lists. The Where delegates pick items by position, and the
            /// Select delegates read one coordinate from each picked rectangle.
            /// </summary>
            public PositionCandidate(
Dictionary<IMapSubItem, RectangleF> items,
RectangleF rect,
PointF origin,
Func<float, float, RectangleF> factory,
IComparer<float> orthogonalComparer,
IComparer<float> startComparer,
IComparer<float> endComparer,
Func<MapPosition, bool> orthogonalWhere,
Func<MapPosition, bool> fromWhere,
Func<MapPosition, bool> toWhere,
Func<RectangleF, float> orthogonalSelect,
Func<RectangleF, float> fromSelect,
Func<RectangleF, float> toSelect,
Func<RectangleF, bool> validate,
Func<MapPosition, bool> sameSide)
            {
                // These locals are captured by the lambdas below. layoutItems is the same
                // dictionary instance as the layouter's itemRects, not a copy.
                var layoutItems = items;
                var orthogonalWhereCondition = orthogonalWhere;
                var orthogonalSelectCondition = orthogonalSelect;
                var fromWhereCondition = fromWhere;
                var fromSelectCondition = fromSelect;
                var isSameSide = sameSide;
                var toWhereCondition = toWhere;
                var toSelectCondition = toSelect;
                var validateCondition = validate;

                OriginalRect = rect;

                // Offsets from the docked edge to try, one per recorded dockable item whose
                // position passes orthogonalWhere, with duplicates kept.
                CommonOrthogonalCoordinates
                    = layoutItems.Where(kvp => kvp.Key is IMapDockableSubItem).
                        Where(kvp => orthogonalWhereCondition(((IMapDockableSubItem)kvp.Key).Position)).
                        Select(kvp => orthogonalSelectCondition(kvp.Value)).ToList();
                // Positions along the edge that put the item beside items chosen by fromWhere.
                StartCoordinates
                    = layoutItems.Where(kvp => kvp.Key is IMapDockableSubItem).
                        Where(kvp => fromWhereCondition(((IMapDockableSubItem)kvp.Key).Position)).
                        Select(kvp => fromSelectCondition(kvp.Value)).ToList();

                // Orthogonal offsets from same-side items only, used by the fallback phase.
                CurrentCroupOrthogonalCoordinates
                    = layoutItems.Where(kvp => kvp.Key is IMapDockableSubItem).
                        Where(kvp => isSameSide(((IMapDockableSubItem)kvp.Key).Position)).
                        Select(kvp => orthogonalSelectCondition(kvp.Value)).ToList();
                CommonOrthogonalCoordinates.Sort(orthogonalComparer);
                StartCoordinates.Sort(startComparer);
                CurrentCroupOrthogonalCoordinates.Sort(orthogonalComparer);

                // Inserted after sorting so the anchored coordinate stays first and is tried
                // before any derived one.
                CommonOrthogonalCoordinates.Insert(0, origin.Y);
                StartCoordinates.Insert(0, origin.X);
                CurrentCroupOrthogonalCoordinates.Insert(0, origin.Y);
                // All three end parts must be present; otherwise EndCoordinates stays null.
                if (toWhereCondition != null &&
                    toSelectCondition != null &&
                    endComparer != null)
                {
                    EndCoordinates = layoutItems.Where(kvp => kvp.Key is IMapDockableSubItem).
                        Where(kvp => toWhereCondition(((IMapDockableSubItem)kvp.Key).Position)).
                        Select(kvp => toSelectCondition(kvp.Value)).ToList();
                    EndCoordinates.Sort(endComparer);
                    EndCoordinates.Insert(0, origin.X);
                }

                // True when r has a positive-area overlap with any recorded dockable rectangle, or
                // when validate flags r as leaving the area. Rectangles that only touch along an
                // edge intersect with zero width or height and count as clear.
                intersectsAnyItems = r =>
                {
                    return layoutItems.Where(kvp => kvp.Key is IMapDockableSubItem).
                        Select(kvp => kvp.Value).
                        Any(r2 =>
                        {
                            var intersection = RectangleF.Intersect(r2, r);
                            // validate runs inside Any, so it counts only when at least one
                            // dockable rectangle is recorded. With none recorded, every rectangle
                            // counts as clear.
                            return (intersection.Width > 0 && intersection.Height > 0) || validateCondition(r);
                        });
                };


                // The same test, restricted to items on the same side as the one being placed.
                intersectsCurrentGroupItems = r =>
                {
                    return layoutItems.Where(kvp => kvp.Key is IMapDockableSubItem &&
                                                     isSameSide(((IMapDockableSubItem)kvp.Key).Position)).
                        Select(kvp => kvp.Value).
                        Any(r2 =>
                        {
                            var intersection = RectangleF.Intersect(r2, r);
                            return (intersection.Width > 0 && intersection.Height > 0) || validateCondition(r);
                        });
                };
                rectangleFactory = factory;
            }
            public List<float> CommonOrthogonalCoordinates
            {
                get { return commonOrthogonalCoordinates; }
                private set { commonOrthogonalCoordinates = value; }
            }
            public List<float> CurrentCroupOrthogonalCoordinates
            {
                get { return currentGroupOrthogonalCoordinates; }
                private set { currentGroupOrthogonalCoordinates = value; }
            }
            public List<float> StartCoordinates
            {
                get { return startCoordinates; }

                private set { startCoordinates = value; }
            }
            public List<float> EndCoordinates
            {
                get { return endCoordinates; }

                private set { endCoordinates = value; }
            }

            public RectangleF OriginalRect
            {
                get { return originalRect; }

                private set { originalRect = value; }
            }

            public bool IntersectedWithAnyItems(RectangleF rect)
            {
                return intersectsAnyItems(rect);
            }

            public bool IntersectedWithCurrentGroupItems(RectangleF rect)
            {
                return intersectsCurrentGroupItems(rect);
            }

            /// <summary>
            /// The argument order is start, then orthogonal. The lambdas in CreateCandidate name
            /// these parameters v and f, in that order.
            /// </summary>
            public RectangleF CreateRectangle(float start, float orthogonal)
            {
                return rectangleFactory(start, orthogonal);
            }
        }
        /// <summary>
        /// Each position belongs to exactly one side: TopLeft counts as top only and LeftTop as
        /// left only. That decides which depth LayoutDockedItems grows and which group an item
        /// joins.
        /// </summary>
        private static bool IsTop(MapPosition position)
        {
            return position == MapPosition.TopCenter || position == MapPosition.TopLeft || position == MapPosition.TopRight;
        }
        private static bool IsBottom(MapPosition position)
        {
            return position == MapPosition.BottomCenter || position == MapPosition.BottomLeft || position == MapPosition.BottomRight;
        }
        private static bool IsLeft(MapPosition position)
        {
            return position == MapPosition.LeftCenter || position == MapPosition.LeftTop || position == MapPosition.LeftBottom;
        }
        private static bool IsRight(MapPosition position)
        {
            return position == MapPosition.RightCenter || position == MapPosition.RightTop || position == MapPosition.RightBottom;
        }
        /// <summary>
        /// Anchors the item inside area at its position. The size comes from Measure when the item
        /// is auto-sized, otherwise from the width and height GetBounds reports against area. The
        /// position GetBounds reports is not used.
        /// </summary>
        private RectangleF GetOriginalRect(IMapDockableSubItem item, RectangleF bounds, RectangleF area)
        {
            var rect = new RectangleF(0, 0, 0, 0);
            RectangleF boundRect = MapSubItemExtensions.GetBounds(item, area);
            SizeF correctedSize = MapSubItemExtensions.HasAutoSize(item) ? Measure(item, bounds, area) : new SizeF(boundRect.Width, boundRect.Height);
            // Centering offsets: with area at left 200, area width 1000 and item width 300, xShift
            // is 350, so a centered item starts at 550. A size larger than the area gives a
            // negative shift, and the item overhangs both sides.
            var xShift = area.Width / 2 - correctedSize.Width / 2;
            var yShift = area.Height / 2 - correctedSize.Height / 2;
            switch (item.Position)
            {
                case MapPosition.TopCenter:
                    rect = new RectangleF(area.Left + xShift, area.Top, correctedSize.Width, correctedSize.Height);
                    break;
                case MapPosition.TopLeft:
                    rect = new RectangleF(area.Left, area.Top, correctedSize.Width, correctedSize.Height);
                    break;
                case MapPosition.TopRight:
                    rect = new RectangleF(
                      area.Left + area.Width - correctedSize.Width,
                      area.Top,
                      correctedSize.Width,
                      correctedSize.Height);
                    break;
                case MapPosition.BottomCenter:
                    rect = new RectangleF(
                        area.Left + xShift,
                        area.Top + area.Height - correctedSize.Height,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.BottomLeft:
                    rect = new RectangleF(
                        area.Left,
                        area.Top + area.Height - correctedSize.Height,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.BottomRight:
                    rect = new RectangleF(
                        area.Left + area.Width - correctedSize.Width,
                        area.Top + area.Height - correctedSize.Height,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                // LeftBottom anchors to the same corner as BottomLeft, as do the other corner
                // pairs. They differ only in the side used for searching and for reserving space.
                case MapPosition.LeftBottom:
                    rect = new RectangleF(
                        area.Left,
                        area.Top + area.Height - correctedSize.Height,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.LeftCenter:
                    rect = new RectangleF(
                        area.Left,
                        area.Top + yShift,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.LeftTop:
                    rect = new RectangleF(
                        area.Left,
                        area.Top,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.RightBottom:
                    rect = new RectangleF(
                        area.Left + area.Width - correctedSize.Width,
                        area.Top + area.Height - correctedSize.Height,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.RightCenter:
                    rect = new RectangleF(
                        area.Left + area.Width - correctedSize.Width,
                        area.Top + yShift,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
                case MapPosition.RightTop:
                    rect = new RectangleF(
                        area.Left + area.Width - correctedSize.Width,
                        area.Top,
                        correctedSize.Width,
                        correctedSize.Height);
                    break;
            }
            // Any other position leaves the zero rectangle.
            return rect;
        }

        /// <summary>
        /// Places items in sequence, each seeing the ones already recorded, and tracks how deep
        /// into area the items on each side reach. Returns area with those depths removed. bounds
        /// is used only when sizing auto-sized items.
        /// </summary>
        private System.Drawing.RectangleF LayoutDockedItems(
            System.Drawing.RectangleF bounds,
            System.Drawing.RectangleF area,
            IEnumerable<IMapDockableSubItem> items)
        {
            var top = 0f;
            var bottom = 0f;
            var left = 0f;
            var right = 0f;
            foreach (var item in items)
            {
                var rect = FindFreePosition(CreateCandidate(item, bounds, area));
                if (IsTop(item.Position))
                {
                    // Depth runs from the area's top to the item's bottom. A top item at area top
                    // 0 with height 800 sets top to 800; items the search pushed further down
                    // reserve more.
                    top = Math.Max(top, rect.Top + rect.Height - area.Top);
                }
                if (IsBottom(item.Position))
                {
                    // A bottom item whose top is at 5500, in an area spanning 0 to 6000, reserves
                    // 500.
                    bottom = Math.Max(bottom, area.Top + area.Height - rect.Top);
                }
                if (IsLeft(item.Position))
                {
                    left = Math.Max(left, rect.Left + rect.Width - area.Left);
                }
                if (IsRight(item.Position))
                {
                    right = Math.Max(right, area.Left + area.Width - rect.Left);
                }
                // Recording the placement here makes it an obstacle for later items in this call
                // and in the later docking pass of the same Layout.
                itemRects[item] = new System.Drawing.RectangleF(
                    rect.Left,
                    rect.Top,
                    rect.Width,
                    rect.Height);
            }
            // Continuing the example with zero left and right depths, the remainder starts at 800
            // with height 6000 - 800 - 500 = 4700. Depths are not capped, so large intrusions can
            // give a negative size.
            return new System.Drawing.RectangleF(
                area.Left + left,
                area.Top + top,
                area.Width - left - right,
                area.Height - top - bottom);
        }

        /// <summary>
        /// Uses GetBounds' Left and Top as offsets from the bounds' origin. An auto-sized item gets
        /// its size from Measure, with bounds offered as both bounds and area; otherwise the size
        /// comes from GetBounds.
        /// </summary>
        System.Drawing.RectangleF LayoutFloatingItem(IMapDockableSubItem item, System.Drawing.RectangleF bounds)
        {
            var bound = MapSubItemExtensions.GetBounds(item, bounds);
            if (MapSubItemExtensions.HasAutoSize(item))
            {
                var m = Measure(item, bounds, bounds);
                return new System.Drawing.RectangleF(
                    bounds.Left + bound.Left,
                    bounds.Top + bound.Top,
                    m.Width,
                    m.Height);
            }
            else
            {
                return new System.Drawing.RectangleF(
                    bounds.X + bound.Left,
                    bounds.Y + bound.Top,
                    bound.Width,
                    bound.Height);
            }
        }
    }
}
