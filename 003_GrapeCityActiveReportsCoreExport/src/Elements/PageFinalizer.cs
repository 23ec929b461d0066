/*
 * Writes the fixed parts of an HTML page around the report body: the document prologue, the head
 * with title, compatibility meta, styles and document map script, the start and end of the body
 * with its report container, and an optional evaluation banner. A null HtmlSettings is treated as
 * the default everywhere, meaning no fragment mode, the compatibility meta tag, inline styles and
 * full document map rendering. In fragment mode WriteHead writes nothing and the "body" writes in
 * WriteBodyStart and WriteBodyEnd are skipped. The document map is handled only on the last page.
 */
using System.Buffers;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    using LengthConverter = GrapeCity.ActiveReports.Core.Export.Html.Page.HtmlFormatter;
    internal static class PageFinalizer
    {
        internal static void WriteHead(IReport report, IMetadataDictionary metadata, HtmlPage page)
        {
            if (page.MainContext.HtmlSettings != null)
            {
                if (page.MainContext.HtmlSettings.Fragment)
                {
                    return;
                }
            }
            page.HeadWriter.ib("head");
            GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.PageFinalizer.WriteTitle(page, report.Name);
            // The X-UA-Compatible meta is written when there are no settings or for MHT output.
            if (page.MainContext.HtmlSettings == null || page.MainContext.HtmlSettings.MhtOutput)
            {
                page.HeadWriter.ir("meta", new System.Collections.Generic.KeyValuePair<string, string>[] { new System.Collections.Generic.KeyValuePair<string, string>("http-equiv", "X-UA-Compatible"), new System.Collections.Generic.KeyValuePair<string, string>("content", "IE=11") });
            }
            // An external style import is used only when settings exist, StyleStream is on, output
            // is not MHT and not in mail message mode; otherwise styles are written inline, with
            // the TOC styles added for reports that have a document map.
            if (page.MainContext.HtmlSettings != null && page.MainContext.HtmlSettings.StyleStream && !page.MainContext.HtmlSettings.MhtOutput && !page.MainContext.IsMailMessageMode)
            {
                page.WriteStyleImport(page.MainContext.StyleUri);
            }
            else
            {
                page.WriteStyleOpen();
                page.MainContext.StyleManager.WriteStyles(report, page.HeadWriter, page);
                if (page.MainContext.ContainsDocumentMap)
                {
                    page.HeadWriter.ie(TocRenderer.GetTocStyles());
                }
                page.MainContext.CloseStyleWriter();
                page.WriteStyleClose();
            }
            // The TOC script is written only for a document map whose ".TOC" metadata has
            // subtrees; a ".TOC" value that is not a dictionary reaches HasSubTrees as null.
            if (page.MainContext.ContainsDocumentMap && TocRenderer.HasSubTrees(metadata[".TOC"] as IMetadataDictionary))
            {
                page.HeadWriter.ie(page.MainContext.DocumentMapRenderer.GetTocScript());
                page.HeadWriter.ig();
            }
            page.HeadWriter.ic();
            page.HeadWriter.ig();
        }

        /// <summary>
        /// Calls ic once, again on the last page of a document-map report outside the web viewer,
        /// and again when not in fragment mode, matching the conditions under which WriteBodyStart
        /// and WriteDocumentMap write.
        /// </summary>
        internal static void WriteBodyEnd(HtmlPage page)
        {
            page.BodyWriter.ic();
            if (page.MainContext.ContainsDocumentMap && page.IsPageLast)
            {
                if (page.MainContext.HtmlSettings == null || !page.MainContext.HtmlSettings.PreviewSettings.WebViewer)
                {
                    page.BodyWriter.ic();
                }
            }
            if (page.MainContext.HtmlSettings == null || !page.MainContext.HtmlSettings.Fragment)
            {
                page.BodyWriter.ic();
            }
        }

        /// <summary>
        /// The document map is written before the report container so, on the last page, it
        /// precedes the report content.
        /// </summary>
        internal static void WriteBodyStart(IMetadataDictionary metadata, HtmlPage page)
        {
            if (page.MainContext.HtmlSettings == null || !page.MainContext.HtmlSettings.Fragment)
            {
                page.BodyWriter.ib("body");
                page.BodyWriter.ia("style", "margin:0;padding:0;");
            }
            GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.PageFinalizer.WriteDocumentMap(metadata, page);
            page.BodyWriter.im("id", "reportContainer");
            page.BodyWriter.ia("style", "background-color:white;box-sizing:border-box;");
        }

        /// <summary>
        /// Outside the web viewer the TOC is rendered into the body followed by the "tocTarget"
        /// element; inside the web viewer nothing is written and the entries' areas are registered
        /// with the main context instead.
        /// </summary>
        private static void WriteDocumentMap(IMetadataDictionary metadata, HtmlPage page)
        {
            if (!page.MainContext.ContainsDocumentMap || !page.IsPageLast)
            {
                return;
            }
            IMetadataDictionary toc = metadata[".TOC"] as IMetadataDictionary;
            if (page.MainContext.HtmlSettings == null || !page.MainContext.HtmlSettings.PreviewSettings.WebViewer)
            {
                page.MainContext.DocumentMapRenderer.Render(toc, page.BodyWriter);
                page.BodyWriter.im("class", "tocTarget");
                page.BodyWriter.ia("style", "box-sizing:border-box;");
                return;
            }
            GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.PageFinalizer.RegisterDocumentMapAreas(toc, page.MainContext);
        }

        /// <summary>
        /// Registers depth-first, each entry before its children; a null dictionary returns at once
        /// and an entry with an empty child dictionary registers only itself.
        /// </summary>
        private static void RegisterDocumentMapAreas(IMetadataDictionary entries, HtmlMainContext mainContext)
        {
            IMetadataDictionary dictionary = entries;
            if (dictionary == null)
            {
                return;
            }
            foreach (IMetadataDictionaryEntry entry in (System.Collections.Generic.IEnumerable<IMetadataDictionaryEntry>)dictionary)
            {
                IMetadataDictionary children = entry as IMetadataDictionary;
                mainContext.AddDocumentMapArea(entry.LayoutArea, entry.Name);
                if (children != null && System.Linq.Enumerable.Any((System.Collections.Generic.IEnumerable<IMetadataDictionaryEntry>)children))
                {
                    GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.PageFinalizer.RegisterDocumentMapAreas(children, mainContext);
                }
            }
        }

        /// <summary>
        /// Declares XHTML 1.1 with the XHTML namespace and English as the document language.
        /// </summary>
        internal static void WriteDocumentStart(HtmlPage page)
        {
            page.PageWriter.WriteStartDocument();
            page.PageWriter.WriteDocType("html", "-//W3C//DTD XHTML 1.1//EN", "http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd", (string)null);
            page.PageWriter.ib("html");
            page.PageWriter.ia("xmlns", "http://www.w3.org/1999/xhtml");
            page.PageWriter.ia("xml:lang", "en");
            page.PageWriter.ig();
            page.PageWriter.ig();
        }

        /// <summary>
        /// Does nothing when there is no page or no page writer.
        /// </summary>
        internal static void WriteDocumentEnd(HtmlPage page)
        {
            if (page == null || page.PageWriter == null)
            {
                return;
            }
            page.PageWriter.ig();
            page.PageWriter.ic();
        }

        private static void WriteTitle(HtmlPage page, string title)
        {
            page.HeadWriter.ib("title");
            page.HeadWriter.ig();
            page.HeadWriter.ih(title);
            page.HeadWriter.ic();
            page.HeadWriter.ig();
        }

        /// <summary>
        /// The color is written as six hex digits without alpha, so R 255, G 0, B 128 gives
        /// "#FF0080"; the font size uses InvariantCulture, so 12.5 becomes "12.5pt" in any culture.
        /// Left, top and width are converted to the page's units, and the caller chooses relative
        /// or absolute positioning.
        /// </summary>
        internal static void WriteEvaluationBanner(float left, float top, float width, HtmlPage page, bool relative)
        {
            System.Drawing.Color color = page.EvaluationBanner.Color;
            GrapeCity.ActiveReports.Drawing.FontInfo font = page.EvaluationBanner.Font;
            string text = page.EvaluationBanner.Text;
            HtmlWriter writer = page.BodyWriter;
            writer.ib("div");
            writer.ik();
            writer.ij("font-family", font.Family);
            writer.ij("color", string.Format("#{0:X2}{1:X2}{2:X2}", (object)color.R, (object)color.G, (object)color.B));
            writer.ij("font-size", font.Size.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt");
            writer.ij("position", relative ? "relative" : "absolute");
            writer.ij("left", LengthConverter.GetTranslatedLength(left, page.MainContext.Units));
            writer.ij("top", LengthConverter.GetTranslatedLength(top, page.MainContext.Units));
            writer.ij("width", LengthConverter.GetTranslatedLength(width, page.MainContext.Units));
            writer.ij("z-index", "9999");
            writer.ij("white-space", "pre-line");
            writer.il();
            writer.ih(text);
            writer.ic();
        }
    }
}
