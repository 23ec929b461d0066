/*
 * Renders a report's section document into one SVG stream per page plus a JSON table of contents,
 * all written through a caller-supplied stream factory. Export first builds a map from encoded
 * bookmark labels to bookmarks, then renders the pages in the requested range, then builds the
 * table of contents. The map is shared, so link targets and TOC entries use the same Base64 label
 * encoding. During page rendering, link areas reported by the renderer become invisible rectangles
 * carrying a JSON data-action, ordinary hyperlinks pass through CookLink, and each page ends with
 * a metadata comment. A nested renderer converts images to PNG, JPEG or GIF.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Svg;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class HtmlExporter
    {
        private const string ToCScheme = "toc://";
        /// <summary>
        /// Optional rewrite applied to ordinary hyperlinks in CookLink; when it is null, CookLink
        /// instead drops absolute javascript: links.
        /// </summary>
        private readonly Func<string, string> onHyperlink;

        public HtmlExporter(Func<string, string> onHyperlink)
        {
            this.onHyperlink = onHyperlink;
        }

        /// <summary>
        /// Export filtered document to svg
        /// </summary>
        /// <param name="document">document</param>
        /// <param name="settings">export settings</param>
        /// <param name="getOutStreamFn">delegate for out svg stream</param>
        /// <param name="progress">callback invoked after every rendered page</param>
        public void Export(SectionDocument document, ExportOptions settings, Func<HtmlStreamInfo, HtmlStream> getOutStreamFn, Action<PageProgress> progress)
        {
            var bookmarks = GetPrefixedBookmarksDictionary(document);
            ExportPages(document, settings, getOutStreamFn, progress, bookmarks);
            ExportToc(document, getOutStreamFn, bookmarks);
        }

        private static Dictionary<string, Bookmark> GetPrefixedBookmarksDictionary(SectionDocument document)
        {
            var bookmarks = new Dictionary<string, Bookmark>();
            foreach (Bookmark bookmark in document.Bookmarks)
            {
                var itemLinkId = GetPrefixedBookmarkLabel(bookmark.Label);
                // Indexer assignment rather than Add, so duplicate labels don't throw; the last
                // bookmark with a given label wins.
                bookmarks[itemLinkId] = bookmark;
            }

            return bookmarks;
        }

        private void ExportPages(SectionDocument document, ExportOptions settings, Func<HtmlStreamInfo, HtmlStream> getOutStreamFn, Action<PageProgress> progress, Dictionary<string, Bookmark> bookmarks)
        {
            // The renderer caches resources here for the whole loop; they are disposed once at the
            // end rather than per page.
            var resources = new Dictionary<int, IDisposable>();

            // pageIndex is zero-based for the metadata comment and is pre-incremented for the
            // one-based file name, while progressPageIndex is one-based from the start. For the
            // third page, the metadata says pageindex: 2, the file is _page3.svg, and the ID
            // suffix and progress report use 3.
            var pageIndex = 0;
            var progressPageIndex = 1;

            // Only pages inside settings.PageRange are enumerated, so numbering restarts at 1 for
            // the filtered set: a range of 5-5 produces _page1.svg.
            foreach (var filteredPage in
                 document.ConvertToFilteredDocument().FilterByPageRange(settings.PageRange).Pages)
            {
                // The page's SyncObj is held for the whole render and write, so other code locking
                // the same object can't touch the page meanwhile.
                lock (filteredPage.SyncObj)
                {
                    // Page width and height are multiplied by 96 to get the SVG canvas size in CSS
                    // pixels; 8.5 x 11 becomes 816 x 1056.
                    var pageSize = new SizeF(filteredPage.Width * 96, filteredPage.Height * 96);

                    var links = new List<KeyValuePair<string, RectangleF>>();
                    GcSvgDocument doc;
                    string filename;
                    using (var g = new GcSvgGraphics(pageSize.Width, pageSize.Height))
                    {
                        // Suffixing generated element IDs with the page number keeps IDs from
                        // different pages distinct.
                        g.IDSuffix = $"_{progressPageIndex}";
                        g.ApplyLicenseKey("YOUR_LICENSE_KEY");
                        // Text stays as text elements rather than paths; the bookmark step below
                        // relies on finding SvgTextElement children.
                        g.DrawTextAsPath = false;
                        g.PreciseCharPositions = true;
                        g.EmbedFonts = settings.EmbedFonts;
                        // The renderer reports every link area through OnLink, which collects them
                        // for the placeholder rectangles added after rendering. A null font
                        // factory is passed when the document has no FontResolver.
                        filteredPage.Render(new SvgCanvasItemRenderer(g, document.FontResolver != null ? new GrapeCity.ActiveReports.FontResolver.CustomDocumentFontsFactory(document.FontResolver) : null, new GcCanvasItemRenderer.RendererSettings
                        {
                            Resources = resources,
                            OnLink = (s, rect) => links.Add(new KeyValuePair<string, RectangleF>(s, rect)),
                            LineBreaking = document.LineBreaking
                        })
                        );
                        doc = g.ToSvgDocument();
                        // Each bookmark on the page takes the ID of the first top-level text
                        // element that still has no ID, so bookmarks map to text elements in
                        // document order. The ID is the Base64 label without the "#" prefix.
                        // Nested text elements are not searched, and a bookmark is skipped if no
                        // such element is left.
                        foreach (Bookmark bookmark in filteredPage.Bookmarks)
                        {
                            var targetTextElement = doc.RootSvg.Children.OfType<SvgTextElement>().FirstOrDefault(t => string.IsNullOrEmpty(t.ID));
                            if (targetTextElement != null)
                            {
                                targetTextElement.ID = GetPrefixedBookmarkLabel(bookmark.Label, false);
                            }
                        }
                    }

                    if (links.Count > 0)
                    {
                        foreach (var link in links)
                        {
                            string action;
                            var href = link.Key;
                            if (href.StartsWith(ToCScheme, StringComparison.InvariantCultureIgnoreCase))
                            {
                                var id = GetPrefixedBookmarkLabel(href);
                                if (!bookmarks.TryGetValue(id, out var bookmark))
                                {
                                    continue;
                                }

                                // Removing the leading "#" leaves the bare Base64 label, the same
                                // form used for the text element ID.
                                var label = id.Substring(1);
                                action =
                                    $"{{\"Type\":\"bookmark\",\"Target\":{{\"bookmark\":\"{EncodeJsonString(label)}\",\"pageNumber\":\"{bookmark.PageNumber}\"}}}}";
                            }
                            else
                            {
                                // Hyperlinks that CookLink turns into null or empty are skipped,
                                // such as javascript: URLs when no onHyperlink is set.
                                var cookedHref = CookLink(href);
                                if (string.IsNullOrEmpty(cookedHref))
                                {
                                    continue;
                                }

                                action = $"{{\"Type\":\"hyperlink\",\"Target\":\"{EncodeJsonString(cookedHref)}\"}}";
                            }

                            var rect = link.Value;
                            // The link becomes an invisible rectangle over the link area, with
                            // zero fill opacity, stroke opacity and stroke width, the action JSON
                            // in data-action and a pointer cursor. It is appended after the
                            // rendered content, so it lies on top.
                            var placeholder = new SvgRectElement
                            {
                                X = new SvgLength(rect.X, SvgLengthUnits.CSSPixel),
                                Y = new SvgLength(rect.Y, SvgLengthUnits.CSSPixel),
                                Width = new SvgLength(rect.Width, SvgLengthUnits.CSSPixel),
                                Height = new SvgLength(rect.Height, SvgLengthUnits.CSSPixel),
                                FillOpacity = 0f,
                                StrokeOpacity = 0f,
                                StrokeWidth = SvgLength.Zero,
                                CustomAttributes = new List<SvgCustomAttribute>
                                {
                                    new SvgCustomAttribute("data-action", action),
                                    new SvgCustomAttribute("style", "cursor:pointer;")
                                }
                            };
                            doc.RootSvg.Children.Add(placeholder);
                        }
                    }

                    // A trailing comment carries page metadata: the zero-based index and the pixel
                    // size, truncated by the int casts (816.4 becomes 816).
                    doc.RootSvg.Children.Add(new SvgCommentElement
                    {
                        Comment = $"@ar.page.metadata {{ pageindex: {pageIndex}, width:\"{(int)pageSize.Width}px\", height:\"{(int)pageSize.Height}px\", updateType: \"reload\", delayedContent: true }}"
                    });
                    filename = $"_page{++pageIndex}.svg";
                    // The caller's factory supplies the output stream for each page name; both the
                    // writer and the stream are disposed once the SVG is saved.
                    using (var stream = getOutStreamFn(new HtmlStreamInfo(filename, "image/svg+xml")).Stream)
                    using (var tw = new StreamWriter(stream))
                    {
                        doc.Save(tw);
                    }

                    // Progress is reported only after the page's file is fully written.
                    progress?.Invoke(new PageProgress(progressPageIndex));
                    ++progressPageIndex;
                }
            }

            // Disposal waits until every page has rendered, since all pages share the dictionary.
            foreach (var value in resources.Values) value.Dispose();
        }

        /// <summary>
        /// Render document with toc structure as .toc.json
        /// </summary>
        /// <param name="document">report document</param>
        /// <param name="getOutStreamFn">delegate for out stream</param>
        /// <param name="bookmarks">Bookmarks list</param>
        private static void ExportToc(SectionDocument document, Func<HtmlStreamInfo, HtmlStream> getOutStreamFn, Dictionary<string, Bookmark> bookmarks)
        {
            // No TOC file is written when the document has no bookmarks or the extracted tree has
            // no top-level entries.
            if (bookmarks.Count == 0)
            {
                return;
            }

            var node = BookmarkTocExtensions.ExtractBookmarks(document);
            if (node.Kids.Count == 0)
            {
                return;
            }

            // Each bookmark label is a backslash-separated path through the tree. For "Part
            // 1\Intro", the walk takes the first top-level node named "Part 1", then its first
            // child named "Intro", and that node gets the encoded label as its Id.
            foreach (var page in bookmarks)
            {
                while (true)
                {
                    var parts = page.Value.Label.Split('\\');
                    var current = node;
                    var setLabel = false;
                    foreach (var part in parts)
                    {
                        var r = current.Kids.Where(t => t.Name == part).FirstOrDefault();
                        // If any path segment has no matching node, the bookmark is skipped and
                        // the tree is left unchanged for it.
                        if (r == null)
                        {
                            setLabel = true;
                            break;
                        }

                        current = r;
                    }

                    if (setLabel)
                    {
                        break;
                    }

                    var label = page.Value.Label;
                    // A leading "#" is removed before encoding, so "#Intro" and "Intro" get the
                    // same Id.
                    if (!string.IsNullOrEmpty(label) && label.StartsWith("#"))
                    {
                        label = label.Substring(1);
                    }

                    current.Id = EncodeLabel(label);
                    break;
                }
            }

            // write toc to file
            using (var stream = getOutStreamFn(new HtmlStreamInfo(".toc.json", "application/json")).Stream)
            using(var writer = new Utf8JsonWriter(stream))
                JsonSerializer.Serialize(writer, node);
        }

        /// <summary>
        /// Cook link for include to html
        /// </summary>
        /// <param name="href">href from control</param>
        /// <returns>cooked href</returns>
        private string CookLink(string href)
        {
            // Null or empty hrefs are returned unchanged, and the caller then skips them.
            if (string.IsNullOrEmpty(href))
            {
                return href;
            }

            // In-document anchors starting with "#" are returned before both the hook and URL
            // encoding.
            if (href.StartsWith("#"))
            {
                return href;
            }

            // A configured onHyperlink takes the place of the javascript: check; whatever it
            // returns, including empty to drop the link, is what gets encoded.
            if (onHyperlink is not null)
            {
                href = onHyperlink(href);
            }
            else
            {   /// Execution of javascript should be prevented
                /// by setting javascript value on your own
                /// to your OnHyperlink value
                if (Uri.TryCreate(href, UriKind.RelativeOrAbsolute, out var uri) &&
                    uri.IsAbsoluteUri &&
                    uri.Scheme == "javascript")
                {
                    // Uri.Scheme is lower-case, so JAVASCRIPT: URLs match too; relative URIs are
                    // not checked and pass on to encoding.
                    return string.Empty;
                }
            }

            // Checked again because onHyperlink may return null or empty.
            if (string.IsNullOrEmpty(href))
            {
                return href;
            }
            return ViewerUtilities.TryEncodeUrl(href);
        }

        private static bool IsToC(string colonUrl)
        {
            return colonUrl.StartsWith(ToCScheme, StringComparison.InvariantCultureIgnoreCase);
        }

        private static string GetPrefixedBookmarkLabel(string name, bool withPrefix = true)
        {
            if (IsToC(name))
            {
                name = name.Substring(ToCScheme.Length);
            }

            var encodeResult = EncodeLabel(name);
            if (!withPrefix)
            {
                return encodeResult;
            }

            return "#" + encodeResult;
        }

        private static string EncodeLabel(string label)
        {
            // The label becomes bytes in Encoding.Default and then Base64, so the ID contains only
            // letters, digits, '+', '/' and '='; a null label throws here.
            var labelBytes = Encoding.Default.GetBytes(label);
            var id = Convert.ToBase64String(labelBytes);
            return id;
        }

        /// <summary>
        /// Escapes quotes, backslashes and control characters so the value fits inside the
        /// hand-built JSON strings above. The relaxed encoder leaves HTML-sensitive and non-ASCII
        /// characters unescaped.
        /// </summary>
        internal static string EncodeJsonString(string value)
        {
            return JsonEncodedText.Encode(value, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
        }

        /// <summary>
        /// Renderer that passes every image through a converter limited to PNG, JPEG or GIF.
        /// </summary>
        private sealed class SvgCanvasItemRenderer : GcCanvasItemRenderer
        {
            private readonly IImageConverterService imageConverter;

            public SvgCanvasItemRenderer(GcGraphics graphics, IDocumentFontsFactory fontCache, RendererSettings settings)
                : base(graphics, fontCache, settings)
            {
                imageConverter = new GcImageConverterService(fontCache);
            }

            protected override MemoryStream GetImageStream(ResourcedCanvasItem region)
            {
                var imageStream = base.GetImageStream(region);
                var imageData = imageConverter.Convert(imageStream, AllowedFormats, false);
                // If the converter returns no memory stream, the original image stream is used
                // unchanged.
                return imageData.MemoryStream != null ? imageData.MemoryStream : imageStream;
            }

            private static readonly GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat[] AllowedFormats =
            {
                GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Png,
                GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Jpeg,
                GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Gif
            };
        }
    }
}
