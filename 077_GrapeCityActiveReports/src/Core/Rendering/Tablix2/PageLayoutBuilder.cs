/*
 * Turns a fixed page into a paginated layout. Each content group's visible pages become
 * LayoutPages. Stack lays a page out as rows of items by top and height, then each row by left and
 * width, and places the resulting cells either flat or nested by the container tree. When items
 * leave content over, the next page is built either by flowing leftovers into the following page's
 * placeholders or by repeating the current page with only the leftovers; after a completed page,
 * pages that only receive overflow are skipped. Groups are stacked vertically with a page break
 * between them, and a fixed page without visible content falls back to one page sized from the
 * report.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.ActiveReports.Extensibility.Layout;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Layout;
    using GrapeCity.ActiveReports.PageReportModel;

    internal static partial class PageLayoutBuilder
    {
        private const Arrangement2 ChildrenArrangement = (Arrangement2)0xF0;

        /// <summary>
        /// Given to placeholders, and skipped by LayoutSlots.
        /// </summary>
        private static readonly IItemList<IItemList<ILayoutCell>> ZeroLayout = LayoutCombinators.Zero<IItemList<ILayoutCell>>();

        /// <summary>
        /// Stack returns this instance for no pages, and BuildFixedPageLayout compares against it
        /// by reference.
        /// </summary>
        private static readonly IItemList<IItemList<ILayoutCell>> EmptyLayout = LayoutCombinators.Empty<IItemList<ILayoutCell>>(LayoutCombinators.Empty<ILayoutCell>(BlankElement.Instance));

        /// <summary>
        /// A non-positive dimension is taken from the report section: section width minus left and
        /// right margins, or body height minus top and bottom margins. For example, width 10 with
        /// margins 1 and 1 gives 8 before conversion to layout units.
        /// </summary>
        public static Size<int> GetSize(ILayoutContext context, IFixedPage fixedPage)
        {
            var size = context.SectionSize ?? ReportItemExtensions.GetBounds(fixedPage).Size;
            if (size.Width <= 0 || size.Height <= 0)
            {
                var w = size.Width;
                var h = size.Height;
                var section = context.ReportSection;
                var body = section.Body;
                if (w <= 0)
                    w = ReportItemExtensions.ToLayoutUnits(section.Width - section.Page.RightMargin - section.Page.LeftMargin);
                if (h <= 0)
                    h = ReportItemExtensions.ToLayoutUnits(body.Height - section.Page.TopMargin - section.Page.BottomMargin);
                return new Size<int>(w, h);
            }
            return size;
        }

        /// <summary>
        /// The layout is built on the first call. It is cached when output isn't collated and
        /// rebuilt on every call when it is, and each produced cell is unwrapped to its Body.
        /// </summary>
        public static IItemList<IItemList<ILayoutCell>> FixedPageLayout(this ILayoutContext context, IFixedPage fixedPage)
        {
            var memo = default(IItemList<IItemList<ILayoutCell>>);
            return new IItemList<IItemList<ILayoutCell>>(c =>
            {
                var layout = memo ?? BuildFixedPageLayout(context, fixedPage);
                if (!context.IsCollated && memo == null)
                    memo = layout;
                return LayoutCombinators.Convert<IItemList<ILayoutCell>, IItemList<ILayoutCell>>(
                    layout(c),
                    b => LayoutCombinators.Convert<ILayoutCell, ILayoutCell>(b, a => a.Body));
            });
        }

        private static IItemList<IItemList<ILayoutCell>> BuildFixedPageLayout(ILayoutContext context, IFixedPage fixedPage)
        {
            var size = GetSize(context, fixedPage);
            // Groups without visible pages yield EmptyLayout and are dropped. If none remain, the
            // single-page fallback is used.
            var notEmpty = LazyListExtensions.ToLazyList(
                    fixedPage.Contents
                        .Select((content, groupIndex) => ToPageElement(
                            context,
                            fixedPage,
                            groupIndex,
                            LazyListExtensions.ToLazyList(content.Pages.Where(page => !page.Hidden)),
                            size))
                        .Where(a => a != EmptyLayout)) ??
                ComposeFixedPageLayout(context, fixedPage);
            // Every group after the first starts with a page break.
            return GridFactory.VerticalStack(
                LazyListExtensions.Select(notEmpty,
                    (a, i) => i == 0 ? a : GridFactory.PageBreak<ILayoutCell>(a, BreakLocation.Start, EndSection.PageBreak)),
                fixedPage);
        }

        private static IItemList<IItemList<ILayoutCell>> ToPageElement(
            ILayoutContext context,
            IFixedPage fixedPage,
            int groupIndex,
            LazyList<IPage> pages,
            Size<int> size)
        {
            return Stack(
                LazyListExtensions.Select(
                    LazyListExtensions.Where(pages, page => !page.Hidden),
                    page =>
                    {
                        var pageContext = page as PageContext;
                        var content = new ContentRange(fixedPage, groupIndex, pageContext);
                        var width = pageContext != null ? PageContentSizes.GetContentWidth(pageContext) : Length.Empty;
                        var height = pageContext != null ? PageContentSizes.GetContentHeight(pageContext) : Length.Empty;
                        // Uses the page's own content size, converted to twips, only when both
                        // dimensions are defined; otherwise the shared fixed-page size applies.
                        var pageSize = width.IsUndefined || height.IsUndefined
                            ? size
                            : new Size<int>((int) width.ToTwips(), (int) height.ToTwips());
                        return new LayoutPage(context, (IReportItemContainer) page, pageSize, content);
                    }));
        }

        /// <summary>
        /// Lays out the head page. The outer pass runs over page height with items as rows, and
        /// each row's inner pass runs over page width with positions swapped to left and width. The
        /// cells then go to ToAbsolute.
        /// </summary>
        private static IItemList<IItemList<ILayoutCell>> Stack(LazyList<LayoutPage> pages)
        {
            if (pages == null)
                return EmptyLayout;
            var page = pages.Head;
            return LayoutSlots<IItemList<ILayoutCell>, IItemList<ILayoutCell>>(
                page.Size.Height,
                page.Items.Select(p => MakeSlot(p.Layout, p.Filler, p.Bounds.Top, p.Bounds.Height, p.Bounds.Left, p.Bounds.Width, p.OverflowName, p.Id, p.IsRepeatable)),
                (height, rows) => LayoutSlots<ILayoutCell, ILayoutCell>(
                    page.Size.Width,
                    rows.Select(r => MakeSlot(r.Body, r.Filler, r.Position2, r.Size2, r.Position, r.Size, r.PlaceHolder, r.Id, r.IsRepeatable)),
                    (width, cells) => ToAbsolute(page, width, height, cells),
                    null,
                    null),
                slots =>
                {
                    var rest = slots.ToArray();
                    if (pages.Tail != null)
                    {
                        var next = pages.Tail.Head;
                        // Leftovers flow only into a following page that has no regions of its own
                        // but still has unconsumed placeholders. That page replaces the next one
                        // in the sequence.
                        if (!next.HasRegions && next.PlaceHolders.Count > 0)
                        {
                            // flow placeholders across pages
                            var filled = FlowFill(page, next, rest);
                            if (filled != null)
                                return Stack(LazyListExtensions.Cons(filled, pages.Tail.Tail));
                        }
                    }
                    // Otherwise the current page repeats, keeping only items that still have
                    // content.
                    return Stack(LazyListExtensions.Cons(ToPage(page, rest), pages.Tail));
                },
                () =>
                {
                    // After a completed page, following pages that only receive overflow are
                    // skipped. If no page remains, the layout completes.
                    var tail = LazyListExtensions.SkipWhile(pages.Tail, a => a.IsOverflow);
                    return tail == null ? null : Stack(tail);
                });
        }

        /// <summary>
        /// Builds the next page's items with leftovers moved into its placeholders. The matching
        /// placeholder and its chain are looked up in a copy of that page's dictionary, so the page
        /// itself is left untouched.
        /// </summary>
        private static LayoutPage FlowFill(LayoutPage current, LayoutPage next, IEnumerable<LayoutSlot<IItemList<IItemList<ILayoutCell>>>> items)
        {
            var placeholders = new Dictionary<string, PageItem>(next.PlaceHolders);
            var r = (
                    from item in items
                    where !string.IsNullOrEmpty(item.PlaceHolder)
                    let ph = safe(placeholders, item.PlaceHolder)
                    let places = ph != null ? LayoutPage.GetPlaces(ph, placeholders) : null
                    select new
                    {
                        Item = current.GetItem(item.Id),
                        PlaceHolder = ph,
                        Places = places,
                        Layout = item.Body,
                        Filler = item.Filler
                    }).ToArray();
            // Null when no leftover carries a placeholder name or any name is missing on the next
            // page, and Stack then falls back to ToPage.
            if (r.Length == 0 || r.Any(x => x.PlaceHolder == null))
                return null;
            var list = new List<PageItem>(next.Items);
            foreach (var it in r)
                list.AddRange(LayoutPage.CreatePageItems(it.PlaceHolder, it.Layout, it.Filler, it.Places, it.Item.IsLastPlace));
            return new LayoutPage(next, list);
        }

        /// <summary>
        /// Keeps the current page's non-placeholder items that have a leftover, keyed by the id of
        /// their chain's last place, and rebuilds each with its original places and filler.
        /// </summary>
        private static LayoutPage ToPage(LayoutPage current, IEnumerable<LayoutSlot<IItemList<IItemList<ILayoutCell>>>> items)
        {
            var map = items.ToDictionary(a => a.Id, a => a.Body);
            var list =
                from item in current.Items
                where !item.IsPlaceHolder
                let layout = safe(map, item.LastPlaceId)
                where layout != null
                from pageItem in LayoutPage.CreatePageItems(item, layout, item.Filler, item.PlaceHolders, item.IsLastPlace)
                select pageItem;
            return new LayoutPage(current, list);
        }

        private static T1 safe<T0, T1>(IDictionary<T0, T1> dict, T0 key) =>
            dict.TryGetValue(key, out var r) ? r : default;

        /// <summary>
        /// A null or empty key gives the default without a lookup, since Dictionary rejects null
        /// keys.
        /// </summary>
        private static T0 safe<T0>(IDictionary<string, T0> dict, string key) =>
            string.IsNullOrEmpty(key) ? default :
            dict.TryGetValue(key, out var r) ? r : default;

        /// <summary>
        /// Without a tree, every cell is positioned directly on the page. With one, cells are
        /// nested under their containers. Blank cells without an item are dropped either way.
        /// </summary>
        private static ILayoutCell ToAbsolute(LayoutPage page, int width, int height, IEnumerable<LayoutSlot<ILayoutCell>> cells)
        {
            if (page.Hierarchy == null)
                return new ArrangedContainer(
                    page.Content,
                    width,
                    height,
                    ChildrenArrangement,
                    from x in cells
                    where !(x.Body is BlankElement) || x.Body.Item != null
                    select new PositionedElement(x.Position, x.Position2, x.Body)
                );

            var map = (from x in cells where !(x.Body is BlankElement) || x.Body.Item != null select x).ToDictionary(a => a.Id);
            return new ArrangedContainer(
                page.Content,
                width,
                height,
                ChildrenArrangement,
                from node in page.Hierarchy
                let it = ToCrd(node, map)
                where it.Content != null
                select it
            );
        }

        /// <summary>
        /// An id with no cell returns null content, which callers filter out, so the node's kids
        /// disappear with it. A node with kids becomes a container sized slot.Size by slot.Size2,
        /// which is width by height after the axis swap in Stack.
        /// </summary>
        private static PositionedElement ToCrd(LayoutNode node, IDictionary<int, LayoutSlot<ILayoutCell>> items)
        {
            if (!items.TryGetValue(node.Id, out var slot))
                return new PositionedElement(0, 0, (ILayoutCell) null);
            var cont = slot.Body;
            if (node.Kids.Count > 0)
                cont = new ArrangedContainer(slot.Body.Item, slot.Size, slot.Size2, ChildrenArrangement,
                    from kid in node.Kids
                    let it = ToCrd(kid, items)
                    where it.Content != null
                    select it);
            return new PositionedElement(slot.Position, slot.Position2, cont);
        }

        private static LazyList<IItemList<IItemList<ILayoutCell>>> ComposeFixedPageLayout(ILayoutContext context, IFixedPage fixedPage) =>
            LazyListExtensions.ToLazyList(new List<IItemList<IItemList<ILayoutCell>>>
            {
                Stack(LazyListExtensions.ToLazyList(new List<LayoutPage>
                {
                    Transform(context, fixedPage)
                }))
            });

        /// <summary>
        /// Builds a stand-alone page model. A zero width or height is replaced by the parent
        /// report's page size, and the whole page forms content group 0.
        /// </summary>
        private static LayoutPage Transform(ILayoutContext context, IFixedPage fixedPage)
        {
            var fixedPg = fixedPage as GrapeCity.ActiveReports.Rendering.Components.FixedPage;
            var page = new GrapeCity.ActiveReports.PageReportModel.Page
            {
                Height = ReportItemExtensions.ToLayoutUnits(fixedPage.Height) == 0f ? fixedPg.ParentReport.PageHeight : fixedPage.Height,
                Width = ReportItemExtensions.ToLayoutUnits(fixedPage.Width) == 0f ? fixedPg.ParentReport.PageWidth : fixedPage.Width
            };
            var item = new PageContainer(fixedPg.RenderingContext, page, fixedPg.DataScope);
            return new LayoutPage(context, (IReportItemContainer) item, GetSize(context, fixedPage),
                new ContentRange(fixedPage, 0, item));
        }

        /// <summary>
        /// Identifies the content placed by a layout: the owning fixed page, the group index and
        /// the page context. ToString shows the owner's name after an @.
        /// </summary>
        public sealed class ContentRange : RangeBase, IFixedPageLayoutRange, IContentRange
        {
            public ContentRange(IReportItem item, int groupIndex, PageContext page)
            {
                Owner = item;
                GroupIndex = groupIndex;
                Page = page;
            }

            public IReportItem Owner { get; private set; }

            public int GroupIndex { get; private set; }

            public PageContext Page { get; private set; }

            public override string ToString() => $"@{Owner.Name}";
        }
    }
}
