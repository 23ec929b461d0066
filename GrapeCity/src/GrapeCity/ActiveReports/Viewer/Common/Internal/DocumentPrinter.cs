/*
 * Prints a rendered document by turning each page in the printer's range into one or more
 * paper-sized tiles and feeding them to the printer's page events. Print builds a lazy enumerator
 * of tiles, advances it once, then subscribes to the QueryPageSettings and PrintPage events and
 * starts the print job. Each PrintPage event renders the current tile and advances the enumerator,
 * and that advance decides whether more pages follow. The enumerator and the hard margins are
 * instance state shared by the two handlers, so one instance must not run two print jobs at once.
 */
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Security;
using System.Threading;
using Size = GrapeCity.Viewer.Common.Size;
using Point = GrapeCity.Viewer.Common.Point;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Handles printing of the report on the selected printer.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    /// <exclude/>
    public sealed class DocumentPrinter
    {
        /// <summary>
        /// Also used as the factor that turns the paper size, read in hundredths of an inch, into
        /// inches (850 becomes 8.5).
        /// </summary>
        public const double PaperSizeEpsilon = 0.01; // 0.01 inch - default for page boundaries comparison

        private readonly IDocumentRenderer _documentRenderer;
        private readonly Printer _printer;

        /// <summary>
        /// Captured once per job from the default page settings, then applied in every PrintPage
        /// call.
        /// </summary>
        private float _hardMarginX;
        private float _hardMarginY;
        /// <summary>
        /// Shared cursor: QueryPageSettings reads its current tile, and PrintPage renders that tile
        /// and then moves the cursor forward.
        /// </summary>
        private IEnumerator<PrintablePage> _pagesEnumerator;

        /// <summary>
        /// Creates new instance of <see cref="DocumentPrinter"/> class.
        /// </summary>
        /// <param name="documentRenderer">Document renderer that will used to create document pages for printing.</param>
        /// <param name="printer">Printer object that will perform actual printing.</param>
        public DocumentPrinter(IDocumentRenderer documentRenderer, Printer printer)
        {
            _documentRenderer = documentRenderer;
            _printer = printer;
        }

        /// <summary>
        /// Prints the document to <see cref="Printer"/>.
        /// </summary>
        /// <param name="async">Whether to print in a background thread.</param>
        public void Print(bool async)
        {
            var printTask = new ThreadStart(() =>
            {
                try
                {
                    // The enumerator is lazy, so pages are rendered one at a time as printing
                    // moves forward rather than all up front.
                    _pagesEnumerator = GetPrintPages().GetEnumerator();
                    // Advancing before subscribing makes Current valid for the first
                    // QueryPageSettings; an empty range ends here without starting a job.
                    if (!_pagesEnumerator.MoveNext())
                    {
                        return;
                    }
                    _hardMarginX = _printer.DefaultPageSettings.HardMarginX;
                    _hardMarginY = _printer.DefaultPageSettings.HardMarginY;
                    _printer.QueryPageSettings += OnQueryPageSettings;
                    _printer.PrintPage += OnPrintPage;
                    _printer.Print();
                }
                catch (Exception ex)
                {
                    // Errors are passed to the printer in both the synchronous and the
                    // asynchronous mode, so they never escape from the thread.
                    _printer.HandleAsyncPrintingError(ex);
                }
                finally
                {
                    // The handlers are detached even after an early return or an error, so a later
                    // Print call does not attach them twice.
                    _printer.PrintPage -= OnPrintPage;
                    _printer.QueryPageSettings -= OnQueryPageSettings;
                }
            });

            if (async)
            {
                // In async mode the job runs on a new single-threaded-apartment thread, and Print
                // returns without waiting for it.
                var thread = new Thread(printTask);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            else
                printTask();
        }

        private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // Because PrintPage advances the enumerator after each page, this is the tile about to
            // be printed, so each sheet gets the orientation of its own tile.
            var pageView = _pagesEnumerator.Current;
            e.PageSettings.Landscape = pageView != null && pageView.Landscape;
        }
        private IEnumerable<PageView> GetPageViewsInRange()
        {
            // FromPage is 1-based. For example, SomePages from 3 to 5 gives indices 2, 3 and 4,
            // stopping at index 5 because it is not below ToPage.
            int start = _printer.PrinterSettings.PrintRange == PrintRange.AllPages ? 0 : _printer.PrinterSettings.FromPage - 1;
            // The loop stops when IsPageInRange returns true, meaning the index is past the end of
            // the range. Any other PrintRange ends at the last page of the document.
            for (int i = start; !IsPageInRange(i); i++)
                yield return _documentRenderer.RenderPage(i);
        }

        /// <summary>
        /// Builds the list of fragments of document pages for printing.
        /// </summary>
        internal IEnumerable<PrintablePage> GetPrintPages()
        {
            // Paper width and height are converted to inches so they can be compared with page
            // view sizes, which SplitPage treats as inches.
            var paperSizeInInches =
                new Size(_printer.DefaultPageSettings.PaperSize.Width, _printer.DefaultPageSettings.PaperSize.Height)
                .Scale(PaperSizeEpsilon, PaperSizeEpsilon);
            return from pageView in this.GetPageViewsInRange()
                   from page in SplitPage(pageView, paperSizeInInches)
                   select page;
        }

        private bool IsPageInRange(int pageIndex)
        {
            switch (_printer.PrinterSettings.PrintRange)
            {
                case PrintRange.AllPages:
                    return pageIndex >= _printer.PrinterSettings.MaximumPage;
                case PrintRange.SomePages:
                    return pageIndex >= _printer.PrinterSettings.ToPage;
                default:
                    return pageIndex >= _printer.PrinterSettings.MaximumPage;
            }
        }

        private void OnPrintPage(object sender, PrintPageEventArgs ppea)
        {
            try
            {
                if (ppea == null || ppea.Graphics == null)
                    return;

                if (_hardMarginX > 0 || _hardMarginY > 0)
                    ppea.Graphics.TranslateTransform(-_hardMarginX, -_hardMarginY);

                _pagesEnumerator.Current.Render(ppea.Graphics);
            }
            catch (SecurityException)
            {
                // paint should always stop to be able to continue
                return;
            }
            finally
            {
                // The enumerator moves forward even when rendering threw a SecurityException, so a
                // failing page is skipped and the job continues instead of looping on it.
                ppea.HasMorePages = _pagesEnumerator.MoveNext();
            }
        }

        internal static IEnumerable<PrintablePage> SplitPage(PageView pageView, Size paperSize)
        {
            // Only page views that report a landscape orientation swap the paper width and height;
            // any other view is tiled against portrait paper.
            var orientedPageView = pageView as IOrientedPageView;
            bool landscape = orientedPageView != null && orientedPageView.Orientation == GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape;
            paperSize = landscape ? new Size(paperSize.Height, paperSize.Width) : paperSize;

            Size pageSize = pageView.Size;
            // Tiles are laid out in rows, top to bottom, then left to right. For example, an 8.5
            // by 22 inch page on 8.5 by 11 paper gives offsets (0,0) and (0,-11). A remainder of
            // 0.01 inch or less, such as 11.005 against 11, adds no extra tile.
            for (double y = 0; pageSize.Height - y > PaperSizeEpsilon; y += paperSize.Height)
                for (double x = 0; pageSize.Width - x > PaperSizeEpsilon; x += paperSize.Width)
                    yield return new PrintablePage(pageView, new Point(-x, -y), landscape);
        }

        /// <summary>
        /// One sheet's worth of a page view: the whole page view plus the negative offset that
        /// brings the wanted region to the sheet origin.
        /// </summary>
        internal sealed class PrintablePage
        {
            public readonly bool Landscape;
            public readonly PageView PageView;
            public readonly Point Offset;

            public PrintablePage(PageView pageView, Point offset, bool landscape)
            {
                Landscape = landscape;
                PageView = pageView;
                Offset = offset;
            }

            public void Render(Graphics graphics)
            {
                var gfxPageView = PageView as IGraphicsRenderer;
                // Page views that cannot draw to a Graphics surface produce a blank sheet.
                if (gfxPageView == null)
                    return;

                // The transform is saved and restored around the drawing, so the tile offset does
                // not pile onto the hard-margin shift or affect later drawing.
                var transform = graphics.Transform.Clone();
                // The offset is in inches and is multiplied by 100 to match the
                // hundredth-of-an-inch scale the paper size is read in.
                graphics.TranslateTransform((float)Offset.X * 100, (float)Offset.Y * 100);
                gfxPageView.Render(graphics);
                graphics.Transform = transform;
            }
        }
    }
}
