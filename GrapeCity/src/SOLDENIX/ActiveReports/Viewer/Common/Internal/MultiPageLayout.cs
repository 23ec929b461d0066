/*
 * Maps source report pages onto printed sheets, placing one or several pages per sheet according
 * to the print options, and gives each source page an affine transform from page coordinates to
 * sheet coordinates. The number of pages per sheet comes from the scaling mode. The sheet layout
 * is built lazily on first use as a chain of composed functions that list a sheet's pages, give
 * each a rectangle, then set quarter-turn rotations. GetTransform turns a positioned, rotated item
 * into a matrix that centres, scales and rotates the page inside its rectangle, and Invert
 * recovers the reverse mapping from three sample points.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using Size = GrapeCity.Viewer.Common.Size;
using Point = GrapeCity.Viewer.Common.Point;
using Orientation = GrapeCity.Viewer.Common.Model.PageSetup.Orientation;
using Margin = GrapeCity.ActiveReports.Printing.Margin;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class MultiPageLayout : IPageLayoutMapper
    {
        /// <summary>
        /// Default spacing, in inches, between neighbouring cells when several pages share a sheet.
        /// </summary>
        public const double PagesGap = 0.1D;
 
        /// <summary>
        /// Lower bound, in inches, applied in GetTransform to both the target rectangle and the
        /// page size, so the scale ratios never divide by zero or a negative size.
        /// </summary>
        private const double MinimalPageSizeIn = 0.1D;

        private readonly Func<int, PaperInfo> _getPageInfo;
        private readonly PaperInfo _paperInfo;
        private readonly int _pagesPerSheet;
        /// <summary>
        /// Starts as a self-replacing lambda set in the constructors, and afterwards holds the
        /// composed layout function for every later call.
        /// </summary>
        private Func<int, IEnumerable<PageLayoutItem>> _getLayout;
        /// <summary>
        /// Read by GetPageSize when scaling is on: the paper is then swapped to match each source
        /// page's orientation.
        /// </summary>
        private bool _rotateTargetPaper;
        private readonly PrintOptions _printOptions;

        /// <summary>
        /// For multi-page sheets this must be set before the first GetPageLayout call, because
        /// their cell rectangles are computed once when the layout is built; with one page per
        /// sheet the flag is read on every layout call.
        /// </summary>
        internal void SetAutoRotateTargetPaper(bool rotate)
        {
            _rotateTargetPaper = rotate;
        }

        /// <summary>
        /// Same as the gap overload, using the default PagesGap.
        /// </summary>
        public MultiPageLayout(PageSetupModel pageSetup, Func<int, PaperInfo> getPageInfo)
            : this(pageSetup, getPageInfo, PagesGap)
        {
        }

        public MultiPageLayout(PrintOptions printOptions, PaperInfo paperInfo, Func<int, PaperInfo> getPageInfo)
        {
            // Only printOptions is checked here; paperInfo and getPageInfo are stored as given.
            if (printOptions == null)
            {
                throw new ArgumentNullException(nameof(printOptions));
            }

            _printOptions = printOptions;
            _getPageInfo = getPageInfo;
            _pagesPerSheet = GetPagesPerSheet(printOptions);
            _paperInfo = paperInfo;

            // Building the layout is deferred to the first GetPageLayout call, so the virtual
            // builders are not run from the constructor; the lambda overwrites the field, so the
            // layout is built only once.
            _getLayout = i =>
            {
                _getLayout = CreateGetLayout(PagesGap);
                return _getLayout(i);
            };
        }

        public MultiPageLayout(PageSetupModel pageSetup, Func<int, PaperInfo> getPageInfo, double pagesGap)
        {
            if(pageSetup == null)
            {
                throw new ArgumentNullException(nameof(pageSetup));
            }

            if (getPageInfo == null)
            {
                throw new ArgumentNullException(nameof(getPageInfo));
            }
            
            // Print options start from defaults and take their values from the page setup; the
            // paper size and landscape flag also come from the page setup's page settings.
            _printOptions = PrintSettingsMapper.LoadFrom(PrintOptions.CreateDefault(), pageSetup);
            _getPageInfo = getPageInfo;
            _pagesPerSheet = GetPagesPerSheet(_printOptions);
            _paperInfo = new PaperInfo(pageSetup.PageSettings.PaperSize.GetSizeIn(), pageSetup.PageSettings.PaperOrientation == global::GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape);

            _getLayout = i =>
            {
                _getLayout = CreateGetLayout(pagesGap);
                return _getLayout(i);
            };
        }

        /// <summary>
        /// Integer division groups consecutive source pages: with 4 per sheet, pages 0–3 go to
        /// sheet 0 and page 5 to sheet 1.
        /// </summary>
        public virtual int GetTargetPageIndex(int sourcePageIndex)
        {
            return sourcePageIndex / _pagesPerSheet;
        }

        public IPointTransform GetTransform(int sourcePageIndex)
        {
            int i = GetTargetPageIndex(sourcePageIndex);
            // First throws if the sheet's layout has no item for this page.
            PageLayoutItem s = GetPageLayout(i).First(item => item.PageIndex == sourcePageIndex);
            return GetTransform(s);
        }

        public virtual int GetFullPageCount(int pageCount)
        {
            // Counts only completely filled sheets: 5 pages at 2 per sheet gives 2, whereas
            // GetRequiredPageCount rounds up to 3.
            return (int)Math.Floor(pageCount / (double)_pagesPerSheet);
        }

        public virtual int GetRequiredPageCount(int pageCount)
        {
            return (int)Math.Ceiling(pageCount / (double)_pagesPerSheet);
        }

        /// <summary>
        /// Without scaling, the sheet takes the source page's own size, turned to the paper's
        /// orientation when AutoRotate is on; with scaling, the sheet is the paper, turned to the
        /// page's orientation only when _rotateTargetPaper is set.
        /// </summary>
        public Size GetPageSize(int pageIndex)
        {
            Size size;
            Size targetSize = _paperInfo.IsLandscape ? Swap(_paperInfo.SizeIn) : _paperInfo.SizeIn;

            if (_printOptions.PageScaling == PageScaling.None)
            {
                size = _getPageInfo(pageIndex).SizeIn;

                if (_printOptions.AutoRotate)
                {
                    if (!IsSameOrientation(targetSize, _getPageInfo(pageIndex).SizeIn))
                    {
                        size = Swap(size);
                    }
                }
            }
            else
            {
                size = targetSize;

                if (_rotateTargetPaper)
                {
                    if (!IsSameOrientation(size, _getPageInfo(pageIndex).SizeIn))
                    {
                        size = Swap(size);
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Follows the same cases as GetPageSize: without scaling it returns the source page's
        /// orientation, or the paper's when AutoRotate finds the two differ; with any scaling it
        /// returns the paper's orientation.
        /// </summary>
        public Orientation GetPageOrientation(int pageIndex)
        {
            Size targetSize = _paperInfo.IsLandscape ? Swap(_paperInfo.SizeIn) : _paperInfo.SizeIn;

            if (_printOptions.PageScaling == PageScaling.None)
            {
                if (_printOptions.AutoRotate)
                {
                    if (!IsSameOrientation(targetSize, _getPageInfo(pageIndex).SizeIn))
                    {
                        if (!_paperInfo.IsLandscape)
                        {
                            return Orientation.Portrait;
                        }
                        
                        return Orientation.Landscape;
                    }
                }

                if (!_getPageInfo(pageIndex).IsLandscape)
                {
                    return Orientation.Portrait;
                }

                return Orientation.Landscape;
            }

            if (!_paperInfo.IsLandscape)
            {
                return Orientation.Portrait;
            }

            return Orientation.Landscape;
        }

        public IEnumerable<PageLayoutItem> GetPageLayout(int pageIndex)
        {
            return _getLayout(pageIndex);
        }

        protected virtual Func<int, IEnumerable<int>> CreateGetPages()
        {
            // Sheet i holds the consecutive indices i*n to i*n+n-1, so sheet 2 at 4 per sheet
            // covers pages 8–11.
            return i => Enumerable.Range(i * _pagesPerSheet, _pagesPerSheet);
        }

        /// <summary>
        /// Each Combine step wraps the previous function, so each call runs this pipeline: list
        /// pages with their sizes, assign target rectangles, then apply rotations; the Select steps
        /// run only when the result is enumerated.
        /// </summary>
        protected virtual Func<int, IEnumerable<PageLayoutItem>> CreateGetLayout(double pagesGap)
        {
            var getPages = CreateGetPages();

            Func<int, IEnumerable<PageLayoutItem>> getLayout = pageIndex =>
                getPages(pageIndex).Select(i => new PageLayoutItem(i, _getPageInfo(i).SizeIn));

            Func<int, Rect> getTargetPageRect = i =>
            {
                Size size = GetPageSize(i);
                // Margins are ignored when scaling is off, so the rectangle starts at the sheet
                // origin and spans the whole sheet.
                Margin margin = _printOptions.PageScaling == PageScaling.None ? Margin.Empty : _printOptions.Margin;
                
                return new Rect(
                    margin.Left,
                    margin.Top,
                    size.Width - margin.Left - margin.Right,
                    size.Height - margin.Top - margin.Bottom);
            };

            if (_pagesPerSheet == 1)
            {
                // With one page per sheet the rectangle is computed for each sheet, because
                // GetPageSize can give different sheet sizes per page.
                getLayout = Combine(getLayout, (index, layout) => layout.Select(item => item.SetRect(getTargetPageRect(index))));
            }
            else
            {
                // With several pages per sheet, the sheet rectangle is taken once from page 0 and
                // split into cells that every sheet shares.
                Rect targetRect = getTargetPageRect(0);
                IEnumerable<Rect> targets = SplitPage(targetRect, _pagesPerSheet, _printOptions.PageOrder, pagesGap);

                // When the cells lie turned relative to the sheet and AutoRotate is off, every
                // page gets a 270° turn to match its cell; for example, a portrait 8.5×11 sheet
                // split in two gives landscape 8.5×5.5 cells.
                if (!IsSameOrientation(targetRect.Size, targets.First().Size) && !_printOptions.AutoRotate)
                {
                    getLayout = Combine(getLayout, pages => pages.Select(item => RotateBy270(item)));
                }

                // ZipEx pairs the page items with the cells in sequence order.
                getLayout = Combine(getLayout, pages => pages.ZipEx(targets, (item, rect) => item.SetRect(rect)));
            }

            if (_printOptions.AutoRotate)
            {
                // AutoRotate compares each page's on-sheet size, swapped for odd quarter turns,
                // with the paper when scaling is off or with its cell otherwise, and adds a 270°
                // turn when the two differ.
                getLayout = Combine(getLayout, pages => pages.Select(item =>
                {
                    Size destSize = _paperInfo.IsLandscape ? Swap(_paperInfo.SizeIn) : _paperInfo.SizeIn;
                    Size pageSize = item.Rotate % 2 == 1 ? Swap(item.PageSize) : item.PageSize;

                    if (!(_printOptions.PageScaling == PageScaling.None ? IsSameOrientation(pageSize, destSize) : IsSameOrientation(pageSize, item.Rect.Size)))
                    {
                        return RotateBy270(item);
                    }

                    return item;
                }));
            }
            else
            {
                // Without AutoRotate, a page gets one quarter turn only when its landscape flag
                // differs from the paper's.
                getLayout = Combine(getLayout, (index, pages) => pages.Select(item =>
                {
                    // Here index is the sheet index passed through Combine; the page info used is
                    // that of each item's own page.
                    int rotation = GetRotation(_paperInfo.IsLandscape, _getPageInfo(item.PageIndex).IsLandscape);
                    return item.RotateBy(rotation);
                }));
            }

            return getLayout;
        }

        private static int GetRotation(bool isPaperLandscape, bool isPageLandscape)
        {
            return isPaperLandscape == isPageLandscape ? 0 : 1;
        }

        /// <summary>
        /// Rotate counts quarter turns (GetTransform multiplies it by 90), so 3 is 270°.
        /// </summary>
        public static PageLayoutItem RotateBy270(PageLayoutItem item)
        {
            return item.RotateBy(3);
        }

        /// <summary>
        /// Chains a step that sees only the items.
        /// </summary>
        private static Func<int, IEnumerable<PageLayoutItem>> Combine(Func<int, IEnumerable<PageLayoutItem>> layout, Func<IEnumerable<PageLayoutItem>, IEnumerable<PageLayoutItem>> process)
        {
            return i => process(layout(i));
        }

        /// <summary>
        /// Chains a step that also receives the sheet index.
        /// </summary>
        private static Func<int, IEnumerable<PageLayoutItem>> Combine(Func<int, IEnumerable<PageLayoutItem>> layout, Func<int, IEnumerable<PageLayoutItem>, IEnumerable<PageLayoutItem>> process)
        {
            return i => process(i, layout(i));
        }

        /// <summary>
        /// Divides the rectangle into a grid, doubling rows and columns in turn, starting with rows
        /// for a tall rectangle and columns for a wide one, and returns the cells in the requested
        /// reading order.
        /// </summary>
        private static IEnumerable<Rect> SplitPage(Rect targetRect, int pieceCount, PageOrder order, double gap)
        {
            bool isHorzSplit = targetRect.Height > targetRect.Width;
            int[] cellCount = { 1, 1 };
            int dim = isHorzSplit ? 1 : 0;
            // For example, 4 pieces on a tall sheet double rows then columns, giving 2×2; 8 on a
            // wide sheet give 4 columns by 2 rows; 2 on a tall sheet give one column of two rows.
            for (int i = pieceCount; i > 1; i /= 2)
            {
                cellCount[dim] *= 2;
                dim = (dim + 1) % cellCount.Length;
            }

            var itemRect = new Rect(targetRect.X, targetRect.Y, targetRect.Width / cellCount[0], targetRect.Height / cellCount[1]);
            Size cellSize = itemRect.Size; // must be saved before inflate

            if (pieceCount > 1 && gap > 0)
            {
                // The negative inflate reduces the drawn area, while the offsets below still step
                // by the full cellSize, so the space appears between cells.
                itemRect = itemRect.Inflate(-gap / 2, -gap / 2);
            }

            var rowSeq = Enumerable.Range(0, cellCount[1]);
            var colSeq = Enumerable.Range(0, cellCount[0]);

            // Reversed orders run the columns from right to left.
            if (order == PageOrder.HorizontalReversed || order == PageOrder.VerticalReversed)
            {
                colSeq = colSeq.Reverse();
            }

            // For two pieces on a tall sheet this puts the first page in the lower cell; a wide
            // sheet has only one row, so the reversal has no effect there.
            if (pieceCount == 2)
            {
                rowSeq = rowSeq.Reverse();
            }

            IEnumerable<(int R, int C)> seq;
            switch (order)
            {
                // Vertical orders go down each column before moving to the next one; horizontal
                // orders go across each row before moving to the next one.
                default:
                    seq = colSeq.SelectMany(c => rowSeq, (c, r) => (R: r, C: c));
                    break;
                case PageOrder.Horizontal:
                case PageOrder.HorizontalReversed:
                    seq = rowSeq.SelectMany(r => colSeq, (r, c) => (R: r, C: c));
                    break;
            }

            // Each cell is the inset rectangle shifted by whole cell sizes; column 1, row 0 moves
            // it right by one cellSize.Width.
            return seq.Select(arg => itemRect.Offset(arg.C * cellSize.Width, arg.R * cellSize.Height));
        }

        /// <summary>
        /// Booklet always puts 2 pages on a sheet, MultiplePages uses the configured count, and any
        /// other mode 1.
        /// </summary>
        private static int GetPagesPerSheet(PrintOptions printOptions)
        {
            switch (printOptions.PageScaling)
            {
                case PageScaling.Booklet:
                    return 2;
                case PageScaling.MultiplePages:
                    return printOptions.PagesPerSheet;
                default:
                    return 1;
            }
        }

        private static bool IsSameOrientation(Size sz1, Size sz2)
        {
            // Squares count as portrait, since only a width strictly greater than the height is
            // landscape.
            return (sz1.Width > sz1.Height) == (sz2.Width > sz2.Height);
        }

        private static Size Swap(Size sz)
        {
            return new Size(sz.Height, sz.Width);
        }

        /// <summary>
        /// The matrix moves the page centre to the origin, scales, rotates by Rotate quarter turns,
        /// then moves to the target centre; MatrixOrder.Append applies these steps in that order.
        /// </summary>
        public IPointTransform GetTransform(PageLayoutItem layout)
        {
            const double minSize = MinimalPageSizeIn;

            // Fitting uses the turned size, while the centring below uses the unturned PageSize
            // because the rotation comes after that translation.
            Size pageSize = layout.Rotate % 2 == 1 ? Swap(layout.PageSize) : layout.PageSize;
            Rect rect = layout.Rect;
            var min = new Size(minSize, minSize);

            if (rect.Width < minSize || rect.Height < minSize)
            {
                rect = new Rect(rect.Location, min);
            }

            if (pageSize.Width < minSize || pageSize.Height < minSize)
            {
                pageSize = min;
            }

            float scale = 1f;
            PointF center;

            // For example, an 8.5×11 page in a 5.5×8.5 cell gets scale min(0.647, 0.773) ≈ 0.647
            // and is centred in the cell; ShrinkToPrintableArea also never enlarges.
            if (_printOptions.PageScaling != PageScaling.None)
            {
                scale = (float)Math.Min(rect.Width / pageSize.Width, rect.Height / pageSize.Height);

                if (_printOptions.PageScaling == PageScaling.ShrinkToPrintableArea)
                {
                    scale = Math.Min(1, scale);
                }

                center = (rect.Location + new Size(rect.Width / 2, rect.Height / 2)).ToSystem();
            }
            else
            {
                // Without scaling the page keeps its size, and its centre lies half a turned page
                // from the rectangle's corner, so its top-left meets the rectangle's top-left.
                center = (rect.Location + new Size(pageSize.Width / 2, pageSize.Height / 2)).ToSystem();
            }

            using (var matrix = new Matrix())
            {
                PointF center2 = new Point(layout.PageSize.Width / 2, layout.PageSize.Height / 2).ToSystem();
                matrix.Translate(-center2.X, -center2.Y, MatrixOrder.Append);
                matrix.Scale(scale, scale, MatrixOrder.Append);
                matrix.Rotate(layout.Rotate * 90, MatrixOrder.Append);
                matrix.Translate(center.X, center.Y, MatrixOrder.Append);

                // Matrix.Elements are in the order m11, m12, m21, m22, dx, dy, matching the
                // MatrixTransform constructor.
                return new MatrixTransform(
                    matrix.Elements[0],
                    matrix.Elements[1],
                    matrix.Elements[2],
                    matrix.Elements[3],
                    matrix.Elements[4],
                    matrix.Elements[5]
                );
            }
        }

        /// <summary>
        /// Rebuilds the transform by sampling it at the origin and the two unit points: their
        /// images minus the origin's image give the matrix rows, and the origin's image gives the
        /// translation; this matches tr only if tr is affine.
        /// </summary>
        internal static IPointTransform Invert(IPointTransform tr)
        {
            List<Point> points = new[] { new Point(0, 0), new Point(1, 0), new Point(0, 1) }
                .Select(point => tr.Translate(point)).ToList();

            PointF ptx, pty, ptTranslation;

            ptx = points[1].Offset(-points[0].X, -points[0].Y).ToSystem();
            pty = points[2].Offset(-points[0].X, -points[0].Y).ToSystem();
            ptTranslation = points[0].ToSystem();

            using (var matrix = new Matrix(ptx.X, ptx.Y, pty.X, pty.Y, ptTranslation.X, ptTranslation.Y))
            {
                matrix.Invert();
                return new MatrixTransform(
                    matrix.Elements[0],
                    matrix.Elements[1],
                    matrix.Elements[2],
                    matrix.Elements[3],
                    matrix.Elements[4],
                    matrix.Elements[5]
                );
            }
        }

        /// <summary>
        /// Affine point map in the row-vector convention of System.Drawing matrices: x' = x·m11 +
        /// y·m21 + dx and y' = x·m12 + y·m22 + dy.
        /// </summary>
        internal class MatrixTransform : IPointTransform
        {
            private readonly double _m11;
            private readonly double _m12;
            private readonly double _m21;
            private readonly double _m22;
            private readonly double _dx;
            private readonly double _dy;

            public MatrixTransform(double m11, double m12, double m21, double m22, double dx, double dy)
            {
                _m11 = m11;
                _m22 = m22;
                _m21 = m21;
                _m12 = m12;
                _dy = dy;
                _dx = dx;
            }

            /// <summary>
            /// For example, a 90° rotation (m11 = 0, m12 = 1, m21 = -1, m22 = 0) sends (1, 0) to
            /// (0, 1).
            /// </summary>
            public Point Translate(Point p)
            {
                return new Point(p.X * _m11 + p.Y * _m21 + _dx, p.X * _m12 + p.Y * _m22 + _dy);
            }
        }
    }
}
