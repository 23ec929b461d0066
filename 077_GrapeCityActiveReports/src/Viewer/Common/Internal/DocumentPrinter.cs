/*
 * Prints a rendered document by turning every page in the chosen print range into paper-sized
 * tiles and feeding them to the printer one per PrintPage event. Print builds a lazy sequence of
 * tiles, moves its enumerator to the first tile, and only then hooks the printer events.
 * QueryPageSettings reads the current tile to set orientation, and OnPrintPage draws it and
 * advances the enumerator, so the shared enumerator points at the tile about to print. Pages are
 * rendered only as the enumerator reaches them, on the caller's thread or on a new STA thread.
 */
using System;
using System.Threading;
using GrapeCity.Viewer.Common;
using System.Drawing.Printing;
using System.Security;
using GrapeCity.Viewer.Common.Model.PageSetup;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// DocumentPrinter
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DocumentPrinter
    {
        /// <summary>
        /// PaperSizeEpsilon
        /// </summary>
        public const double PaperSizeEpsilon = 0.01;
        private readonly IDocumentRenderer _documentRenderer;
        private readonly GrapeCity.ActiveReports.Win.Printing.Printer _printer;
        /// <summary>
        /// Hard margins of the default page settings, captured once per print job and used to shift
        /// each page back to the paper corner.
        /// </summary>
        private float _hardMarginX;
        private float _hardMarginY;
        /// <summary>
        /// Shared between Print and the event handlers; its Current is the tile being set up or
        /// drawn.
        /// </summary>
        private IEnumerator<PrintPage> _pagesEnumerator;
        /// <summary>
        /// DocumentPrinter
        /// </summary>
        public DocumentPrinter(IDocumentRenderer documentRenderer, GrapeCity.ActiveReports.Win.Printing.Printer printer)
        {
            _documentRenderer = documentRenderer;
            _printer = printer;
        }
        /// <summary>
        /// Print
        /// </summary>
        /// <param name="async"></param>
        public void Print(bool async)
        {
            var threadStart = new ThreadStart(() =>
            {
                try
                {
                    _pagesEnumerator = GetPrintPages().GetEnumerator();
                    // An empty range ends the job here, before any event is hooked, so nothing is
                    // sent to the printer.
                    if (!_pagesEnumerator.MoveNext())
                        return;
                    _hardMarginX = _printer.DefaultPageSettings.HardMarginX;
                    _hardMarginY = _printer.DefaultPageSettings.HardMarginY;
                    _printer.QueryPageSettings += OnQueryPageSettings;
                    _printer.PrintPage += OnPrintPage;
                    _printer.Print();
                }
                catch (Exception ex)
                {
                    // Any failure during setup or printing goes to the printer's handler instead
                    // of being thrown, which matters when this runs on its own thread.
                    _printer.HandleAsyncPrintingError(ex);
                }
                finally
                {
                    // Unhooked in finally so a reused printer stops calling this instance;
                    // removing a handler that was never added does nothing.
                    _printer.PrintPage -= OnPrintPage;
                    _printer.QueryPageSettings -= OnQueryPageSettings;
                }
            });

            if (async)
            {
                var thread = new Thread(threadStart);
                // The job runs on a single-threaded apartment thread, and Print returns before
                // printing finishes.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            else
            {
                threadStart();
            }
        }
        private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            var currentPage = _pagesEnumerator.Current;
            // QueryPageSettings is raised before each PrintPage, so Current here is the tile that
            // the next PrintPage will draw.
            e.PageSettings.Landscape = currentPage != null && currentPage.Landscape;
        }
        internal IEnumerable<PrintPage> GetPrintPages()
        {
            var paperSize = new Size(_printer.DefaultPageSettings.PaperSize.Width,
                _printer.DefaultPageSettings.PaperSize.Height);
            // PaperSize is in hundredths of an inch, so scaling by 0.01 gives inches; for example,
            // 850 x 1100 becomes 8.5 x 11.
            Size paperSizeInInches = paperSize.Scale(PaperSizeEpsilon, PaperSizeEpsilon);
            return GetPageViewsInRange().SelectMany(pageView => SplitPage(pageView, paperSizeInInches));
        }
        private IEnumerable<PageView> GetPageViewsInRange()
        {
            // Page indices are zero-based, so a printer From page of 3 starts at index 2.
            int currentPrintingPage = _printer.PrinterSettings.PrintRange == PrintRange.AllPages
                ? 0
                : _printer.PrinterSettings.FromPage - 1;
            // The loop stops when IsPageInRange returns true, which happens once the index reaches
            // the end of the range; the name reads the other way round. For any range other than
            // all pages or some pages, the loop ends at the last page of the document.
            while (!IsPageInRange(currentPrintingPage))
            {
                // Each page is rendered only when the consumer asks for the next item.
                var pageView = _documentRenderer.RenderPage(currentPrintingPage);
                yield return pageView;
                currentPrintingPage++;
            }
        }
        private bool IsPageInRange(int pageIndex)
        {
            switch (_printer.PrinterSettings.PrintRange)
            {
                case PrintRange.AllPages: return pageIndex >= _printer.PrinterSettings.MaximumPage;
                case PrintRange.SomePages: return pageIndex >= _printer.PrinterSettings.ToPage;
                default: return pageIndex >= _printer.PrinterSettings.MaximumPage;
            }
        }
        private void OnPrintPage(object sender, PrintPageEventArgs ppea)
        {
            try
            {
                if (ppea == null || ppea.Graphics == null)
                    return;
                if (_hardMarginX > 0 || _hardMarginY > 0)
                {
                    float left = _hardMarginX;
                    float top = _hardMarginY;
                    // In PrintPage the Graphics origin sits at the printable area; translating by
                    // the negative hard margins moves it to the paper corner.
                    ppea.Graphics.TranslateTransform(-left, -top);
                }
                _pagesEnumerator.Current.Render(ppea.Graphics);
            }
            catch (SecurityException)
            {
            }
            finally
            {
                // Set in finally so that the enumerator advances even when drawing fails; the job
                // ends once no tile remains.
                ppea.HasMorePages = _pagesEnumerator.MoveNext();
            }
        }
        internal static IEnumerable<PrintPage> SplitPage(PageView pageView, Size paperSize)
        {
            // Only views implementing IOrientedPageView can be landscape; for landscape the paper
            // width and height are swapped before tiling.
            var isLandscape = (pageView as IOrientedPageView)?.Orientation == GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape;
            paperSize = isLandscape ? new Size(paperSize.Height, paperSize.Width) : paperSize;
            var pageSize = pageView.Size;
            // Tiles the page row by row in paper-sized steps, and a remainder of 0.01 inch or less
            // starts no new tile. For an 8.5 x 14 inch portrait page on 8.5 x 11 paper, y takes 0
            // and 11 and x only 0, giving offsets (0, 0) and (0, -11).
            for (double y = 0; pageSize.Height - y > PaperSizeEpsilon; y += paperSize.Height)
            {
                for (double x = 0; pageSize.Width - x > PaperSizeEpsilon; x += paperSize.Width)
                {
                    yield return new PrintPage(pageView, new Point(-x, -y), isLandscape);
                }
            }
        }
        internal sealed class PrintPage
        {
            public readonly bool Landscape;
            public readonly PageView PageView;
            public readonly Point Offset;
            public PrintPage(PageView pageView, Point offset, bool landscape)
            {
                Landscape = landscape;
                PageView = pageView;
                Offset = offset;
            }
            public void Render(System.Drawing.Graphics graphics)
            {
                var renderable = PageView as IGraphicsRenderer;
                // A page view that cannot draw to Graphics still uses up its tile, so the sheet
                // prints blank.
                if (renderable == null)
                    return;
                // The transform is saved so that the offset does not build up across tiles drawn
                // on the same Graphics.
                var matrix = graphics.Transform.Clone();
                // Page size is normalized to 100. GraphicsPageView is using this fact to scale the content.
                graphics.TranslateTransform(((float)Offset.X) * 100, ((float)Offset.Y) * 100);
                renderable.Render(graphics);
                graphics.Transform = matrix;
            }
        }
    }
}
