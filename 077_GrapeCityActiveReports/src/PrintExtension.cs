#nullable disable
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Rdf;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Static class that provides the printing function.
    /// </summary>
    public static class PrintExtension
    {
        #region SectionDocument

        /// <summary>
        /// Core of the SectionDocument overloads. SetupPage returns an action that is handed to
        /// PrintImpl.Print along with the adapter and the same context.
        /// </summary>
        private static bool Print(this SectionDocument sectionDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread, bool useStandardDialog, bool useXpStyleDialog)
        {
            var documentModel = new RdfDocumentModel(sectionDocument);
            var adapter = new RdfDocumentModelPrintAdapter(documentModel);
            var context = PrintImpl.CreatePrintContext();
            var reportInfo = PrintImpl.CreateReport(sectionDocument, context);
            var initDevModeAction = PrintImpl.SetupPage(adapter, reportInfo, context);

            var pageSettings = reportInfo.PageSettings;

            // Activate built-in support for unsupported paper sizes if needed.
            if (adapter.PrintOptions.PageScaling == PageScaling.None)
            {
                // Applied only when the print options ask for no page scaling, passing the largest
                // page size of the document.
                PrintImpl.ApplyReportPageSettingsToPrinter(
                    adapter.Printer, pageSettings.Orientation == PageSetup.Orientation.Landscape, pageSettings.PaperSize,
                    documentModel.MaxPageSize,
                    false, true
                );
            }

            return PrintImpl.Print(adapter, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, initDevModeAction);
        }

        #endregion

        #region PageDocument

        /// <summary>
        /// Core of the PageDocument overloads. When printer is null, a PrinterSettings built from
        /// the document's report supplies one. When printOptions is null, defaults are used.
        /// </summary>
        internal static bool Print(this PageDocument pageDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread, bool useStandardDialog, bool useXpDialog, // options
            Win.Printing.Printer printer, PrintOptions printOptions // optionals (printerSettings == null ? process all) 
            )
        {
            // This extension both renders the pages and is asked for their sizes in the PageReady
            // handler.
            var renderingExtension = new GraphicsRenderingExtension(null, 0);

            var report = new RdlReport(pageDocument, false);

            var rdlReportModel = new RdlxDocumentModel(pageDocument, renderingExtension, null);
            // Targets paper with pagination on and one logical page per physical page, so each
            // rendered page maps to one printed sheet.
            var renderOptions = new NameValueCollection
            {
                { "Target", "Paper" }, { "Interactivity", "true" },
                { "PrintLayoutMode", "OneLogicalPageOnSinglePhysicalPage" }, { "Pagination", "on" }
            };
            // Runs once per rendered page. Page counts become the last page index plus one, so
            // after rendering they equal the number of pages produced. Page sizes are in twips and
            // divided by 1440 to get inches; for example, 12240 twips becomes 8.5. MaxPageSize
            // only grows.
            renderingExtension.PageReady +=
                (s, e) =>
                {
                    rdlReportModel.PageCount = rdlReportModel.TotalPageCount = e.CurrentPage + 1;
                    var maxPageSize = rdlReportModel.MaxPageSize;
                    var pageSize = renderingExtension.GetPage(e.CurrentPage).Size;
                    rdlReportModel.MaxPageSize = new GrapeCity.Viewer.Common.Size(
                        Math.Max(maxPageSize.Width, pageSize.Width / 1440.0f),
                        Math.Max(maxPageSize.Height, pageSize.Height / 1440.0f));
                };
            // The PageReady handler fills page counts and MaxPageSize during this call, so it must
            // come before the adapter is built and before MaxPageSize is read below.
            pageDocument.Render(renderingExtension, renderOptions: renderOptions);
            // Takes the fallback printer only when no printer was supplied, as described on the
            // method.
            var adapter = new RdlxDocumentModelPrintAdapter(rdlReportModel, printer ?? new PrinterSettings(pageDocument.PageReport.Report, pageDocument.PageReport.ReportName).Printer, printOptions ?? PrintOptions.CreateDefault());
            var pageSettings = report.PageSettings;

            // Activate built-in support for unsupported paper sizes if needed
            if (adapter.PrintOptions.PageScaling == PageScaling.None)
            {
                PrintImpl.ApplyReportPageSettingsToPrinter(
                    adapter.Printer, pageSettings.Orientation == PageSetup.Orientation.Landscape, pageSettings.PaperSize,
                    rdlReportModel.MaxPageSize,
                    false, true
                );
            }
            var context = PrintImpl.CreatePrintContext();
            var initDevModeAction = PrintImpl.SetupPage(adapter, report, context);
            return PrintImpl.Print(adapter, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpDialog, initDevModeAction);
        }

        #endregion

        #region SectionDocument

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument"/> to the printer.
        /// </summary>
        /// <param name="sectionDocument">Document to print.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this SectionDocument sectionDocument)
        {
            // These overloads default every omitted flag to true, and always pass false for the
            // standard and XP dialogs.
            return Print(sectionDocument, true, true, true);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument"/> to the printer.
        /// </summary>
        /// <param name="sectionDocument">Document to print.</param>
        /// <param name="showPrintDialog">This parameter specifies whether the Print dialog box is displayed before printing the document.
        /// Default value: <c>true</c>.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this SectionDocument sectionDocument, bool showPrintDialog)
        {
            return Print(sectionDocument, showPrintDialog, true, true);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument"/> to the printer.
        /// </summary>
        /// <param name="sectionDocument">Document to print.</param>
        /// <param name="showPrintDialog">This parameter specifies whether the Print dialog box is displayed before printing the document.
        /// Default value: <c>true</c>.</param>
        /// <param name="showPrintProgressDialog">This parameter specifies whether the Print progress dialog is displayed during printing progress.
        /// Default value: <c>true</c>.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this SectionDocument sectionDocument, bool showPrintDialog, bool showPrintProgressDialog)
        {
            return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, true);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument"/> to the printer.
        /// </summary>
        /// <param name="sectionDocument">Document to print.</param>
        /// <param name="settings">Parameters for printing</param>
        /// <returns><c>true</c> if document successfully printed; otherwise <c>false</c>.</returns>
        public static bool Print(this SectionDocument sectionDocument, PrintingSettings settings)
        {
            // Each flag is tested on its own, so a value of zero prints with no dialogs and
            // without the printing thread.
            bool showPrintDialog = (settings & PrintingSettings.ShowPrintDialog) != 0;
            bool showPrintProgressDialog = (settings & PrintingSettings.ShowPrintProgressDialog) != 0;
            bool usePrintingThread = (settings & PrintingSettings.UsePrintingThread) != 0;
            bool useStandardDialog = (settings & PrintingSettings.UseStandardDialog) != 0;
            bool useXpStyleDialog = (settings & PrintingSettings.UseXpStyleDialog) != 0;
            return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument"/> to the printer.
        /// </summary>
        /// <param name="sectionDocument">Document to print.</param>
        /// <param name="showPrintDialog">This parameter specifies whether the Print dialog box is displayed before printing the document.
        /// Default value: <c>true</c>.</param>
        /// <param name="showPrintProgressDialog">This parameter specifies whether the Print progress dialog is displayed during printing progress.
        /// Default value: <c>true</c>.</param>
        /// <param name="usePrintingThread">This parameter specifies whether another thread will be used for printing.
        /// Default value: <c>true</c>.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this SectionDocument sectionDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
        {
            return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false);
        }

        #endregion

        #region PageDocument

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/> to the printer.
        /// </summary>
        /// <param name="pageDocument">Document to print.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this PageDocument pageDocument)
        {
            return Print(pageDocument, true, true, true);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/> to the printer.
        /// </summary>
        /// <param name="pageDocument">Document to print.</param>
        /// <param name="showPrintDialog">This parameter specifies whether the Print dialog box is displayed before printing the document.
        /// Default value: <c>true</c>.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this PageDocument pageDocument, bool showPrintDialog)
        {
            return Print(pageDocument, showPrintDialog, true, true);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/> to the printer.
        /// </summary>
        /// <param name="pageDocument">Document to print.</param>
        /// <param name="showPrintDialog">This parameter specifies whether the Print dialog box is displayed before printing the document.
        /// Default value: <c>true</c>.</param>
        /// <param name="showPrintProgressDialog">This parameter specifies whether the Print progress dialog is displayed during printing progress.
        /// Default value: <c>true</c>.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this PageDocument pageDocument, bool showPrintDialog, bool showPrintProgressDialog)
        {
            return Print(pageDocument, showPrintDialog, showPrintProgressDialog, true);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/> to the printer.
        /// </summary>
        /// <param name="pageDocument">Document to print.</param>
        /// <param name="showPrintDialog">This parameter specifies whether the Print dialog box is displayed before printing the document.
        /// Default value: <c>true</c>.</param>
        /// <param name="showPrintProgressDialog">This parameter specifies whether the Print progress dialog is displayed during printing progress.
        /// Default value: <c>true</c>.</param>
        /// <param name="usePrintingThread">This parameter specifies whether another thread will be used for printing.
        /// Default value: <c>true</c>.</param>
        /// <returns><c>true</c> if document successfully printed / <c>false</c> elsewhere.</returns>
        public static bool Print(this PageDocument pageDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
        {
            // Uses the printer and options held by the document. If either is null, the core
            // method builds a replacement.
            return Print(pageDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false, pageDocument.WinPrinter(), pageDocument.PrintOptions);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/> to the printer.
        /// </summary>
        /// <param name="pageDocument">Document to print.</param>
        /// <param name="printingSettings">Specifies whether the Print dialog box, the Print progress dialog or the progress printing is displayed before printing the document.</param>
        /// <returns><c>true</c> if document successfully printed; otherwise <c>false</c>.</returns>
        public static bool Print(this PageDocument pageDocument, PrintingSettings printingSettings)
        {
            // Each flag is tested on its own, so a value of zero prints with no dialogs and
            // without the printing thread.
            bool showPrintDialog = (printingSettings & PrintingSettings.ShowPrintDialog) != 0;
            bool showPrintProgressDialog = (printingSettings & PrintingSettings.ShowPrintProgressDialog) != 0;
            bool usePrintingThread = (printingSettings & PrintingSettings.UsePrintingThread) != 0;
            bool useStandardDialog = (printingSettings & PrintingSettings.UseStandardDialog) != 0;
            bool useXpStyleDialog = (printingSettings & PrintingSettings.UseXpStyleDialog) != 0;
            return Print(pageDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, pageDocument.WinPrinter(), pageDocument.PrintOptions);
        }

        /// <summary>
        /// Sends the <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/> to the printer.
        /// </summary>
        /// <param name="pageDocument">Document to print.</param>
        /// <param name="printerSettings">Printer settings.</param>
        /// <returns><c>true</c> if document successfully printed; otherwise <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">Argument PrinterSettings cannot be null.</exception>
        public static bool Print(this PageDocument pageDocument, PrinterSettings printerSettings)
        {
            if (printerSettings == null)
                throw new ArgumentNullException(nameof(printerSettings));
            // Reading printerSettings.Printer creates the printer if it does not exist yet, so the
            // core method always receives a printer here.
            return Print(pageDocument, printerSettings.ShowPrintDialog, printerSettings.ShowPrintProgressDialog, printerSettings.UsePrintingThread, printerSettings.UseStandardDialog, printerSettings.UseXpDialog, printerSettings.Printer, printerSettings.PrintOptions);
        }

        #endregion
    }
}
