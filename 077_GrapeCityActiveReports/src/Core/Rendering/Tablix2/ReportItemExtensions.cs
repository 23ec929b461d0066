/*
 * Extension methods that turn a report item's Length-based position and size into integer twip
 * layout values. Location and Size together give the item's normalised bounds, so a line drawn
 * with negative width or height still gets a positive-size rectangle whose corner is its smallest
 * coordinates.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    /// <exclude/>
    internal static class ReportItemExtensions
    {
        /// <summary>
        /// Twips are truncated toward zero when cast to int, so fractions of a twip are dropped.
        /// </summary>
        public static int ToLayoutUnits(this Length len)
        {
            return (int)len.ToTwips();
        }

        public static Rect<int> GetBounds(this IReportItem item)
        {
            // A null item yields an empty rectangle instead of failing.
            if (item is null)
                return Rect<int>.Empty;

            return new Rect<int>(item.Location(), item.Size());
        }

        public static Point<int> Location(this IReportItem item)
        {
            int left = item.Left.ToLayoutUnits();
            int top = item.Top.ToLayoutUnits();

            // Example: a line with Left 1000 and Width -400 gets left 600, and Size reports width
            // 400.
            if (item is ILine)
            {
                // item's location is determined by its smallest X and Y coordinates
                int w = item.Width.ToLayoutUnits();
                if (w < 0)
                    left += w;

                int h = item.Height.ToLayoutUnits();
                if (h < 0)
                    top += h;
            }

            return new Point<int>(left, top);
        }

        public static Layout.Size<int> Size(this IReportItem item)
        {
            int w = Math.Abs(item.Width.ToLayoutUnits());
            int h = Math.Abs(item.Height.ToLayoutUnits());
            return new Layout.Size<int>(w, h);
        }
    }
}
