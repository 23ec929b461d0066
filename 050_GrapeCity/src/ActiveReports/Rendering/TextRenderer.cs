/*
 * Writes the plain text of a text report item to a StringWriter, either for the whole item or for
 * the part laid out in one area. Both interface entry points funnel into RenderItemRange. It uses
 * the range's text when the range is a text content range, and the item's full value otherwise.
 * Native digits are applied where the style's text layout service asks for them. Table-of-contents
 * entries get a trailing "???" replaced by their resolved page number. Items that are not text
 * items write nothing.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Text;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Defines a text renderer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TextRenderer : ITextRenderer
    {
        /// <summary>
        /// The private constructor leaves Instance as the only object.
        /// </summary>
        private TextRenderer() { }

        /// <summary>
        /// Gets the singleton instance of the TextRenderer class.
        /// </summary>
        public static readonly ITextRenderer Instance = new TextRenderer();

        void ITextRenderer.Render(StringWriter stringWriter, IReportItem reportItem, IBookmarkService bookmarkService)
        {
            RenderItemRange(stringWriter, reportItem, null, bookmarkService);
        }

        void ITextRenderer.Render(StringWriter stringWriter, ILayoutArea area, IBookmarkService bookmarkService)
        {
            if (area == null)
                throw new ArgumentNullException(nameof(area));

            RenderItemRange(stringWriter, null, area.ContentRange, bookmarkService);
        }

        private static void RenderItemRange(StringWriter stringWriter, IReportItem reportItem, IContentRange range, IBookmarkService bookmarkService)
        {
            if (stringWriter == null)
                throw new ArgumentNullException(nameof(stringWriter));

            // At least one source is required; when only a range is given, its owner supplies the
            // item.
            if (reportItem == null && range == null)
                throw new ArgumentException("Invalid arguments");

            if (reportItem == null)
                reportItem = range.Owner;

            var textItem = reportItem as ITextItem;

            if (textItem != null)
            {
                var textRange = range as ITextContentRange;
                var textLayoutService = textItem.GetService(typeof(ITextLayoutService)) as ITextLayoutService;
                // Without a text range, for example for a whole-item render, the full content
                // value is written.
                string textValue = textRange == null ? textItem.ContentValue : textRange.Text;

                // Digits are swapped only when the style exists, the item provides a layout
                // service and that service reports substitution with a culture id.
                if (textItem.Style != null && textLayoutService != null && textLayoutService.GetDigitSubstitution(textItem.Style, out var lcid, out _))
                {
                    textValue = textValue.SwitchToNativeDigits(lcid);
                }

                if (reportItem is ITocItem tocItem && tocItem.TocLevel.Style.DisplayPageNumber && bookmarkService != null)
                {
                    var pageNumber = bookmarkService.ResolvePageNumber(tocItem.Action.BookmarkLink);
                    // The three-character marker is swapped for the page number. For example,
                    // "Intro???" with page 5 becomes "Intro5". When the page is not found, the
                    // marker stays.
                    if (pageNumber != null && textValue.EndsWith("???"))
                        textValue = textValue.Substring(0, textValue.Length - 3) + pageNumber;
                }

                stringWriter.Write(textValue);
            }
        }
    }
}
