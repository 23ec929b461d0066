/*
 * Turns a fixed page's content pages into a two-level split layout. The outer level cuts each page
 * by height, the inner level cuts each resulting row by width, and the cells become positioned
 * groups. FixedPageLayout builds the layout once through CreateLayout and keeps it only when the
 * context is not collated. CreateLayout stacks one fragment per non-empty content group. Within a
 * fragment, Pages walks PageLayout templates, and Collect sends leftover content either into the
 * next template's free placeholders or into a rebuilt copy of the current one. PlacedItem regions
 * share one stateful Concat layout with their overflow places, and MakeSplit drives the splitting
 * on both axes.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using BreakLocation = GrapeCity.ActiveReports.PageReportModel.BreakLocation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    static class FixedPageLayouts {
        const Arrangement2 StretchAll = (Arrangement2) 0xF0;

        /// <summary>
        /// Each axis falls back on its own. A non-positive width or height, taken from the section
        /// size or from the page bounds when the context has none, is replaced by the section width
        /// or the body height minus the page margins. Example: width 0 with a section 8.5in wide
        /// and 1in side margins gives 6.5in in layout units, while a positive height is kept
        /// unchanged.
        /// </summary>
        public static Size<int> GetSize(LayoutContext2 context, IFixedPage fixedPage) {
            var size = context.SectionSize ?? fixedPage.GetBounds().Size;
            if (size.Width <= 0 || size.Height <= 0) {
                var width = size.Width;
                var height = size.Height;
                var section = context.ReportSection;
                var body = section.Body;
                if (width <= 0)
                    width = (section.Width - section.Page.RightMargin - section.Page.LeftMargin).ToLayoutUnits();
                if (height <= 0)
                    height = (body.Height - section.Page.TopMargin - section.Page.BottomMargin).ToLayoutUnits();
                return new Size<int>(width, height);
            }
            return size;
        }

        /// <summary>
        /// Returns a delegate that creates the real layout on its first call. That layout is stored
        /// in memo only when the context is not collated, so collated rendering builds a new layout
        /// on every call. Each result is re-wrapped through two levels of
        /// LayoutCombinators.Convert.
        /// </summary>
        public static ILayoutGroup<ILayoutGroup<ILayoutItem>> FixedPageLayout(this LayoutContext2 context, IFixedPage fixedPage) {
            var memo = default(ILayoutGroup<ILayoutGroup<ILayoutItem>>);
            return height => {
                var layout = memo ?? CreateLayout(context, fixedPage);
                if (memo == null && !context.IsCollated)
                    memo = layout;
                return LayoutCombinators.Convert<ILayoutGroup<ILayoutItem>, ILayoutGroup<ILayoutItem>>(
                    layout(height), inner => LayoutCombinators.Convert<ILayoutItem, ILayoutItem>(inner, result => result.Body));
            };
        }

        /// <summary>
        /// Content groups whose pages give EmptyLayout are dropped by a reference comparison. If
        /// the filtered list comes back null, one blank page built from the fixed page itself is
        /// used. Every fragment after the first gets a page break at its start, so each group
        /// begins on a new page.
        /// </summary>
        static ILayoutGroup<ILayoutGroup<ILayoutItem>> CreateLayout(LayoutContext2 context, IFixedPage fixedPage) {
            var size = GetSize(context, fixedPage);
            var items = fixedPage.Contents.Select((c, i) => context.MakeFragment(fixedPage, i, c.Pages.ToLazyList(), size))
                                 .Where(x => x != EmptyLayout).ToLazyList() ??
                        CreateFixedPage(context, fixedPage);
            return LayoutExtensions3.VerticalStack(
                LazyListExtensions.Select(items, (x, i) => i == 0 ? x : LayoutExtensions3.PageBreak(x, BreakLocation.Start, EndSection.PageBreak)),
                fixedPage);
        }

        /// <summary>
        /// Hidden pages are removed before each page becomes a PageLayout. groupIndex is carried
        /// into every page's ContentRange.
        /// </summary>
        static ILayoutGroup<ILayoutGroup<ILayoutItem>> MakeFragment(
            this LayoutContext2 context, IFixedPage fixedPage, int groupIndex, LazyList<IPage> pages, Size<int> size) {
            return Pages(LazyListExtensions.Select(LazyListExtensions.Where(pages, page => !page.Hidden),
                                                   page => MakePage(context, page, fixedPage, groupIndex, size)));
        }

        /// <summary>
        /// A rendered page whose content width and height are both defined is laid out at that
        /// size, converted to twips. In any other case the given section size is used. A page that
        /// is not an IRenderedPage gets a ContentRange with a null page.
        /// </summary>
        static PageLayout MakePage(LayoutContext2 context, IPage page, IFixedPage fixedPage, int groupIndex, Size<int> size) {
            var renderedPage = page as IRenderedPage;
            var range = new ContentRange(fixedPage, groupIndex, renderedPage);
            var contentWidth = renderedPage != null ? LayoutExtensions4.GetContentWidth(renderedPage) : Length.Empty;
            var contentHeight = renderedPage != null ? LayoutExtensions4.GetContentHeight(renderedPage) : Length.Empty;
            var pageSize = contentWidth.IsUndefined || contentHeight.IsUndefined
                ? size
                : new Size<int>((int) contentWidth.ToTwips(), (int) contentHeight.ToTwips());
            return new PageLayout(context, (IReportItemContainer) page, pageSize, range);
        }

        /// <summary>
        /// Splits the head page by height over its item slots, then splits each row by width and
        /// composes the cells. If items are left over, Collect picks what follows from those
        /// leftovers. If every item completes, the continuation moves on to the next page. A null
        /// list ends the fragment with EmptyLayout.
        /// </summary>
        static ILayoutGroup<ILayoutGroup<ILayoutItem>> Pages(LazyList<PageLayout> pages) {
            if (pages == null)
                return EmptyLayout;
            var page = pages.Head;
            return MakeSplit<ILayoutGroup<ILayoutItem>, ILayoutGroup<ILayoutItem>>(
                page.Size.Height, page.Items.Select(item => ToSlot(item)),
                (height, rows) => MakeSplit<ILayoutItem, ILayoutItem>(
                    page.Size.Width, rows.Select(row => Transpose(row)),
                    (width, cells) => Compose(page, width, height, cells), null, null),
                rows => Collect(page, pages, rows),
                () => {
                    // Pages that count as overflow-only are skipped once the current page finishes
                    // with nothing left over. A null result makes MakeSplit report a plain
                    // Complete.
                    var rest = LazyListExtensions.SkipWhile(pages.Tail, it => it.IsOverflow);
                    return rest == null ? null : Pages(rest);
                });
        }

        /// <summary>
        /// If the next template has no region items but does have unclaimed placeholders, the
        /// leftovers are first merged into it, and the merged page replaces it. Otherwise the
        /// current page is rebuilt to hold only the leftovers and placed ahead of the remaining
        /// pages, so the same template is used again.
        /// </summary>
        static ILayoutGroup<ILayoutGroup<ILayoutItem>> Collect(
            PageLayout page, LazyList<PageLayout> pages, IEnumerable<LayoutSlot<ILayoutGroup<ILayoutGroup<ILayoutItem>>>> items) {
            // Materialized so that MergePlaceholders and BuildPage both see the same slots,
            // enumerated once.
            var array = items.ToArray();
            if (pages.Tail != null) {
                var next = pages.Tail.Head;
                if (!next.HasRegions && next.PlaceHolders.Count > 0 && (next = MergePlaceholders(page, next, array)) != null)
                    return Pages(LazyListExtensions.Cons(next, pages.Tail.Tail));
            }
            return Pages(LazyListExtensions.Cons(BuildPage(page, array), pages.Tail));
        }

        static PageLayout MergePlaceholders(
            PageLayout current, PageLayout next, IEnumerable<LayoutSlot<ILayoutGroup<ILayoutGroup<ILayoutItem>>>> items) {
            // Works on a copy because GetPlaces removes every placeholder it claims. This leaves
            // next.PlaceHolders untouched when the merge is abandoned.
            var placeholders = new Dictionary<string, PlacedItem>(next.PlaceHolders);
            // Only slots that still carry a placeholder name take part. MakeSplit keeps that name
            // only for items that did not complete, and leftovers without a name are not carried
            // into the merged page.
            var moved = (from item in items
                         where !string.IsNullOrEmpty(item.PlaceHolder)
                         let ph = FindPlaceholder(placeholders, item.PlaceHolder)
                         let places = ph != null ? PageLayout.GetPlaces(ph, placeholders) : null
                         select new {
                             Item = current.GetItem(item.Id),
                             PlaceHolder = ph,
                             Places = places,
                             Layout = item.Body,
                             Filler = item.Filler
                         }).ToArray();
            // The merge is all or nothing. If no slot can move, or any name is missing on the next
            // page, null is returned and Collect rebuilds the current page instead.
            if (moved.Length == 0 || moved.Any(it => it.PlaceHolder == null))
                return null;
            // The next page keeps all of its own items. Each moved item adds a region placed at
            // its target placeholder, plus one item for each further place in that placeholder's
            // chain, and all of them reuse the moved item's IsLastPlace array.
            var list = new List<PlacedItem>(next.Items);
            foreach (var it in moved)
                list.AddRange(PageLayout.CreatePageItems(it.PlaceHolder, it.Layout, it.Filler, it.Places, it.Item.IsLastPlace));
            return new PageLayout(next, list);
        }

        /// <summary>
        /// Rebuilds the page from its non-placeholder items. Each one takes the leftover body
        /// stored under its LastPlaceId, which is its last place, or its own id when it has no
        /// places. Items with no leftover slot are dropped. Example: a region chained to places A
        /// and B continues from B's slot, because only the last place splits onward.
        /// </summary>
        static PageLayout BuildPage(PageLayout page, IEnumerable<LayoutSlot<ILayoutGroup<ILayoutGroup<ILayoutItem>>>> items) {
            var map = items.ToDictionary(it => it.Id, it => it.Body);
            var list = from item in page.Items
                       where !item.IsPlaceHolder
                       let layout = Lookup(map, item.LastPlaceId)
                       where layout != null
                       from it in PageLayout.CreatePageItems(item, layout, item.Filler, item.PlaceHolders, item.IsLastPlace)
                       select it;
            return new PageLayout(page, list);
        }

        /// <summary>
        /// Returns default(T1), null for reference types, when the key is absent.
        /// </summary>
        static T1 Lookup<T0, T1>(IDictionary<T0, T1> dictionary, T0 key) {
            return dictionary.TryGetValue(key, out var value) ? value : default(T1);
        }

        static T0 FindPlaceholder<T0>(IDictionary<string, T0> placeholders, string name) {
            if (string.IsNullOrEmpty(name))
                return default(T0);
            return placeholders.TryGetValue(name, out var value) ? value : default(T0);
        }

        /// <summary>
        /// Removes PlaceholderItem cells that have no Item. Without a hierarchy the cells are
        /// placed flat at (Position, Position2), which after Transpose means (left, top). With a
        /// hierarchy the cells are keyed by id, so ids must be distinct or ToDictionary throws, and
        /// they are nested under their containers by PlaceNode.
        /// </summary>
        static ILayoutItem Compose(PageLayout page, int width, int height, IEnumerable<LayoutSlot<ILayoutItem>> cells) {
            if (page.Hierarchy == null)
                return new PositionedGroup(page.Content, width, height, StretchAll,
                                           cells.Where(it => !(it.Body is PlaceholderItem) || it.Body.Item != null)
                                                .Select(it => new PositionedItem(it.Position, it.Position2, it.Body)));
            var map = cells.Where(it => !(it.Body is PlaceholderItem) || it.Body.Item != null).ToDictionary(it => it.Id);
            return new PositionedGroup(page.Content, width, height, StretchAll,
                                       from node in page.Hierarchy
                                       let it = PlaceNode(node, map)
                                       where it.Content != null
                                       select it);
        }

        /// <summary>
        /// A node with no cell returns an item with null content, which the callers filter out. A
        /// node with kids wraps its body in a group sized Size by Size2, that is width by height
        /// after Transpose, holding its kids placed recursively.
        /// </summary>
        static PositionedItem PlaceNode(HierarchyNode node, IDictionary<int, LayoutSlot<ILayoutItem>> items) {
            if (!items.TryGetValue(node.Id, out var slot))
                return new PositionedItem(0, 0, (ILayoutItem) null);
            var body = slot.Body;
            if (node.Kids.Count > 0)
                body = new PositionedGroup(slot.Body.Item, slot.Size, slot.Size2, StretchAll,
                                           from kid in node.Kids
                                           let it = PlaceNode(kid, items)
                                           where it.Content != null
                                           select it);
            return new PositionedItem(slot.Position, slot.Position2, body);
        }

        /// <summary>
        /// Fallback used when no content group produced a fragment: a single fragment holding one
        /// page built from the fixed page.
        /// </summary>
        static LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> CreateFixedPage(LayoutContext2 context, IFixedPage fixedPage) {
            return new List<ILayoutGroup<ILayoutGroup<ILayoutItem>>> {
                Pages(new List<PageLayout> {CreatePage(context, fixedPage)}.ToLazyList())
            }.ToLazyList();
        }

        /// <summary>
        /// A zero width or height on the fixed page falls back to the report's page width or
        /// height. The new blank RenderedPage is laid out at the GetSize result with group index 0.
        /// </summary>
        static PageLayout CreatePage(LayoutContext2 context, IFixedPage fixedPage) {
            var page = fixedPage as GrapeCity.ActiveReports.Rendering.Components.FixedPage;
            var res = new GrapeCity.ActiveReports.PageReportModel.Page {
                Height = fixedPage.Height.ToLayoutUnits() == 0 ? page.RenderingContext.Report.PageHeight : fixedPage.Height,
                Width = fixedPage.Width.ToLayoutUnits() == 0 ? page.RenderingContext.Report.PageWidth : fixedPage.Width
            };
            var renderedPage = new RenderedPage(page.RenderingContext, res, page.DataScope);
            return new PageLayout(context, (IReportItemContainer) renderedPage, GetSize(context, fixedPage), new ContentRange(fixedPage, 0, renderedPage));
        }

        /// <summary>
        /// Vertical axis first. Top and Height become Position and Size for the height split, Left
        /// and Width go to the second axis, and OverflowName becomes the slot's placeholder name.
        /// </summary>
        static LayoutSlot<ILayoutGroup<ILayoutGroup<ILayoutItem>>> ToSlot(PlacedItem item) {
            return CreateSlot(item.Layout, item.Filler, item.Bounds.Top, item.Bounds.Height,
                              item.Bounds.Left, item.Bounds.Width, item.OverflowName, item.Id, item.IsRepeatable);
        }

        /// <summary>
        /// Swaps the two axes so that the width split in Pages measures Left and Width.
        /// </summary>
        static LayoutSlot<ILayoutGroup<ILayoutItem>> Transpose(LayoutSlot<ILayoutGroup<ILayoutItem>> slot) {
            return CreateSlot(slot.Body, slot.Filler, slot.Position2, slot.Size2, slot.Position, slot.Size,
                              slot.PlaceHolder, slot.Id, slot.IsRepeatable);
        }

        static LayoutSlot<T0> CreateSlot<T0>(T0 body, T0 filler, int position, int size, int position2, int size2, string placeholder, int id, bool repeatable) {
            return new LayoutSlot<T0>(body, filler, position, size, position2, size2, placeholder, id, repeatable);
        }

        /// <summary>
        /// Copies geometry, id, placeholder name and repeatability onto a new body. The filler
        /// defaults to null unless one is passed.
        /// </summary>
        static LayoutSlot<T1> Map<T0, T1>(this LayoutSlot<T0> section, T1 body, T1 filler = default(T1)) {
            return new LayoutSlot<T1>(body, filler, section.Position, section.Size, section.Position2, section.Size2, section.PlaceHolder, section.Id, section.IsRepeatable);
        }

        /// <summary>
        /// Splits items along one axis of length canvasSize within the space offered by canvas.
        /// Each non-zero item is laid out at its own Size, not at the space left over. Items that
        /// start at or past the canvas edge, or that fail, add nothing to either fragment. Finished
        /// parts go through makeResult. Continuations go to makeTail, or to a recursive split when
        /// makeTail is null. The reported size is min(canvas, canvasSize): an offer of 5000 on a
        /// 7200 canvas reports 5000.
        /// </summary>
        static ILayoutGroup<T1> MakeSplit<T0, T1>(
            int canvasSize, IEnumerable<LayoutSlot<ILayoutGroup<T0>>> items,
            Func<int, IEnumerable<LayoutSlot<T0>>, T1> makeResult,
            Func<IEnumerable<LayoutSlot<ILayoutGroup<T0>>>, ILayoutGroup<T1>> makeTail,
            Func<ILayoutGroup<T1>> makeContinuation) {
            return canvas => {
                if (canvas <= 0)
                    return SectionResults.Fail<T1>();
                var fragment1 = new List<LayoutSlot<T0>>();
                var fragment2 = new List<LayoutSlot<ILayoutGroup<T0>>>();
                var too = false;
                var tail = new HashSet<string>();
                // The combiner is created for each call, so end-section markers from earlier calls
                // do not carry over.
                var combine = LayoutCombinators.MakeEndSectionCombiner();
                var endSection = EndSection.None;
                foreach (var item in items.Where(it => !LayoutCombinators.IsZero(it.Body))) {
                    var result = canvas - item.Position <= 0 ? SectionResults.Fail<T0>() : item.Body(item.Size);
                    if (result.IsFailed)
                        continue;
                    endSection = combine(result.EndSection);
                    // A page-break result adds nothing to this piece, but its tail still continues
                    // below.
                    if (!result.IsPageBreak)
                        fragment1.Add(item.Map(result.Body));
                    // Preference order: the remaining content, then the filler, then the whole
                    // body again for repeatable items. Data regions and banded lists are not
                    // repeatable, so they do not come back once done.
                    var next = result.Tail ?? item.Filler ?? (item.IsRepeatable ? item.Body : null);
                    if (next != null)
                        fragment2.Add(item.Map(next, item.Filler));
                    // Only incomplete items force a split and record their placeholder names.
                    if (!result.IsCompleted) {
                        too = true;
                        if (!string.IsNullOrEmpty(item.PlaceHolder))
                            tail.Add(item.PlaceHolder);
                    }
                }

                var combined = Math.Min(canvas, canvasSize);
                var body2 = makeResult(combined, fragment1);
                // When every item completed, makeContinuation, if given, supplies what follows. A
                // null continuation makes this the final piece.
                if (!too) {
                    if (makeContinuation == null)
                        return SectionResults.Complete(combined, body2, endSection);
                    var content = makeContinuation();
                    return content == null
                        ? SectionResults.Complete(combined, body2, endSection)
                        : SectionResults.Split(combined, body2, content, endSection);
                }
                // Placeholder names that are not in the incomplete set are cleared. This limits
                // which slots MergePlaceholders can move.
                var others = fragment2.Select(it => new {it, placeholder = tail.Contains(it.PlaceHolder) ? it.PlaceHolder : null})
                                      .Select(a => CreateSlot(a.it.Body, a.it.Filler, a.it.Position, a.it.Size, a.it.Position2, a.it.Size2,
                                                              a.placeholder, a.it.Id, a.it.IsRepeatable))
                                      .ToArray();
                // makeTail is used first. The recursive split passes null for it, so leftovers
                // keep being split on the same canvas size.
                var layout = makeTail?.Invoke(others) ?? MakeSplit(canvasSize, others, makeResult, null, makeContinuation);
                return SectionResults.Split(combined, body2, layout, endSection);
            };
        }

        static readonly ILayoutGroup<ILayoutGroup<ILayoutItem>> ZeroLayout = LayoutCombinators.Zero<ILayoutGroup<ILayoutItem>>();
        /// <summary>
        /// CreateLayout compares fragments with this layout by reference to drop empty ones. Concat
        /// also returns its output once a region's content is used up.
        /// </summary>
        static readonly ILayoutGroup<ILayoutGroup<ILayoutItem>> EmptyLayout =
            LayoutCombinators.Empty<ILayoutGroup<ILayoutItem>>(LayoutCombinators.Empty<ILayoutItem>(PlaceholderItem.Instance));

        /// <summary>
        /// Holds one item id with the ids of the items nested in it, in report order.
        /// </summary>
        class HierarchyNode {
            public readonly int Id;
            public readonly IList<HierarchyNode> Kids;

            public HierarchyNode(int id, IList<HierarchyNode> kids) {
                Id = id;
                Kids = kids;
            }
        }

        /// <summary>
        /// Template for one page: its size, its items as slots with layouts, its container
        /// hierarchy and its unclaimed placeholders. Copies made by the second constructor keep
        /// size, content and hierarchy. Their placeholder dictionary starts empty and
        /// pagesNeedContent stays false, so they never count as overflow pages.
        /// </summary>
        sealed class PageLayout {
            public readonly Size<int> Size;
            public readonly IContentRange Content;
            public readonly IList<PlacedItem> Items;
            public readonly IList<HierarchyNode> Hierarchy;
            public readonly IDictionary<string, PlacedItem> PlaceHolders = new Dictionary<string, PlacedItem>();
            readonly bool pagesNeedContent;

            public PageLayout(LayoutContext2 context, IReportItemContainer allItems, Size<int> size, IContentRange content) {
                Size = size;
                Content = content;
                var items = new List<PlacedItem>();
                // Map must run before Mix. Map fills PlaceHolders, and Mix then removes every
                // placeholder that some item's overflow chain claims, leaving only the unclaimed
                // ones.
                Hierarchy = Map(allItems.ReportItems, items, PlaceHolders);
                Items = Mix(context, items, PlaceHolders);
                pagesNeedContent = allItems is IPage && ((IPage) allItems).ThrowIfPlaceHoldersEmpty;
            }

            public PageLayout(PageLayout other, IEnumerable<PlacedItem> items) {
                Size = other.Size;
                Content = other.Content;
                Items = items.ToArray();
                Hierarchy = other.Hierarchy;
            }

            /// <summary>
            /// True when unclaimed placeholders remain and either the page demands placeholder
            /// content or it has no items of its own.
            /// </summary>
            public bool IsOverflow => PlaceHolders.Count > 0 && (pagesNeedContent || Items.Count == 0);

            public bool HasRegions => Items.Any(item => item.IsRegion);

            /// <summary>
            /// Walks items depth first. Each new item's id is the count already registered in both
            /// collections, so ids are unique and increasing. Placeholders are stored by name, and
            /// a repeated name is skipped before it takes an id. All other items go into dict,
            /// nested ones included. At the top level it returns null when no item is a container.
            /// Example: textbox, placeholder, container, then its child get ids 0, 1, 2, 3.
            /// </summary>
            static IList<HierarchyNode> Map(IEnumerable<IReportItem> reportItems, IList<PlacedItem> dict, IDictionary<string, PlacedItem> overflows, int depth = 0, PlacedItem owner = null) {
                var kids = (IList<HierarchyNode>) new List<HierarchyNode>();
                if (reportItems == null)
                    return kids;
                var hasContainers = false;
                foreach (var reportItem in reportItems) {
                    var placeHolder = reportItem as IOverflowPlaceHolder;
                    if (placeHolder != null && overflows.ContainsKey(placeHolder.Name))
                        continue;
                    var item = PlacedItem.Create(reportItem, owner, dict.Count + overflows.Count);
                    if (placeHolder != null)
                        overflows.Add(placeHolder.Name, item);
                    else
                        dict.Add(item);
                    var container = item.ReportItem as IReportItemContainer;
                    var list = container == null
                        ? System.Array.Empty<HierarchyNode>()
                        : Map(container.ReportItems, dict, overflows, depth + 1, item);
                    kids.Add(new HierarchyNode(item.Id, list));
                    hasContainers |= container != null;
                }
                return hasContainers || depth != 0 ? kids : null;
            }

            /// <summary>
            /// For each item, collects its overflow chain and builds a layout at its bounds size. A
            /// filler layout is added only for tables whose blank rows fill a group. The item is
            /// then expanded into a region plus its place items.
            /// </summary>
            static IList<PlacedItem> Mix(LayoutContext2 context, IList<PlacedItem> items, IDictionary<string, PlacedItem> references) {
                var list = new List<PlacedItem>();
                foreach (var item in items) {
                    var places = GetPlaces(item, references);
                    var content = PlacedItem.BuildLayout(context, item.ReportItem, item.Bounds.Size, item.IsLastPlace);
                    var table = item.ReportItem as IRenderedTable;
                    var filler = table != null && table.RepeatBlankRows == RepeatBlankRows.FillGroup
                        ? PlacedItem.BuildFillerLayout(context, table, item.Bounds.Size, item.IsLastPlace)
                        : null;
                    list.AddRange(CreatePageItems(item, content, filler, places, item.IsLastPlace));
                }
                return list;
            }

            /// <summary>
            /// Yields the region first, then one item per place sharing the region's Layout and
            /// Filler. Because the Concat closure keeps state, the order in which MakeSplit visits
            /// them matters: each call consumes the next portion of the content.
            /// </summary>
            public static IEnumerable<PlacedItem> CreatePageItems(
                PlacedItem item, ILayoutGroup<ILayoutGroup<ILayoutItem>> content, ILayoutGroup<ILayoutGroup<ILayoutItem>> filler, LazyList<PlacedItem> places, bool[] isLastPlace) {
                var region = new PlacedItem(item, content, filler, places, isLastPlace, false);
                yield return region;
                for (var places2 = places; places2 != null; places2 = places2.Tail)
                    yield return new PlacedItem(places2.Head, region.Layout, region.Filler, null, isLastPlace, true);
            }

            /// <summary>
            /// Follows OverflowName links through references, removing each matched entry. A
            /// placeholder therefore joins at most one chain, and a loop stops at a name already
            /// removed. Cons builds the list backwards, hence the Reverse: if X overflows to A and
            /// A to B, the result is [A, B].
            /// </summary>
            public static LazyList<PlacedItem> GetPlaces(PlacedItem item, IDictionary<string, PlacedItem> references) {
                LazyList<PlacedItem> list = null;
                PlacedItem next;
                for (; !string.IsNullOrEmpty(item.OverflowName); item = next) {
                    if (!references.TryGetValue(item.OverflowName, out next)) break;
                    list = LazyListExtensions.Cons(next, list);
                    references.Remove(item.OverflowName);
                }
                return LazyListExtensions.Reverse(list);
            }

            /// <summary>
            /// Returns null when no item has the given id.
            /// </summary>
            public PlacedItem GetItem(int id) => Items.FirstOrDefault(it => it.Id == id);
        }

        sealed class PlacedItem {
            public readonly IReportItem ReportItem;
            public readonly int Id;
            public readonly Rect<int> Bounds;
            public readonly string OverflowName;
            public readonly ILayoutGroup<ILayoutGroup<ILayoutItem>> Layout;
            public readonly ILayoutGroup<ILayoutGroup<ILayoutItem>> Filler;
            public readonly LazyList<PlacedItem> PlaceHolders;
            public readonly bool IsRepeatable;
            public bool IsRegion { get; private set; }
            public bool IsPlaceHolder { get; private set; }
            /// <summary>
            /// A single-element array shared by a region, its places and their layouts. Concat
            /// writes it, and the layouts from BuildLayout read it through the FPL context, so it
            /// must stay the same instance.
            /// </summary>
            public bool[] IsLastPlace { get; private set; }
            public int LastPlaceId {
                get {
                    var place = LazyListExtensions.Last(PlaceHolders);
                    return place == null ? Id : place.Head.Id;
                }
            }

            /// <summary>
            /// Children of a ReportPartItemWrapper take the wrapper's size at origin and its
            /// overflow name instead of their own.
            /// </summary>
            public static PlacedItem Create(IReportItem item, PlacedItem owner, int id) {
                return owner?.ReportItem is ReportPartItemWrapper ? CheckLister(item, owner, id) : new PlacedItem(item, id);
            }

            static PlacedItem CheckLister(IReportItem item, PlacedItem owner, int id) {
                var wrapper = owner.ReportItem as ReportPartItemWrapper;
                if (wrapper == null)
                    throw new ArgumentOutOfRangeException("parent");
                var bounds = new Rect<int>(0, 0, owner.Bounds.Width, owner.Bounds.Height);
                return new PlacedItem(item, id, bounds, wrapper.OverflowName);
            }

            private PlacedItem(IReportItem item, int id, Rect<int> bounds, string prev) {
                Id = id;
                Bounds = bounds;
                var overflow = item.AsOverflowItem();
                OverflowName = prev;
                IsPlaceHolder = item is IOverflowPlaceHolder;
                IsRegion = !IsPlaceHolder && overflow != null;
                IsLastPlace = new[] {true};
                ReportItem = IsPlaceHolder ? null : item;
                // A placeholder keeps no ReportItem, so it counts as repeatable.
                IsRepeatable = !(ReportItem is IDataRegion || ReportItem is IBandedList);
            }

            public PlacedItem(IReportItem item, int id) {
                Id = id;
                Bounds = CopyBounds(item);
                var overflow = item.AsOverflowItem();
                OverflowName = overflow?.OverflowName;
                IsPlaceHolder = item is IOverflowPlaceHolder;
                IsRegion = !IsPlaceHolder && overflow != null;
                IsLastPlace = new []{true};
                ReportItem = IsPlaceHolder ? null : item;
                IsRepeatable = !(ReportItem is IDataRegion || ReportItem is IBandedList);
            }

            /// <summary>
            /// When places is given, the copy becomes a region, even if item was a placeholder as
            /// in MergePlaceholders. Its layout is then wrapped by Concat over the item followed by
            /// its places.
            /// </summary>
            public PlacedItem(PlacedItem item, ILayoutGroup<ILayoutGroup<ILayoutItem>> layout, ILayoutGroup<ILayoutGroup<ILayoutItem>> filler, LazyList<PlacedItem> places, bool[] last, bool isPlaceHolder) {
                Id = item.Id;
                Bounds = item.Bounds;
                OverflowName = item.OverflowName;
                IsRegion = item.IsRegion;
                IsPlaceHolder = isPlaceHolder;
                PlaceHolders = places;
                IsLastPlace = last;
                IsRepeatable = item.IsRepeatable;
                if (places != null) {
                    IsRegion = true;
                    IsPlaceHolder = false;
                    layout = Concat(layout, EmptyLayout, LazyListExtensions.Cons(item, places), last);
                }
                Layout = layout;
                Filler = filler;
            }

            /// <summary>
            /// A wrapper that does not fit content and holds a non-fixed-size item takes the
            /// wrapper's location with the inner item's size. Fixed-size items grow to at least
            /// their fixed length: bounds 1000 wide with a fixed width converting to 1440 become
            /// 1440 wide, and an undefined fixed length keeps the bound.
            /// </summary>
            static Rect<int> CopyBounds(IReportItem item) {
                var rect = item.GetBounds();
                if (item is ReportPartItemWrapper container
                    && !container.FitContent
                    && !(container.ReportItem is IFixedSizeItem))
                    return new Rect<int>(container.Location(), container.ReportItem.Size());
                if (item is IFixedSizeItem fixedSize) {
                    var width = fixedSize.FixedWidth;
                    var height = fixedSize.FixedHeight;
                    return rect.Resize(width.IsUndefined ? rect.Width : Math.Max(rect.Width, width.ToLayoutUnits()),
                                       height.IsUndefined ? rect.Height : Math.Max(rect.Height, height.ToLayoutUnits()));
                }
                return rect;
            }

            /// <summary>
            /// Containers get a fixed-size empty group, and their children are laid out as separate
            /// slots nested later by Compose. Other items read isLastPlace[0] at layout time. Items
            /// with no overflow come back complete or failed, never split.
            /// </summary>
            public static ILayoutGroup<ILayoutGroup<ILayoutItem>> BuildLayout(LayoutContext2 context, IReportItem item, Size<int> size, bool[] isLastPlace) {
                if (item is IOverflowPlaceHolder)
                    return ZeroLayout;
                if (item is IReportItemContainer)
                    return LayoutExtensions3.Fixed<ILayoutItem>(size.Width, size.Height,
                        (x, y) => new PositionedGroup(item, x, y, Arrangement2.All, Enumerable.Empty<PositionedItem>()));
                var layout = ItemLayouts.ComposeLayout(context.EnterFplContext(x => isLastPlace[0], size, false),
                                                       item, size.Width, size.Height, default(Size<int>));
                return item.AsOverflowItem() == null ? SkipPageBreaks(layout) : layout;
            }

            public static ILayoutGroup<ILayoutGroup<ILayoutItem>> BuildFillerLayout(LayoutContext2 context, IRenderedTable item, Size<int> size, bool[] isLastPlace) {
                return ItemLayouts.ComposeLayout(context.EnterFplContext(x => isLastPlace[0], size, true),
                                                 item, size.Width, size.Height, default(Size<int>));
            }

            /// <summary>
            /// Calls each page-break tail with the same height. The first other result is reported
            /// complete with no end section and its tail is dropped, unless it failed.
            /// </summary>
            static ILayoutGroup<T0> SkipPageBreaks<T0>(ILayoutGroup<T0> layout) {
                return height => {
                    var result = layout(height);
                    while (result.IsPageBreak)
                        result = result.Tail(height);
                    return result.IsFailed ? result : SectionResults.Complete(result.Size, result.Body, EndSection.None);
                };
            }

            /// <summary>
            /// Shares one layout across a region and its places through captured state: current is
            /// the place being filled and tail is the content still left. Every call sets
            /// isLastPlace[0] first. A place other than the last reports Complete even if content
            /// remains, passing the rest to the next place. The last place reports Split, and
            /// current wraps back to the first place. Example with [region, A, B]: the region and A
            /// complete, B splits, and the next call fills the region again.
            /// </summary>
            static ILayoutGroup<T0> Concat<T0, T1>(ILayoutGroup<T0> content, ILayoutGroup<T0> empty, LazyList<T1> places, bool[] isLastPlace) {
                if (content == null)
                    throw new ArgumentNullException(nameof(content));
                if (empty == null)
                    throw new ArgumentNullException(nameof(empty));
                if (places == null)
                    throw new ArgumentNullException(nameof(places));
                if (isLastPlace == null)
                    throw new ArgumentNullException(nameof(isLastPlace));
                var current = places;
                var tail = content;
                return height => {
                    if (tail == null)
                        return empty(height);
                    isLastPlace[0] = current.Tail == null;
                    var result = tail(height);
                    if (result.IsCompleted) {
                        tail = null;
                        return result;
                    }
                    current = current.Tail ?? places;
                    if (result.Tail != null)
                        tail = result.Tail;
                    if (result.IsFailed)
                        result = empty(height);
                    return !isLastPlace[0]
                        ? SectionResults.Complete(result.Size, result.Body, EndSection.None)
                        : SectionResults.Split(result.Size, result.Body, tail, EndSection.None);
                };
            }
        }

        /// <summary>
        /// Position and Size lie on the axis being split, Position2 and Size2 on the other;
        /// Transpose swaps them.
        /// </summary>
        struct LayoutSlot<T> {
            public readonly int Id;
            public readonly T Body;
            public readonly T Filler;
            public readonly int Position;
            public readonly int Size;
            public readonly int Position2;
            public readonly int Size2;
            public readonly string PlaceHolder;
            public readonly bool IsRepeatable;
            public LayoutSlot(T body, T filler, int position, int size, int position2, int size2, string placeholder, int id, bool repeatable) {
                Id = id;
                Body = body;
                Filler = filler;
                Position = position;
                Size = size;
                Position2 = position2;
                Size2 = size2;
                PlaceHolder = placeholder;
                IsRepeatable = repeatable;
            }
        }

        /// <summary>
        /// Records the owner item, the content group index and the rendered page that a page layout
        /// came from.
        /// </summary>
        public sealed class ContentRange : IFixedPageRange, IFixedPageLayoutRange, IContentRange {
            public ContentRange(IReportItem owner, int groupIndex, IRenderedPage page) {
                Owner = owner;
                GroupIndex = groupIndex;
                Page = page;
            }
            public IReportItem Owner { get; }
            public int GroupIndex { get; }
            public IRenderedPage Page { get; }
            public override string ToString() {
                return "@" + Owner.Name;
            }
        }
    }
}
