using System;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model.Properties;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
    /// <summary>
    /// Page setup model
    /// </summary>
    public sealed class PageSetupModel : ActiveModel
    {
        private readonly LayoutSettingsModel _layoutSettings;
        private PageSettingsModel _printerPageSettings;
        private readonly WatermarkSettingsModel _watermark;
        private PrinterSettings _printerSettings;
        private DocumentModel _document = DocumentModel.NullInstance;
        private int? _currentPageIndex;

        /// <summary>
        /// Initialize new page setup model
        /// </summary>
        public PageSetupModel()
            : this(printerSettings: new GrapeCity.ActiveReports.Viewer.Common.Internal.VirtualPrinterSettings(),
                   pageSettings: new PageSettingsModel(), 
                   layoutSettings: new LayoutSettingsModel(),
                   watermarkSettings: new WatermarkSettingsModel())
        {
        }

        /// <summary>
        /// Initialize new page setup model
        /// </summary>
        public static PageSetupModel CreateDefault()
        {
            return new PageSetupModel(
                printerSettings: new GrapeCity.ActiveReports.Viewer.Common.Internal.VirtualPrinterSettings(),
                pageSettings: PageSettingsModel.CreateDefault(),
                layoutSettings: LayoutSettingsModel.CreateDefault(),
                watermarkSettings: WatermarkSettingsModel.CreateDefault());
        }

        private PageSetupModel(
            PrinterSettings printerSettings,
            PageSettingsModel pageSettings,
            LayoutSettingsModel layoutSettings,
            WatermarkSettingsModel watermarkSettings)
        {
            _printerSettings = printerSettings;
            _printerPageSettings = pageSettings;
            _layoutSettings = layoutSettings;
            _watermark = watermarkSettings;

            // Keeps the current page valid whenever the document's page count changes: it selects
            // the first page once pages appear, and goes back to page 0 (or null when no pages
            // remain) if the index is now past the end.
            Action onDocumentPagesChanged = () =>
                {
                    // if there are pages in the document, and the index is not set, print from first page:

                    var pageCount = Document.PageCount;
                    // A null page count fails the comparison here, so a document without pages
                    // leaves the index unchanged.
                    if (pageCount > 0 && !CurrentPageIndex.HasValue)
                    {
                        CurrentPageIndex = 0;
                    }
                    else if (CurrentPageIndex.HasValue && CurrentPageIndex >= pageCount)
                    {
                        CurrentPageIndex = pageCount > 0 ? 0 : (int?)null;
                    }
                };

            // The handler also runs when a different document is assigned, because the listener
            // follows the Document property as well as its PageCount.
            this.Listen(m => m.Document, d => d.PageCount, onDocumentPagesChanged);

            // call now to catch possible issues with first page being the same and therefore not raising events
            onDocumentPagesChanged();
        }

        /// <summary>
        /// Gets related document model.
        /// </summary>
        public DocumentModel Document
        {
            get { return _document; }
            set
            {
                // Document is never null; use DocumentModel.NullInstance to mean "no document", as
                // the field's default does.
                if (value == null) throw new ArgumentNullException(nameof(value));
                SetProperty(() => Document, ref _document, value);
            }
        }
     
        /// <summary>
        /// Gets or sets zero-based index of current page. Null if no pages present.
        /// </summary>
        public int? CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                // Printing from disabled page (over the page count) causes an infinite loop in PrintController.
                // Prevent this here.
                if (value.HasValue)
                {
                    // is there any document?
                    if (!Document.PageCount.HasValue)
                        throw new ArgumentOutOfRangeException("Invalid page index: " + value);

                    // is the value out of range
                    if (value < 0 || value >= Document.PageCount.Value)
                    {
                        // An out-of-range index is clamped to 0 (null when there are no pages) and no
                        // exception is thrown. For example, index 7 on a 5-page document becomes 0.
                        value = Document.PageCount.Value > 0 ? 0 : (int?)null;
                    }
                }

                // Setting null is always accepted and skips the checks above.
                SetProperty(() => CurrentPageIndex, ref _currentPageIndex, value);
            }
        }


        /// <summary>
        /// Layout settings used to change the current preview pages layout
        /// </summary>
        public LayoutSettingsModel LayoutSettings
        {
            get { return _layoutSettings; }
        }

        /// <summary>
        /// Page watermark settings
        /// </summary>
        public WatermarkSettingsModel Watermark
        {
            get { return _watermark; }
        }

        /// <summary>
        /// Page setup
        /// </summary>
        /// <exception cref="ArgumentNullException">Page settings are null.</exception>
        public PageSettingsModel PageSettings
        {
            get { return _printerPageSettings; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetProperty(() => PageSettings, ref _printerPageSettings, value);
            }
        }

        /// <summary>
        /// Printer settings
        /// </summary>
        /// <exception cref="ArgumentNullException">Printer settings are null.</exception>
        /// <exception cref="ArgumentException">Printer does not contain paper sizes defined.</exception>
        public PrinterSettings PrinterSettings
        {
            get { return _printerSettings; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");

                // OnChangePrinter runs through SetProperty, so it can throw when the new printer
                // has no paper sizes.
                SetProperty(() => PrinterSettings, ref _printerSettings, value, OnChangePrinter);
            }
        }

        /// <summary>
        /// Clone the current instance.
        /// </summary>
        public PageSetupModel Clone()
        {
            // The printer settings object is shared with the clone, while page, layout and
            // watermark settings are cloned.
            return new PageSetupModel(
                _printerSettings,
                _printerPageSettings.Clone(),
                _layoutSettings.Clone(),
                _watermark.Clone());
        }

        /// <summary>
        /// Selects paper size compatible with new printer and given paper size
        /// </summary>
        private void OnChangePrinter(PrinterSettings newPrinter)
        {
            // Keeps the old paper if the new printer lists it. Otherwise it takes the smallest
            // size that CompareTo says is not smaller, and falls back to the printer's smallest
            // size.
            var oldPaperSize = PageSettings.PaperSize;

            // Checked before any lookup so the fallback below always has a size to choose from.
            if (newPrinter.PaperSizes.Count == 0)
                throw new ArgumentException("Printer does not contain paper sizes defined");

            if (newPrinter.PaperSizes.Contains(oldPaperSize))
                return;

            // Sizes are ranked by width plus height. For example, A4 (210 + 297 = 507) ranks
            // before A3 (297 + 420 = 717).
            var biggerSizesSmallestFirst = newPrinter.PaperSizes
                                                     .Where(size => size.CompareTo(oldPaperSize) >= 0)
                                                     .OrderBy(size => size.Size.Width + size.Size.Height);

            var greater = biggerSizesSmallestFirst.FirstOrDefault();

            // FirstOrDefault on an empty sequence returns default(PaperSize), which has a null
            // Name and an empty Size, so IsEmpty means no size was large enough.
            if (!greater.IsEmpty)
            {
                PageSettings.PaperSize = greater;
                return;
            }

            // The sum is in each size's own unit, so mixed metric and inch lists are not ranked on
            // a common scale here.
            var smallestAvailableSize = newPrinter.PaperSizes.OrderBy(size => size.Size.Width + size.Size.Height).FirstOrDefault();
            PageSettings.PaperSize = smallestAvailableSize;
        }
    }
}
