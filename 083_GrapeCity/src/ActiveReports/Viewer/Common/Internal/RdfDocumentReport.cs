/*
 * Presents a section document loaded from a file, a stream or a caller-supplied instance as a
 * viewable report. Each Load method disposes any previously owned document, records the source in
 * the flags, calls OnParametersUpdate and sets Document. The base class's load command then calls
 * CreateDocument and LoadDocument, and only the file path reads pages at that point. Stream and
 * instance sources report IsDocumentChangeable as false, so the base runs their load synchronously
 * through Send rather than through the asynchronous loader.
 */
using System.Threading;
using GrapeCity.Viewer.Common.Model;
using System.IO;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.Viewer.Common.Model.PageSetup;
using SectionPage = GrapeCity.ActiveReports.Document.Section.Page;
using SectionDocument = GrapeCity.ActiveReports.Document.SectionDocument;
using PagesCollection = GrapeCity.ActiveReports.Document.Section.PagesCollection;
using PageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation;
using Printer = GrapeCity.ActiveReports.Printing.PaperKind;
using System;
using GrapeCity.Viewer.Common;
using Math = System.Math;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using PageSettings = GrapeCity.Viewer.Common.Model.PageSettings;

    /// <summary>
    /// This type supports infrastructure of the product and is not subject to the Application Programming Interface (API) and version compatibility standards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RdfDocumentReport : RdfDocumentReportBase, ILoadableFromFileAndStream
    {
        /// <summary>
        /// At most one of _fromInstance and _fromStream is true, and _fileInfo is set only when
        /// both are false; together they tell LoadDocument and Dispose how the current Document was
        /// obtained.
        /// </summary>
        private bool _fromInstance;
        private bool _fromStream;
        private FileInfo _fileInfo;

        /// <summary>
        /// Creates an instance of a document report.
        /// </summary>
        /// <param name="context">The synchronization context.</param>
        /// <param name="consumer">The document consumer.</param>
        public RdfDocumentReport(SynchronizationContext context, IDocumentConsumer consumer) : base(context, consumer)
        {
            DisableRefreshCancel = true;
        }

        /// <summary>
        /// The report's page settings.
        /// </summary>
        public override PageSettings PageSettings
        {
            get
            {
                // An empty document yields -1 here, which is not Landscape, so the result reports
                // portrait.
                var orientation = Document.Pages.Count > 0 ? Document.Pages[0].Orientation : (PageOrientation) (-1);
                Size pageSize = Size.Empty;
                // Takes the largest upright width and height over all pages. A landscape page is
                // swapped first, so an 11 x 8.5 landscape page counts as 8.5 x 11.
                for (var i = Document.Pages.Count - 1; i >= 0; i--)
                {
                    var page = Document.Pages[i];
                    if (page.Orientation == PageOrientation.Landscape)
                        pageSize = new Size(Math.Max(pageSize.Width, page.Height), Math.Max(pageSize.Height, page.Width));
                    else
                        pageSize = new Size(Math.Max(pageSize.Width, page.Width), Math.Max(pageSize.Height, page.Height));
                }

                // The printer paper size is divided by 100 so it can be compared with page sizes
                // measured in inches.
                var documentPaperSize = Document.Printer.PaperSize;
                // If the largest page matches the printer's paper within the tolerance, the
                // printer's own paper name and custom flag are kept, and the final argument is
                // true.
                if (ApproxEqualsInInches(pageSize.Width, documentPaperSize.Width / 100d) &&
                    ApproxEqualsInInches(pageSize.Height, documentPaperSize.Height / 100d))
                {
                    return new PageSettings((GrapeCity.Viewer.Common.Model.PageSetup.Orientation) (orientation == PageOrientation.Landscape ? 1 : 0),
                        new PaperSize(documentPaperSize.PaperName, documentPaperSize.Kind == Printer.Custom, PaperSizeUnit.US,
                            new Size(documentPaperSize.Width / 100d, documentPaperSize.Height / 100d)), true);
                }

                // Otherwise the largest page size is converted from inches to twips (8.5 in
                // becomes 12240) and looked up among known paper sizes; an Unknown result becomes
                // a custom paper with the measured size.
                var paperSize = Rendering.Tools.PaperSizesProvider.GetPaperSize(PageReportModel.Length.FromTwips((float)pageSize.Width * 1440, PageReportModel.Length.Unit.Inches),
                    PageReportModel.Length.FromTwips((float)pageSize.Height * 1440, PageReportModel.Length.Unit.Inches));
                var isCustom = paperSize == Rendering.Tools.PaperSizesProvider.PaperSizes.Unknown;
                return new PageSettings((GrapeCity.Viewer.Common.Model.PageSetup.Orientation) (orientation == PageOrientation.Landscape ? 1 : 0),
                    new PaperSize(isCustom ? PaperSize.CustomPaperName : paperSize.ToString(), isCustom, PaperSizeUnit.US,
                        new Size(pageSize.Width, pageSize.Height)), false);
            }
        }

        /// <summary>
        /// The tolerance is 0.025 inch, so 8.5 and 8.52 compare equal but 8.5 and 8.53 do not.
        /// </summary>
        private static bool ApproxEqualsInInches(double a, double b)
        {
            return Math.Abs(a - b) <= 0.025f;
        }

        /// <summary>
        /// Releases the resources held by the model.
        /// </summary>
        public override void Dispose()
        {
            // A document passed in through LoadFromInstance belongs to the caller and is not
            // disposed here.
            if (!_fromInstance && Document != null)
                Document.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Loads an RDF document.
        /// </summary>
        public override void Load(IDocumentLoader loader)
        {
            loader.Load(this);
        }

        /// <summary>
        /// Load document using proper method: from file or with use of stream.
        /// </summary>
        /// <param name="document">Document to load</param>
        protected override void LoadDocument(SectionDocument document)
        {
            // Stream and instance documents are already fully loaded, so only a file source reads
            // pages during execution.
            if (_fromInstance || _fromStream)
                return;
            // LoadFromFile must run first to supply the path.
            if (_fileInfo == null)
                throw new InvalidOperationException("Invoke Load before execute LoadDocument");

            document.Load(_fileInfo.FullName);
        }

        /// <summary>
        /// Create page collection instance
        /// </summary>
        protected override SectionDocument CreateDocument()
        {
            // Returns the document prepared by the Load methods instead of letting the base create
            // a new empty one.
            return Document;
        }

        /// <summary>
        /// Returns true if the loaded document is loaded by one instance for the ViewSession thread.
        /// </summary>
        protected override bool IsDocumentChangeable => !_fromInstance && !_fromStream;

        void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
        {
            if (f == null) throw new ArgumentNullException(nameof(f));

            // Releases the previous document only if this object created it.
            if (!_fromInstance && Document != null)
                Document.Dispose();
            _fromInstance = false;
            _fromStream = false;
            _fileInfo = f;
            OnParametersUpdate();
            // Creates an empty document; the file itself is read later by LoadDocument on the base
            // load path.
            Document = new SectionDocument();
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s)
        {
            ((ILoadableFromFileAndStream) this).LoadFromStream(s, null);
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));

            if (!_fromInstance && Document != null)
                Document.Dispose();
            _fromInstance = false;
            _fromStream = true;
            _fileInfo = null;
            OnParametersUpdate();
            var document = new SectionDocument();
            // Unlike the file path, the stream is read completely here, before Document is
            // replaced.
            document.Load(s);
            Document = document;
        }

        /// <summary>
        /// Loads a document instance.
        /// </summary>
        /// <param name="document">The instance.</param>
        /// <param name="numberOfPages">The number of pages.</param>
        public void LoadFromInstance(SectionDocument document, int numberOfPages)
        {
            // NumberOfPages is set before loading, because the base cancels its loader once this
            // many pages exist.
            NumberOfPages = numberOfPages;
            LoadFromInstance(document);
        }

        /// <summary>
        /// Loads a document instance.
        /// </summary>
        /// <param name="document">The instance.</param>
        public void LoadFromInstance(SectionDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            if (!_fromInstance && Document != null)
                Document.Dispose();
            // Marks the document as caller-owned, which keeps Dispose and later loads from
            // disposing it.
            _fromInstance = true;
            _fromStream = false;
            _fileInfo = null;
            OnParametersUpdate();
            Document = document;
        }
    }
}
