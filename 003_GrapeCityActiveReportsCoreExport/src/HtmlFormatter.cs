// Written for the build: the formatting helpers of the page HTML export (declared in no version of the tree). The
// export's files name them HtmlFormatter, HtmlStyleHelper and LengthConverter (several versions); those files alias
// the other two names to this class. Lengths of the layout are in twips.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal static class HtmlFormatter
    {
        /// <summary>A value for each side of a box.</summary>
        internal struct Border<T>
        {
            public Border(T left, T top, T right, T bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            public T Left;
            public T Top;
            public T Right;
            public T Bottom;
        }

        /// <summary>The CSS line style and colour of one border side.</summary>
        internal sealed class BorderHtmlStyle
        {
            public string Style;
            public string Color;

            public bool IsVisible => !string.IsNullOrEmpty(Style) && Style != "none" && Style != "hidden";
        }

        /// <summary>A style's borders: each side's CSS style and its width in twips (zero for a side not drawn).</summary>
        internal struct HtmlBorders
        {
            public Border<BorderHtmlStyle> Styles;
            public Border<float> Widths;

            public bool IsEmpty => Styles.Left == null;
        }

        /// <summary>A length in twips as CSS text in the unit given, e.g. 1440 in millimetres gives "25.4mm".</summary>
        public static string GetTranslatedLength(float twips, Length.Unit unit)
        {
            if (twips == 0f)
                return "0";
            return Length.FromTwips(twips, unit).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The report's border line style as CSS: None, Solid, Dotted, Dashed, Double, Groove ... lower case.</summary>
        public static string FixBorderLineStyle(string style)
        {
            if (string.IsNullOrEmpty(style))
                return "none";
            style = style.ToLowerInvariant();
            switch (style)
            {
                case "windowinset":
                    return "inset";
                case "dashdot":
                case "dashdotdot":
                    return "dashed";
                default:
                    return style;
            }
        }

        public static HtmlBorders GetBorders(IStyle style)
        {
            var borders = new HtmlBorders();
            if (style == null)
            {
                borders.Styles = new Border<BorderHtmlStyle>(new BorderHtmlStyle(), new BorderHtmlStyle(), new BorderHtmlStyle(), new BorderHtmlStyle());
                return borders;
            }
            borders.Styles = GetActualBorderStyles(style);
            borders.Widths = GetActualBorderWidthsTwips(style, borders.Styles);
            return borders;
        }

        public static Border<BorderHtmlStyle> GetActualBorderStyles(IStyle style)
        {
            BorderHtmlStyle Side(string sideStyle, string sideColor) => new BorderHtmlStyle
            {
                Style = FixBorderLineStyle(sideStyle ?? style.DefaultBorderStyle),
                Color = CssColor.Color(sideColor ?? style.DefaultBorderColor),
            };
            return new Border<BorderHtmlStyle>(Side(style.LeftBorderStyle, style.LeftBorderColor), Side(style.TopBorderStyle, style.TopBorderColor),
                Side(style.RightBorderStyle, style.RightBorderColor), Side(style.BottomBorderStyle, style.BottomBorderColor));
        }

        public static Border<float> GetActualBorderWidthsTwips(IStyle style, Border<BorderHtmlStyle> styles)
        {
            var d = style.DefaultBorderWidth.ToTwips();
            return new Border<float>(GetActualBorderWidth(styles.Left, style.LeftBorderWidth, d), GetActualBorderWidth(styles.Top, style.TopBorderWidth, d),
                GetActualBorderWidth(styles.Right, style.RightBorderWidth, d), GetActualBorderWidth(styles.Bottom, style.BottomBorderWidth, d));
        }

        /// <summary>A side's width in twips: zero when the side draws no line, else its own width or the default.</summary>
        public static float GetActualBorderWidth(BorderHtmlStyle style, Length width, float defaultWidth)
        {
            if (style == null || !style.IsVisible)
                return 0f;
            return width.IsValid && !width.IsUndefined ? width.ToTwips() : defaultWidth;
        }

        /// <summary>
        /// The area's border widths as lengths; with onlyOwnEdges a side where the area continues on another page
        /// (not its first or last piece) has none.
        /// </summary>
        public static Border<Length> GetAreaBorderWidths(ILayoutArea area, Length.Unit unit, bool onlyOwnEdges, Border<float>? widths = null)
        {
            var w = widths ?? GetBorders(area.GetStyle()).Widths;
            float l = w.Left, t = w.Top, r = w.Right, b = w.Bottom;
            if (onlyOwnEdges)
            {
                if (!area.IsFirstHorizontally) l = 0f;
                if (!area.IsLastHorizontally) r = 0f;
                if (!area.IsFirstVertically) t = 0f;
                if (!area.IsLastVertically) b = 0f;
            }
            return new Border<Length>(Length.FromTwips(l / 2, unit), Length.FromTwips(t / 2, unit), Length.FromTwips(r / 2, unit), Length.FromTwips(b / 2, unit));
        }

        /// <summary>What a mail table cell's size gives up for its borders, in twips.</summary>
        public static SizeF GetMarginsDelta(ILayoutArea area, Length.Unit unit, RenderOptions options, HtmlBorders borders)
        {
            if (borders.IsEmpty)
                return SizeF.Empty;
            return new SizeF(borders.Widths.Left + borders.Widths.Right, borders.Widths.Top + borders.Widths.Bottom);
        }

        /// <summary>The CSS of the area's borders (each side drawn), unless NoBorders; rounding and margins need no rule here.</summary>
        public static string GetBorderAndMarginStyleString(ILayoutArea area, Length.Unit unit, RenderOptions options, HtmlBorders borders)
        {
            if ((options & RenderOptions.NoBorders) != 0 || borders.IsEmpty)
                return string.Empty;
            var sb = new StringBuilder();
            void Side(string name, BorderHtmlStyle style, float width, bool own)
            {
                if (style == null || !style.IsVisible || width <= 0f || !own)
                    return;
                sb.AppendFormat(CultureInfo.InvariantCulture, "border-{0}:{1} {2} {3};", name, GetTranslatedLength(width, unit), style.Style, style.Color);
            }
            Side("left", borders.Styles.Left, borders.Widths.Left, area == null || area.IsFirstHorizontally);
            Side("top", borders.Styles.Top, borders.Widths.Top, area == null || area.IsFirstVertically);
            Side("right", borders.Styles.Right, borders.Widths.Right, area == null || area.IsLastHorizontally);
            Side("bottom", borders.Styles.Bottom, borders.Widths.Bottom, area == null || area.IsLastVertically);
            return sb.ToString();
        }

        /// <summary>
        /// The line height the style sets when it is more than the font's size, or none (the browser's normal line, as
        /// the layout keeps a line no lower than its font: the default 1pt is such a minimum).
        /// </summary>
        public static string GetLineHeight(IStyle style, HtmlMainContext context)
        {
            var lineHeight = style.LineHeight;
            if (!lineHeight.IsValid || lineHeight.IsUndefined || lineHeight.ToPoints() <= style.FontSize.ToPoints())
                return null;
            return lineHeight.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The format of an element's box: {0} width, {1} height, {2} top, {3} left, less what the options leave out.</summary>
        public static string GetStyleString(RenderOptions options)
        {
            var sb = new StringBuilder();
            if ((options & RenderOptions.NoWidth) == 0)
                sb.Append("width:{0};");
            if ((options & RenderOptions.NoHeight) == 0)
                sb.Append("height:{1};");
            if ((options & RenderOptions.NoPositioning) == 0)
                sb.Append("top:{2};left:{3};");
            if ((options & RenderOptions.HideOverflowStyle) != 0)
                sb.Append("overflow:hidden;");
            if ((options & RenderOptions.Invisible) != 0)
                sb.Append("visibility:hidden;");
            return sb.ToString();
        }

        /// <summary>Whether the item is cut over several pages (this area holds only a piece of it).</summary>
        public static bool IsReportItemSplittedInCpl(ILayoutArea area) =>
            !area.IsFirstVertically || !area.IsLastVertically;

        /// <summary>The picture format the graphical items are drawn in: SVG, or PNG for a mail message.</summary>
        public static string CreateImageRenderContext(RenderContext context) =>
            context.MainContext.IsMailMessageMode ? "image/png" : "image/svg+xml";

        public static string GetAreaBackgroundColor(ILayoutArea area) => area.GetStyle()?.BackgroundColor;

        public static string GetSrcUri(Uri uri, RenderContext context) => context.GetRelativeUri(uri);

        public static bool IsHidden(ILayoutArea area) => area.ReportItem?.Hidden == true;

        public static bool IsHiddenOrInlined(ILayoutArea area) => IsHidden(area);

        /// <summary>An area with neither content nor children draws nothing.</summary>
        public static bool IsExcluded(ILayoutArea area) =>
            area.ContentRange == null && (area.Children == null || area.Children.Count == 0);

        public static bool NotToBeRendered(ILayoutArea area) => IsHidden(area) || IsExcluded(area);

        /// <summary>The layout marks no area as a repeat of another: each is rendered.</summary>
        public static bool IsRepeated(ILayoutArea area) => false;

        /// <summary>Text as a JavaScript string literal.</summary>
        public static string EncodeJsString(string text) => System.Text.Json.JsonSerializer.Serialize(text ?? string.Empty);

        /// <summary>The room a check box's mark takes beside its text, added to the padding on the mark's side.</summary>
        public static void GetCheckBoxExtraPadding(ILayoutArea area, ref float left, ref float top, ref float right, ref float bottom)
        {
            if (!(area.ReportItem is ICheckBox checkBox))
                return;
            const float room = Elements.ComponentRendererBase.CheckSizeTwips + Elements.ComponentRendererBase.CheckSpacingTwips;
            switch (checkBox.CheckAlignment)
            {
                case CheckAlignment.TopLeft:
                case CheckAlignment.MiddleLeft:
                case CheckAlignment.BottomLeft:
                    left += room;
                    break;
                case CheckAlignment.TopRight:
                case CheckAlignment.MiddleRight:
                case CheckAlignment.BottomRight:
                    right += room;
                    break;
                case CheckAlignment.TopCenter:
                    top += room;
                    break;
                case CheckAlignment.BottomCenter:
                    bottom += room;
                    break;
            }
        }

        /// <summary>A padding side, widened by the border when the element fills its area (DivFullSize).</summary>
        public static Length ApplyDivFullSize(this Length padding, float borderWidth, bool divFullSize, Length.Unit unit, bool farSide)
        {
            if (!divFullSize || borderWidth <= 0f)
                return padding;
            var twips = padding.IsValid ? padding.ToTwips() : 0f;
            return Length.FromTwips(twips + borderWidth / 2, unit);
        }
    }

    /// <summary>Written for the build: the offset an area's content reaches past the area (declared in no version).</summary>
    internal struct AreaOffset
    {
        public float X;
        public float Y;
    }

    /// <summary>Written for the build (declared in no version of the tree).</summary>
    internal static class AreaMetrics
    {
        /// <summary>How far the area's children (such as a watermark) reach past its right and bottom edges, in twips.</summary>
        public static AreaOffset GetWatermarkOffset(ILayoutArea area)
        {
            var offset = new AreaOffset();
            if (area?.Children == null)
                return offset;
            foreach (var child in area.Children)
            {
                offset.X = Math.Max(offset.X, child.Left + child.Width - (area.Left + area.Width));
                offset.Y = Math.Max(offset.Y, child.Top + child.Height - (area.Top + area.Height));
            }
            return offset;
        }
    }
}
