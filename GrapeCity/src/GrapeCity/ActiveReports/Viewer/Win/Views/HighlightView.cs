/*
 * Paints a page's highlight overlay: search hits as filled, outlined boxes, selection frames as
 * outlines and selection areas as translucent fills. Each area's bounds are clipped to the page
 * size and scaled by the screen resolution before drawing. Selection rectangles on the same row
 * are merged first, so overlapping pieces get one fill rather than stacked ones. That fill is
 * painted last, over the other areas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal class HighlightView : IGraphicsRenderer
    {
        public static readonly Color SelectionFrameColor = Color.BlueViolet;
        private static readonly Color SelectionFillColor = Color.FromArgb(128, Color.BlueViolet);

        private readonly Color _searchResultBackColor;
        private readonly Color _searchResultForeColor;
        private readonly HighlightPage _page;
        private readonly GrapeCity.Viewer.Common.Size _size;

        public HighlightView(HighlightPage page, GrapeCity.Viewer.Common.Size size, Color searchResultForeColor, Color searchResultBackColor)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            _page = page;
            _size = size;
            // An opaque back colour (alpha 255) becomes half-transparent at alpha 128, so what
            // lies under a search hit still shows through. A colour that already has transparency
            // is kept as given.
            _searchResultBackColor = searchResultBackColor.A != 255 ? searchResultBackColor : Color.FromArgb(128, searchResultBackColor);
            _searchResultForeColor = searchResultForeColor;
        }

        public void Render(Graphics g)
        {
            // An empty page returns before any pens or brushes are created.
            if (_page.IsEmpty)
                return;

            using (var searchBrush = new SolidBrush(_searchResultBackColor))
            using (var searchPen = new Pen(_searchResultForeColor))
            using (var selFramePen = new Pen(SelectionFrameColor))
            using (var selFillBrush = new SolidBrush(SelectionFillColor))
            {
                // Clipping to the page rectangle comes before scaling, so page units are converted
                // into device pixels only for the part that lies on the page.
                Func<GrapeCity.Viewer.Common.Rect, RectangleF> convertToScreen = rect =>
                {
                    PointF resolution = GraphicsPageView.ScreenResolution;
                    return rect
                        .Intersect(new GrapeCity.Viewer.Common.Rect(GrapeCity.Viewer.Common.Point.Empty, _size))
                        .Scale(resolution.X, resolution.Y)
                        .ToSystem();
                };
                // This query is lazy and only runs in the union loop below, after the other area
                // types are drawn.
                var areasToMerge = _page.Areas.Where(a => a.AreaType == HighlightArea.Type.Selection).Select(a => convertToScreen(a.Bounds));

                foreach (var area in _page.Areas)
                {
                    RectangleF bounds = convertToScreen(area.Bounds);

                    // Selection areas fall through here; they are filled only through the merged
                    // set.
                    switch (area.AreaType)
                    {
                        case HighlightArea.Type.Search:
                            g.FillRectangle(searchBrush, bounds);
                            g.DrawRectangle(searchPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                            break;
                        case HighlightArea.Type.SelectionFrame:
                            g.DrawRectangle(selFramePen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                            break;
                    }
                }

                // Filling last puts the translucent selection over any search boxes or frames it
                // overlaps.
                foreach (var bounds in GetUnionAreas(areasToMerge))
                    g.FillRectangle(selFillBrush, bounds);
            }
        }

        private static IEnumerable<RectangleF> GetUnionAreas(IEnumerable<RectangleF> areas)
        {
            // Rectangles are grouped by exact Top and Bottom, so only pieces of one row merge.
            // Each group keeps the ascending Right order, which the scan below relies on.
            var merged = areas.OrderBy(a => a.Right).GroupBy(a => new { Top = a.Top, Bottom = a.Bottom }).Select(a => new { R = a.Key, Values = a });

            foreach (var r in merged)
            {
                var mergedArea = r.Values.First();
                foreach (var area in r.Values)
                {
                    // For example, with pieces spanning x 0–6, 5–12 and 20–25, the first two
                    // overlap and become 0–12. The third does not touch that, so 0–12 is yielded
                    // and 20–25 starts a new run.
                    if (mergedArea.IntersectsWith(area))
                        mergedArea = RectangleF.Union(mergedArea, area);
                    else
                    {
                        yield return mergedArea;
                        mergedArea = area;
                    }
                }

                // This emits the last open run of the row; each group has at least one element, so
                // First never throws.
                yield return mergedArea;
            }
        }
    }
}
