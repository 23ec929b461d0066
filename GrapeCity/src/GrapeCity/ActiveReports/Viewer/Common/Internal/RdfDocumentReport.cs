/*
 * Supplies a section document to the viewer from one of three sources: a file path, a stream, or a
 * document instance supplied by the caller. Each load method first disposes any document this
 * object owns, then records the source in flags and calls OnParametersUpdate before assigning the
 * new document. A file load only creates an empty document and keeps the file info, and the file
 * itself is read in LoadDocument. Stream and instance loads are complete at once. Ownership
 * follows the source: documents from a caller's instance are never disposed here. PageSettings
 * works out the paper from the largest page and prefers the printer's paper when the sizes match
 * within a small tolerance.
 */
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using System;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using PageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation;
using PaperKind = GrapeCity.ActiveReports.Printing.PaperKind;
using PaperSize = GrapeCity.ActiveReports.Printing.PaperSize;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// The standard implementation of model for section report.
    /// </summary>
    public class RdfDocumentReport : RdfDocumentReportBase, ILoadableFromFileAndStream
    {
        /// <summary>
        /// True when Document came from the caller; such a document is not disposed by this object.
        /// </summary>
        private bool _fromInstance;

        /// <summary>
        /// True when Document was already filled from a stream, so LoadDocument has nothing left to
        /// read.
        /// </summary>
        private bool _fromStream;

        /// <summary>
        /// Set only by LoadFromFile. It holds the path that LoadDocument reads into the empty
        /// document created there.
        /// </summary>
        private FileInfo _fileInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="RdfDocumentReport"/> class.
        /// </summary>
        /// <param name="context">The synchronization context for generating.</param>
        /// <param name="consumer">The document consumer.</param>
        public RdfDocumentReport(SynchronizationContext context, IDocumentConsumer consumer)
            : base(context, consumer)
        {
            DisableRefreshCancel = true;
        }

        /// <summary>
        /// Gets the page settings of loaded section report.
        /// </summary>
        public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings
        {
            get
            {
                // Orientation comes from the first page only. With no pages the value -1 is used,
                // which is not Landscape and so results in Portrait.
                var pageOrientation = (PageOrientation)(Document.Pages.Count > 0 ? (int)Document.Pages[0].Orientation : -1);

                var maxPageSize = Size.Empty;
                // Finds the largest width and height over all pages, measured in portrait terms.
                // Landscape pages add their height to the width and their width to the height. For
                // example, a portrait 8.5 by 11 page and a landscape 11 by 8.5 page both give 8.5
                // by 11.
                for (int i = Document.Pages.Count - 1; i >= 0; i--)
                {
                    var fixedPage = Document.Pages[i];
                    if (fixedPage.Orientation == PageOrientation.Landscape)
                        maxPageSize = new Size(Math.Max(maxPageSize.Width, (float)fixedPage.Height), Math.Max(maxPageSize.Height, fixedPage.Width));
                    else
                        maxPageSize = new Size(Math.Max(maxPageSize.Width, (float)fixedPage.Width), Math.Max(maxPageSize.Height, fixedPage.Height));
                }

                PaperSize printerPaperSize = Document.Printer.PaperSize;
                // The printer paper size is in hundredths of an inch, so it is divided by 100. If
                // both sides are within 0.025 inch of the largest page, the printer's own paper
                // name and custom flag are used.
                if (ApproxEqualsInInches(maxPageSize.Width, printerPaperSize.Width / 100d) && ApproxEqualsInInches(maxPageSize.Height, printerPaperSize.Height / 100d))
                {
                    return new GrapeCity.Viewer.Common.Model.PageSettings(
                        pageOrientation == PageOrientation.Landscape ? Orientation.Landscape : Orientation.Portrait,
                        new GrapeCity.Viewer.Common.Model.PageSetup.PaperSize(printerPaperSize.PaperName, printerPaperSize.Kind == PaperKind.Custom, PaperSizeUnit.US, new Size(printerPaperSize.Width / 100d, printerPaperSize.Height / 100d)),
                        true);
                }

                // Inches are multiplied by 1440 to get twips, which are used to look up a standard
                // paper size close to these dimensions.
                var paperSize = PaperSizesProvider.GetPaperSize(PageReportModel.Length.FromTwips((float)maxPageSize.Width * 1440, PageReportModel.Length.Unit.Inches), PageReportModel.Length.FromTwips((float)maxPageSize.Height * 1440, PageReportModel.Length.Unit.Inches));
                // The lookup returns Default when no standard size fits. The paper is then named
                // as custom, while the actual largest page dimensions are kept in both cases.
                bool notFitInDefaultPaperSizes = paperSize == PaperSizesProvider.PaperSizes.Default;
                return new GrapeCity.Viewer.Common.Model.PageSettings(
                    pageOrientation == PageOrientation.Landscape ? Orientation.Landscape : Orientation.Portrait,
                    new GrapeCity.Viewer.Common.Model.PageSetup.PaperSize(notFitInDefaultPaperSizes ? GrapeCity.Viewer.Common.Model.PageSetup.PaperSize.CustomPaperName : paperSize.ToString(), notFitInDefaultPaperSizes, PaperSizeUnit.US, new Size(maxPageSize.Width, maxPageSize.Height)),
                    false);
            }
        }

        private static bool ApproxEqualsInInches(double a, double b)
        {
            // Tolerance of 0.025 inch, so sizes that differ by rounding in hundredths still count
            // as equal.
            return Math.Abs(a - b) <= 0.025f;
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public override void Dispose()
        {
            // Documents passed in through LoadFromInstance belong to the caller and are left
            // alive.
            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Loads a document.
        /// </summary>
        /// <param name="loader">The document loader.</param>
        public override void Load(IDocumentLoader loader)
        {
            // Hands this report to the loader, which drives the loading.
            loader.Load(this);
        }
        /// <summary>
        /// The document is already created by the load methods, so the existing instance is reused
        /// rather than making a new one.
        /// </summary>
        protected override SectionDocument CreateDocument()
        {
            return Document;
        }

        /// <summary>
        /// Load the layout document.
        /// </summary>
        /// <param name="document">The document.</param>
        protected override void LoadDocument(SectionDocument document)
        {
            // Stream and instance documents are complete when assigned; only a file load has
            // content left to read here.
            if (_fromInstance || _fromStream)
                return;
            // Reached when no load method has been called, or the last one did not record a file.
            if (_fileInfo == null)
                throw new InvalidOperationException("Invoke Load before execute LoadDocument");
            document.Load(_fileInfo.FullName);
        }

        /// <summary>
        /// Only file-backed reports count as changeable; documents from a stream or a caller's
        /// instance do not.
        /// </summary>
        protected override bool IsDocumentChangeable => !(_fromInstance || _fromStream);

        void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
        {
            if (f == null)
                throw new ArgumentNullException("f");
            // A document this object owns is disposed before it is replaced. A caller's document
            // is not disposed.
            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }
            _fromInstance = false;
            _fromStream = false;
            _fileInfo = f;
            OnParametersUpdate();
            // The document stays empty until LoadDocument reads the stored file into it.
            Document = new SectionDocument();
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s)
        {
            ((ILoadableFromFileAndStream)this).LoadFromStream(s, null);
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
        {
            if (s == null)
                throw new ArgumentNullException("s");
            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }
            _fromInstance = false;
            // The flag and the cleared file info make LoadDocument return without reading
            // anything.
            _fromStream = true;
            _fileInfo = null;
            OnParametersUpdate();
            var document = new SectionDocument();
            // The stream is read in full here, before the document is assigned, so a failed read
            // leaves Document as it was.
            document.Load(s);
            Document = document;
        }

        /// <summary>
        /// Load the report from SectionDocument instance.
        /// </summary>
        /// <param name="document">The document instance.</param>
        /// <param name="numberOfPages">The number of pages in report.</param>
        public void LoadFromInstance(SectionDocument document, int numberOfPages)
        {
            // The page count is set before the shared overload runs its checks and assigns the
            // document.
            NumberOfPages = numberOfPages;
            LoadFromInstance(document);
        }

        /// <summary>
        /// Load the report from SectionDocument instance.
        /// </summary>
        /// <param name="document">The document instance.</param>
        public void LoadFromInstance(SectionDocument document)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (!_fromInstance && Document != null)
            {
                Document.Dispose();
            }
            // From here on, Dispose and later loads will not dispose this document.
            _fromInstance = true;
            _fromStream = false;
            _fileInfo = null;
            OnParametersUpdate();
            Document = document;
        }
    }
}
