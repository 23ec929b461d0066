/*
 * Builds a PDF from report pages that have already been laid out, using the GcPdf library, then
 * either saves it or signs it into the output. CreatePdfDocument first applies metadata, viewer
 * preferences, print presets, encryption, extra metadata and attachments. Each page is then drawn
 * by a GcCanvasItemRenderer whose callbacks add link annotations, collect input fields by tab
 * index, give repeated SVG markup a shared key and, for tagged versions, build the structure tree
 * through a per-page TagsContext. After all pages exist, bookmarks become outline nodes and named
 * destinations, and per-font embedding is adjusted. Resources the renderer registers go into a
 * shared dictionary that the public Export methods dispose only after the document has been
 * written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Annotations;
using GrapeCity.Documents.Pdf.AcroForms;
using GrapeCity.Documents.Pdf.Actions;
using GrapeCity.Documents.Pdf.Graphics;
using GrapeCity.Documents.Pdf.MarkedContent;
using GrapeCity.Documents.Pdf.Security;
using GrapeCity.Documents.Pdf.Spec;
using GrapeCity.Documents.Pdf.Structure;
using GrapeCity.Documents.Text;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Pdf.Enums;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using DisplayMode = GrapeCity.ActiveReports.Export.Pdf.Section.DisplayMode;
using PdfPermissions = GrapeCity.ActiveReports.Export.Pdf.Section.PdfPermissions;
using Page = GrapeCity.Documents.Pdf.Page;
using TextAlignment = GrapeCity.Documents.Text.TextAlignment;
using WrapMode = GrapeCity.Documents.Text.WrapMode;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section
{
    // Inside the namespace block: the Core.Export.Pdf.Page namespace would hide the alias above.
    using Page = GrapeCity.Documents.Pdf.Page;
    /// <summary>
    /// Stateless apart from the font factory and line-breaking choice, so one instance can run
    /// several exports in sequence; all per-export state lives in locals of the private Export and
    /// in TagsContext.
    /// </summary>
    public sealed class PdfExport
    {
        /// <summary>
        /// Passed both to the GcPdfDocument constructor and to each GcBitmap created for a
        /// signature stamp image.
        /// </summary>
        internal const string LicenseKey = "YOUR_LICENSE_KEY";

        /// <summary>
        /// Used only for PDF/UA-1 output, as the last title fallback when neither Options.Title nor
        /// Options.Application is set.
        /// </summary>
        private const string DefaultUaTitle = "ActiveReports Pdf Export";
        /// <summary>
        /// Copied once from ExportSettings and handed to every page renderer through
        /// RendererSettings.
        /// </summary>
        private readonly LineBreakingAlgorithm _lineBreaking;

        /// <summary>
        /// ExportSettings is a struct, so only its LineBreaking value is kept; the font factory is
        /// stored as passed.
        /// </summary>
        public PdfExport(IDocumentFontsFactory fonts, ExportSettings settings)
        {
            Fonts = fonts;
            _lineBreaking = settings.LineBreaking;
        }

        /// <summary>
        /// Used by page renderers, both watermarks and the signature stamp text; RenderWatermark
        /// and CreateSignatureField check it for null before calling it.
        /// </summary>
        public IDocumentFontsFactory Fonts { get; set; }

        /// <summary>
        /// Null settings are replaced with defaults. When a signing certificate is set, Sign writes
        /// the document into the stream and Save is not called. Resources collected during
        /// rendering are disposed in the finally block, after saving or signing, whether or not the
        /// export threw.
        /// </summary>
        public void Export(IEnumerable<Core.Document.Page> pages, BookmarksCollection bookmarks, IDictionary<int, int> pagesMap, Stream stream, PdfSettings settings = null)
        {
            // Keyed by resource id and filled by the renderer through RendererSettings.Resources;
            // disposal waits until the document has been written to the output.
            var resources = new Dictionary<int, IDisposable>();
            try
            {
                settings = settings ?? new PdfSettings();
                var doc = Export(pages, bookmarks, pagesMap, resources, settings);
                if(settings.Signature.Certificate != null)
                {
                    Sign(doc, settings, stream);
                    return;
                }
                doc.Save(stream);
            }
            finally
            {
                foreach (var r in resources.Values)
                {
                    r.Dispose();
                }
            }
        }

        /// <summary>
        /// Works like the stream overload. When signing, the file is opened with FileMode.Create,
        /// so an existing file is overwritten, and FileShare.Read lets others read it while it is
        /// written; the unsigned case lets the document save to the path itself.
        /// </summary>
        public void Export(IEnumerable<Core.Document.Page> pages, BookmarksCollection bookmarks, IDictionary<int, int> pagesMap, string path, PdfSettings settings = null)
        {
            var resources = new Dictionary<int, IDisposable>();
            try
            {
                settings = settings ?? new PdfSettings();
                var doc = Export(pages, bookmarks, pagesMap, resources, settings);
                if(settings.Signature.Certificate != null)
                {
                    using(var str = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        Sign(doc, settings, str);
                        // Returning inside the using block closes the file stream before the
                        // finally block disposes the render resources.
                        return;
                    }
                }
                doc.Save(path);
            }
            finally
            {
                foreach (var r in resources.Values)
                {
                    r.Dispose();
                }
            }
        }

        /// <summary>
        /// The signature field must be added to the AcroForm before Sign is called, because the
        /// properties point at that field. PDF/A-1 output passes true so the stamp image is
        /// flattened onto white, since PDF/A-1 does not allow transparency.
        /// </summary>
        private void Sign(GcPdfDocument doc, PdfSettings settings, Stream output)
        {
            var signatureField = CreateSignatureField(doc, settings.Signature.Stamp, settings.Version == PdfVersion.PDFA1a || settings.Version == PdfVersion.PDFA1b);
            doc.AcroForm.Fields.Add(signatureField);
            var properties = CreateSignatureProperties(settings.Signature);
            properties.SignatureField = signatureField;
            doc.Sign(properties, output);
        }

        /// <summary>
        /// True for exactly the eight PDF/A variants: parts 1, 2 and 3 at their a, b and u levels,
        /// with part 1 having no u level.
        /// </summary>
        private bool IsPdfA(PdfVersion version)
        {
            var pdfa1 = version == PdfVersion.PDFA1a || version == PdfVersion.PDFA1b;
            var pdfa2 = version == PdfVersion.PDFA2a || version == PdfVersion.PDFA2u || version == PdfVersion.PDFA2b;
            var pdfa3 = version == PdfVersion.PDFA3a || version == PdfVersion.PDFA3u || version == PdfVersion.PDFA3b;
            return pdfa1 || pdfa2 || pdfa3;
        }

        /// <summary>
        /// Creates the document, then renders each page in order while building annotations, input
        /// fields and tags. Named destinations are added only after every page exists, because a
        /// destination needs a page index and its height. The document is returned unsaved so the
        /// caller can choose between Save and Sign.
        /// </summary>
        private GcPdfDocument Export(IEnumerable<Core.Document.Page> pages, BookmarksCollection bookmarks, IDictionary<int, int> pagesMap, IDictionary<int, IDisposable> resources, PdfSettings settings)
        {
            var version = settings.Version;
            // Only these versions get a structure tree and marked content; the PDF/A b levels and
            // the plain PDF versions are exported untagged.
            var isTagged = version == PdfVersion.PDFA2a || version == PdfVersion.PDFA3a || version == PdfVersion.PDFUA1 ||
                           version == PdfVersion.PDFA3u || version == PdfVersion.PDFA2u || version == PdfVersion.PDFA1a;
            var pdf = CreatePdfDocument(settings, isTagged);
            var isPdfA1 = version == PdfVersion.PDFA1a || version == PdfVersion.PDFA1b;
            // Relies on the declared order of PdfVersion: every value declared after PDFA1b
            // counts, which here decides whether tagged pages switch to structure tab order.
            var isPdfA2 = version > PdfVersion.PDFA1b && !isPdfA1;
            var isPdf20 = version == PdfVersion.Pdf20;
            StructElement doc = null;
            if (isTagged)
            {
                // The single Document root; each page adds its Page element below it, so the tree
                // is Document, then Page, then Section or control.
                doc = new StructElement("Document") {Title = "Document"};
                pdf.StructTreeRoot.Children.Add(doc);

                // Maps the custom structure types used below to standard PDF types so readers
                // understand them; CreateControlElement later adds a Figure mapping for any other
                // control type it meets.
                pdf.StructTreeRoot.RoleMap.Add("Page", "Part");
                pdf.StructTreeRoot.RoleMap.Add("Section", "Sect");
                pdf.StructTreeRoot.RoleMap.Add(ControlType.Textbox.ToString(), "Caption");
                pdf.StructTreeRoot.RoleMap.Add(ControlType.Shape.ToString(), "Art");
                pdf.StructTreeRoot.RoleMap.Add(ControlType.Label.ToString(), "P");
                pdf.StructTreeRoot.RoleMap.Add(ControlType.Line.ToString(), "P");
            }
            // Decided once for the whole document; the watermark is drawn on each page only when
            // AllowInputFields is false.
            var watermark = HasWatermark(settings);

            var bookmarkToKeyMap = new Dictionary<Bookmark, string>();
            var keyToBookmarkMap = new Dictionary<string, Bookmark>();

            // Counts pages only in tagged output, where it names the Page elements and the
            // watermark elements; it is reused later as the target page index for named
            // destinations.
            var pageIndex = 0;
            var resourcesProvider = new GcResourcesProvider(pdf, Fonts);
            // Maps SVG markup to a key counted down from int.MaxValue: the first distinct markup
            // gets int.MaxValue, the second int.MaxValue - 1. Identical markup on any page
            // therefore gets the same InnerKey.
            var svgData = new Dictionary<string, int>();
            foreach (var documentPage in pages)
            {
                var pdfPage = pdf.NewPage();
                if(isPdf20)
                {
                    // PDF 2.0 pages tab through form widgets in widget order.
                    pdfPage.AnnotationsTabsOrder = AnnotationsTabsOrder.WidgetsOrder;
                }
                pdfPage.Landscape = documentPage.Orientation == PageOrientation.Landscape;
                // Report sizes are in inches and PDF sizes in points, 72 per inch: a 8.5 x 11 inch
                // page becomes 612 x 792 points.
                pdfPage.Size = new SizeF(documentPage.Size.Width * 72f, documentPage.Size.Height * 72f);
                // Adds the user watermark annotation before any content is drawn; it does nothing
                // when the watermark text is empty.
                AddWatermark(settings, pdfPage);

                TagsContext context = null;

                if (isTagged)
                {
                    context = new TagsContext();
                    var pageName = ("Page" + (pageIndex + 1));
                    pageIndex++;
                    // The page element covers the whole page and is named Page1, Page2 and so on
                    // in page order.
                    context.PageStruct = CreateStructElement(pdfPage, "Page", pageName, new RectangleF(PointF.Empty, pdfPage.Size), pageName);

                    doc.Children.Add(context.PageStruct);
                    if (isPdfA2)
                    {
                        // Tab order follows the structure tree, so links and fields are reached in
                        // the tag order built below.
                        pdfPage.AnnotationsTabsOrder = AnnotationsTabsOrder.StructureOrder;
                    }
                }

                // The graphics object is disposed at the end of the page, after input fields, tag
                // sorting and the fixed watermark have all used it.
                using (var gc = pdfPage.Graphics)
                {
                    Action<string, RectangleF> onLink = (link, bounds) =>
                    {
                        // Adds the annotation to the page. In tagged output it also wraps the
                        // annotation in a Link element through an object reference, placed under
                        // the innermost open section together with its bounds for later sorting,
                        // or else directly under the page with its top as sort key.
                        Action<LinkAnnotation, string, string> doAddAnnotations =
                            (annotation, name, destination) =>
                            {
                                pdfPage.Annotations.Add(annotation);

                                if (isTagged)
                                {
                                    var structLink = CreateStructElement(pdfPage, "Link", name, bounds, link);

                                    structLink.ContentItems.Add(new ObjrContentItemLink(annotation));

                                    // Peek returns the top of the stack, which is the innermost
                                    // section still open.
                                    if (context.CurrentSectionStruct.Count > 0)
                                    {
                                        var sectionStruct = context.CurrentSectionStruct.Peek();
                                        sectionStruct.Children.Add(structLink);
                                        context.ControlSectionStructs[sectionStruct][structLink] = bounds;
                                    }
                                    else if (context.PageStruct != null)
                                    {
                                        context.PageStruct.Children.Add(structLink);
                                        context.PageStructs[structLink] = bounds.Top;
                                    }
                                }
                            };
                        // The prefix is matched ignoring case; every target without it is treated
                        // as an external URL.
                        if(!link.StartsWith("toc://", StringComparison.InvariantCultureIgnoreCase))
                        {
                            link = EncodeUrl(link);
                            var annotation = new LinkAnnotation(bounds, new ActionURI(link))
                            {
                                Flags = version == PdfVersion.Pdf11 ? AnnotationFlags.None : AnnotationFlags.Print
                            };
                            doAddAnnotations(annotation, link, null);
                        }
                        else
                        {
                            // Internal links are dropped silently when there is no bookmark
                            // collection or no bookmark whose label matches.
                            if (bookmarks == null) return;
                            var strBookmark = link.Remove(0, 6);
                            var bookmark = bookmarks.Cast<Bookmark>().FirstOrDefault(bm => bm?.Label == strBookmark);
                            if (bookmark == null)
                                return;

                            // A bookmark already given a key, by an earlier link, reuses it, so
                            // all links and the outline entry share one destination.
                            if (!bookmarkToKeyMap.TryGetValue(bookmark, out var key))
                            {
                                // With an empty suffix the keys become "bookmark_1", "bookmark_2"
                                // and so on, skipping any already taken.
                                key = BuildBookmarkKey(keyToBookmarkMap, bookmark, string.Empty);
                                bookmarkToKeyMap[bookmark] = key;
                            }

                            var annotation = new LinkAnnotation(bounds, new DestinationRef(key))
                            {
                                Flags = version == PdfVersion.Pdf11 ? AnnotationFlags.None : AnnotationFlags.Print
                            };
                            doAddAnnotations(annotation, strBookmark, key);
                        }
                    };

                    // Font style emulation, IVS and EUDC support follow AllowInputFields; PDF/A-1
                    // output asks the renderer to make drawn content opaque.
                    var renderer = new GcCanvasItemRenderer(gc, Fonts, new GcCanvasItemRenderer.RendererSettings {Resources = resources, OnLink = onLink, LineBreaking = _lineBreaking})
                    {
                        UseHyperLinkSettings = false, FontStyleEmulation = ExportConstants.AllowInputFields, AllowIvs = ExportConstants.AllowInputFields, WithEudc = ExportConstants.AllowInputFields, ConvertToOpaque = settings.Version == PdfVersion.PDFA1a || settings.Version == PdfVersion.PDFA1b
                    };
                    // Created on the first input field of the page and keyed by tab index; the
                    // fields are placed on the page only after Render, sorted by tab index.
                    IDictionary<int, List<KeyValuePair<InputFieldItem, RenderState>>> inputFields = null;
                    var currentTabIndex = 0;
                    // Returns true for tab-index markers and input fields, which are collected
                    // here and placed after rendering; every other item returns false after
                    // tagging and SVG key assignment.
                    renderer.BeforeItemStart = (item, state) =>
                    {
                        if (isTagged)
                        {
                            // Tagging runs first, so input fields and tab markers also update clip
                            // and structure state.
                            AddTags(context, renderer, pdfPage, item, state);
                        }

                        if (ExportConstants.AllowInputFields)
                        {
                            if (item is InputFieldTabIndexItem tabItem)
                            {
                                // Sets the tab index for the input fields that follow, until the
                                // next marker; it starts at 0 on each page.
                                currentTabIndex = tabItem.TabIndex;
                                return true;
                            }

                            if (item is InputFieldItem inputItem)
                            {
                                inputFields = inputFields ?? new Dictionary<int, List<KeyValuePair<InputFieldItem, RenderState> >> ();
                                List<KeyValuePair<InputFieldItem, RenderState>> tabIndexCollection = null;
                                if (!inputFields.ContainsKey(currentTabIndex))
                                {
                                    inputFields[currentTabIndex] =
                                        tabIndexCollection =
                                            new List<KeyValuePair<InputFieldItem, RenderState>>();
                                }
                                else
                                {
                                    tabIndexCollection = inputFields[currentTabIndex];
                                }

                                // A snapshot of the render state is stored, because the field is
                                // placed after rendering has moved past it.
                                tabIndexCollection.Add(new KeyValuePair<InputFieldItem, RenderState>(inputItem, state.Clone()));
                                return true;
                            }
                        }

                        if(item is SVG svg)
                        {
                            if(!svgData.TryGetValue(svg.SvgData, out var innerKey))
                            {
                                // The count is read before the new entry is stored, so keys go
                                // int.MaxValue, int.MaxValue - 1, and so on.
                                innerKey = svgData[svg.SvgData] = int.MaxValue - svgData.Count;
                            }
                            svg.InnerKey = innerKey;
                        }
                        return false;
                    };
                    if (isTagged)
                    {
                        // Closes the Figure span that AddTags opens for drawing outside any
                        // control and links its MCID to the innermost section, or to the page when
                        // no section is open. Section and control markers are skipped because
                        // AddTags handles them.
                        renderer.OnItemEnd = item =>
                        {
                            if (item is SectionInfo || item is SectionInfoEnd || item is ControlInfo || item is ControlInfoEnd)
                            {
                                return;
                            }

                            if (context.CurrentControlStruct.Count == 0 && context.RequiredEndMarkedContent)
                            {
                                pdfPage.Graphics.EndMarkedContent();
                                (context.CurrentSectionStruct.FirstOrDefault() ?? context.PageStruct)
                                    .ContentItems.Add(new McidContentItemLink(context.Mcid++));
                                context.RequiredEndMarkedContent = false;
                            }
                        };
                    }

                    // Drives every callback above, so all annotations, tags and collected fields
                    // for the page exist once it returns.
                    documentPage.Render(renderer);

                    if (inputFields != null)
                    {
                        var tabList = new List<int>(inputFields.Keys);
                        // Fields are placed in ascending tab index and, within one index, in
                        // render order: keys 3, 0 and 1 come out as 0, 1, 3.
                        tabList.Sort();
                        foreach (var tabIndex in tabList)
                        {
                            foreach (var item in inputFields[tabIndex])
                            {
                                resourcesProvider.AddInputToPage(item.Key, item.Value, pdfPage);
                            }
                        }
                    }

                    // Rebuilds the page's children in reading order. Elements with a known top
                    // come first, sorted by it; elements whose top is still null go last through
                    // float.MaxValue, and OrderBy keeps their original order. Children of each
                    // section are then sorted by Y, then X. Example: section A at top 300 and
                    // section B at top 100 end up as B, then A.
                    if (isTagged && context.PageStructs.Count > 0)
                    {
                        context.PageStruct.Children.Clear();
                        foreach (var p in context.PageStructs.OrderBy(key => key.Value ?? float.MaxValue))
                        {
                            context.PageStruct.Children.Add(p.Key);
                            if (context.ControlSectionStructs.TryGetValue(p.Key, out var subitems) && subitems.Count > 0)
                            {
                                p.Key.Children.Clear();
                                foreach (var i in subitems.OrderBy(key => key.Value.Y).ThenBy(key => key.Value.X))
                                {
                                    p.Key.Children.Add(i.Key);
                                }
                            }
                        }
                    }

                    // context is null for untagged pages, and RenderWatermark then draws without
                    // tags.
                    if (watermark && !ExportConstants.AllowInputFields)
                    {
                        RenderWatermark(context, pdfPage, pageIndex);
                    }
                }
            }

            if (bookmarks != null)
            {
                ExportBookmarks(bookmarks, pdf, bookmarkToKeyMap, keyToBookmarkMap);
            }

            foreach (var kv in keyToBookmarkMap)
            {
                var bookmark = kv.Value;
                // pagesMap turns a report page number into a PDF page index; without a mapping,
                // page numbers are taken as one-based, so page 3 goes to index 2.
                if (pagesMap == null || !pagesMap.TryGetValue(bookmark.PageNumber, out pageIndex))
                {
                    pageIndex = bookmark.PageNumber - 1;
                }

                // The PDF origin is at the bottom, so the offset in inches is subtracted from the
                // page height: on a 792-point page, an offset of 1 inch gives Y = 720.
                pdf.NamedDestinations.Add(kv.Key, new DestinationXYZ(pageIndex, pdf.Pages[pageIndex].Size.Height - bookmark.Offset * 72));
            }

            // Runs after rendering so the document's font handlers exist for every font that was
            // used.
            ApplyFontsEmbedding(pdf, settings);
            return pdf;
        }

        /// <summary>
        /// Updates the per-page TagsContext for one canvas item before it is drawn. It tracks clip
        /// regions so a section's top follows its visible area, opens and closes Section and
        /// control elements, and opens a Figure span for drawing outside any control. Control spans
        /// and Figure spans both take their MCID from context.Mcid, which only advances when a span
        /// is closed.
        /// </summary>
        private void AddTags(TagsContext context, GcCanvasItemRenderer renderer, Page pdfPage, CanvasItem item, RenderState state)
        {
            if (item is ClipRect clip)
            {
                if (CanvasType.PushClipRect == clip.Type)
                {
                    // Saves how many clip regions were active so the matching pop can discard the
                    // ones pushed after it; for example, a count of 2 at push, then two intersects
                    // making 4, restores 2.
                    context.ClipStates.Push(context.ClipRegions.Count);
                }
                else
                {
                    if (context.ClipStates.Count>0)
                    {
                        var state1 = context.ClipStates.Pop();
                        while (context.ClipRegions.Count > state1)
                        {
                            context.ClipRegions.Pop();
                        }
                    }
                }
            }
            else if (item is IntersectClip intersect)
            {
                // The clip is converted to device coordinates, so it matches the rectangles stored
                // for controls.
                var rect = renderer.InchesToDevice(intersect.Bounds, state);
                context.ClipRegions.Push(rect);

                // The visible area is the intersection of every active clip region. It lowers the
                // current section's top, or sets it if still unknown, so clipped sections sort by
                // where they actually start.
                if (context.CurrentSectionStruct.Count > 0)
                {
                    var clipRegion = context.ClipRegions.Peek();
                    if (context.ClipRegions.Count > 1)
                    {
                        foreach (var cp in context.ClipRegions.Skip(1))
                        {
                            clipRegion = RectangleF.Intersect(clipRegion, cp);
                        }
                    }

                    var structItem = context.CurrentSectionStruct.FirstOrDefault();
                    // The section is always in PageStructs, because SectionInfo adds it with a
                    // null top.
                    var top = context.PageStructs[structItem];
                    context.PageStructs[structItem] = top == null ? clipRegion.Top : Math.Min(top.Value, clipRegion.Top);
                }
            }
            else if (item is SectionInfo section)
            {
                // Unnamed sections use their section type name as title and alt text.
                var name = string.IsNullOrEmpty(section.Name) ? section.SectionType.ToString() : section.Name;
                var structItem = CreateStructElement(pdfPage, "Section", name, RectangleF.Empty, name);
                context.CurrentSectionStruct.Push(structItem);

                // A null top means no position is known yet; clips and controls inside the section
                // fill it in.
                context.PageStructs[structItem] = null;
                context.ControlSectionStructs[structItem] = new Dictionary<StructElement, RectangleF>();
                context.PageStruct.Children.Add(structItem);
            }
            else if (item is SectionInfoEnd)
            {
                if (context.CurrentSectionStruct.Count > 0)
                {
                    context.CurrentSectionStruct.Pop();
                }
            }
            else if (item is ControlInfo childSection)
            {
                // CreateControlElement already begins the control's marked content with the
                // current MCID; ControlInfoEnd ends it.
                var parentSection = context.CurrentSectionStruct.FirstOrDefault();
                var structItem = CreateControlElement(pdfPage, childSection, context.Mcid);
                context.CurrentControlStruct.Push(structItem);
                var rect = renderer.InchesToDevice(childSection.Bounds, state);
                // Inside a section, the control is sorted among its siblings by its bounds, and
                // the section's top becomes the lowest top seen. Outside a section, the control
                // sits directly under the page with its own top.
                if (parentSection != null)
                {
                    context.ControlSectionStructs[parentSection][structItem] = rect;
                    var top = context.PageStructs[parentSection];
                    context.PageStructs[parentSection] = top == null ? rect.Top : Math.Min(top.Value, rect.Top);
                    parentSection.Children.Add(structItem);
                }
                else
                {
                    context.PageStructs[structItem] = rect.Top;
                    context.PageStruct.Children.Add(structItem);
                }
            }
            else if (item is ControlInfoEnd)
            {
                if (context.CurrentControlStruct.Count > 0)
                {
                    pdfPage.Graphics.EndMarkedContent();
                    // The MCID is linked to the control's element and then advanced, so the next
                    // span gets a new id.
                    context.CurrentControlStruct.Pop().ContentItems
                        .Add(new McidContentItemLink(context.Mcid++));
                }
            }
            else
            {
                // Opens at most one Figure span at a time for drawing outside controls; OnItemEnd
                // closes it after the item.
                if (context.CurrentControlStruct.Count == 0 && !context.RequiredEndMarkedContent)
                {
                    pdfPage.Graphics.BeginMarkedContent(new TagMcid("Figure", context.Mcid));
                    context.RequiredEndMarkedContent = true;
                }
            }
        }

        /// <summary>
        /// Adds the user watermark as a locked annotation that carries its own appearance stream
        /// with the rotated text, so the page content is not changed. Nothing is added when the
        /// watermark text is empty.
        /// </summary>
        private void AddWatermark(PdfSettings settings, Page page)
        {
            if(string.IsNullOrEmpty(settings?.Watermark.Text))
            {
                return;
            }

            var rect = new RectangleF(PointF.Empty, page.Size);
            var format = new TextFormat
            {
                ForeColor = settings.Watermark.Color, FontSize = settings.Watermark.FontSize,
                FontBold = settings.Watermark.FontStyle.HasFlag(FontStyle.Bold),
                Underline = settings.Watermark.FontStyle.HasFlag(FontStyle.Underline),
                Strikethrough = settings.Watermark.FontStyle.HasFlag(FontStyle.Strikeout),
                FontItalic = settings.Watermark.FontStyle.HasFlag(FontStyle.Italic)
            };
            // When no matching font is found, only the font name is set and fallback is switched
            // off below.
            var fonts = Fonts.GetFonts(new ActiveReports.Document.Drawing.Font(settings.Watermark.FontName, settings.Watermark.FontSize, settings.Watermark.FontStyle));

            if (fonts.Count > 0)
            {
                format.Font = fonts[0];
            }
            else
            {
                format.FontName = settings.Watermark.FontName;
            }

            var watermarkAnnotation = new WatermarkAnnotation
            {
                Name = "Watermark",
                Contents = settings.Watermark.Text,
                Text = settings.Watermark.Text,
                TextFormat = format,
                Rect = rect,
                LockedContents = true,
                Locked = true
            };

            if (settings.Watermark.PrintOnly)
            {
                // Print together with NoView shows the watermark only on printed output.
                watermarkAnnotation.Flags = AnnotationFlags.Print | AnnotationFlags.NoView;
            }

            page.Annotations.Add(watermarkAnnotation);

            #region TextLayout
            // 2π minus the angle in radians is the same rotation as minus Angle degrees, turned
            // about the page centre; Angle 45 gives 7π/4.
            var transform = System.Numerics.Matrix3x2.CreateRotation(
                (float)(2 * Math.PI - settings.Watermark.Angle * Math.PI / 180),
                new System.Numerics.Vector2(page.Size.Width / 2, page.Size.Height / 2));

            var form2 = watermarkAnnotation.CreateAppearanceContentStream();
            var g2 = form2.Graphics;
            var textLayout2 = new TextLayout(form2.Graphics.Resolution)
            {
                FontCollection = fonts,
                ParagraphAlignment = ParagraphAlignment.Center,
                TextAlignment = TextAlignment.Center,
                MaxWidth = rect.Width,
                MaxHeight = rect.Height,
                FontFallbackScope = fonts.Count > 0 ? FontFallbackScope.FontCollectionOnly : FontFallbackScope.None
            };
            textLayout2.Append(watermarkAnnotation.Text, watermarkAnnotation.TextFormat);
            textLayout2.PerformLayout();
            // The previous transform is restored after the text is drawn.
            var oldTransform = g2.Transform;
            g2.Transform = transform;
            g2.DrawTextLayout(textLayout2, PointF.Empty);
            g2.Transform = oldTransform;

            watermarkAnnotation.AppearanceStreams.Normal.Default = form2;
            #endregion
        }

        /// <summary>
        /// Relies on PdfVersion order: every value from PDFA1a through PDFUA1 counts. Such output
        /// skips print-on-open and the never-embed font list, and always gets a watermark.
        /// </summary>
        private static bool IsPdfAorUA(PdfVersion version)
        {
            return version >= PdfVersion.PDFA1a && version <= PdfVersion.PDFUA1;
        }

        private static string EncodeUrl(string link)
        {
            if(Uri.IsWellFormedUriString(link, UriKind.RelativeOrAbsolute))
            {
                return link;
            }
            if(!Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out var uri))
            {
                return link;
            }
            var escapedLink = uri.ToString();
            if(!uri.UserEscaped && !Uri.IsWellFormedUriString(escapedLink, UriKind.RelativeOrAbsolute))
            {
                escapedLink = Uri.EscapeUriString(escapedLink);
            }
            return escapedLink;
        }

        /// <summary>
        /// Each label is split on backslashes into an outline path. Existing nodes at each level
        /// are reused by exact title and missing ones are created. Every node created for a
        /// bookmark, intermediate ones included, points to that bookmark's single destination key;
        /// "Report\Sales" creates or reuses "Report", then adds "Sales" under it.
        /// </summary>
        private static void ExportBookmarks(BookmarksCollection bookmarks, GcPdfDocument pdf, Dictionary<Bookmark, string> bookmarkToKeyMap, Dictionary<string, Bookmark> keyToBookmarkMap)
        {
            foreach (var bm in bookmarks.Cast<Bookmark>())
            {
                var outlineCollection = pdf.Outlines;

                var labels = bm.Label.Split('\\');
                for (var i = 0; i < labels.Length; ++i)
                {
                    var l = labels[i];
                    var node = outlineCollection.Cast<OutlineNode>().FirstOrDefault(n => n.Title == l);
                    if (node != null)
                    {
                        outlineCollection = node.Children;
                    }
                    else
                    {
                        if(i < labels.Length - 1)
                        {
                            if (!bookmarkToKeyMap.TryGetValue(bm, out var key))
                            {
                                // The suffix is the first level that had to be created, so the key
                                // for a new "Report" level starts as "bookmark_Report1".
                                key = BuildBookmarkKey(keyToBookmarkMap, bm, l);
                                bookmarkToKeyMap[bm] = key;
                            }

                            node = new OutlineNode(l, new DestinationRef(key));
                            outlineCollection.Add(node);
                            outlineCollection = node.Children;
                        }
                        else
                        {
                            if (!bookmarkToKeyMap.TryGetValue(bm, out var key))
                            {
                                key = BuildBookmarkKey(keyToBookmarkMap, bm, l);
                                bookmarkToKeyMap[bm] = key;
                            }

                            node = new OutlineNode(l, new DestinationRef(key));
                            outlineCollection.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a counter starting at 1 until the key is unused, then registers the key in the
        /// reverse map: if "bookmark_Sales1" is taken, "bookmark_Sales2" is returned.
        /// </summary>
        private static string BuildBookmarkKey(Dictionary<string, Bookmark> keyToBookmarkMap, Bookmark bookmark, string bookMarkSuffix)
        {
            string key;
            int i = 1;
            do
            {
                key = "bookmark" + "_" + bookMarkSuffix + (i++);
            } while (keyToBookmarkMap.ContainsKey(key));

            keyToBookmarkMap[key] = bookmark;
            return key;
        }

        /// <summary>
        /// Turns off embedding for each font family named in NeverEmbedFonts, compared ignoring
        /// case. "*" is handled in CreatePdfDocument through the document-wide embed mode, so it is
        /// skipped here. Entries are compared exactly as split on ',' and ';', without trimming.
        /// </summary>
        private void ApplyFontsEmbedding(GcPdfDocument pdf, PdfSettings settings)
        {
            if(!ExportConstants.AllowInputFields || IsPdfAorUA(settings.Version))
            {
                return;
            }

            var fonts = settings.NeverEmbedFonts.Split(',', ';').ToList();
            if(fonts.Count > 0)
            {
                if(!fonts.Contains("*"))
                {
                    foreach(var handler in pdf.FontHandlers)
                    {
                        if(fonts.Contains(handler.Font.FontFamilyName, StringComparer.InvariantCultureIgnoreCase))
                        {
                            handler.EmbedMode = FontEmbedMode.NotEmbed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the fixed watermark text from ExportConstants across the page centre, rotated 45
        /// degrees, in 20-point black text with no wrapping. In tagged output it is wrapped in a
        /// Label element and marked content, with a null top.
        /// </summary>
        private void RenderWatermark(TagsContext context, Page pdfPage, int pageIndex)
        {
            StructElement container = null;
            if(context?.PageStruct != null)
            {
                container = CreateStructElement(pdfPage, ControlType.Label.ToString(), "Watermark" + pageIndex, new RectangleF(PointF.Empty, pdfPage.Size), "Watermark");
                context.PageStruct.Children.Add(container);
                context.PageStructs[container] = null;
                pdfPage.Graphics.BeginMarkedContent(new TagMcid(ControlType.Label.ToString(), context.Mcid));
            }
            // Rotates by -π/4 around the page centre; the transform is set on the page graphics
            // before the text is drawn.
            pdfPage.Graphics.Transform = System.Numerics.Matrix3x2.CreateRotation(-(float)Math.PI/4, new System.Numerics.Vector2(pdfPage.Size.Width/2f, pdfPage.Size.Height/2f));
            var watermark = new TextFormat
            {
                FontSize = 20,
                FontSizeInGraphicUnits = false,
                ForeColor = Color.Black,
            };
            var fonts = Fonts?.GetFonts(new ActiveReports.Document.Drawing.Font(ExportConstants.WatermarkFont, 20f));
            if (fonts != null && fonts.Count > 0)
            {
                watermark.Font = fonts[0];
            }
            else
            {
                watermark.FontName = ExportConstants.WatermarkFont;
            }
            var watermarkLayout = new TextLayout(pdfPage.Graphics.Resolution)
            {
                FontCollection = fonts,
                ParagraphAlignment = ParagraphAlignment.Center,
                TextAlignment = TextAlignment.Center,
                WrapMode = WrapMode.NoWrap,
                MaxWidth = pdfPage.Size.Width,
                MaxHeight = pdfPage.Size.Height
            };
            if (Fonts != null) watermarkLayout.FontFallbackScope = Fonts.Scope;
            watermarkLayout.Append(ExportConstants.InnerWatermarkText, watermark);
            pdfPage.Graphics.DrawTextLayout(watermarkLayout, PointF.Empty);
            if(context?.PageStruct != null)
            {
                pdfPage.Graphics.EndMarkedContent();
                container.ContentItems.Add(new McidContentItemLink(context.Mcid++));
            }
        }

        /// <summary>
        /// Tagging state for a single page, created fresh for each page so stacks and MCIDs start
        /// empty.
        /// </summary>
        private sealed class TagsContext
        {
            /// <summary>
            /// Next marked-content id on the page; it advances each time a span is closed and
            /// linked to an element.
            /// </summary>
            public int Mcid;
            public StructElement PageStruct { get; set; }

            /// <summary>
            /// Active clip rectangles in device coordinates; ClipStates holds the stack depth saved
            /// at each push clip so pops can unwind.
            /// </summary>
            public readonly Stack<RectangleF> ClipRegions = new Stack<RectangleF>();
            public readonly Stack<int> ClipStates = new Stack<int>();

            /// <summary>
            /// Control elements whose marked content is still open; while this is non-empty, no
            /// Figure span is started.
            /// </summary>
            public readonly Stack<StructElement> CurrentControlStruct = new Stack<StructElement>();
            /// <summary>
            /// Sort key for each direct child of the page: its top in device units, or null when
            /// unknown. It holds sections, top-level controls, links and the watermark.
            /// </summary>
            public readonly IDictionary<StructElement, float?> PageStructs = new Dictionary<StructElement, float?>();

            /// <summary>
            /// Open sections with the innermost on top; both Peek and FirstOrDefault return that
            /// innermost one.
            /// </summary>
            public readonly Stack<StructElement> CurrentSectionStruct = new Stack<StructElement>();
            /// <summary>
            /// For each section, its child elements with their bounds, used to sort them by Y, then
            /// X.
            /// </summary>
            public readonly IDictionary<StructElement, IDictionary<StructElement, RectangleF>> ControlSectionStructs = new Dictionary<StructElement, IDictionary<StructElement, RectangleF>>();

            /// <summary>
            /// True while a Figure span opened for drawing outside controls is still open.
            /// </summary>
            public bool RequiredEndMarkedContent;
        }

        /// <summary>
        /// Table controls are tagged as Div; any other type not yet in the role map is mapped to
        /// Figure. Marked content is begun here with the given MCID, so the caller must end it when
        /// the matching ControlInfoEnd arrives. Bounds in inches are scaled by 72 to points.
        /// </summary>
        private static StructElement CreateControlElement(Page pdfPage, ControlInfo control, int mcid)
        {
            var type = control.ControlType.ToString();
            if (type == "Table")
            {
                type = "Div";
            }
            else if (!pdfPage.Doc.StructTreeRoot.RoleMap.ContainsKey(type))
            {
                pdfPage.Doc.StructTreeRoot.RoleMap.Add(type.ToString(), "Figure");
            }

            pdfPage.Graphics.BeginMarkedContent(new TagMcid(type, mcid));
            var control1 = control.Bounds;
            GetTitle(control, out var title, out var altText);
            var rect = new RectangleF(control1.X * 72f, control1.Y * 72f, control1.Width * 72f, control1.Height * 72f);
            return CreateStructElement(pdfPage, type, title, rect, altText);
        }

        /// <summary>
        /// The title starts as the control name. For Picture controls, the first resourced item
        /// before the control's end marker may supply a non-blank title and description. Labels get
        /// empty alt text, so no AlternateDescription is set; other controls get "Name (Type)",
        /// such as "Logo (Picture)".
        /// </summary>
        private static void GetTitle(ControlInfo control, out string title, out string altText)
        {
            title = control.Name;
            var description = control.ControlType.ToString();
            if (control.ControlType == ControlType.Picture)
            {
                foreach (var item in control.Page.CanvasItems.SkipWhile(i => i != control).TakeWhile(i => !(i is ControlInfoEnd)))
                {
                    if(item is ResourcedCanvasItem resourcedItem)
                    {
                        title = string.IsNullOrWhiteSpace(resourcedItem.Title) ? title : resourcedItem.Title;
                        description = string.IsNullOrWhiteSpace(resourcedItem.Desc) ? description : resourcedItem.Desc;
                        break;
                    }
                }
            }
            if(control.ControlType == ControlType.Label)
            {
                altText = string.Empty;
                return;
            }
            altText = title + " (" + description + ")";
        }

        /// <summary>
        /// True when the settings use PDF/A or UA, signing, non-default print presets on 1.6, 1.7
        /// or PDF/A-2 onwards, attachments or extra metadata. The comparison with PDFA2a relies on
        /// PdfVersion order.
        /// </summary>
        private static bool HasWatermark(PdfSettings settings)
        {
            return IsPdfAorUA(settings.Version) ||
            settings.Signature.Certificate != null ||
            (settings.Version == PdfVersion.Pdf16 && settings.PrintPresets.PageScaling != PageScaling.None) ||
            (((settings.Version == PdfVersion.Pdf17 || settings.Version >= PdfVersion.PDFA2a)) &&
            (settings.PrintPresets.PageScaling != PageScaling.None ||
            settings.PrintPresets.DuplexMode != DuplexMode.Simplex ||
            settings.PrintPresets.NumberOfCopies != NumberOfCopies.Default ||
            settings.PrintPresets.PaperSourceByPageSize ||
            !string.IsNullOrEmpty(settings.PrintPresets.PrintPageRange))
            ) ||
            settings.Attachments.Count > 0 ||
            settings.AdditionalMetadata.Count > 0;
        }

        /// <summary>
        /// Adds Layout attributes with a BBox rounded outward: floor on left and top, ceiling on
        /// right and bottom. A rectangle at 10.4, 20.6, 30.2 wide and 5 high gives 10, 20, 41, 26.
        /// Empty alt text leaves AlternateDescription unset.
        /// </summary>
        private static StructElement CreateStructElement(Page page, string type, string name, RectangleF rect, string alt)
        {
            var element = new StructElement(type)
            {
                Title = name,
                DefaultPage = page
            };
            var attr = element.Attrs.Add();
            attr.Attr.Set(new PdfName("O"), new PdfName("Layout"));
            attr.Attr.Set(new PdfName("Placement"), new PdfName("Block"));
            attr.Attr.Set(new PdfName("BBox"), new PdfArray(RectangleF.FromLTRB(
                (float) Math.Floor(rect.Left),
                (float) Math.Floor(rect.Top),
                (float) Math.Ceiling(rect.Right),
                (float) Math.Ceiling(rect.Bottom))));
            if(!string.IsNullOrEmpty(alt))
            {
                element.AlternateDescription = alt;
            }
            return element;
        }

        /// <summary>
        /// Sets document-wide options before any page exists: font format and embed mode,
        /// compression, JPEG quality, version string and PDF/A level, then metadata, viewer
        /// preferences, print presets, encryption, extra metadata and attachments.
        /// </summary>
        private static GcPdfDocument CreatePdfDocument(PdfSettings settings, bool isTagged)
        {
            // The never-embed list counts only when AllowInputFields is set and the output is not
            // PDF/A or UA; "*" switches off embedding for all fonts, and named fonts are handled
            // in ApplyFontsEmbedding.
            var neverEmbedFonts = ExportConstants.AllowInputFields && !IsPdfAorUA(settings.Version) ?
                settings.NeverEmbedFonts.Split(',', ';').ToList() : new List<string>();
            var pdf = new GcPdfDocument(LicenseKey)
            {
                PdfFontFormat = PdfFontFormat.Type1,
                FontEmbedMode = neverEmbedFonts.Contains("*") ? FontEmbedMode.NotEmbed : FontEmbedMode.EmbedSubset,
                CompressionLevel = CompressionLevel.Optimal,
                ImageOptions = {JpegQuality = settings.ImageQuality},
                PdfVersion = GetPdfVersion(settings.Version),
                ConformanceLevel = GetConformanceLevel(settings.Version)
            };

            // PDF/UA-1 output is always marked, carries the UA identifier, shows its title and
            // gets a language. The title falls back from Title to Application to DefaultUaTitle;
            // the language comes from the current thread culture, or "en-US" when that name is
            // null.
            if (settings.Version == PdfVersion.PDFUA1)
            {
                pdf.MarkInfo.Marked = true;
                pdf.Metadata.PdfUa = 1;
                var title = settings.Options.Title;
                if (string.IsNullOrEmpty(title))
                {
                    title = !string.IsNullOrEmpty(settings.Options.Application) ? settings.Options.Application : DefaultUaTitle;
                }
                pdf.Metadata.Title = title;
                pdf.DocumentInfo.Title = title;
                pdf.ViewerPreferences.DisplayDocTitle = true;
                pdf.Lang = Thread.CurrentThread.CurrentCulture?.Name ?? "en-US";
            }
            else
            {
                pdf.MarkInfo.Marked = isTagged;
                pdf.DocumentInfo.Title = settings.Options.Title ?? string.Empty;
                pdf.ViewerPreferences.DisplayDocTitle = settings.Options.DisplayTitle;
            }

            if (settings.PrintOnOpen && !IsPdfAorUA(settings.Version))
            {
                // Print-on-open is a named Print action and is left out for PDF/A and UA output.
                pdf.OpenAction = new ActionNamed("Print");
            }

            // The assignment sets DocumentInfo.Author and adds the same value, empty when null, as
            // a metadata creator.
            pdf.Metadata.Creators.Add(pdf.DocumentInfo.Author = settings.Options.Author ?? string.Empty);
            // Keywords are split by ParseKeywords and each one is added separately to the
            // metadata.
            foreach (var word in ParseKeywords(settings.Options.Keywords))
            {
                pdf.Metadata.Keywords.Add(word);
            }

            // A single Application value, empty when null, fills creator tool, producer, creator
            // and document producer.
            pdf.Metadata.CreatorTool = pdf.Metadata.Producer = pdf.DocumentInfo.Creator = pdf.DocumentInfo.Producer = settings.Options.Application ?? string.Empty;
            pdf.DocumentInfo.Subject = settings.Options.Subject ?? string.Empty;

            pdf.ViewerPreferences.CenterWindow = settings.Options.CenterWindow;
            pdf.ViewerPreferences.FitWindow = settings.Options.FitWindow;
            pdf.ViewerPreferences.HideMenubar = settings.Options.HideMenubar;
            pdf.ViewerPreferences.HideToolbar = settings.Options.HideToolbar;
            pdf.ViewerPreferences.HideWindowUI = settings.Options.HideWindowUI;

            pdf.PageMode = GetPageMode(settings.Options.DisplayMode);
            // PDF 1.6 gets only print scaling; PDF 1.7, 2.0 and, by enum order, PDF/A-2 onwards
            // get duplex, copies, scaling, tray selection and page range.
            if (settings.Version == PdfVersion.Pdf16)
            {
                pdf.ViewerPreferences.PrintScaling = settings.PrintPresets.PageScaling == PageScaling.None ? PrintScaling.None : PrintScaling.AppDefault;
            }
            else if(settings.Version >= PdfVersion.PDFA2a || settings.Version == PdfVersion.Pdf17 || settings.Version == PdfVersion.Pdf20)
            {
                // Simplex maps to no duplex and FlipLongEdge to long edge; any other mode falls
                // through to short edge.
                pdf.ViewerPreferences.Duplex = settings.PrintPresets.DuplexMode == DuplexMode.Simplex
                    ? Duplex.None
                    : settings.PrintPresets.DuplexMode == DuplexMode.DuplexFlipLongEdge
                        ? Duplex.DuplexFlipLongEdge
                        : Duplex.DuplexFlipShortEdge;

                // The copy count is the numeric value of the NumberOfCopies enum.
                pdf.ViewerPreferences.NumCopies = (int)settings.PrintPresets.NumberOfCopies;
                pdf.ViewerPreferences.PrintScaling = settings.PrintPresets.PageScaling == PageScaling.None
                    ? PrintScaling.None
                    : PrintScaling.AppDefault;
                pdf.ViewerPreferences.PickTrayByPDFSize = settings.PrintPresets.PaperSourceByPageSize;
                // A blank page range leaves the viewer's default range untouched.
                if (!string.IsNullOrWhiteSpace(settings.PrintPresets.PrintPageRange))
                {
                    pdf.ViewerPreferences.PrintPageRange = new Documents.Common.OutputRange(settings.PrintPresets.PrintPageRange);
                }
            }

            if (settings.Security.Encrypt)
            {
                // AES with a revision 6 handler; null passwords become empty strings, and each
                // permission flag is mapped separately.
                pdf.Security.EncryptHandler = new StandardSecurityHandlerRev6
                {
                    EncryptMetadata = settings.Security.Encrypt,
                    EncryptStreams = settings.Security.Encrypt,
                    EncryptStrings = settings.Security.Encrypt,
                    EncryptionAlgorithm = EncryptionAlgorithm.AES,
                    OwnerPassword = settings.Security.OwnerPassword ?? string.Empty,
                    UserPassword = settings.Security.UserPassword ?? string.Empty,
                    PrintingPermissions = GetPrintingPermissions(settings.Security.Permissions),
                    EditingPermissions = GetEditingPermissions(settings.Security.Permissions),
                    CopyContent = (settings.Security.Permissions & PdfPermissions.AllowCopy) != 0,
                    CopyContentAccessibility = (settings.Security.Permissions & PdfPermissions.AllowAccessibleReaders) != 0
                };
            }

            if (settings.AdditionalMetadata.Count > 0)
            {
                foreach (var info in settings.AdditionalMetadata)
                {
                    // Entries in the pdfx namespace become custom document properties when
                    // AllowInputFields is set; every other entry becomes an XMP property under its
                    // namespace URI.
                    if (info.Namespace == AdditionalMetadataNamespace.NsAdobeComPdfx && ExportConstants.AllowInputFields)
                    {
                        pdf.SetCustomProperty(info.Key, info.Value);
                    }
                    else
                    {
                        pdf.Metadata.AddProperty(GetAdditionalMetadataNamespace(info.Namespace), info.Key, info.Value);
                    }
                }
            }

            if (settings.Attachments.Count > 0)
            {
                foreach (var att in settings.Attachments)
                {
                    var stream = EmbeddedFileStream.FromBytes(pdf, att.Content);
                    // A blank MIME type is derived from the attachment name; the dates stay unset
                    // when missing.
                    stream.MimeType = string.IsNullOrWhiteSpace(att.MIMEType) ? att.Name.GetMimeType() : att.MIMEType;
                    stream.CreationDate = att.CreationDate.HasValue ? new PdfDateTime(att.CreationDate.Value) : (PdfDateTime?)null;
                    stream.ModificationDate = att.ModificationDate.HasValue ? new PdfDateTime(att.ModificationDate.Value) : (PdfDateTime?)null;
                    var file = FileSpecification.FromEmbeddedFile(stream, att.Description);
                    // Unspecified leaves the relationship null; any other value is written as its
                    // enum name.
                    file.File.Owner.Relationship = att.Relationship == Relationship.Unspecified ? null : att.Relationship.ToString();
                    file.File.FileName = att.Name;
                    pdf.EmbeddedFiles.Add(att.Name, file);
                }
            }
            return pdf;
        }

        /// <summary>
        /// Maps each supported metadata namespace to its URI; an unknown value throws, with its
        /// number as the message.
        /// </summary>
        private static string GetAdditionalMetadataNamespace(AdditionalMetadataNamespace value)
        {
            switch (value)
            {
                case AdditionalMetadataNamespace.PurlOrg:
                    return "http://purl.org/dc/elements/1.1/";
                case AdditionalMetadataNamespace.NsAdobeComXap:
                    return "http://ns.adobe.com/xap/1.0/";
                case AdditionalMetadataNamespace.NsAdobeComPdf:
                    return "http://ns.adobe.com/pdf/1.3/";
                case AdditionalMetadataNamespace.NsAdobeComPdfx:
                    return "http://ns.adobe.com/pdfx/1.3/";
                default:
                    throw new ArgumentException(((int)value).ToString());
            }
        }

        /// <summary>
        /// The first flag found wins, checked in the order FullScreen, Outlines, Thumbs: Outlines |
        /// Thumbs gives UseOutlines.
        /// </summary>
        private static PageMode GetPageMode(DisplayMode displayMode)
        {
            if ((displayMode & DisplayMode.FullScreen) != 0) { return PageMode.FullScreen; }
            if ((displayMode & DisplayMode.Outlines) != 0) { return PageMode.UseOutlines; }
            if ((displayMode & DisplayMode.Thumbs) != 0) { return PageMode.UseThumbs; }
            if ((displayMode & DisplayMode.None) != 0) { return PageMode.None; }
            return PageMode.Default;
        }

        /// <summary>
        /// PDF/A-1 uses 1.4; PDF/A-2, PDF/A-3 and PDF/UA-1 use 1.7; any unlisted value falls back
        /// to 1.4.
        /// </summary>
        private static string GetPdfVersion(PdfVersion pdfVersion)
        {
            switch (pdfVersion)
            {
                case PdfVersion.Pdf11:
                    return "1.1";
                case PdfVersion.Pdf12:
                    return "1.2";
                case PdfVersion.Pdf13:
                    return "1.3";
                case PdfVersion.Pdf14:
                case PdfVersion.PDFA1a:
                case PdfVersion.PDFA1b:
                    return "1.4";
                case PdfVersion.Pdf15:
                    return "1.5";
                case PdfVersion.Pdf16:
                    return "1.6";
                case PdfVersion.Pdf17:
                case PdfVersion.PDFA2a:
                case PdfVersion.PDFA2b:
                case PdfVersion.PDFA2u:
                case PdfVersion.PDFA3a:
                case PdfVersion.PDFA3b:
                case PdfVersion.PDFA3u:
                case PdfVersion.PDFUA1:
                    return "1.7";
                case PdfVersion.Pdf20:
                    return "2.0";
                default:
                    return "1.4";
            }
        }

        /// <summary>
        /// Non-PDF/A versions, PDF/UA-1 included, get no PDF/A conformance level.
        /// </summary>
        private static PdfAConformanceLevel GetConformanceLevel(PdfVersion pdfVersion)
        {
            switch (pdfVersion)
            {
                case PdfVersion.PDFA1a:
                    return PdfAConformanceLevel.PdfA1a;
                case PdfVersion.PDFA1b:
                    return PdfAConformanceLevel.PdfA1b;
                case PdfVersion.PDFA2a:
                    return PdfAConformanceLevel.PdfA2a;
                case PdfVersion.PDFA2b:
                    return PdfAConformanceLevel.PdfA2b;
                case PdfVersion.PDFA2u:
                    return PdfAConformanceLevel.PdfA2u;
                case PdfVersion.PDFA3a:
                    return PdfAConformanceLevel.PdfA3a;
                case PdfVersion.PDFA3b:
                    return PdfAConformanceLevel.PdfA3b;
                case PdfVersion.PDFA3u:
                    return PdfAConformanceLevel.PdfA3u;
                default:
                    return PdfAConformanceLevel.None;
            }
        }

        /// <summary>
        /// Each allowed flag adds its editing right: AllowAssembly | AllowFillIn gives
        /// DocumentAssembly | Form.
        /// </summary>
        private static EditingPermissions GetEditingPermissions(PdfPermissions permissions)
        {
            var result = EditingPermissions.None;
            if ((permissions & PdfPermissions.AllowAssembly) != 0)
            {
                result |= EditingPermissions.DocumentAssembly;
            }
            if ((permissions & PdfPermissions.AllowFillIn) != 0)
            {
                result |= EditingPermissions.Form;
            }
            if ((permissions & PdfPermissions.AllowModifyAnnotations) != 0)
            {
                result |= EditingPermissions.AnnotationsAndForms;
            }
            if ((permissions & PdfPermissions.AllowModifyContents) != 0)
            {
                result |= EditingPermissions.Editing;
            }
            return result;
        }

        /// <summary>
        /// Allowing print grants only low-level printing.
        /// </summary>
        private static PrintingPermissions GetPrintingPermissions(PdfPermissions permissions)
        {
            if ((permissions & PdfPermissions.AllowPrint) == 0)
            {
                return PrintingPermissions.None;
            }
            return PrintingPermissions.AllowPrintingLowLevel;
        }

        /// <summary>
        /// Splits keywords on commas and semicolons, keeping a double-quoted part whole and
        /// removing its outer quotes: a, "b;c", d gives a, b;c and d. Blank input gives nothing;
        /// text with no regex match is trimmed of spaces and separators and used as one keyword.
        /// </summary>
        private static IEnumerable<string> ParseKeywords(string keywords)
        {
            if (string.IsNullOrWhiteSpace(keywords))
            {
                return Enumerable.Empty<string>();
            }

            var regFilter = new Regex("(?:^|[,;]\\s*)(?<keyword>(?:[\"][^\"]+[\"])+|(?:[^,;])+)|(?:[^,;])(?:[,;]|$)", RegexOptions.Compiled);
            if (!regFilter.IsMatch(keywords))
            {
                var trimKeyword = keywords.Trim(' ', ',', ';');
                return string.IsNullOrWhiteSpace(trimKeyword) ? Enumerable.Empty<string>() : new string[]{trimKeyword};
            }

            return regFilter.Matches(keywords).Cast<Match>()
                .Select(k => k.Groups["keyword"].Value).Select(k => k.Trim()).Select(k =>
                    k.IndexOf('"') == 0 && k.LastIndexOf('"') == k.Length - 1
                        ? k.Substring(1, k.Length - 2)
                        : k);
        }

        /// <summary>
        /// Places the signature widget on the requested page and draws its appearance. PageIndex is
        /// one-based and clamped: 0 or less gives the first page, and 5 with 3 pages gives the
        /// last, index 2. Invisible stamps get a zero rectangle and no appearance. Otherwise the
        /// image is drawn first and the text over it, into one form.
        /// </summary>
        private SignatureField CreateSignatureField(GcPdfDocument doc, SignatureStamp stamp, bool convertToOpaque)
        {
            var field = new SignatureField();
            var pageIndex = stamp.PageIndex >= 1 ? stamp.PageIndex - 1 : 0;
            pageIndex = pageIndex > doc.Pages.Count - 1 ? doc.Pages.Count - 1 : pageIndex;
            field.Widget.Page = doc.Pages[pageIndex];
            if(stamp.VisibilityType == VisibilityType.Invisible)
            {
                field.Widget.Rect = new RectangleF(0, 0, 0, 0);
            }
            else
            {
                // Stamp rectangles are in inches and are scaled by 72 to points; the image and
                // text rectangles are relative to the form.
                field.Widget.Rect = new RectangleF(stamp.Bounds.X * 72f, stamp.Bounds.Y * 72f, stamp.Bounds.Width * 72f, stamp.Bounds.Height * 72f);
                var form = new FormXObject(doc, new RectangleF(0, 0, field.Widget.Rect.Width, field.Widget.Rect.Height));

                if(stamp.VisibilityType == VisibilityType.ImageText || stamp.VisibilityType == VisibilityType.Image)
                {
                    // The image is skipped when there are no bytes or when conversion yields
                    // nothing.
                    if((stamp.ImageBytes?.Length ?? 0) > 0)
                    {
                        var rect = new RectangleF(stamp.ImageRectangle.X * 72f, stamp.ImageRectangle.Y * 72f, stamp.ImageRectangle.Width * 72f, stamp.ImageRectangle.Height * 72f);
                        var gcImage = ToGcImage(stamp.ImageBytes, convertToOpaque);
                        if(gcImage != null)
                        {
                            // BestFit scales the image to fit its rectangle, with the set
                            // horizontal alignment and vertical centring.
                            form.Graphics.DrawImage(gcImage, 
                                rect,
                                rect,
                                new ImageAlign {AlignHorz = ConvertImageAlignment(stamp.ImageAlignment), AlignVert = ImageAlignVert.Center, BestFit = true});
                        }
                    }
                }

                field.Widget.AppearanceStreams.Normal.Default = form;

                if(stamp.VisibilityType == VisibilityType.ImageText || stamp.VisibilityType == VisibilityType.Text)
                {
                    var textRect = new RectangleF(stamp.TextRectangle.X * 72f, stamp.TextRectangle.Y * 72f, stamp.TextRectangle.Width * 72f, stamp.TextRectangle.Height * 72f);

                    var format = new TextFormat
                    {
                        ForeColor = stamp.TextColor, FontSize = stamp.Font.Size, FontBold = stamp.Font.Bold,
                        Underline = stamp.Font.Underline, Strikethrough = stamp.Font.Strikeout, FontItalic = stamp.Font.Italic
                    };

                    var fonts = Fonts?.GetFonts(stamp.Font);

                    if (fonts != null && fonts.Count > 0)
                    {
                        format.Font = fonts[0];
                    }
                    else
                    {
                        // When no font is found, the stamp's original font name is preferred over
                        // its current name.
                        format.FontName = string.IsNullOrEmpty(stamp.Font.OriginalFontName) ? stamp.Font.Name : stamp.Font.OriginalFontName;
                    }

                    // Far paragraph alignment places the text at the bottom of its rectangle.
                    var layout = new TextLayout(form.Graphics.Resolution)
                    {
                        FontCollection = fonts,
                        ParagraphAlignment = ParagraphAlignment.Far,
                        TextAlignment = ConvertTextAlignment(stamp.TextAlignment),
                        MaxWidth = textRect.Width,
                        MaxHeight = textRect.Height
                    };
                    if (Fonts != null) layout.FontFallbackScope = Fonts.Scope;
                    layout.Append(stamp.Text, format);

                    form.Graphics.DrawTextLayout(layout, textRect.Location);
                }
            }
            return field;
        }

        /// <summary>
        /// Converts the bytes into one of PNG, BMP, GIF or JPEG and returns null when that fails.
        /// The result is rewound to the start before it is loaded into a licensed bitmap, which is
        /// flattened onto white when opacity is required.
        /// </summary>
        private static IImage ToGcImage(byte[] imageBytes, bool convertToOpaque)
        {
            var converter = new GcImageConverterService(null);
            var imageData = converter.Convert(new MemoryStream(imageBytes), new[] { ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Jpeg }, true);
            if(imageData.MemoryStream == null)
            {
                return null;
            }
            imageData.MemoryStream.Position = 0;
            var img = new GcBitmap();
            img.ApplyLicenseKey(LicenseKey);
            img.Load(imageData.MemoryStream);
            if(convertToOpaque)
            {
                img.ConvertToOpaque(Color.White);
            }
            return img;
        }


        /// <summary>
        /// Unlisted alignments are treated as Right.
        /// </summary>
        private static ImageAlignHorz ConvertImageAlignment(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Center:
                    return ImageAlignHorz.Center;
                case Alignment.Left:
                    return ImageAlignHorz.Left;
                case Alignment.Right:
                    return ImageAlignHorz.Right;
                default:
                    return ImageAlignHorz.Right;
            }
        }

        /// <summary>
        /// Left and Right map to Leading and Trailing; any unlisted alignment becomes Trailing.
        /// </summary>
        private static TextAlignment ConvertTextAlignment(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Center:
                    return TextAlignment.Center;
                case Alignment.Left:
                    return TextAlignment.Leading;
                case Alignment.Right:
                    return TextAlignment.Trailing;
                default:
                    return TextAlignment.Trailing;
            }
        }

        /// <summary>
        /// The digest is SHA-1 unless SHA-256, SHA-384 or SHA-512 is chosen. A timestamp server is
        /// used only when its URL is set. Null text fields become empty. The signer name is set
        /// only when given, and the signing time only when it parses with the invariant culture,
        /// read as local time.
        /// </summary>
        private static SignatureProperties CreateSignatureProperties(PdfSignature signingInfo)
        {
            var signatureDigestAlgorithm = Documents.Pdf.Security.OID.HashAlgorithms.SHA1;
            if(signingInfo.SignatureDigestAlgorithm == SignatureDigestAlgorithm.SHA256)
            {
                signatureDigestAlgorithm = Documents.Pdf.Security.OID.HashAlgorithms.SHA256;
            }
            else if (signingInfo.SignatureDigestAlgorithm == SignatureDigestAlgorithm.SHA384)
            {
                signatureDigestAlgorithm = Documents.Pdf.Security.OID.HashAlgorithms.SHA384;
            }
            else if (signingInfo.SignatureDigestAlgorithm == SignatureDigestAlgorithm.SHA512)
            {
                signatureDigestAlgorithm = Documents.Pdf.Security.OID.HashAlgorithms.SHA512;
            }
            var signatureBuilder = new Pkcs7SignatureBuilder(signingInfo.Certificate)
            {
                Format = signingInfo.SignatureFormat,
                HashAlgorithm = signatureDigestAlgorithm
            };

            // Before .NET 5 a generator with SHA256/SHA384/SHA512 support has to replace the default one
            if(signatureDigestAlgorithm.ID != Documents.Pdf.Security.OID.HashAlgorithms.SHA1.ID && Environment.Version.Major < 5)
            {
                signatureBuilder.SignatureGenerator = GetSignatureGenerator(signatureBuilder);
            }

            var properties = new SignatureProperties
            {
                ContactInfo = signingInfo.ContactInfo ?? string.Empty,
                Location = signingInfo.Location ?? string.Empty,
                Reason = signingInfo.Reason ?? string.Empty,
                TimeStamp = signingInfo.TimeStamp.ServerUrl == null ? null : new TimeStamp(signingInfo.TimeStamp.ServerUrl.ToString(), signingInfo.TimeStamp.UserName ?? string.Empty, signingInfo.TimeStamp.Password ?? string.Empty),
                DocumentAccessPermissions = ConvertCertificationLevel(signingInfo.SignatureCertificationLevel),
                SignatureBuilder = signatureBuilder,
                SignatureAppearance = null
            };

            if (!string.IsNullOrEmpty(signingInfo.SignerName))
            {
                properties.SignerName = signingInfo.SignerName;
            }

            if (!string.IsNullOrEmpty(signingInfo.SigningDateTime) && DateTime.TryParse(signingInfo.SigningDateTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var dt))
            {
                properties.SigningDateTime = dt;
            }

            return properties;
        }

        /// <summary>
        /// Keeping this call in a separate method that is never inlined means HashGenerator is only
        /// loaded and compiled when this branch actually runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IPkcs7SignatureGenerator GetSignatureGenerator(Pkcs7SignatureBuilder builder)
        {
            return new HashGenerator(builder);
        }

        /// <summary>
        /// Each certification level maps to the matching access permission; null or any other level
        /// yields null.
        /// </summary>
        private static Documents.Pdf.Security.AccessPermissions? ConvertCertificationLevel(CertificationLevel? permissions)
        {
            switch (permissions)
            {
                case CertificationLevel.FormFilling:
                    return Documents.Pdf.Security.AccessPermissions.FormFilling;
                case CertificationLevel.FormFillingAnnotations:
                    return Documents.Pdf.Security.AccessPermissions.FormFillingAndAnnotations;
                case CertificationLevel.NoChangesAllowed:
                    return Documents.Pdf.Security.AccessPermissions.NoModifications;
            }
            return null;
        }

        /// <summary>
        /// Carries only the line-breaking algorithm that the constructor copies.
        /// </summary>
        public struct ExportSettings
        {
            public LineBreakingAlgorithm LineBreaking;
        }
    }
}
