/*
 * Builds the opening HTML tag for one layout area. OpenElement merges span, position, size and
 * style data into the caller's attribute collection and then starts the element through the body
 * writer, leaving the caller to close it. Outside mail-message mode, style text is turned into
 * class names by the style manager, keyed by page number. In mail-message mode the same text stays
 * inline in the style attribute. Derived renderers implement RenderArea and use the static helpers
 * to emit bookmark anchors, document-map and TOC links, and width/height style fragments.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;


namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    using StyleRegistry = GrapeCity.ActiveReports.Core.Export.Html.Page.I.HtmlStyleWriter;
    // Common base class for renderers
    // Contains some helper methods
    internal abstract class AreaRendererBase
    {
        /// <summary>
        /// Each concrete renderer writes the markup for one layout area here; the flags carry the
        /// render options, row and column spans, and extra attribute strings that OpenElement
        /// reads.
        /// </summary>
        internal abstract void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags flags);

        // Opens an element and adds required styles.
        protected void OpenElement(RenderContext context, ILayoutArea layoutArea, RenderFlags flags, string name, NameValueCollection attrs)
        {
            // Any class names the caller already supplied are kept, and later names are appended
            // with a single space between them.
            var cls = attrs.Get("class") ?? string.Empty;
            var options = flags.Flags;
            if (name == "table")
            {
                attrs.Add("cellpadding", "0");
                attrs.Add("cellspacing", "0");
            }
            // A span of 1 is the HTML default, so span attributes are written only above 1,
            // formatted with invariant culture.
            if (flags.RowSpan > 1)
                attrs.Add("rowspan", flags.RowSpan.ToString(CultureInfo.InvariantCulture));
            if (flags.ColSpan > 1)
                attrs.Add("colspan", flags.ColSpan.ToString(CultureInfo.InvariantCulture));
            var frozen = (options & RenderOptions.IsFrozen) != 0;
            // needSplit is never true in mail-message mode; it selects the shape slicing branch
            // below and stops the DivFullSize offset reset.
            var needSplit = HtmlFormatter.IsReportItemSplittedInCpl(layoutArea) && !context.MainContext.IsMailMessageMode;
            var styleSb = new StringBuilder();
            styleSb.Append(attrs.Get("style") ?? string.Empty);

            if (layoutArea.ContentRange != null)
            {
                var areaStyle = layoutArea.GetStyle();
                var delayed = false;
                // When DelayedRender is set and the style manager does not yet hold this area's
                // style, the style text is written inline rather than referenced by class name.
                if ((options & RenderOptions.DelayedRender) != 0 && !context.MainContext.StyleManager.HasStyle(areaStyle, layoutArea, context, options))
                    delayed = true;
                var styleText = context.MainContext.StyleManager.GetStyle(areaStyle, layoutArea, context, options);
                if (!delayed && !context.MainContext.IsMailMessageMode)
                {
                    if (cls.Length > 0)
                        cls += " ";
                    cls += context.MainContext.StyleManager.GetStyleName(styleText, context.PageNumber);
                }
                else
                    styleSb.Append(styleText);
                // The tooltip comes from the content range owner; an empty or null tooltip adds no
                // title attribute.
                var tooltip = layoutArea.ContentRange.Owner?.ToolTip ?? string.Empty;
                if (!string.IsNullOrEmpty(tooltip))
                    attrs.Add("title", tooltip);
            }

            var isToggle = (layoutArea.ReportItem as IToggleController)?.IsToggle == true;
            // Toggle items never get HideOverflowStyle; only the local options copy changes, so
            // the caller's flags are untouched.
            if ((options & RenderOptions.HideOverflow) != 0 && !isToggle)
                options |= RenderOptions.HideOverflowStyle;
            // Relative positioning needs ForceRelative without IsFrozen; otherwise div and table
            // become absolute except in mail-message mode, and other elements get no position at
            // all.
            var position = (options & RenderOptions.ForceRelative) != 0 && (options & RenderOptions.IsFrozen) == 0 ? "position:relative;" : string.Empty;
            if ((string.IsNullOrEmpty(position)) && (name == "div" || name == "table"))
            {
                if (!context.MainContext.IsMailMessageMode)
                    position = "position:absolute;";
            }
            // Offsets are relative to the parent area; an area with no parent keeps its own Top
            // and Left.
            var top = layoutArea.Top - (layoutArea.Parent?.Top ?? 0f);
            var left = layoutArea.Left - (layoutArea.Parent?.Left ?? 0f);
            var layoutDrawsOut = (options & RenderOptions.DivFullSize) != 0;
            // These paddings are the area's border widths, filled only when a style exists and the
            // style manager is a StyleRegistry; otherwise all four stay zero.
            var paddings = new HtmlFormatter.Border<Length>(Length.Zero, Length.Zero, Length.Zero, Length.Zero);
            var style = layoutArea.GetStyle();
            if (style != null && context.MainContext.StyleManager is StyleRegistry sm)
            {
                var borders = sm.GetBorders(style);
                paddings = HtmlFormatter.GetAreaBorderWidths(layoutArea, context.MainContext.Units, true, borders.Widths);
            }

            if (name == "table")
                styleSb.Append("border-collapse:collapse;table-layout:fixed;");
            var delta = SizeF.Empty;
            // The margins delta is taken only for NotShifted areas in mail-message mode, and is
            // later subtracted from both height and width.
            if ((options & RenderOptions.NotShifted) != 0)
                if (context.MainContext.IsMailMessageMode)
                    delta = HtmlFormatter.GetMarginsDelta(layoutArea, context.MainContext.Units, options, HtmlFormatter.GetBorders(style));
            string height = null;
            // For a split shape, the div is pinned at 0,0 and sized and shifted so that only this
            // page's slice shows. Example: a 1440-twip shape in a 720-twip area with
            // StartVertRange 720 gets top -720. When the shape is no taller than the area, a
            // middle fragment of a 1000-twip shape gets top -500.
            if (name == "div" && layoutArea.ReportItem is IShape)
            {
                if (needSplit)
                {
                    var shape = (IShape)layoutArea.ReportItem;
                    position = "position:absolute;";
                    top = 0;
                    left = 0;
                    var elementTotalTopPadding = paddings.Top.ToTwips();
                    var elementTotalBottomPadding = paddings.Bottom.ToTwips();
                    var elementHeight = shape.Height.ToTwips();
                    if (elementHeight > layoutArea.Height)
                    {
                        height = HtmlFormatter.GetTranslatedLength(elementHeight + elementTotalTopPadding + elementTotalBottomPadding, context.MainContext.Units);
                        if (layoutArea.ContentRange is ICompositeLayoutRange)
                        {
                            var verticalShift = ((ICompositeLayoutRange)layoutArea.ContentRange).VerticalShift;
                            if (verticalShift != 0)
                                top = -verticalShift;
                        }
                        else if (layoutArea.ContentRange is IStaticContentRange)
                        {
                            top = -((IStaticContentRange)layoutArea.ContentRange).StartVertRange;
                        }
                    }
                    else
                    {
                        height = HtmlFormatter.GetTranslatedLength(elementHeight + layoutArea.Height + elementTotalTopPadding + elementTotalBottomPadding, context.MainContext.Units);
                        if (layoutArea.IsLastVertically && !layoutArea.IsFirstVertically)
                            top = -elementHeight;
                        else if (!layoutArea.IsFirstVertically && !layoutArea.IsLastVertically)
                            top = -elementHeight / 2;
                    }
                }
            }
            // Default height is the area height plus top and bottom border widths, in twips.
            // Borders are added when the area does not draw out (outside mail mode), or when it
            // draws out and is frozen. Example: 720 + 20 + 20 = 760, minus any mail-mode delta.
            if (height == null)
            {
                var topPadding = paddings.Top.ToTwips();
                var bottomPadding = paddings.Bottom.ToTwips();
                var height2 = layoutArea.Height;
                if (!layoutDrawsOut && !context.MainContext.IsMailMessageMode || layoutDrawsOut && frozen)
                    height2 += topPadding + bottomPadding;
                height = HtmlFormatter.GetTranslatedLength(height2 - delta.Height, context.MainContext.Units);
            }
            // width starts as null, so this block always runs and follows the same border rule as
            // the height.
            string width = null;
            if (width == null)
            {
                var leftPadding = paddings.Left.ToTwips();
                var rightPadding = paddings.Right.ToTwips();
                var width2 = layoutArea.Width;
                if (!layoutDrawsOut && !context.MainContext.IsMailMessageMode || layoutDrawsOut && frozen)
                    width2 += leftPadding + rightPadding;
                width = HtmlFormatter.GetTranslatedLength(width2 - delta.Width, context.MainContext.Units);
            }

            // Full-size areas that are not split, and areas inside tables, drop their offsets and
            // the DivFullSize option, except a frozen td. Clearing the option first changes the
            // format string GetStyleString returns next.
            if ((layoutDrawsOut && !needSplit) || (options & RenderOptions.InTable) != 0)
            {
                if (name != "td" || !frozen)
                {
                    options &= ~RenderOptions.DivFullSize;
                    left = 0;
                    top = 0;
                }
            }
            
            // The format string from GetStyleString is filled with width, height, top and left in
            // that argument order and appended after the position text.
            position += String.Format(CultureInfo.InvariantCulture, HtmlFormatter.GetStyleString(options),
                width, height, HtmlFormatter.GetTranslatedLength(top, context.MainContext.Units), HtmlFormatter.GetTranslatedLength(left, context.MainContext.Units));
            // Frozen full-size areas take extra overflow and border style text from the flags'
            // attribute map.
            if (layoutDrawsOut && frozen)
            {
                position += flags.Attributes["frozenbordersoverflow"];
                styleSb.Append(flags.Attributes["frozenborderstyle"]);
            }

            if (layoutArea.ReportItem is ITocItem toc && toc.IsLicenceBanner)
                styleSb.Append("background-color:transparent;padding:0pt;z-index:100000;");

            if (name == "div")
            {
                styleSb.Append("box-sizing:border-box;");
            }

            // Outside mail mode, the accumulated style and the position text each become their own
            // class name, and the builder is cleared. After that, only a hidden-visibility rule
            // can still go inline.
            if (!context.MainContext.IsMailMessageMode)
            {
                if (cls.Length > 0)
                    cls += " ";
                cls += context.MainContext.StyleManager.GetStyleName(styleSb.ToString(), context.PageNumber) + " " + context.MainContext.StyleManager.GetStyleName(position, context.PageNumber);
                styleSb.Clear();
            }
            else
                styleSb.Append(position);

            // DelayedVisible is always written inline rather than as a class, in both modes.
            if ((options & RenderOptions.DelayedVisible) != 0)
                styleSb.Append("visibility:hidden;");
            
            if (layoutArea.ReportItem is ICustomCssStyles cssStyles)
            {
                if (cls.Length > 0)
                    cls += " ";
                cls += cssStyles.CustomCSSClasses;
            }
            // Class and style are set only when non-empty; assignment replaces the caller's
            // values, which were already folded in above.
            if (cls.Length > 0)
                attrs["class"] = cls;
            if (styleSb.Length > 0)
                attrs["style"] = styleSb.ToString();
            // Only the start tag is opened here; the matching end is the caller's job.
            context.BodyWriter.BeginWithAttrs(name, attrs);
        }

        /// <summary>
        /// Writes one bookmark per non-empty document-map id, with the target escaped by
        /// Uri.EscapeUriString.
        /// </summary>
        protected static void WriteDocumentMapLinks(RenderContext context, ILayoutArea layoutArea, NameValueCollection attrs = null)
        {
            foreach (var docMapID in context.MainContext.GetDocumentMapName(layoutArea))
            {
                if (docMapID.Length > 0)
                    context.BodyWriter.Bookmark(Uri.EscapeUriString(context.MainContext.LinkProvider.DocumentMapTarget(docMapID)), string.Empty, attrs);
            }
        }

        /// <summary>
        /// Writes the area's TOC bookmark, if any, and then every scope bookmark when the bookmark
        /// service implements IScopeBookmarkService.
        /// </summary>
        protected static void WriteTocBookmarkLinks(RenderContext context, ILayoutArea layoutArea, NameValueCollection attrs = null)
        {
            var tocBookmark = context.MainContext.GetTocBookmark(layoutArea);
            if (!string.IsNullOrEmpty(tocBookmark))
                context.BodyWriter.Bookmark(Uri.EscapeUriString(context.MainContext.LinkProvider.BookmarkLinkTarget(tocBookmark)), string.Empty, attrs);

            if (context.MainContext.BookmarkService is IScopeBookmarkService scope)
            {
                foreach (var bookmark in scope.GetScopeBookmarks(layoutArea))
                {
                    context.BodyWriter.Bookmark(Uri.EscapeUriString(context.MainContext.LinkProvider.BookmarkLinkTarget(bookmark)), string.Empty, attrs);
                }
            }
        }

        /// <summary>
        /// Opens an anchor whose id is the link target for the name; the caller must end it.
        /// </summary>
        private static void RenderBookmarkStart(RenderContext context, string name)
        {
            context.BodyWriter.Begin("a");
            context.BodyWriter.Attribute("id", context.MainContext.LinkProvider.BookmarkLinkTarget(name));
        }
        
        /// <summary>
        /// Emits an empty anchor for the report item's bookmark; nothing is written when the item
        /// or its bookmark is missing.
        /// </summary>
        protected static void WriteBookmark(RenderContext context, ILayoutArea layoutArea)
        {
            if (layoutArea.ReportItem != null)
            {
                if (!string.IsNullOrEmpty(layoutArea.ReportItem.Bookmark))
                {
                    RenderBookmarkStart(context, layoutArea.ReportItem.Bookmark);
                    context.BodyWriter.End();
                }
            }
        }
        
        /// <summary>
        /// Builds CSS size text, skipping empty parts; for example ("1in", null) gives "width:1in;"
        /// and two empty values give an empty string.
        /// </summary>
        protected static string GetSizeStyle(string width, string height)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(width))
            {
                result += string.Format(CultureInfo.InvariantCulture, "width:{0};", width);
            }
            if (!string.IsNullOrEmpty(height))
            {
                result += string.Format(CultureInfo.InvariantCulture, "height:{0};", height);
            }
            return result;
        }
    }

}
