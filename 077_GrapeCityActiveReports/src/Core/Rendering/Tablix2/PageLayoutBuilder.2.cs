/*
 * Lays out the items of a fixed page as slots that each paginate on their own, and links overflow
 * placeholders into chains that share one layout. LayoutPage walks a report container and gives
 * every item and placeholder a sequential id. It keeps placeholders apart from ordinary items and
 * records a parent/child tree when containers exist. BuildItems then builds each item's layout,
 * follows its overflow name through the placeholder chain, and expands it into a head PageItem
 * plus one PageItem per place, all pulling from the head's stateful layout. LayoutSlots runs a set
 * of slots against one extent and collects what each slot leaves over, so a caller can apply it
 * once per axis.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.ActiveReports.Extensibility.Layout;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Layout;
    using GrapeCity.ActiveReports.PageReportModel;

    internal static partial class PageLayoutBuilder
    {
        /// <summary>
        /// One item placed on the axis being laid out. Position and Size lie on that axis and
        /// Position2 and Size2 on the cross axis. Filler is the blank-row layout that continues a
        /// slot, and PlaceHolder is the overflow name that can receive its leftovers.
        /// </summary>
        private struct LayoutSlot<T0>
        {
            public readonly int Id;

            public readonly T0 Body;

            public readonly T0 Filler;

            public readonly int Position;

            public readonly int Size;

            public readonly int Position2;

            public readonly int Size2;

            public readonly string PlaceHolder;

            public readonly bool IsRepeatable;

            public LayoutSlot(T0 body, T0 filler, int position, int size, int position2, int size2, string placeholder, int id, bool isRepeatable)
            {
                Id = id;
                Body = body;
                Filler = filler;
                Position = position;
                Size = size;
                Position2 = position2;
                Size2 = size2;
                PlaceHolder = placeholder;
                IsRepeatable = isRepeatable;
            }
        }

        /// <summary>
        /// Node of the container tree kept by LayoutPage. It stores only the PageItem id, and
        /// ToAbsolute walks the tree to nest the positioned cells.
        /// </summary>
        private class LayoutNode
        {
            public readonly int Id;

            public readonly IList<LayoutNode> Kids;

            public LayoutNode(int id, IList<LayoutNode> kids)
            {
                Id = id;
                Kids = kids;
            }
        }

        private static LayoutSlot<T0> MakeSlot<T0>(T0 body, T0 filler, int position, int size, int position2, int size2, string placeholder, int id, bool isRepeatable) =>
            new LayoutSlot<T0>(body, filler, position, size, position2, size2, placeholder, id, isRepeatable);

        /// <summary>
        /// Returns a layout for available extent c. It asks every non-zero slot for its own Size,
        /// passes the produced bodies to makeResult, and gathers each slot's leftover into a
        /// continuation. makeTail decides how leftovers go on (Stack turns them into the next
        /// page). Without makeTail, the same slot machinery recurses over the leftovers.
        /// makeContinuation supplies what follows once every slot has completed.
        /// </summary>
        private static IItemList<T1> LayoutSlots<T0, T1>(
            int canvasSize,
            IEnumerable<LayoutSlot<IItemList<T0>>> items,
            Func<int, IEnumerable<LayoutSlot<T0>>, T1> makeResult,
            Func<IEnumerable<LayoutSlot<IItemList<T0>>>, IItemList<T1>> makeTail,
            Func<IItemList<T1>> makeContinuation) =>
            c =>
            {
                if (c <= 0)
                    return LayoutResults.Fail<T1>();
                var markup = new List<LayoutSlot<T0>>();
                var cont = new List<LayoutSlot<IItemList<T0>>>();
                var incomplete = false;
                var tailPlaceHolders = new HashSet<string>();
                var combineEndSection = LayoutCombinators.MakeEndSectionCombiner();
                var endSection = EndSection.None;
                // Zero layouts, which BuildLayout gives to placeholders, take no part in layout at
                // all.
                foreach (var it in items.Where(a => !LayoutCombinators.IsZero<T0>(a.Body)))
                {
                    // A slot starting at or past c fails. For example, with c = 500 a slot at
                    // Position 500 fails, while one at 499 is asked for its full Size even if it
                    // reaches past c. A failed slot is dropped and adds neither markup nor
                    // continuation.
                    var c2 = c - it.Position <= 0 ? LayoutResults.Fail<T0>() : it.Body(it.Size);
                    if (c2.IsFailed)
                        continue;
                    endSection = combineEndSection(c2.EndSection);
                    // A page-break result adds nothing to this extent but still yields its tail
                    // below.
                    if (!c2.IsPageBreak)
                        markup.Add(Clone(it, c2.Body));
                    // The leftover is the result's tail first. A finished slot with a filler keeps
                    // producing blank rows, and a repeatable slot without filler repeats its whole
                    // body on the next extent.
                    var tail = c2.Tail ?? it.Filler ?? (it.IsRepeatable ? it.Body : null);
                    if (tail != null)
                        cont.Add(Clone(it, tail, it.Filler));
                    // Only incomplete slots keep their placeholder name, so only real leftovers
                    // can flow into the next page's placeholders.
                    if (!c2.IsCompleted)
                    {
                        incomplete = true;
                        if (!string.IsNullOrEmpty(it.PlaceHolder))
                            tailPlaceHolders.Add(it.PlaceHolder);
                    }
                }
                // The reported size never exceeds the canvas, even when c is larger.
                var h = Math.Min(c, canvasSize);
                var heightMarkup = makeResult(h, markup);
                if (!incomplete)
                {
                    // With no continuation the result completes with the combined end section.
                    if (makeContinuation == null) return LayoutResults.Complete(h, heightMarkup, endSection);
                    // A null continuation means nothing follows, so the result completes instead
                    // of splitting.
                    var o = makeContinuation();
                    return o == null
                        ? LayoutResults.Complete(h, heightMarkup, endSection)
                        : LayoutResults.Split(h, heightMarkup, o, endSection);
                }
                // Placeholder names of slots that completed are cleared, so repeated bodies or
                // fillers never ask to flow into placeholders.
                var rest = (
                        from x in cont
                        select MakeSlot(x.Body, x.Filler, x.Position, x.Size, x.Position2, x.Size2,
                            tailPlaceHolders.Contains(x.PlaceHolder) ? x.PlaceHolder : null, x.Id, x.IsRepeatable)
                    ).ToArray();
                // Without makeTail, the leftovers become a new slot set on the same canvas, with
                // makeTail cleared for good.
                var nx = makeTail?.Invoke(rest) ?? LayoutSlots<T0, T1>(canvasSize, rest, makeResult, null, makeContinuation);
                return LayoutResults.Split(h, heightMarkup, nx, endSection);
            };

        /// <summary>
        /// Copies geometry, placeholder, id and repeat flag onto a new body. The filler is the
        /// type's default unless one is passed.
        /// </summary>
        private static LayoutSlot<T1> Clone<T0, T1>(LayoutSlot<T0> x, T1 body, T1 fill = default) =>
            new LayoutSlot<T1>(body, fill, x.Position, x.Size, x.Position2, x.Size2, x.PlaceHolder, x.Id, x.IsRepeatable);

        /// <summary>
        /// One page of the fixed layout: its size, content range, flattened items, optional
        /// container tree, and the overflow placeholders that no chain on the page has consumed.
        /// </summary>
        private class LayoutPage
        {
            public readonly Size<int> Size;

            public readonly IContentRange Content;

            public readonly IList<PageItem> Items;

            public readonly IList<LayoutNode> Hierarchy;

            private readonly bool throwIfPlaceHoldersEmpty;

            public readonly IDictionary<string, PageItem> PlaceHolders = new Dictionary<string, PageItem>();

            public LayoutPage(ILayoutContext context, IReportItemContainer page, Size<int> size, IContentRange content)
            {
                Size = size;
                Content = content;
                var items = new List<PageItem>();
                // BuildHierarchy fills items and PlaceHolders. BuildItems then removes each
                // placeholder it links into a chain, so PlaceHolders ends up holding only
                // placeholders that nothing on this page flows into.
                Hierarchy = BuildHierarchy(page.ReportItems, items, PlaceHolders);
                Items = BuildItems(context, items, PlaceHolders);
                throwIfPlaceHoldersEmpty = page is IPage p && p.ThrowIfPlaceHoldersEmpty;
            }

            /// <summary>
            /// Copy for a continuation page. It keeps the size, content and tree and takes new
            /// items, but its PlaceHolders starts empty and throwIfPlaceHoldersEmpty stays false,
            /// so the copy is never IsOverflow.
            /// </summary>
            public LayoutPage(LayoutPage proto, IEnumerable<PageItem> items)
            {
                Size = proto.Size;
                Content = proto.Content;
                Items = items.ToArray();
                Hierarchy = proto.Hierarchy;
            }

            /// <summary>
            /// A page with unconsumed placeholders only receives overflow. Stack skips it after a
            /// completed page when the page demands that or when it has no items of its own.
            /// </summary>
            public bool IsOverflow => PlaceHolders.Count > 0 && (throwIfPlaceHoldersEmpty || Items.Count == 0);

            public bool HasRegions => Items.Any(a => a.IsRegion);

            /// <summary>
            /// Depth-first walk that assigns ids as items.Count + placeholders.Count, so ids run
            /// sequentially across both collections; two items and one placeholder already seen
            /// give the next item id 3. A placeholder whose name is already registered is skipped.
            /// </summary>
            private static IList<LayoutNode> BuildHierarchy(
                IEnumerable<IReportItem> reportItems,
                IList<PageItem> items,
                IDictionary<string, PageItem> placeholders,
                int depth = 0,
                PageItem parent = null)
            {
                IList<LayoutNode> nodes = new List<LayoutNode>();
                if (reportItems == null)
                    return nodes;
                var hasContainers = false;
                foreach (var reportItem in reportItems)
                {
                    var placeholder = reportItem as IOverflowPlaceHolder;
                    if (placeholder != null && placeholders.ContainsKey(placeholder.Name))
                        continue;
                    var item = PageItem.Create(reportItem, parent, items.Count + placeholders.Count);
                    if (placeholder != null)
                        placeholders.Add(placeholder.Name, item);
                    else
                        items.Add(item);
                    var container = item.ReportItem as IReportItemContainer;
                    var kids = container == null
                        ? (IList<LayoutNode>) Array.Empty<LayoutNode>()
                        : BuildHierarchy(container.ReportItems, items, placeholders, depth + 1, item);
                    nodes.Add(new LayoutNode(item.Id, kids));
                    hasContainers |= container != null;
                }
                // The top level returns null when no item is a container, which ToAbsolute treats
                // as a flat page. Nested levels always return their list, even an empty one.
                return hasContainers || depth != 0 ? nodes : null;
            }

            /// <summary>
            /// Runs in item order, and each GetPlaces call removes the placeholders it claims from
            /// the shared dictionary. An item with RepeatBlankRows.FillGroup also gets a filler
            /// layout.
            /// </summary>
            private static IList<PageItem> BuildItems(ILayoutContext context, IList<PageItem> items, IDictionary<string, PageItem> placeholders)
            {
                var result = new List<PageItem>();
                foreach (var item in items)
                {
                    var places = GetPlaces(item, placeholders);
                    var layout = PageItem.BuildLayout(context, item.ReportItem, item.Bounds.Size, item.IsLastPlace);
                    var repeatable = item.ReportItem as RepeatableItem;
                    var filler = repeatable != null && repeatable.RepeatBlankRows == RepeatBlankRows.FillGroup
                        ? PageItem.BuildFillerLayout(context, repeatable, item.Bounds.Size, item.IsLastPlace)
                        : null;
                    result.AddRange(CreatePageItems(item, layout, filler, places, item.IsLastPlace));
                }
                return result;
            }

            /// <summary>
            /// Yields the head item, then one PageItem per place that reuses the head's Layout and
            /// Filler instances. When places exist, the head's layout is wrapped by
            /// ConcatPlaceHolders, so the head and its places consume one stateful layout in turn.
            /// </summary>
            public static IEnumerable<PageItem> CreatePageItems(PageItem proto, IItemList<IItemList<ILayoutCell>> layout,
                IItemList<IItemList<ILayoutCell>> filler, LazyList<PageItem> places, bool[] isLastPlace)
            {
                var head = new PageItem(proto, layout, filler, places, isLastPlace, false);
                yield return head;
                for (var place = places; place != null; place = place.Tail)
                    yield return new PageItem(place.Head, head.Layout, head.Filler, null, isLastPlace, true);
            }

            /// <summary>
            /// Follows OverflowName from the item to a placeholder, then from that placeholder's
            /// own OverflowName, and so on. Each visited name is removed, so a cycle or a second
            /// item naming the same placeholder cannot reuse it. The list is built backwards and
            /// reversed into chain order, and it is null when the first name has no match.
            /// </summary>
            public static LazyList<PageItem> GetPlaces(PageItem item, IDictionary<string, PageItem> placeholders)
            {
                LazyList<PageItem> places = null;
                while (!string.IsNullOrEmpty(item.OverflowName) && placeholders.TryGetValue(item.OverflowName, out var next))
                {
                    places = LazyListExtensions.Cons(next, places);
                    placeholders.Remove(item.OverflowName);
                    item = next;
                }
                return LazyListExtensions.Reverse(places);
            }

            public PageItem GetItem(int id) => Items.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Item placed on a fixed page: its report item, id, bounds and overflow name, plus the
        /// content and filler layouts once built.
        /// </summary>
        private class PageItem
        {
            public readonly IReportItem ReportItem;

            public readonly int Id;

            public readonly Rect<int> Bounds;

            public readonly string OverflowName;

            public readonly IItemList<IItemList<ILayoutCell>> Layout;

            public readonly IItemList<IItemList<ILayoutCell>> Filler;

            public readonly LazyList<PageItem> PlaceHolders;

            public readonly bool IsRepeatable;

            public bool IsRegion { get; private set; }

            public bool IsPlaceHolder { get; private set; }

            /// <summary>
            /// One-element array shared by reference between a chain's head, its places and their
            /// composed layouts. ConcatPlaceHolders writes it, and the FPL context predicate in
            /// BuildLayout reads it at call time.
            /// </summary>
            public bool[] IsLastPlace { get; private set; }

            /// <summary>
            /// ToPage uses this id because ConcatPlaceHolders completes every place but the last,
            /// so any leftover turns up on the last place's slot.
            /// </summary>
            public int LastPlaceId => LazyListExtensions.Last(PlaceHolders)?.Head.Id ?? Id;

            /// <summary>
            /// Children of an OverflowContainer fill the container's box from the origin and take
            /// the container's overflow name.
            /// </summary>
            public static PageItem Create(IReportItem reportItem, PageItem parent, int id) =>
                parent?.ReportItem is OverflowContainer ?
                    CreateContent(reportItem, parent, id) :
                    new PageItem(reportItem, id);

            private static PageItem CreateContent(IReportItem reportItem, PageItem parent, int id)
            {
                if (!(parent.ReportItem is OverflowContainer item))
                    throw new ArgumentOutOfRangeException(nameof(parent));
                var bounds = new Rect<int>(0, 0, parent.Bounds.Width, parent.Bounds.Height);
                return new PageItem(reportItem, id, bounds, item.OverflowName);
            }

            private PageItem(IReportItem reportItem, int id, Rect<int> bounds, string overflowName)
            {
                Id = id;
                Bounds = bounds;
                var oi = OverflowHelper.AsOverflowItem(reportItem);
                OverflowName = overflowName;
                IsPlaceHolder = reportItem is IOverflowPlaceHolder;
                IsRegion = !IsPlaceHolder && oi != null;
                IsLastPlace = new[] {true};
                ReportItem = IsPlaceHolder ? null : reportItem;
                // Data regions and banded lists are not repeatable, so LayoutSlots never replays
                // their body on the next extent.
                IsRepeatable = !(ReportItem is IDataRegion || ReportItem is IBandedList);
            }

            public PageItem(IReportItem reportItem, int id)
            {
                Id = id;
                Bounds = GetBounds(reportItem);
                var oi = OverflowHelper.AsOverflowItem(reportItem);
                OverflowName = oi?.OverflowName;
                IsPlaceHolder = reportItem is IOverflowPlaceHolder;
                IsRegion = !IsPlaceHolder && oi != null;
                IsLastPlace = new[] {true};
                ReportItem = IsPlaceHolder ? null : reportItem;
                IsRepeatable = !(ReportItem is IDataRegion || ReportItem is IBandedList);
            }

            /// <summary>
            /// Builds a page item from a prototype with its final layout. When placeholders are
            /// given, the item becomes a region head whose content is split across the prototype
            /// and each place, with the prototype as the first place.
            /// </summary>
            public PageItem(PageItem proto, IItemList<IItemList<ILayoutCell>> layout, IItemList<IItemList<ILayoutCell>> filler,
                LazyList<PageItem> placeholders, bool[] isLastPlace, bool isPlaceHolder)
            {
                Id = proto.Id;
                Bounds = proto.Bounds;
                OverflowName = proto.OverflowName;
                IsRegion = proto.IsRegion;
                IsPlaceHolder = isPlaceHolder;
                PlaceHolders = placeholders;
                IsLastPlace = isLastPlace;
                IsRepeatable = proto.IsRepeatable;
                if (placeholders != null)
                {
                    IsRegion = true;
                    IsPlaceHolder = false;
                    layout = ConcatPlaceHolders(layout, EmptyLayout, LazyListExtensions.Cons(proto, placeholders), isLastPlace);
                }
                Layout = layout;
                Filler = filler;
            }

            /// <summary>
            /// Starts from the item's own bounds. A non-fitting OverflowContainer whose inner item
            /// isn't fixed size keeps the container's location but takes the inner item's size.
            /// Fixed-size items only grow: width 100 with FixedWidth 150 gives 150, and with
            /// FixedWidth 80 it stays 100.
            /// </summary>
            private static Rect<int> GetBounds(IReportItem reportItem)
            {
                var b = ReportItemExtensions.GetBounds(reportItem);
                if (reportItem is OverflowContainer proto)
                {
                    if (!proto.FitContent && !(proto.ReportItem is IFixedSizeItem))
                        return new Rect<int>(ReportItemExtensions.Location(proto), ReportItemExtensions.Size(proto.ReportItem));
                }
                if (reportItem is IFixedSizeItem p)
                {
                    var w = p.FixedWidth;
                    var h = p.FixedHeight;
                    return RectHelper.Resize(
                        b,
                        w.IsUndefined ? b.Width : Math.Max(b.Width, ReportItemExtensions.ToLayoutUnits(w)),
                        h.IsUndefined ? b.Height : Math.Max(b.Height, ReportItemExtensions.ToLayoutUnits(h)));
                }
                return b;
            }

            /// <summary>
            /// Placeholders get the zero layout so LayoutSlots skips them. Containers get an empty
            /// fixed box, because their children are laid out as separate items and nested later.
            /// Other items are composed with an FPL context whose predicate reads isLastPlace[0]
            /// when called. Items that aren't overflow items are clamped.
            /// </summary>
            public static IItemList<IItemList<ILayoutCell>> BuildLayout(ILayoutContext context, IReportItem item, Size<int> size,
                bool[] isLastPlace)
            {
                if (item is IOverflowPlaceHolder)
                    return ZeroLayout;
                if (item is IReportItemContainer)
                    return GridFactory.Fixed<ILayoutCell>(size.Width, size.Height,
                        (w, h) => new ArrangedContainer(item, w, h, Arrangement2.All, Enumerable.Empty<PositionedElement>()));
                var layout = LayoutComposer.ComposeLayout(
                    context.EnterFplContext(_ => isLastPlace[0], size, false), item, size.Width, size.Height, default(Size<int>));
                return OverflowHelper.AsOverflowItem(item) == null ? ClampLine(layout) : layout;
            }

            public static IItemList<IItemList<ILayoutCell>> BuildFillerLayout(ILayoutContext context, RepeatableItem item, Size<int> size,
                bool[] isLastPlace) =>
                LayoutComposer.ComposeLayout(
                    context.EnterFplContext(_ => isLastPlace[0], size, true), item,
                    size.Width, size.Height, default(Size<int>));

            /// <summary>
            /// Skips page-break results by asking their tail for the same extent c, then returns
            /// the first other result as complete with no end section. Any content after it is
            /// discarded, so the item never splits. Failed results pass through unchanged.
            /// </summary>
            private static IItemList<T0> ClampLine<T0>(IItemList<T0> layout)
            {
                return new IItemList<T0>(c =>
                {
                    var r = layout(c);
                    for (; r.IsPageBreak; r = r.Tail(c))
                    {
                    }
                    return r.IsFailed ? r : LayoutResults.Complete(r.Size, r.Body, EndSection.None);
                });
            }

            /// <summary>
            /// Hands out content one chunk per call, cycling through the places. With places [head,
            /// A, B], calls one and two give the head's and A's chunks as complete. Call three has
            /// isLastPlace true and returns B's chunk split with the remaining tail, and current
            /// wraps back to head. Once the content completes, every later call returns the empty
            /// layout.
            /// </summary>
            private static IItemList<T0> ConcatPlaceHolders<T0, T1>(IItemList<T0> content, IItemList<T0> empty,
                LazyList<T1> places, bool[] isLastPlace)
            {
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
                return new IItemList<T0>(g =>
                {
                    if (tail == null)
                        return empty(g);
                    // Set before the content is asked, so the composed layout knows whether this
                    // chunk lands in the last place.
                    isLastPlace[0] = current.Tail == null;
                    var h = tail(g);
                    if (h.IsCompleted)
                    {
                        tail = null;
                        return h;
                    }
                    current = current.Tail ?? places;
                    if (h.Tail != null)
                        tail = h.Tail;
                    // A failed chunk is replaced by the empty layout, but any tail it carried is
                    // kept for the next call.
                    if (h.IsFailed)
                        h = empty(g);

                    if (!isLastPlace[0])
                        return LayoutResults.Complete(h.Size, h.Body, EndSection.None);
                    return LayoutResults.Split(h.Size, h.Body, tail, EndSection.None);
                });
            }
        }
    }
}
