/*
 * Builds a WinForms printer for a section or page document and copies the document's printer
 * configuration onto it. A native printer already attached to the document is reused; otherwise a
 * new one is made and given the document's progress, abort and printing-thread-error handlers,
 * read by reflection from the document's private event fields. The public WinPrinter methods then
 * overwrite name, orientation, document name and paper size, and copy printer and page settings
 * into the System.Drawing.Printing objects, skipping a null printer name, an empty file name and a
 * null paper source so the native values remain.
 */
using System;
using System.Reflection;
using GrapeCity.ActiveReports.Document;
using ArPrinting = GrapeCity.ActiveReports.Printing;
using Gdi = System.Drawing.Printing;
using WinPrinting = GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class PrinterExtensions2
    {
        private static Gdi.PaperSize ToGdi(this ArPrinting.PaperSize paperSize)
        {
            // RawKind is set after construction because the constructor takes only name, width and
            // height.
            return new Gdi.PaperSize(paperSize.PaperName, paperSize.Width, paperSize.Height) { RawKind = paperSize.RawKind };
        }

        private static Gdi.Margins ToGdi(this ArPrinting.Margins margins)
        {
            return new Gdi.Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
        }

        private static Type GetDocumentType(object document)
        {
            if (document is SectionDocument)
                return typeof(SectionDocument);
            if (document is PageDocument)
                return typeof(PageDocument);
            return null;
        }

        private static object GetPrintEventHandle(object document, string eventName)
        {
            // Relies on a field-like event keeping its delegate in a private field named after the
            // event; a missing field gives null through ?., and the caller's as-cast turns a value
            // of another type into null too.
            return GetDocumentType(document).GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(document);
        }

        private static WinPrinting.Printer CreateWinPrinter(this SectionDocument sectionDocument)
        {
            var existing = WinPrinting.WinPrinterExtensions.GetWinPrinter(sectionDocument.Printer) as WinPrinting.Printer;
            if (existing != null)
                return existing;
            var progressHandler = GetPrintEventHandle(sectionDocument, "PrintProgress") as ArPrinting.PrintProgressEventHandler;
            var abortedHandler = GetPrintEventHandle(sectionDocument, "PrintAborted") as ArPrinting.PrintAbortedEventHandler;
            var printingThreadErrorEventHandler = GetPrintEventHandle(sectionDocument, "PrintingThreadErrorEvent") as ArPrinting.PrintingThreadErrorEventHandler;
            // The handler is looked up once here; the lambda null-checks it, so an error with no
            // subscriber is dropped.
            Action<Exception> errorHandler = e => printingThreadErrorEventHandler?.Invoke(sectionDocument, new ArPrinting.PrintingThreadErrorEventArgs(e));
            // Section documents print with the status-dialog controller, while the page document
            // version uses the plain controller; either is passed as a factory delegate rather
            // than as an instance.
            return new WinPrinting.Printer(() => new WinPrinting.ActiveReportPrintControllerWithStatusDialog(), progressHandler, abortedHandler, errorHandler);
        }

        private static WinPrinting.Printer CreateWinPrinter(this PageDocument pageDocument)
        {
            var existing = WinPrinting.WinPrinterExtensions.GetWinPrinter(pageDocument.Printer) as WinPrinting.Printer;
            if (existing != null)
                return existing;
            var progressHandler = GetPrintEventHandle(pageDocument, "PrintProgress") as ArPrinting.PrintProgressEventHandler;
            var abortedHandler = GetPrintEventHandle(pageDocument, "PrintAborted") as ArPrinting.PrintAbortedEventHandler;
            var printingThreadErrorEventHandler = GetPrintEventHandle(pageDocument, "PrintingThreadErrorEvent") as ArPrinting.PrintingThreadErrorEventHandler;
            Action<Exception> errorHandler = e => printingThreadErrorEventHandler?.Invoke(pageDocument, new ArPrinting.PrintingThreadErrorEventArgs(e));
            return new WinPrinting.Printer(() => new WinPrinting.ActiveReportPrintController(), progressHandler, abortedHandler, errorHandler);
        }

        internal static WinPrinting.Printer WinPrinter(this SectionDocument sectionDocument)
        {
            // Whether reused or newly built, the printer is overwritten with the document's
            // current printer values before it is returned.
            return WinPrinterImpl(CreateWinPrinter(sectionDocument), sectionDocument.Printer);
        }

        internal static WinPrinting.Printer WinPrinter(this PageDocument pageDocument)
        {
            return WinPrinterImpl(CreateWinPrinter(pageDocument), pageDocument.Printer);
        }

        private static WinPrinting.Printer WinPrinterImpl(WinPrinting.Printer winPrinter, ArPrinting.Printer printer)
        {
            winPrinter.PrinterName = printer.PrinterName;
            winPrinter.Landscape = printer.Landscape;
            winPrinter.DocumentName = printer.DocumentName;
            winPrinter.PaperSize = ToGdi(printer.PaperSize);
            // Document default page settings are copied only when the printer settings report
            // valid; the printer settings themselves are copied either way.
            if (printer.PrinterSettings.IsValid)
            {
                var pageSettings = printer.DefaultPageSettings;
                if (pageSettings != null)
                    CopyTo(pageSettings, winPrinter.DefaultPageSettings);
            }
            CopyTo(printer.PrinterSettings, winPrinter.PrinterSettings);
            return winPrinter;
        }

        private static void CopyTo(this ArPrinting.IPrinterSettings source, Gdi.PrinterSettings nativeSettings)
        {
            // A source that compares equal to the native object leaves it untouched.
            if (source.Equals(nativeSettings))
                return;
            nativeSettings.Collate = source.Collate;
            nativeSettings.Copies = source.Copies;
            // Duplex and PrintRange are converted by numeric value, so the two enumerations must
            // use the same underlying numbers.
            nativeSettings.Duplex = (Gdi.Duplex)source.Duplex;
            nativeSettings.MaximumPage = source.MaximumPage;
            nativeSettings.MinimumPage = source.MinimumPage;
            nativeSettings.PrintRange = (Gdi.PrintRange)source.PrintRange;
            nativeSettings.FromPage = source.FromPage;
            nativeSettings.ToPage = source.ToPage;
            nativeSettings.PrintToFile = source.PrintToFile;
            // A document without a native printer (off Windows) names none: .NET reads a null name as the default
            // printer, Mono's PrinterSettings as no printer at all, so the native settings keep their default.
            if (source.PrinterName != null)
                nativeSettings.PrinterName = source.PrinterName;
            // A null or empty file name leaves the native print file name unchanged.
            if (!string.IsNullOrEmpty(source.PrintFileName))
                nativeSettings.PrintFileName = source.PrintFileName;
            var pageSettings = source.DefaultPageSettings;
            if (pageSettings == null)
                return;
            // Nested page settings follow the same copy rules, including the equality
            // short-circuit.
            CopyTo(pageSettings, nativeSettings.DefaultPageSettings);
        }

        private static void CopyTo(this ArPrinting.IPageSettings source, Gdi.PageSettings nativeSettings)
        {
            if (source.Equals(nativeSettings))
                return;
            nativeSettings.Color = source.Color;
            nativeSettings.Landscape = source.Landscape;
            var margins = source.Margins;
            // Unlike the printer name, a null margin or paper size is written through as null
            // instead of keeping the native value.
            nativeSettings.Margins = margins == null ? null : ToGdi(margins);
            var paperSize = source.PaperSize;
            nativeSettings.PaperSize = paperSize == null ? null : ToGdi(paperSize);
            // A new paper source is built from the kind and name only when the document sets one.
            if (source.PaperSource != null)
                nativeSettings.PaperSource = new Gdi.PaperSource { RawKind = source.PaperSource.RawKind, SourceName = source.PaperSource.SourceName };
        }
    }
}
