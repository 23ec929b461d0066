/*
 * Print context for an interactive document model that holds a printer and print options alongside
 * it. One constructor takes both from an RdlReport's document at construction time, and the other
 * accepts them as given. After construction, all three properties return the stored values.
 */
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class RdlxPrintContext : IPrintContext
    {
        private readonly GrapeCity.ActiveReports.Win.Printing.Printer _printer;
        private readonly PrintOptions _printOptions;
        private readonly InteractiveDocumentModel _rdlxDocumentModel;

        public RdlxPrintContext(InteractiveDocumentModel rdlxDocumentModel, RdlReport rdlReport)
        {
            _rdlxDocumentModel = rdlxDocumentModel;
            _printer = PrinterExtensions2.WinPrinter(rdlReport.Document);
            // The options reference is read only once, here. If the report document's PrintOptions
            // object is later replaced, this context keeps the one it read.
            _printOptions = rdlReport.Document.PrintOptions;
        }

        public RdlxPrintContext(InteractiveDocumentModel rdlxDocumentModel, GrapeCity.ActiveReports.Win.Printing.Printer printer, PrintOptions printOptions)
        {
            _rdlxDocumentModel = rdlxDocumentModel;
            _printer = printer;
            _printOptions = printOptions;
        }

        public GrapeCity.ActiveReports.Win.Printing.Printer Printer => _printer;

        public PrintOptions PrintOptions => _printOptions;

        public DocumentModel DocumentModel => _rdlxDocumentModel;
    }
}
