/*
 * Wraps a SectionDocument for the viewer and lets it come from a file, a stream or an existing
 * instance. Each load path disposes the previous document unless it came from an instance, resets
 * the source flags, calls OnParametersUpdate and then sets Document. A file is opened later in
 * LoadDocument, while a stream is read at once, and only a file-backed report counts as
 * changeable. PageSettings derives orientation and paper size from the pages and uses the
 * document's printer paper when it fits them.
 */
using System;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using ARSize = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// RdfDocumentReport
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class RdfDocumentReport : RdfDocumentReportBase, ILoadableFromFileAndStream
    {
        /// <summary>
        /// RdfDocumentReport
        /// </summary>
        /// <param name="context"></param>
        /// <param name="consumer"></param>
        public RdfDocumentReport(SynchronizationContext context, IDocumentConsumer consumer)
            : base(context, consumer)
        {
            DisableRefreshCancel = true;
        }
        /// <summary>
        /// PageSettings
        /// </summary>
        public override PageSettings PageSettings
        {
            get
            {
                // Orientation is taken from the first page alone; an empty document reports
                // portrait.
                PageOrientation orientation = Document.Pages.Count > 0
                    ? Document.Pages[0].Orientation
                    : PageOrientation.Portrait;
                Size size = GrapeCity.Viewer.Common.Size.Empty;
                // Keeps the largest width and height over all pages in portrait terms: a landscape
                // page 11 wide and 8.5 high counts as 8.5 x 11. With no pages the loop does not
                // run and size stays Empty.
                for (var pageIndex = Document.Pages.Count - 1; pageIndex >= 0; pageIndex--)
                {
                    var page = Document.Pages[pageIndex];
                    if (page.Orientation == PageOrientation.Landscape)
                        size = new Size(Math.Max(size.Width, page.Height), Math.Max(size.Height, page.Width));
                    else
                        size = new Size(Math.Max(size.Width, page.Width), Math.Max(size.Height, page.Height));
                }

                var paperSize = Document.Printer.PaperSize;
                // Printer paper is in hundredths of an inch. Letter at 850 x 1100 gives 8.5 x 11,
                // which matches 8.5 x 11 inch pages within the tolerance, so the printer's paper
                // is reused.
                if (ApproxEqualsInInches(size.Width, paperSize.Width / 100.0) && ApproxEqualsInInches(size.Height, paperSize.Height / 100.0))
                {
                    return new PageSettings(orientation == PageOrientation.Landscape ? Orientation.Landscape : Orientation.Portrait,
                        new PaperSize(paperSize.PaperName, paperSize.Kind == GrapeCity.ActiveReports.Printing.PaperKind.Custom,
                            PaperSizeUnit.US, new Size((double)paperSize.Width / 100, (double)paperSize.Height / 100)), true);
                }
                // Otherwise the size in inches is converted to twips at 1440 per inch to look up a
                // paper kind.
                var paperKind = PaperSizesProvider.GetPaperSize(ARSize.FromTwips((float)size.Width * 1440, ARSize.Unit.Inches),
                    ARSize.FromTwips((float)size.Height * 1440, ARSize.Unit.Inches));
                // When the lookup yields PaperSizes.Default, no standard kind matched, so the
                // paper is named with CustomPaperName and flagged as custom.
                var isCustomPaper = paperKind == PaperSizesProvider.PaperSizes.Default;
                return new PageSettings(orientation == PageOrientation.Landscape ? Orientation.Landscape : Orientation.Portrait,
                    new PaperSize(isCustomPaper ? PaperSize.CustomPaperName : paperKind.ToString(),
                        isCustomPaper, PaperSizeUnit.US, size), false);
            }
        }

        private static bool ApproxEqualsInInches(double a, double b)
        {
            // Tolerance is 0.025 inch per dimension, inclusive.
            return Math.Abs(a - b) <= 0.025f;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // A document passed in through LoadFromInstance belongs to the caller and is not
            // disposed here.
            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="loader"></param>
        public override void Load(IDocumentLoader loader)
        {
            loader.Load(this);
        }

        /// <summary>
        /// LoadDocument
        /// </summary>
        /// <param name="document"></param>
        /// <exception cref="InvalidOperationException"></exception>
        protected override void LoadDocument(SectionDocument document)
        {
            // Instance and stream documents are already loaded, so only a file source needs
            // loading here.
            if (_fromInstance || _fromStream)
                return;

            // The file must have been set by LoadFromFile first.
            if (_fileInfo == null)
                throw new InvalidOperationException("Invoke Load before execute LoadDocument");

            document.Load(_fileInfo.FullName);
        }

        /// <summary>
        /// CreateDocument
        /// </summary>
        /// <returns></returns>
        protected override SectionDocument CreateDocument()
        {
            // Returns the document made by a Load method instead of a new one, so LoadDocument
            // fills that same object.
            return Document;
        }
        /// <summary>
        /// IsDocumentChangeable
        /// </summary>
        protected override bool IsDocumentChangeable => !_fromInstance && !_fromStream;
        /// <summary>
        /// LoadFromFile
        /// </summary>
        /// <param name="f"></param>
        /// <exception cref="ArgumentNullException"></exception>
        void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
        {
            if (f == null)
                throw new ArgumentNullException(nameof(f));
            // The old document is released before it is replaced, unless the caller owns it.
            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }
            _fromInstance = false;
            _fromStream = false;
            _fileInfo = f;
            OnParametersUpdate();
            // An empty document; its content is read from the file path later in LoadDocument.
            Document = new SectionDocument();
        }
        /// <summary>
        /// LoadFromStream
        /// </summary>
        /// <param name="s"></param>
        void ILoadableFromFileAndStream.LoadFromStream(Stream s)
        {
            ILoadableFromFileAndStream sender = this;
            // Delegates with no base Uri.
            sender.LoadFromStream(s, null);
        }
        /// <summary>
        /// LoadFromStream
        /// </summary>
        /// <param name="s"></param>
        /// <param name="baseUri"></param>
        /// <exception cref="ArgumentNullException"></exception>
        void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
        {
            if (s == null)
                throw new ArgumentNullException(nameof(s));

            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }

            _fromInstance = false;
            _fromStream = true;
            _fileInfo = null;
            OnParametersUpdate();
            var doc = new SectionDocument();
            // A stream source is read at once into a new document, which is assigned only after
            // loading.
            doc.Load(s);
            Document = doc;
        }
        /// <summary>
        /// LoadFromInstance
        /// </summary>
        /// <param name="document"></param>
        /// <param name="numberOfPages"></param>
        public void LoadFromInstance(SectionDocument document, int numberOfPages)
        {
            // The page count is set before the document is attached.
            NumberOfPages = numberOfPages;
            LoadFromInstance(document);
        }

        /// <summary>
        /// LoadFromInstance
        /// </summary>
        /// <param name="document"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public void LoadFromInstance(SectionDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }
            // Marks the document as caller-owned, so Dispose and later loads leave it alone and
            // LoadDocument skips it.
            _fromInstance = true;
            _fromStream = false;
            _fileInfo = null;
            OnParametersUpdate();
            Document = document;
        }


        /// <summary>
        /// Source flags: at most one of _fromInstance and _fromStream is true, and _fileInfo is set
        /// only for a file source.
        /// </summary>
        private bool _fromInstance;
        private bool _fromStream;
        private FileInfo _fileInfo;
    }
}
