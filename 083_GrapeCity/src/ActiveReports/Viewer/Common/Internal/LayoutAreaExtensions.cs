/*
 * Extension helpers that turn layout areas into rectangles, flatten a page's header, body and
 * footer area trees into their leaf areas, and make detached snapshot copies of an area.
 * GetAllAreas lazily concatenates the direct children of the three sections and passes the
 * sequence to Recursive, which replaces every area that has children with its descendants. Detach
 * copies the geometry, content range and name into a private LayoutArea that holds no links back
 * into the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Viewer.Common;
using Rect = GrapeCity.Viewer.Common.Rect;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    public static class LayoutAreaExtensions
    {
        /// <summary>
        /// GetRectIn divides by this, so an area 2880 wide and 1440 high becomes a rectangle 2 by 1
        /// in inches.
        /// </summary>
        public const double TwipsPerInch = 1440.0;

        /// <summary>
        /// The copy keeps only Left, Top, Width, Height, ContentRange and Name; Children, Page and
        /// Parent are null, so the result cannot be used to walk the original tree.
        /// </summary>
        public static ILayoutArea Detach(this ILayoutArea area)
        {
            return new LayoutArea(area);
        }

        public static RectangleF GetRectangleF(this ILayoutArea area)
        {
            return new RectangleF(area.Left, area.Top, area.Width, area.Height);
        }

        public static Rect GetRect(this ILayoutArea area)
        {
            return new Rect(area.Left, area.Top, area.Width, area.Height);
        }

        public static Rect GetRectIn(this ILayoutArea area)
        {
            // convert from twips to inches
            return area.GetRect().Scale(1 / TwipsPerInch);
        }

        public static IEnumerable<ILayoutArea> GetAllAreas(this ILayoutPage layoutPage)
        {
            // A section that is null or has null Children is skipped, so a page with none of them
            // yields an empty sequence; Concat is lazy, so the children are read only when the
            // result is enumerated.
            var result = Enumerable.Empty<ILayoutArea>();
            if (layoutPage.Header != null && layoutPage.Header.Children != null)
            {
                var header = layoutPage.Header.Children;
                result = result.Concat(header);
            }

            if (layoutPage.BodyArea != null && layoutPage.BodyArea.Children != null)
            {
                var body = layoutPage.BodyArea.Children;
                result = result.Concat(body);
            }

            if (layoutPage.Footer != null && layoutPage.Footer.Children != null)
            {
                var footer = layoutPage.Footer.Children;
                result = result.Concat(footer);
            }

            return Recursive(result);
        }

        /// <summary>
        /// Depth-first and leaves only: an area with a non-empty Children list is never yielded
        /// itself, while an area whose Children list is null or empty counts as a leaf and is
        /// returned.
        /// </summary>
        private static IEnumerable<ILayoutArea> Recursive(IEnumerable<ILayoutArea> children)
        {
            foreach (var child in children)
            {
                if (child.Children != null && child.Children.Any())
                {
                    foreach (var layoutArea in Recursive(child.Children))
                    {
                        yield return layoutArea;
                    }
                }
                else
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Immutable snapshot: the edge flags are always false, and ReportItem throws, so callers
        /// must use ContentRange.ReportItem instead.
        /// </summary>
        private class LayoutArea : ILayoutArea
        {
            public LayoutArea(ILayoutArea area)
            {
                Left = area.Left;
                Top = area.Top;
                Width = area.Width;
                Height = area.Height;
                ContentRange = area.ContentRange;
                Name = area.Name;
            }

            public float Left { get; }

            public float Top { get; }

            public float Width { get; }

            public float Height { get; }

            public IContentRange ContentRange { get; }

            public bool IsFirstHorizontally => false;

            public bool IsLastHorizontally => false;

            public bool IsFirstVertically => false;

            public bool IsLastVertically => false;

            public IReadOnlyList<ILayoutArea> Children => null;

            public ILayoutPage Page => null;

            public ILayoutArea Parent => null;

            public string Name { get; }

            public IReportItem ReportItem => throw new Exception("Use ContentRange.ReportItem");

            public IList<InteractiveArea> InteractivityAreas => null;
        }
    }
}
