// Stand-in for GrapeCity.Documents.Pdf.GcPdfDocument and its document model (the maker's document library is not
// served): pages, annotations, outlines, destinations, document information, viewer preferences and security, kept
// as the report library sets them and written by PDFsharp on Save. Written: page content (GcPdfGraphics), web and
// document links, the outline, watermark appearances, text and check box form fields (without appearance streams:
// the viewer makes them), the information dictionary and custom properties, the open action, viewer preferences and
// page mode, password encryption with its permissions. Kept but not written: the structure tree and marked content,
// XMP metadata, embedded files, PDF/A conformance and font embedding choices (PDFsharp embeds the fonts it uses).
// Signing is not done: Sign throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GrapeCity.Documents.Common;
using GrapeCity.Documents.Pdf.AcroForms;
using GrapeCity.Documents.Pdf.Actions;
using GrapeCity.Documents.Pdf.Annotations;
using GrapeCity.Documents.Pdf.Security;
using GrapeCity.Documents.Pdf.Structure;
using PdfSharp.Drawing;
using PS = PdfSharp.Pdf;

namespace GrapeCity.Documents.Pdf
{
    public enum PdfFontFormat { Type1, TrueType, Type0, Cff }
    public enum FontEmbedMode { NotEmbed, EmbedSubset, EmbedFullFont, EmbedAll = EmbedSubset }
    public enum PageMode { Default, None, UseOutlines, UseThumbs, FullScreen, UseOC, UseAttachments }
    public enum PrintScaling { None, AppDefault }
    public enum Duplex { None, Simplex, DuplexFlipShortEdge, DuplexFlipLongEdge }
    public enum PdfAConformanceLevel { None, PdfA1a, PdfA1b, PdfA2a, PdfA2b, PdfA2u, PdfA3a, PdfA3b, PdfA3u, A_4, B_4, U_4,
        A_1 = PdfA1a, B_1 = PdfA1b, A_2 = PdfA2a, B_2 = PdfA2b, U_2 = PdfA2u, A_3 = PdfA3a, B_3 = PdfA3b, U_3 = PdfA3u }
    public enum AnnotationsTabsOrder { None, RowOrder, ColumnOrder, StructureOrder, WidgetsOrder, RowsStructureOrder, TabsStructureOrder, LeftToRight,
        Structure = StructureOrder, StructTreeOrder = StructureOrder, StructureThenRows = RowsStructureOrder }

    public class GcPdfDocument
    {
        internal readonly PS.PdfDocument Pdf = new PS.PdfDocument();
        private readonly List<Page> _pages = new List<Page>();

        public GcPdfDocument(string licenseKey) { LicenseKey = licenseKey; }

        public string LicenseKey { get; }
        public PdfFontFormat PdfFontFormat { get; set; }
        public FontEmbedMode FontEmbedMode { get; set; } = FontEmbedMode.EmbedSubset;
        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Optimal;
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public string PdfVersion { get; set; } = "1.7";
        public PdfAConformanceLevel ConformanceLevel { get; set; }
        public MarkInfo MarkInfo { get; } = new MarkInfo();
        public Metadata Metadata { get; } = new Metadata();
        public DocumentInfo DocumentInfo { get; set; } = new DocumentInfo();
        public ViewerPreferences ViewerPreferences { get; } = new ViewerPreferences();
        public string Lang { get; set; }
        public ActionNamed OpenAction { get; set; }
        public PageMode PageMode { get; set; }
        public SecurityOptions Security { get; } = new SecurityOptions();
        public Dictionary<string, FileSpecification> EmbeddedFiles { get; } = new Dictionary<string, FileSpecification>();
        public StructTreeRoot StructTreeRoot { get; } = new StructTreeRoot();
        public IReadOnlyList<Page> Pages => _pages;
        public Dictionary<string, DestinationXYZ> NamedDestinations { get; } = new Dictionary<string, DestinationXYZ>();
        public OutlineNodeCollection Outlines { get; } = new OutlineNodeCollection();
        public AcroForm AcroForm { get; } = new AcroForm();
        /// <summary>The files associated with the document as a whole (kept, not written).</summary>
        public List<FileSpecification> AssociatedFiles { get; } = new List<FileSpecification>();
        /// <summary>Entries set on the catalog by hand (kept, not written).</summary>
        public CatalogDictionary CatalogDictionary { get; } = new CatalogDictionary();
        private PS.PdfDocument _loaded;
        private readonly List<(GcPdfDocument Doc, int Index)> _merges = new List<(GcPdfDocument, int)>();
        private Stream _startedOn;
        internal readonly Dictionary<string, string> CustomProperties = new Dictionary<string, string>();

        /// <summary>The fonts used so far, each with its embedding choice.</summary>
        public IEnumerable<FontHandler> FontHandlers => FontHandler.Used(this);
        internal readonly Dictionary<string, FontHandler> Fonts = new Dictionary<string, FontHandler>();

        public Page NewPage()
        {
            var page = new Page(this, Pdf.AddPage());
            _pages.Add(page);
            return page;
        }

        public void SetCustomProperty(string key, string value) => CustomProperties[key] = value;

        public void Sign(SignatureProperties properties, Stream output) =>
            throw new NotSupportedException("The document library stand-in does not sign PDF documents.");

        public void Save(string path)
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                Save(stream);
        }

        /// <summary>Reads an existing PDF whose pages MergeWithDocument adds to another document.</summary>
        public void Load(Stream stream) => _loaded = PdfSharp.Pdf.IO.PdfReader.Open(stream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);

        /// <summary>Adds the loaded document's pages at Index (-1: at the end) when this document is saved; outlines,
        /// fields, embedded files and the structure tree of that document are not copied.</summary>
        public void MergeWithDocument(GcPdfDocument doc, MergeDocumentOptions options) => _merges.Add((doc, options.Index));

        /// <summary>Begins a document that EndDoc writes to the stream (it is written whole at the end, not page by page).</summary>
        public void StartDoc(Stream stream) => _startedOn = stream;
        public void EndDoc() => Save(_startedOn);

        /// <summary>Saves the document; linearized output is not written (PDFsharp writes no linearization).</summary>
        public void Save(Stream stream, bool linearize) => Save(stream);

        public void Save(Stream stream)
        {
            foreach (var page in _pages)
                page.Graphics.Dispose();
            foreach (var page in _pages)
                page.WriteAnnotations();
            WriteInfo();
            foreach (var node in Outlines)
                WriteOutline(node, Pdf.Outlines);
            WriteFields();
            WriteSecurity();
            foreach (var (doc, index) in _merges)
                for (int i = 0; i < doc._loaded.PageCount; i++)
                {
                    if (index < 0)
                        Pdf.AddPage(doc._loaded.Pages[i]);
                    else
                        Pdf.InsertPage(index + i, doc._loaded.Pages[i]);
                }
            Pdf.Options.CompressContentStreams = CompressionLevel != CompressionLevel.NoCompression;
            Pdf.Save(stream, false);
        }

        /// <summary>The page index and top a destination points at, or null when it names no known destination.</summary>
        internal DestinationXYZ Resolve(object destination)
        {
            if (destination is DestinationXYZ xyz)
                return xyz;
            if (destination is DestinationRef named && NamedDestinations.TryGetValue(named.Name, out var target))
                return target;
            return null;
        }

        private void WriteInfo()
        {
            var info = DocumentInfo;
            if (info != null)
            {
                Pdf.Info.Title = info.Title ?? Metadata.Title ?? string.Empty;
                Pdf.Info.Author = info.Author ?? string.Empty;
                Pdf.Info.Subject = info.Subject ?? string.Empty;
                Pdf.Info.Creator = info.Creator ?? string.Empty;
                if (Metadata.Keywords.Count > 0)
                    Pdf.Info.Keywords = string.Join(", ", Metadata.Keywords);
                else if (!string.IsNullOrEmpty(info.Keywords))
                    Pdf.Info.Keywords = info.Keywords;
                if (info.CreationDate.HasValue)
                    Pdf.Info.CreationDate = info.CreationDate.Value;
            }
            else if (Metadata.Title != null)
                Pdf.Info.Title = Metadata.Title;
            foreach (var p in CustomProperties)
                Pdf.Info.Elements["/" + p.Key] = new PS.PdfString(p.Value ?? string.Empty);

            var catalog = Pdf.Internals.Catalog;
            if (!string.IsNullOrEmpty(Lang))
                catalog.Elements["/Lang"] = new PS.PdfString(Lang);
            if (OpenAction != null)
            {
                var action = new PS.PdfDictionary(Pdf);
                action.Elements["/S"] = new PS.PdfName("/Named");
                action.Elements["/N"] = new PS.PdfName("/" + OpenAction.Name);
                catalog.Elements["/OpenAction"] = action;
            }
            var v = ViewerPreferences;
            Pdf.ViewerPreferences.CenterWindow = v.CenterWindow;
            Pdf.ViewerPreferences.FitWindow = v.FitWindow;
            Pdf.ViewerPreferences.HideMenubar = v.HideMenubar;
            Pdf.ViewerPreferences.HideToolbar = v.HideToolbar;
            Pdf.ViewerPreferences.HideWindowUI = v.HideWindowUI;
            Pdf.ViewerPreferences.DisplayDocTitle = v.DisplayDocTitle;
            switch (PageMode == PageMode.Default ? v.PageMode : PageMode)
            {
                case PageMode.UseOutlines: Pdf.PageMode = PS.PdfPageMode.UseOutlines; break;
                case PageMode.UseThumbs: Pdf.PageMode = PS.PdfPageMode.UseThumbs; break;
                case PageMode.FullScreen: Pdf.PageMode = PS.PdfPageMode.FullScreen; break;
                case PageMode.None: Pdf.PageMode = PS.PdfPageMode.UseNone; break;
            }
        }

        private void WriteOutline(OutlineNode node, PS.PdfOutlineCollection parent)
        {
            var target = Resolve(node.Destination);
            var outline = target != null && target.PageIndex >= 0 && target.PageIndex < _pages.Count
                ? parent.Add(node.Title, _pages[target.PageIndex].PdfPage, true)
                : parent.Add(node.Title, null, true);
            if (target?.Top != null)
                outline.Top = target.Top.Value;
            foreach (var child in node.Children)
                WriteOutline(child, outline.Outlines);
        }

        /// <summary>Writes the text and check box fields as widget annotations of their pages, in the AcroForm.</summary>
        private void WriteFields()
        {
            var fields = new PS.PdfArray(Pdf);
            foreach (var field in AcroForm.Fields)
            {
                var page = field.Widget?.Page;
                if (page == null || !(field is TextField || field is CheckBoxField))
                    continue;
                var r = field.Widget.Rect;
                var dict = new PS.PdfDictionary(Pdf);
                dict.Elements["/Type"] = new PS.PdfName("/Annot");
                dict.Elements["/Subtype"] = new PS.PdfName("/Widget");
                dict.Elements["/F"] = new PS.PdfInteger(4);
                dict.Elements["/Rect"] = new PS.PdfRectangle(new XRect(r.X, page.Size.Height - r.Bottom, r.Width, r.Height));
                dict.Elements["/P"] = page.PdfPage.Reference;
                dict.Elements["/T"] = new PS.PdfString(field.Name ?? string.Empty);
                int flags = (field.ReadOnly ? 1 : 0) | (field.Required ? 2 : 0);
                if (field is TextField text)
                {
                    dict.Elements["/FT"] = new PS.PdfName("/Tx");
                    dict.Elements["/V"] = new PS.PdfString(text.Value ?? string.Empty, PS.PdfStringEncoding.Unicode);
                    dict.Elements["/DA"] = new PS.PdfString("/Helv 0 Tf 0 g");
                    if (text.MaxLen > 0)
                        dict.Elements["/MaxLen"] = new PS.PdfInteger(text.MaxLen);
                    flags |= (text.Multiline ? 4096 : 0) | (text.Password ? 8192 : 0);
                }
                else
                {
                    dict.Elements["/FT"] = new PS.PdfName("/Btn");
                    var state = new PS.PdfName(((CheckBoxField)field).Value ? "/Yes" : "/Off");
                    dict.Elements["/V"] = state;
                    dict.Elements["/AS"] = state;
                }
                dict.Elements["/Ff"] = new PS.PdfInteger(flags);
                Pdf.Internals.AddObject(dict);
                page.PdfPage.Annotations.Elements.Add(dict.Reference);
                fields.Elements.Add(dict.Reference);
            }
            if (fields.Elements.Count == 0)
                return;
            var helv = new PS.PdfDictionary(Pdf);
            helv.Elements["/Type"] = new PS.PdfName("/Font");
            helv.Elements["/Subtype"] = new PS.PdfName("/Type1");
            helv.Elements["/BaseFont"] = new PS.PdfName("/Helvetica");
            var zadb = new PS.PdfDictionary(Pdf);
            zadb.Elements["/Type"] = new PS.PdfName("/Font");
            zadb.Elements["/Subtype"] = new PS.PdfName("/Type1");
            zadb.Elements["/BaseFont"] = new PS.PdfName("/ZapfDingbats");
            var fonts = new PS.PdfDictionary(Pdf);
            fonts.Elements["/Helv"] = helv;
            fonts.Elements["/ZaDb"] = zadb;
            var resources = new PS.PdfDictionary(Pdf);
            resources.Elements["/Font"] = fonts;
            var form = new PS.PdfDictionary(Pdf);
            form.Elements["/Fields"] = fields;
            form.Elements["/NeedAppearances"] = new PS.PdfBoolean(true);
            form.Elements["/DR"] = resources;
            form.Elements["/DA"] = new PS.PdfString("/Helv 0 Tf 0 g");
            Pdf.Internals.Catalog.Elements["/AcroForm"] = form;
        }

        private void WriteSecurity()
        {
            if (!(Security.EncryptHandler is StandardSecurityHandlerRev6 h))
                return;
            var s = Pdf.SecuritySettings;
            s.UserPassword = h.UserPassword;
            s.OwnerPassword = string.IsNullOrEmpty(h.OwnerPassword) ? h.UserPassword : h.OwnerPassword;
            s.PermitPrint = h.PrintingPermissions != PrintingPermissions.None;
            s.PermitFullQualityPrint = h.PrintingPermissions == PrintingPermissions.AllowPrinting;
            s.PermitModifyDocument = (h.EditingPermissions & EditingPermissions.Editing) != 0;
            s.PermitAnnotations = (h.EditingPermissions & EditingPermissions.AnnotationsAndForms) != 0;
            s.PermitFormsFill = (h.EditingPermissions & EditingPermissions.Form) != 0;
            s.PermitAssembleDocument = (h.EditingPermissions & EditingPermissions.DocumentAssembly) != 0;
            s.PermitExtractContent = h.CopyContent;
            if (h.EncryptionAlgorithm == EncryptionAlgorithm.AES)
                Pdf.SecurityHandler.SetEncryptionToV5(h.EncryptMetadata);
        }
    }

    public enum OutlineMergeMode { None, Merge, Append }

    /// <summary>The structure elements that a merge places the merged document's structure beside.</summary>
    public class StructTreeItemCollection : List<StructElement> { }

    public class MergeDocumentOptions
    {
        public int Index { get; set; } = -1;
        public bool CopyDocumentLevelEmbeddedFiles { get; set; }
        public bool CopyFields { get; set; }
        public OutlineMergeMode OutlineMergeMode { get; set; }
        public OutlineNodeCollection DestinationOutlines { get; set; }
        public StructTreeItemCollection DestinationStructTreeItems { get; set; }
        public bool MergeStructTree { get; set; }
    }

    public sealed class CatalogDictionary { public Spec.PdfDict Dict { get; } = new Spec.PdfDict(); }

    public sealed class ImageOptions { public int JpegQuality { get; set; } = 75; }
    public sealed class MarkInfo { public bool Marked { get; set; } }

    /// <summary>The document's XMP metadata values (kept, not written).</summary>
    public sealed class Metadata
    {
        private readonly List<(string Namespace, string Name, string Value)> _properties = new List<(string, string, string)>();
        public int PdfUa { get; set; }
        public string PdfUaRev { get; set; }
        public string PdfRev { get; set; }
        public string Title { get; set; }
        public List<string> Creators { get; } = new List<string>();
        public List<string> Keywords { get; } = new List<string>();
        public string CreatorTool { get; set; }
        public string Producer { get; set; }
        public void AddProperty(string ns, string name, string value) => _properties.Add((ns, name, value));
    }

    public sealed class DocumentInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Producer { get; set; }
        public string Subject { get; set; }
        public DateTime? CreationDate { get; set; }
        public string Keywords { get; set; }
    }

    public sealed class ViewerPreferences
    {
        public bool DisplayDocTitle { get; set; }
        public bool CenterWindow { get; set; }
        public bool FitWindow { get; set; }
        public bool HideMenubar { get; set; }
        public bool HideToolbar { get; set; }
        public bool HideWindowUI { get; set; }
        public PrintScaling PrintScaling { get; set; } = PrintScaling.AppDefault;
        public Duplex Duplex { get; set; }
        public int NumCopies { get; set; } = 1;
        public bool PickTrayByPDFSize { get; set; }
        public PageMode PageMode { get; set; }
        public OutputRange PrintPageRange { get; set; }
    }

    public sealed class SecurityOptions { public object EncryptHandler { get; set; } }

    /// <summary>A font the document's text uses, and whether it is embedded.</summary>
    public sealed class FontHandler
    {
        public Text.Font Font { get; internal set; }
        public FontEmbedMode EmbedMode { get; set; }
        internal static IEnumerable<FontHandler> Used(GcPdfDocument doc) => doc.Fonts.Values.ToList();
    }

    public sealed class Page
    {
        internal readonly PS.PdfPage PdfPage;
        private SizeF _size;

        internal Page(GcPdfDocument doc, PS.PdfPage page)
        {
            Doc = doc;
            PdfPage = page;
            _size = new SizeF((float)page.Width.Point, (float)page.Height.Point);
            Annotations = new AnnotationCollection(this);
            Graphics = new GcPdfGraphics(() => XGraphics.FromPdfPage(PdfPage)) { Document = doc };
        }

        public GcPdfDocument Doc { get; }
        public GcPdfGraphics Graphics { get; }
        public AnnotationCollection Annotations { get; }
        public AnnotationsTabsOrder AnnotationsTabsOrder { get; set; }
        public bool Landscape { get; set; }

        /// <summary>The page size in points, as it stands (Landscape does not swap it).</summary>
        public SizeF Size
        {
            get => _size;
            set
            {
                _size = value;
                PdfPage.Width = XUnit.FromPoint(value.Width);
                PdfPage.Height = XUnit.FromPoint(value.Height);
            }
        }

        /// <summary>Writes the link annotations and draws the watermarks' appearance.</summary>
        internal void WriteAnnotations()
        {
            foreach (var annotation in Annotations)
            {
                var r = annotation.Rect;
                var rect = new PS.PdfRectangle(new XRect(r.X, _size.Height - r.Bottom, r.Width, r.Height));
                if (annotation is LinkAnnotation link)
                {
                    if (link.Action is ActionURI uri)
                        PdfPage.AddWebLink(rect, uri.Uri);
                    else
                    {
                        var target = Doc.Resolve(link.Destination);
                        if (target != null && target.PageIndex >= 0 && target.PageIndex < Doc.Pages.Count)
                            PdfPage.AddDocumentLink(rect, target.PageIndex + 1);
                    }
                }
                else if (annotation is WatermarkAnnotation watermark && (watermark.Flags & AnnotationFlags.NoView) == 0
                    && watermark.AppearanceStreams.Normal.Default is Graphics.FormXObject form)
                {
                    form.Graphics.Dispose();
                    using (var g = XGraphics.FromPdfPage(PdfPage))
                        g.DrawImage(form.Form, new XRect(r.X, r.Y, r.Width, r.Height));
                }
            }
        }
    }

    public class DestinationRef
    {
        public DestinationRef(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A page index and the top of the view on it, in points from the page's bottom (as PDF counts).</summary>
    public class DestinationXYZ
    {
        public DestinationXYZ(int pageIndex, float? top) { PageIndex = pageIndex; Top = top; }
        public int PageIndex { get; }
        public float? Top { get; }
    }

    public class OutlineNode
    {
        public OutlineNode(string title, object destination) { Title = title; Destination = destination; }
        public string Title { get; set; }
        public object Destination { get; set; }
        public OutlineNodeCollection Children { get; } = new OutlineNodeCollection();
    }

    public class OutlineNodeCollection : List<OutlineNode> { }

    public struct PdfDateTime
    {
        public PdfDateTime(DateTime value) { Value = value; }
        public DateTime Value { get; }
    }

    /// <summary>An embedded file's bytes and properties (kept, not written).</summary>
    public class EmbeddedFileStream
    {
        private EmbeddedFileStream(byte[] data) { Data = data; }
        public byte[] Data { get; }
        public string MimeType { get; set; }
        public PdfDateTime? CreationDate { get; set; }
        public PdfDateTime? ModificationDate { get; set; }
        public static EmbeddedFileStream FromBytes(GcPdfDocument doc, byte[] data) => new EmbeddedFileStream(data);
    }

    public class FileSpecification
    {
        public sealed class FileRef
        {
            public FileSpecification Owner { get; internal set; }
            public EmbeddedFileStream Stream { get; internal set; }
            public string FileName { get; set; }
        }

        public FileRef File { get; } = new FileRef();
        public FileRef UnicodeFile { get; } = new FileRef();
        public string Description { get; set; }
        /// <summary>The associated file's relationship name (Source, Data, ...), or null for none.</summary>
        public string Relationship { get; set; }

        public static FileSpecification FromEmbeddedFile(EmbeddedFileStream stream, string description)
        {
            var spec = new FileSpecification { Description = description };
            spec.File.Owner = spec;
            spec.File.Stream = stream;
            return spec;
        }
    }
}

namespace GrapeCity.Documents.Common
{
    /// <summary>A page range text such as "1-3, 5".</summary>
    public class OutputRange
    {
        public OutputRange(string range) { Range = range; }
        public string Range { get; }
    }
}
