using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Viewer.Common.Model;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Provides the printer and print options of an Rdlx document.
    /// </summary>
    internal class PagePrintJob : IPrintJob
    {
        /// <summary>
        /// Printer and options are captured at construction, so a later replacement of the
        /// document's PrintOptions object is not seen here.
        /// </summary>
        private readonly Printer _printer;
        private readonly PrintOptions _printOptions;
        private readonly ReportDocumentModel _rdlxDocumentModel;

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="PagePrintJob"/> class.
        /// </summary>
        /// <param name="rdlxDocumentModel">The <see cref="ReportDocumentModel"/> object.</param>
        /// <param name="rdlReport">Report (rdl loaded) to configure printing.</param>
        public PagePrintJob(ReportDocumentModel rdlxDocumentModel, RdlReport rdlReport)
        {
            // Printer and options come from the loaded report's document. The model only backs
            // DocumentModel.
            _rdlxDocumentModel = rdlxDocumentModel;
            _printer = DocumentPrinterExtensions.WinPrinter(rdlReport.Document);
            _printOptions = rdlReport.Document.PrintOptions;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PagePrintJob"/> class.
        /// </summary>
        /// <param name="rdlxDocumentModel">The <see cref="ReportDocumentModel"/> object.</param>
        /// <param name="printer"><see cref="GrapeCity.ActiveReports.Win.Printing.Printer"/> object.</param>
        /// <param name="printOptions"><see cref="PrintOptions"/> object.</param>
        public PagePrintJob(ReportDocumentModel rdlxDocumentModel, Printer printer, PrintOptions printOptions)
        {
            // Lets a caller supply a printer and options that differ from the report's own. Both
            // are stored as given.
            _rdlxDocumentModel = rdlxDocumentModel;
            _printer = printer;
            _printOptions = printOptions;
        }
        #endregion
        #region Properties
        public Printer Printer => _printer;

        /// <summary>
        /// Gets the <see cref="Printing.PrintOptions"/> object.
        /// </summary>
        public PrintOptions PrintOptions => _printOptions;

        /// <summary>
        /// Gets the <see cref="ReportDocumentModel"/> object.
        /// </summary>
        public DocumentModel DocumentModel => _rdlxDocumentModel;
        #endregion
    }
}
