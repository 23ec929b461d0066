using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Viewer.Common.Model;
using PrintingPrinter = GrapeCity.ActiveReports.Win.Printing.Printer;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Provides the printer and print options of an Rdf document.
    /// </summary>
    internal class SectionPrintJob : IPrintJob
    {
        /// <summary>
        /// A null model throws in the constructor, which reads its Document at once.
        /// </summary>
        private readonly InteractiveDocumentModel _rdfDocumentModel;

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="SectionPrintJob"/> class.
        /// </summary>
        /// <param name="rdfDocumentModel">The <see cref="InteractiveDocumentModel"/> object.</param>
        public SectionPrintJob(InteractiveDocumentModel rdfDocumentModel)
        {
            _rdfDocumentModel = rdfDocumentModel;
            // The printer is obtained once and kept. PrintOptions is read from the document on
            // every access, so a later replacement of the document's options is seen, but the
            // printer is not.
            Printer = DocumentPrinterExtensions.WinPrinter(_rdfDocumentModel.Document);
        }
        #endregion
        #region Properties

        public PrintingPrinter Printer { get; }

        /// <summary>
        /// Gets the <see cref="Printing.PrintOptions"/> object.
        /// </summary>
        public PrintOptions PrintOptions => _rdfDocumentModel.Document.PrintOptions;

        /// <summary>
        /// Gets the <see cref="InteractiveDocumentModel"/> object.
        /// </summary>
        public DocumentModel DocumentModel => _rdfDocumentModel;
        #endregion
    }
}
