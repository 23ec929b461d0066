/*
 * Extension helpers that turn a map sub-item's optional location and size into a rectangle in
 * twips relative to the given bounds. A null location counts as docked and a null size as auto
 * size, and either case yields zero for the coordinates it governs. Percentage values are scaled
 * against the bounds, and other units are converted through Length.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MapUnit = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit;
    internal static class MapSubItemExtensions
    {
        public static bool IsDocked(this IMapSubItem subItem)
        {
            return subItem.MapLocation == null;
        }

        public static bool HasAutoSize(this IMapSubItem subItem)
        {
            return subItem.MapSize == null;
        }

        /// <summary>
        /// bounds must already be in twips, because percentage results go straight into
        /// Length.FromTwips; for example, a bounds width of 1440 with Left at 25 percent gives 1440
        /// * 0.25 = 360 twips.
        /// </summary>
        public static RectangleF GetBounds(this IMapSubItem subItem, RectangleF bounds)
        {
            double left = subItem.IsDocked() ? 0 : subItem.MapLocation.Left;
            double top = subItem.IsDocked() ? 0 : subItem.MapLocation.Top;
            double width = subItem.HasAutoSize() ? 0 : subItem.MapSize.Width;
            double height = subItem.HasAutoSize() ? 0 : subItem.MapSize.Height;

            Length absoluteLeft, absoluteTop;

            // A docked item has left and top set to 0 above, so this branch gives 0 twips whatever
            // the bounds are.
            if (subItem.IsDocked() || subItem.MapLocation.Unit == MapUnit.Percentage)
            {
                absoluteLeft = Length.FromTwips((float)(bounds.Width * (left / 100.0)), Length.Unit.Inches);
                absoluteTop = Length.FromTwips((float)(bounds.Height * (top / 100.0)), Length.Unit.Inches);
            }
            else
            {
                absoluteLeft = new Length(left, ConvertUnit(subItem.MapLocation.Unit));
                absoluteTop = new Length(top, ConvertUnit(subItem.MapLocation.Unit));
            }

            Length absoluteWidth, absoluteHeight;
            // In the same way, an auto-sized item has width and height set to 0, so its rectangle
            // has zero size.
            if (subItem.HasAutoSize() || subItem.MapSize.Unit == MapUnit.Percentage)
            {
                absoluteWidth = Length.FromTwips((float)(bounds.Width * (width / 100.0)), Length.Unit.Inches);
                absoluteHeight = Length.FromTwips((float)(bounds.Height * (height / 100.0)), Length.Unit.Inches);
            }
            else
            {
                absoluteWidth = new Length(width, ConvertUnit(subItem.MapSize.Unit));
                absoluteHeight = new Length(height, ConvertUnit(subItem.MapSize.Unit));
            }

            return new RectangleF(
                absoluteLeft.ToTwips(),
                absoluteTop.ToTwips(),
                absoluteWidth.ToTwips(),
                absoluteHeight.ToTwips()
                );
        }

        /// <summary>
        /// Percentage never reaches this method because both callers handle it first; any unit
        /// other than these five throws ArgumentException.
        /// </summary>
        private static Length.Unit ConvertUnit(MapUnit unit)
        {
            switch (unit)
            {
                case MapUnit.Inch:
                    return Length.Unit.Inches;
                case MapUnit.Centimeter:
                    return Length.Unit.Centimeters;
                case MapUnit.Millimeter:
                    return Length.Unit.Millimeters;
                case MapUnit.Pica:
                    return Length.Unit.Picas;
                case MapUnit.Point:
                    return Length.Unit.Points;
                default:
                    throw new ArgumentException(nameof(unit));
            }
        }
    }
}
