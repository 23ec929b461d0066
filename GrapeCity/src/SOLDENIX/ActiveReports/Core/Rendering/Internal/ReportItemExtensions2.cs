/*
 * Extension helpers that layout code uses to classify report items and derive their sizes and
 * page-break settings. One group decides whether an item is interactive, whether its children must
 * be walked, and whether it needs arranging for borders or rounded corners; the arranging check
 * relies on HasBorders. MeasureItem works out an item's size from image data, from caller-supplied
 * maximums, or from the item's own size. GetNewPage and GetPageBreak read break settings from page
 * regions and groups, and the private Convert overloads map them to BreakLocation.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Image;
using IImage = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage;
using IStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;
using IShape = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IShape;
using ITextItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextItem;
using IGroup = GrapeCity.ActiveReports.Extensibility.Rendering.IGroup;
using EndSection = GrapeCity.ActiveReports.Layout.EndSection;
using BreakLocation = GrapeCity.ActiveReports.PageReportModel.BreakLocation;
using PageBreakLocation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ReportItemExtensions2
    {
        /// <summary>
        /// The tests run in order, and the first match decides. An action, toggle or sort makes any
        /// item interactive, even a barcode. Because the barcode test comes before the
        /// ICustomReportItem test, a barcode that is also a custom item returns false. Maps and
        /// both chart kinds are always interactive.
        /// </summary>
        public static bool IsInteractive(this IReportItem reportItem)
        {
            if (reportItem == null)
            {
                return false;
            }

            var action = reportItem.Action;
            if (action != null && action.ActionType != ActionType.None)
            {
                return true;
            }

            if (reportItem is IToggleController toggle && toggle.IsToggle)
            {
                return true;
            }

            if (reportItem is ISortingController sortable && sortable.CanSort)
            {
                return true;
            }

            if (reportItem is GrapeCity.ActiveReports.Rendering.Components.Barcode.IBarcodeReportItem)
            {
                return false;
            }

            if (reportItem is ICustomReportItem)
            {
                return true;
            }

            if (reportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMap
                || reportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart
                || reportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For an AutoSize image with readable data, the result is the image's pixel dimensions
        /// plus its padding. If the format is unsupported or the dimensions are empty, the item's
        /// Width and Height in twips are used instead. The stream is disposed by the using block.
        /// If the image has no data, measuring falls through to the general rules below.
        /// </summary>
        public static Size<int> MeasureItem(this IReportItem item, int? maxWidth = null, int? maxHeight = null,
            bool useMaxSize = false)
        {
            Size<int> itemSize;
            if (item is IImage r && r.Sizing == GrapeCity.ActiveReports.PageReportModel.ImageSizing.AutoSize)
            {
                using (var imageData = r.GetImageData(false)?.Stream)
                {
                    if (imageData != null)
                    {
                        System.Drawing.Size resolution;
                        try
                        {
                            resolution = ImageHelper.GetDimensions(imageData).ToSize();
                        }
                        catch (NotSupportedException)
                        {
                            resolution = System.Drawing.Size.Empty;
                        }

                        if (resolution.IsEmpty)
                            resolution = new System.Drawing.SizeF(item.Width.ToTwips(), item.Height.ToTwips()).ToSize();
                        var style = item.Style;
                        // Each pair of paddings is summed. A null style adds no padding on either
                        // axis.
                        var padLeft = style == null ? 0 : style.PaddingLeft.ToLayoutUnits() + style.PaddingRight.ToLayoutUnits();
                        var padTop = style == null ? 0 : style.PaddingTop.ToLayoutUnits() + style.PaddingBottom.ToLayoutUnits();
                        itemSize = new Size<int>(resolution.Width + padLeft, resolution.Height + padTop);
                        return itemSize;
                    }
                }
            }

            // When both maximums are given, they become the size unchanged. When only one is
            // given, the missing side comes from item.Size(). For example, with maxWidth 500, no
            // maxHeight and a size of (200,300), the result is (500,300).
            if (useMaxSize)
            {
                if (!(maxWidth.HasValue && maxHeight.HasValue))
                {
                    // Estimate the size
                    var s = item.Size();
                    return new Size<int>(maxWidth ?? s.Width, maxHeight ?? s.Height);
                }

                return new Size<int>(maxWidth.Value, maxHeight.Value);
            }

            itemSize = item.Size();
            // Only a zero dimension is replaced by its maximum, and only when that maximum is
            // given. For example, a size of (0,300) with maxWidth 500 gives (500,300).
            return new Size<int>(
                itemSize.Width == 0 ? maxWidth ?? itemSize.Width : itemSize.Width,
                itemSize.Height == 0 ? maxHeight ?? itemSize.Height : itemSize.Height
                );
        }

        /// <summary>
        /// Text, image and line items have no child items to walk; every other item kind returns
        /// true.
        /// </summary>
        public static bool RequireChildrenEnumeration(this IReportItem item)
        {
            return !(item is ITextItem) &&
                   !(item is IImage) &&
                   !(item is ILine);
        }

        /// <summary>
        /// Whether the item needs arranging to draw its borders or rounded corners
        /// </summary>
        public static bool RequireArranging(this IReportItem item, LayoutContext2 tx)
        {
            // Because && binds tighter than ||, a generic container qualifies only when tx.IsFpl
            // is false. Data regions, banded lists, subreports and shapes qualify in either mode.
            if (item is IDataRegion || item is IReportItemContainer && !tx.IsFpl ||
                item is IBandedList || item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISubreport ||
                item is IShape)
            {
                if (item.HasBorders())
                {
                    return true;
                }

                // Only shapes can add rounding. A corner counts only if it is defined, valid and
                // non-zero, so the empty radius used by BodyRegion never triggers arranging.
                var rect = item as IShape;
                if (rect?.RoundingRadius != null)
                {
                    var rr = rect.RoundingRadius;
                    return new[] { rr.Default, rr.TopLeft, rr.TopRight, rr.BottomLeft, rr.BottomRight }
                        .Any(x => {
                            if (!x.IsUndefined)
                            {
                                return x.IsValid && !x.IsZero;
                            }
                            return false;
                        });
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// A side has a border unless its style is null, empty or "none" in any letter case. So a
        /// single "Solid" side is enough.
        /// </summary>
        public static bool HasBorders(this IReportItem item)
        {
            var style = item.Style;
            if (style == null)
            {
                return false;
            }

            return new[] { style.LeftBorderStyle, style.TopBorderStyle, style.RightBorderStyle, style.BottomBorderStyle }
                .Any(x =>
                        !string.IsNullOrEmpty(x)
                        && !x.Equals("none", StringComparison.InvariantCultureIgnoreCase)
                    );
        }

        /// <summary>
        /// IPageRegion is tested before IGroup, so an item that is both uses its page-region value.
        /// Any other item defaults to EndSection.PageBreak.
        /// </summary>
        public static EndSection GetNewPage(this IReportItem item)
        {
            if (item is IPageRegion p)
                return p.EndSection;
            if (item is IGroup g)
                return g.EndSection;
            return EndSection.PageBreak;
        }

        /// <summary>
        /// Page regions combine two flags and groups map their PageBreak value. Any other item has
        /// no break.
        /// </summary>
        public static BreakLocation GetPageBreak(this IReportItem item)
        {
            if (item is IPageRegion p)
            {
                return Convert(p.PageBreakAtStart, p.PageBreakAtEnd);
            }
            if (item is IGroup g)
            {
                return Convert(g.PageBreak);
            }
            return BreakLocation.None;
        }

        /// <summary>
        /// The flags map directly: start only gives Start, end only gives End, both give
        /// StartAndEnd and neither gives None.
        /// </summary>
        private static BreakLocation Convert(bool start, bool end)
        {
            if (!start)
            {
                if (!end)
                {
                    return BreakLocation.None;
                }
                return BreakLocation.End;
            }
            if (!end)
            {
                return BreakLocation.Start;
            }
            return BreakLocation.StartAndEnd;
        }

        /// <summary>
        /// Every PageBreakLocation has a same-named BreakLocation, including Between. Any value
        /// outside the five cases throws ArgumentOutOfRangeException.
        /// </summary>
        private static BreakLocation Convert(PageBreakLocation location)
        {
            switch (location)
            {
                case PageBreakLocation.None:
                    return BreakLocation.None;
                case PageBreakLocation.Start:
                    return BreakLocation.Start;
                case PageBreakLocation.End:
                    return BreakLocation.End;
                case PageBreakLocation.StartAndEnd:
                    return BreakLocation.StartAndEnd;
                case PageBreakLocation.Between:
                    return BreakLocation.Between;
                default:
                    throw new ArgumentOutOfRangeException("Bad location: " + location);
            }
        }
    }
}
