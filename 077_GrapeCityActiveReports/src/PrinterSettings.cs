/*
 * Holds a Windows printer plus print options and dialog flags for sending a report to print. The
 * report-based constructor takes the paper size from the largest page across fixed pages or
 * sections and the orientation from the first page, converting twips into hundredths of an inch.
 * The printer is created lazily on first access to Printer and wired so its progress, abort and
 * thread-error callbacks are re-raised as this object's events. Whether Dispose releases the
 * printer depends on which constructor ran.
 */
#nullable disable
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Drawing.Printing;
using System.Linq;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Printer instance for printing <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument"/> or <see cref="T:GrapeCity.ActiveReports.Document.PageDocument"/>.
    /// </summary>
    public sealed class PrinterSettings : IDisposable
    {
        /// <summary>
        /// Set true by the parameterless constructor, and so by the report constructor that chains
        /// to it, and false when wrapping a caller-supplied printer, so Dispose releases only a
        /// printer this instance owns.
        /// </summary>
        private readonly bool _dispose;

        /// <summary>
        /// Backing field for Printer; stays null until the getter first runs unless the wrapping
        /// constructor supplies one.
        /// </summary>
        private Win.Printing.Printer _printer;

        /// <summary>
        /// Show print dialog.
        /// </summary>
        public bool ShowPrintDialog { get; set; } = true;

        /// <summary>
        /// Show print progress dialog.
        /// </summary>
        public bool ShowPrintProgressDialog { get; set; } = true;

        /// <summary>
        /// Use the printing thread.
        /// </summary>
        public bool UsePrintingThread { get; set; } = true;

        /// <summary>
        /// Constructs <see cref="T:GrapeCity.ActiveReports.PrinterSettings" />.
        /// </summary>
        public PrinterSettings()
        {
            _printOptions = PrintOptions.CreateDefault();
            _dispose = true;
        }

        /// <summary>
        /// Returns the orientation of the first page to print. A first body item that is a
        /// FixedPage decides alone: its first page's orientation, or the report orientation when it
        /// has no pages. Otherwise the first report section's page orientation wins over the
        /// report-level one, and with no sections the report-level value stands.
        /// </summary>
        internal static bool GetFirstPageLandscapeState(PageReportModel.Report report)
        {
            var landscape = report.PaperOrientation == PageReportModel.PaperOrientation.Landscape;
            // RPX reports have exactly one FixedPage in Body, RDL reports follow the common rule
            if (report.Body?.ReportItems.Count > 0)
            {
                if (report.Body.ReportItems[0] is PageReportModel.FixedPage fixedPage)
                {
                    var page = fixedPage.Pages.FirstOrDefault();
                    if (page == null)
                        return landscape;
                    return page.PaperOrientation == PageReportModel.PaperOrientation.Landscape;
                }
            }
            var section = report.ReportSections.FirstOrDefault();
            if (section != null)
            {
                landscape = section.Page.PaperOrientation == PageReportModel.PaperOrientation.Landscape;
            }

            return landscape;
        }

        /// <summary>
        /// Finds the paper needed to fit every page, in inches. Width and height start from the
        /// report page size; then, for fixed pages or else for report sections, the first entry
        /// replaces them and later entries only grow each dimension. Example: sections of
        /// 12240x15840 twips (8.5x11 in) and 12240x20160 twips (8.5x14 in) yield 8.5x14 inches.
        /// </summary>
        internal static PaperSizesProvider.PaperDescriptor GetPaperSize(PageReportModel.Report report)
        {
            float width = report.PageWidth.ToTwips();
            float height = report.PageHeight.ToTwips();
            // Landscape stores the portrait dimensions, so they are exchanged to get the printed
            // width and height, e.g. 8.5x11 becomes 11x8.5.
            if (report.PaperOrientation == PageReportModel.PaperOrientation.Landscape)
            {
                var temp = height;
                height = width;
                width = temp;
            }

            var fixedPage = report.Body?.ReportItems.Count > 0 ? report.Body.ReportItems[0] as PageReportModel.FixedPage : null;
            if (fixedPage != null)
            {
                for (int i = 0; i < fixedPage.Pages.Count; i++)
                {
                    var page = fixedPage.Pages[i];
                    if (i == 0)
                    {
                        width = page.Width.ToTwips();
                        height = page.Height.ToTwips();
                        if (page.PaperOrientation == PageReportModel.PaperOrientation.Landscape)
                        {
                            var temp = height;
                            height = width;
                            width = temp;
                        }
                    }
                    else
                    {
                        var w = page.Width.ToTwips();
                        var h = page.Height.ToTwips();
                        if (page.PaperOrientation == PageReportModel.PaperOrientation.Landscape)
                        {
                            var t = h;
                            h = w;
                            w = t;
                        }
                        // Each dimension takes its own maximum, so a portrait 8.5x14 page and a
                        // landscape 11x8.5 page combine into 11x14.
                        width = Math.Max(width, w);
                        height = Math.Max(height, h);
                    }
                }
            }
            else
            {
                for (int i = 0; i < report.ReportSections.Count; i++)
                {
                    var section = report.ReportSections[i];
                    if (i == 0)
                    {
                        width = section.Page.PageWidth.ToTwips();
                        height = section.Page.PageHeight.ToTwips();
                        if (section.Page.PaperOrientation == PageReportModel.PaperOrientation.Landscape)
                        {
                            var temp = height;
                            height = width;
                            width = temp;
                        }
                    }
                    else
                    {
                        var w = section.Page.PageWidth.ToTwips();
                        var h = section.Page.PageHeight.ToTwips();
                        if (section.Page.PaperOrientation == PageReportModel.PaperOrientation.Landscape)
                        {
                            var t = h;
                            h = w;
                            w = t;
                        }
                        width = Math.Max(width, w);
                        height = Math.Max(height, h);
                    }
                }
            }
            var awidth = PageReportModel.Length.FromTwips(width, PageReportModel.Length.Unit.Inches);
            var aheight = PageReportModel.Length.FromTwips(height, PageReportModel.Length.Unit.Inches);
            // Takes the first descriptor that GetAllSizes matches to these inches; a Custom match
            // is replaced by an Unknown descriptor carrying the measured size.
            var paper = PaperSizesProvider.GetAllSizes(awidth, aheight).FirstOrDefault();
            if (paper.PaperSize == PaperSizesProvider.PaperSizes.Custom)
                return new PaperSizesProvider.PaperDescriptor(PaperSizesProvider.PaperSizes.Unknown, awidth, aheight);
            return paper;
        }

        /// <summary>
        /// Constructs <see cref="T:GrapeCity.ActiveReports.PrinterSettings" />.
        /// </summary>
        /// <param name="report">The report which will print.</param>
        /// <param name="reportName">Document name.</param>
        public PrinterSettings(PageReportModel.Report report, string reportName = null) : this()
        {
            PaperSizesProvider.PaperDescriptor paperSize = GetPaperSize(report);

            // PaperSize is in hundredths of an inch and 1440 twips make an inch, so dividing by
            // 14.4 converts; e.g. 12240 twips gives 850. Ceiling rounds any fraction up so the
            // paper is not smaller than the page. Enum values above Custom are named after the
            // enum; any other value gets the form name ARCustomForm. Reading Printer here creates
            // the printer through the lazy getter.
            Printer.PaperSize = paperSize.PaperSize > PaperSizesProvider.PaperSizes.Custom
                ? new PaperSize(paperSize.PaperSize.ToString(), (int)Math.Ceiling(paperSize.Width.ToTwips() / 14.4),
                    (int)Math.Ceiling(paperSize.Height.ToTwips() / 14.4))
                : new PaperSize("ARCustomForm", (int)Math.Ceiling(paperSize.Width.ToTwips() / 14.4),
                    (int)Math.Ceiling(paperSize.Height.ToTwips() / 14.4));

            // Orientation follows the first page only, while the size above covers the largest
            // page.
            Printer.Landscape = GetFirstPageLandscapeState(report);

            // A null or empty name leaves the printer's document name as it was.
            if (!string.IsNullOrEmpty(reportName))
                Printer.DocumentName = reportName;
        }

        /// <summary>
        /// Constructs <see cref="T:GrapeCity.ActiveReports.PrinterSettings" /> over an existing printer and print options.
        /// </summary>
        /// <param name="printer">The printer to use.</param>
        /// <param name="printOptions">The print options to use.</param>
        public PrinterSettings(Win.Printing.Printer printer, PrintOptions printOptions)
        {
            // The printer and options are used as given; _dispose stays false so Dispose leaves
            // the caller's printer alive.
            _printer = printer;
            _printOptions = printOptions;
            _dispose = false;
        }

        /// <summary>
        /// Gets the document <see cref="T:GrapeCity.ActiveReports.Win.Printing.Printer" />.
        /// </summary>
        public Win.Printing.Printer Printer
        {
            get
            {
                if (_printer != null)
                    return _printer;

                // The factory creates a new ActiveReportPrintController each time it is invoked,
                // and the three handlers forward printer callbacks to this object's events.
                _printer = new Win.Printing.Printer(
                    () => new Win.Printing.ActiveReportPrintController(),
                    PrintProgressEventHandler,  PrintAbortedEventHandler, PrintingThreadErrorHandler
                );
                return _printer;
            }
        }

        private readonly PrintOptions _printOptions;

        /// <summary>
        /// Gets the print options.
        /// </summary>
        public PrintOptions PrintOptions { get => _printOptions; }

        /// <summary>
        /// Releases all the resources used by the <see cref="T:GrapeCity.ActiveReports.PrinterSettings" />.
        /// </summary>
        public void Dispose()
        {
            // Releases only an owned printer that was actually created; the null check covers a
            // Printer property never read.
            if (_dispose)
                _printer?.Dispose();
        }

        /// <summary>
        /// Occurs when print aborted.
        /// </summary>
        public event PrintAbortedEventHandler PrintAborted;

        /// <summary>
        /// Occurs during printing.
        /// </summary>
        public event PrintProgressEventHandler PrintProgress;

        /// <summary>
        /// Occurs on the error during printing operation in printing thread.
        /// This event works only if <see cref="P:GrapeCity.ActiveReports.PrinterSettings.UsePrintingThread" /> is <c>true</c>.
        /// </summary>
        public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent;

        private void PrintProgressEventHandler(object sender, PrintProgressEventArgs e)
        {
            // Re-raises with this object as sender rather than the inner printer.
            PrintProgress?.Invoke(this, e);
        }

        private void PrintAbortedEventHandler(object sender, EventArgs e)
        {
            // The incoming arguments are dropped and a fresh EventArgs is sent.
            PrintAborted?.Invoke(this, new EventArgs());
        }

        private void PrintingThreadErrorHandler(Exception e)
        {
            // Wraps the thread's exception in PrintingThreadErrorEventArgs; with no subscriber the
            // error goes no further.
            PrintingThreadErrorEvent?.Invoke(this, new PrintingThreadErrorEventArgs(e));
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="T:System.Drawing.Printing.PrintDocument.PrinterSettings">standard print dialog</see> should be used.
        /// </summary>
        public bool UseStandardDialog { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether new print dialog similar to XP should be used.
        /// </summary>
        public bool UseXpDialog { get; set; }
    }
}
