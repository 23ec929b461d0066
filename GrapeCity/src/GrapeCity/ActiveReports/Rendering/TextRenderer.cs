/*
 * Writes the plain text of a report item, or of the part of it laid out in one layout area, to a
 * StringWriter. Both Render overloads pass into RenderItemRange. It takes either the item's whole
 * content value or the range's own text, and turns digits into native digits when the style asks
 * for it. For table-of-contents entries it then replaces a trailing "???" placeholder with the
 * resolved page number. Items that are not text items write nothing, and the renderer holds no
 * state of its own.
 */
using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    ///TextRenderer class, use to render the text.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class TextRenderer : GrapeCity.ActiveReports.Extensibility.Rendering.ITextRenderer, GrapeCity.ActiveReports.Extensibility.Rendering.IRenderer
    {
        /// <summary>
        /// Static instance of TextRenderer. This renderer instance can be reused multiple times
        /// and is thread safe.
        /// </summary>
        public static readonly GrapeCity.ActiveReports.Extensibility.Rendering.ITextRenderer Instance = new TextRenderer();

        /// <summary>
        /// The constructor is private, so the static Instance is the only object and callers reach
        /// it through the interfaces.
        /// </summary>
        private TextRenderer()
        {
        }

        /// <summary>
        /// Passing a null range makes RenderItemRange use the item's full ContentValue rather than
        /// a laid-out fragment.
        /// </summary>
        void GrapeCity.ActiveReports.Extensibility.Rendering.ITextRenderer.Render(System.IO.StringWriter stringWriter, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem item, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC.IBookmarkService bookmarkService)
        {
            RenderItemRange(stringWriter, item: item, range: null, bookmarkService: bookmarkService);
        }


        /// <summary>
        /// Only this area's content is written. The item comes from the range's Owner, so text
        /// split across pages yields just the piece held by this area.
        /// </summary>
        void GrapeCity.ActiveReports.Extensibility.Rendering.ITextRenderer.Render(System.IO.StringWriter stringWriter, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC.IBookmarkService bookmarkService)
        {
            if (area == null) throw new ArgumentNullException(nameof(area));
            RenderItemRange(stringWriter, item: null, range: area.ContentRange, bookmarkService: bookmarkService);
        }

        /// <summary>
        /// Precondition: at least one of item and range is non-null. When both are given the item
        /// wins, and the range supplies text only if it is an ITextContentRange.
        /// </summary>
        private static void RenderItemRange(System.IO.StringWriter stringWriter, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem? item, GrapeCity.ActiveReports.Extensibility.Layout.IContentRange? range, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC.IBookmarkService bookmarkService)
        {
            if (stringWriter == null) throw new ArgumentNullException(nameof(stringWriter));
            if (item == null && range == null) throw new ArgumentException("Invalid arguments");

            // The range cannot be null here, because the check above rejects the case where both
            // arguments are null.
            if (item == null) item = range.Owner;

            if (item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextItem ti)
            {
                var tcr = range as GrapeCity.ActiveReports.Extensibility.Layout.ITextContentRange;
                var textLayoutService = ti.GetService(typeof(GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService)) as GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService;
                // tcr is null when no range was given or the range is not a text range, so the
                // whole value is used instead of the fragment.
                string tv = tcr == null ? ti.ContentValue : tcr.Text;

                // Substitution needs both a style and a layout service from the item. The culture
                // comes back through the out parameter, and the second out value is ignored.
                if (ti.Style != null && textLayoutService != null
                    && textLayoutService.GetDigitSubstitution(ti.Style, out int cultureOverride, out _))
                {
                    tv = tv.SwitchToNativeDigits(cultureOverride);
                }

                if (item is GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITocItem tocItem)
                {
                    // The bookmark service is not checked on entry, so a null service simply
                    // leaves the placeholder in the text.
                    if (tocItem.TocLevel.Style.DisplayPageNumber && bookmarkService != null)
                    {
                        var pageNumber = bookmarkService.ResolvePageNumber(tocItem.Action.BookmarkLink);
                        // Only an exact trailing "???" is replaced, and only when the page
                        // resolves. For example, "Intro ???" with page 7 becomes "Intro 7". The
                        // number is appended after digit substitution, so it is written as
                        // resolved.
                        if (pageNumber != null && tv.EndsWith("???"))
                        {
                            tv = tv.Substring(0, tv.Length - 3) + pageNumber;
                        }
                    }
                }

                // Non-text items never reach this write, so they produce no output.
                stringWriter.Write(tv);
            }
        }
    }
}
