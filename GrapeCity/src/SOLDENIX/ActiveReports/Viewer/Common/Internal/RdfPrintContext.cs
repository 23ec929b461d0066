/*
 * Print context for a section document model. The printer is created once, at construction, from
 * the model's document. PrintOptions and DocumentModel read from the stored model each time they
 * are accessed, so they follow changes to the document's options.
 */
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class RdfPrintContext : IPrintContext
    {
        private readonly SectionDocumentModel _rdfDocumentModel;

        public RdfPrintContext(SectionDocumentModel rdfDocumentModel)
        {
            _rdfDocumentModel = rdfDocumentModel;
            
            Printer = PrinterExtensions2.WinPrinter(_rdfDocumentModel.Document);
        }

        public GrapeCity.ActiveReports.Win.Printing.Printer Printer { get; }

        public PrintOptions PrintOptions => _rdfDocumentModel.Document.PrintOptions;

        public DocumentModel DocumentModel => _rdfDocumentModel;
    }
}
