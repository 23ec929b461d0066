/*
 * Describes one laid-out page: its page result, page index and horizontal slice index. When the
 * body holds a fixed page layout range, it also carries that page's margins, size in twips and
 * orientation. The constructor searches the body tree for the first such range and takes its group
 * index. WithTheme makes a renumbered copy for another theme that shares the same context.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class LayoutPage
    {
        public readonly LayoutHelpers.PageResult<ILayoutItem> PageResult;
        public readonly int PageIndex;
        public readonly int PageSliceIndex;
        public int OriginalPageIndex { get; private set; }
        public int ThemeIndex { get; private set; }
        public PaperOrientation? FplOrientation { get; }
        public System.Drawing.SizeF? FplSize { get; }
        public FplMarginSet FplMargins { get; }

        // Note that on Context will be assigned during the BuildPages function
        // and should therefore not be considered unnecessary
        public LayoutContext2 Context;

        public LayoutPage(LayoutHelpers.PageResult<ILayoutItem> pageResult, int pageIndex, int pageSliceIndex)
        {
            PageResult = pageResult;
            PageIndex = pageIndex;
            OriginalPageIndex = pageIndex;
            PageSliceIndex = pageSliceIndex;

            // When no range is found, GroupIndex falls back to 0 and the fixed-page properties
            // stay null.
            var rfp = FindRfpLayout(PageResult.Body.Body);
            GroupIndex = rfp?.GroupIndex ?? 0;

            // Only a range that also implements IFixedPageRange exposes a page definition;
            // otherwise margins, size and orientation remain null.
            var page = (rfp as IFixedPageRange)?.Page;
            if (page != null)
            {
                FplMargins = new FplMarginSet()
                {
                    Left = page.LeftMargin,
                    Top = page.TopMargin,
                    Right = page.RightMargin,
                    Bottom = page.BottomMargin
                };
                FplSize = new System.Drawing.SizeF(page.Width.ToTwips(), page.Height.ToTwips());
                FplOrientation = page.PaperOrientation;
            }
        }

        /// <summary>
        /// Rebuilds from the same page result, so the fixed-page data is recomputed. It stores this
        /// page's PageIndex, not its OriginalPageIndex, as the copy's original index.
        /// </summary>
        public LayoutPage WithTheme(int pageIndex, int themeIndex) =>
           new LayoutPage(PageResult, pageIndex, PageSliceIndex) { ThemeIndex = themeIndex, OriginalPageIndex = PageIndex, Context = Context };

        public int GroupIndex { get; private set; }

        /// <summary>
        /// One-based page number, e.g. PageIndex 0 gives 1.
        /// </summary>
        public int PageNumber => this.PageIndex + 1;


        /// <summary>
        /// Depth-first: checks the item itself, then a container's children in order, returning the
        /// first hit, then a wrapper's single content; any other item yields null.
        /// </summary>
        private static IFixedPageLayoutRange FindRfpLayout(ILayoutItem le)
        {
            if (le.Item is IFixedPageLayoutRange frpl)
                return frpl;
            switch (le)
            {
                case ILayoutContainer rc:
                    return rc.Content.Select(FindRfpLayout).FirstOrDefault(x => x != null);
                case ILayoutWrapper ro:
                    return FindRfpLayout(ro.Content);
            }
            return null;
        }
    }
}
