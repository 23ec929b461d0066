/*
 * Builds the lazy, page-sliced layout for a banded list. The public entry point handles an empty
 * list and picks a PageSlicing2. It then wraps the list in BandedListGroupAdapter so the list's
 * own header, footer and groups are laid out as one outermost group. From there the group overload
 * recurses through visible subgroups down to visible detail bands, which become canvases. At each
 * level the header, body and footer are joined by repeating, orphan prevention or plain vertical
 * stacking. The one slicer built at the entry is passed down to every nested group, so
 * bottom-printed group footers keep room for a bottom-printed list footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class BandedListPaginator
    {
        /// <summary>
        /// Passed as the orphanStepback argument to LayoutCombinators.PreventOrphans for both
        /// header and footer orphan control.
        /// </summary>
        private const int PreventOrphanStepback = 5;

        public static SegmentFactory<SegmentFactory<ILayoutItem>> BandedListLayout(this LayoutContext2 context, IBandedList list)
        {
            // Groups and Details may each be null or empty; when neither holds anything, the list
            // still takes up space as a childless canvas of its own bounds.
            if ((list.Groups == null || list.Groups.Count == 0) && (list.Details == null || !list.Details.Any()))
            {
                // Return an empty canvas
                return EmptyCanvas(context, list);
            }

            // The default slicer is used unless the list footer and the first group's footer both
            // print at the bottom.
            var slicer = new PageSlicing2();

            if (list.Footer != null && list.Groups != null && list.Groups.Count > 0 && list.Groups[0].GroupFooter != null)
            {
                var listFooter = list.Footer;
                var groupFooter = list.Groups[0].GroupFooter;
                if (listFooter.PrintAtBottom && groupFooter.PrintAtBottom)
                {
                    // The slice shift is set to the list footer height, so nested bottom-printed
                    // group footers are placed above the list footer rather than under it.
                    slicer = new PageSlicing2((int)listFooter.Height.ToTwips(), true);
                }
            }

            // The adapter call passes newSection false, so the root footer's PlaceAtEnd uses a
            // zero shift. PageBreakAtStart decides whether page breaks from the inner layout are
            // suppressed.
            return LayoutCombinators.SuppressPageBreaks<SegmentFactory<ILayoutItem>>(
                BandedListLayout(context, new BandedListGroupAdapter(list), list.ConsumeWhiteSpace, slicer, false),
                list.PageBreakAtStart);
        }

        /// <summary>
        /// Lays out a sequence of sibling groups, one lazy segment per group, with newSection true
        /// so nested bottom footers share the list slicer.
        /// </summary>
        private static LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> BandedListLayout(
            LayoutContext2 context,
            LazyList<IBandedListGroup> groups,
            bool consumeWhiteSpace,
            PageSlicing2 slicer)
        {
            // Only the first group's PageBreak and EndSection drive ApplyPageBreak for the whole
            // sequence. An empty or null sequence falls back to the default location and
            // EndSection.PageBreak.
            var first = groups != null ? LazyListExtensions.FirstOrDefault<IBandedListGroup>(groups) : null;
            return LayoutCombinators.ApplyPageBreak<SegmentFactory<ILayoutItem>>(
                LazyListExtensions.Select<IBandedListGroup, SegmentFactory<SegmentFactory<ILayoutItem>>>(
                    groups,
                    group => BandedListLayout(context, group, consumeWhiteSpace, slicer, true)),
                first?.PageBreak ?? default(PageBreakLocation),
                first?.EndSection ?? EndSection.PageBreak);
        }

        /// <summary>
        /// Same page-break wrapping as the group overload, applied to a sequence of detail bands.
        /// </summary>
        private static LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> SectionLayout(
            LayoutContext2 context,
            LazyList<IBand> sections,
            bool consumeWhiteSpace)
        {
            var first = sections != null ? LazyListExtensions.FirstOrDefault<IBand>(sections) : null;
            return LayoutCombinators.ApplyPageBreak<SegmentFactory<ILayoutItem>>(
                LazyListExtensions.Select<IBand, SegmentFactory<SegmentFactory<ILayoutItem>>>(
                    sections,
                    section => SectionLayout(context, section, consumeWhiteSpace)),
                first?.PageBreak ?? default(PageBreakLocation),
                first?.EndSection ?? EndSection.PageBreak);
        }

        /// <summary>
        /// Recursive core: builds the body from subgroups or details, then attaches header and
        /// footer. It then optionally wraps the result in a section container and a keep-together
        /// constraint.
        /// </summary>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> BandedListLayout(LayoutContext2 context, IBandedListGroup group, bool consumeWhiteSpace, PageSlicing2 slicer, bool newSection)
        {
            // Subgroups take precedence; a group with at least one subgroup never lays out its own
            // Details here.
            var rowLayout =
                (group.SubGroups != null && group.SubGroups.Count > 0)
                    ? BandedListLayout(
                        context,
                        LazyListExtensions.ToLazyList<IBandedListGroup>(VisibilityFilterExtensions.VisibilityFilter<IBandedListGroup>(group.SubGroups, false)),
                        consumeWhiteSpace,
                        slicer)
                    : SectionLayout(
                        context,
                        LazyListExtensions.ToLazyList<IBand>(VisibilityFilterExtensions.VisibilityFilter<IBand>(group.Details, false)),
                        consumeWhiteSpace);

            // Hidden toggle bands become null, which removes their chain below and can reduce
            // HeaderDetailFooterChain to the bare body.
            var header = HideItemIfNeeded(group.GroupHeader, context);
            var footer = HideItemIfNeeded(group.GroupFooter, context);

            SegmentFactory<SegmentFactory<ILayoutItem>> rowChain = LayoutHelpers.VerticalStack(rowLayout, null);
            // SectionLayout returns null for a null band, hence the null-conditional before
            // FormatBand adds the band's page breaks.
            SegmentFactory<SegmentFactory<ILayoutItem>> headerChain = header == null ? null : SectionLayout(context, header, consumeWhiteSpace)?.FormatBand(context, header);
            SegmentFactory<SegmentFactory<ILayoutItem>> footerChain = footer == null ? null : SectionLayout(context, footer, consumeWhiteSpace)?.FormatBand(context, footer);

            // A footer printed at the bottom is placed at the end of the slice
            if (footer != null && footer.PrintAtBottom && (!footer.RepeatOnNewPage))
            {
                // Nested groups reuse the shared slicer and its list-footer shift. The root group
                // gets a fresh slicer with the same Slice and zero shift, because its footer is
                // the list footer itself.
                if (newSection)
                {
                    footerChain = PlaceAtEnd(footerChain, slicer);
                }
                else
                {
                    // For example, if the entry slicer had Shift 720, the root footer's spacer is
                    // computed with 0 here instead of 720.
                    slicer = new PageSlicing2(0, slicer.Slice);
                    footerChain = PlaceAtEnd(footerChain, slicer);
                }
            }

            // Footers that repeat on new pages are not moved by PlaceAtEnd above; they take the
            // RepeatFooter path with their own bottom placement.
            rowChain = HeaderDetailFooterChain(headerChain, rowChain, footerChain, group, header, footer, context.GalleyMode);
            // Only the adapter built at the entry point is a BandedListGroupAdapter, so only the
            // outermost level tags its container with the IBandedList itself.
            var root = group as BandedListGroupAdapter;
            object item = group;
            if (root != null)
            {
                item = root.List;
            }
            // The root level and groups marked NewSection get an extra vertical container carrying
            // the item, so their output is grouped under one composite.
            if (group.NewSection || root != null)
            {
                rowChain = LayoutHelpers.VerticalStack(LazyListExtensions.Cons(rowChain), item);
            }
            // KeepTogether is skipped in galley mode. A null SectionSize is replaced by
            // Size<int>.Empty.
            if (group.KeepTogether && !context.GalleyMode)
            {
                rowChain = LayoutHelpers.KeepTogether(rowChain, context.SectionSize ?? Size<int>.Empty);
            }
            return rowChain;
        }

        /// <summary>
        /// Chooses how the header, body and footer chains combine, based on repeat flags and orphan
        /// settings. Either of headerChain or footerChain may be null.
        /// </summary>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> HeaderDetailFooterChain(
            SegmentFactory<SegmentFactory<ILayoutItem>> headerChain,
            SegmentFactory<SegmentFactory<ILayoutItem>> detailChain,
            SegmentFactory<SegmentFactory<ILayoutItem>> footerChain,
            IBandedListGroup group,
            IHeaderBand header,
            IFooterBand footer,
            bool galleyMode)
        {
            // if there is neither a header nor a footer, return the details only
            if (headerChain == null && footerChain == null)
                return detailChain;

            var repeatHeader = header != null && header.RepeatOnNewPage;
            var repeatFooter = footer != null && footer.RepeatOnNewPage;

            // When both repeat, the footer is first attached to the body with RepeatFooter, and
            // that whole result is repeated under the header.
            if (repeatHeader & repeatFooter)
            {
                return Repeat(
                    headerChain,
                    RepeatFooter(
                        detailChain,
                        footerChain,
                        footer.PrintAtBottom && !galleyMode,
                        null),
                    null);
            }

            // With a header present and a footer that neither repeats nor prevents orphans, the
            // footer is stacked after the body now. This leaves only the header step below,
            // wrapping header, body and footer together.
            if (headerChain != null && footerChain != null && !repeatFooter && (!group.PreventOrphanedFooter))
            {
                // Combine details and footer; the header is then handled on its own
                detailChain = LayoutHelpers.VerticalStack(detailChain | LazyListExtensions.Cons(footerChain), null);
                footerChain = null;
            }

            // A repeated header takes precedence over PreventOrphanedHeader; otherwise orphan
            // control or plain stacking is used.
            if (headerChain != null)
            {
                // Repeat or prevent orphans
                detailChain = repeatHeader
                    ? Repeat(headerChain, detailChain, null)
                    : group.PreventOrphanedHeader
                        ? PreventOrphans(headerChain, detailChain, PreventOrphanStepback, null)
                        : LayoutHelpers.VerticalStack(headerChain | LazyListExtensions.Cons(detailChain), null);
            }
            // Reached only when the footer was not merged above. A repeated footer sits at the
            // page bottom only if PrintAtBottom is set and not in galley mode.
            if (footerChain != null)
            {
                // Repeat or prevent orphans
                detailChain = repeatFooter
                    ? RepeatFooter(detailChain, footerChain, footer.PrintAtBottom && !galleyMode, null)
                    : group.PreventOrphanedFooter
                        ? PreventOrphans(detailChain, footerChain, PreventOrphanStepback, null)
                        : LayoutHelpers.VerticalStack(detailChain | LazyListExtensions.Cons(footerChain), null);
            }
            return detailChain;
        }

        /// <summary>
        /// Only items implementing IToggleReceiver with Hidden true are replaced by null; all other
        /// values, including null, pass through unchanged.
        /// </summary>
        private static T HideItemIfNeeded<T>(T item, LayoutContext2 context) where T : class
        {
            var toggleItem = item as IToggleReceiver;
            return toggleItem != null && toggleItem.Hidden
                ? null
                : item;
        }

        /// <summary>
        /// Presents the whole list as a group: header, footer, subgroups, details and orphan flags
        /// come from the list. Every page-break, visibility, keep-together and data-output member
        /// returns a neutral constant.
        /// </summary>
        private sealed class BandedListGroupAdapter : IBandedListGroup, ISectionRegion
        {
            private readonly IBandedList list;

            public BandedListGroupAdapter(IBandedList list)
            {
                this.list = list;
            }

            public IBandedList List => list;

            public string Name => string.Empty;

            public IHeaderBand GroupHeader => list.Header;

            public IFooterBand GroupFooter => list.Footer;

            public bool PageBreakAtStart => false;

            public bool PageBreakAtEnd => false;

            public PageBreakLocation PageBreak => PageBreakLocation.None;

            public EndSection EndSection => EndSection.None;

            public bool Hidden => false;

            public bool KeepTogether => false;

            public bool PreventOrphanedHeader => list.PreventOrphanedHeader;

            public bool PreventOrphanedFooter => list.PreventOrphanedFooter;

            public IItemCollection<IBandedListGroup> SubGroups => list.Groups;

            public IItemCollection<IBand> Details => list.Details;

            public string DataCollectionName => "";

            public string DataElementName => "";

            public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;

            public bool NewSection => false;
        }

        /// <summary>
        /// Create an empty canvas at the size of the list item
        /// </summary>
        public static SegmentFactory<SegmentFactory<ILayoutItem>> EmptyCanvas(LayoutContext2 context, IReportItem item)
        {
            // The canvas gets the item's width and height from UnitConverter.GetBounds but no
            // child items.
            Rect<int> size = UnitConverter.GetBounds(item);
            return CanvasLayout.Canvas(Enumerable.Empty<IReportItem>(), context, item, size.Width, size.Height);
        }

        /// <summary>
        /// Adds the band's own page breaks around its chain; StartAndEnd applies both branches.
        /// </summary>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> FormatBand(this SegmentFactory<SegmentFactory<ILayoutItem>> rowChain, LayoutContext2 context, IBand section)
        {
            // Page break before the band
            if (section.PageBreak == PageBreakLocation.Start || section.PageBreak == PageBreakLocation.StartAndEnd)
            {
                rowChain = LayoutCombinators.PageBreakBefore<SegmentFactory<ILayoutItem>>(rowChain, EndSection.PageBreak);
            }

            // Page break after the band
            if (section.PageBreak == PageBreakLocation.End || section.PageBreak == PageBreakLocation.StartAndEnd)
            {
                // The break after the band is not added when context.IsFpl is true; the break
                // before is added either way.
                if (!context.IsFpl)
                {
                    rowChain = LayoutCombinators.PageBreakAfter<SegmentFactory<ILayoutItem>>(rowChain, EndSection.PageBreak);
                }
            }

            return rowChain;
        }

        /// <summary>
        /// Create layout for a band
        /// </summary>
        /// <param name="context">The layout context</param>
        /// <param name="section">The band to lay out</param>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> SectionLayout(LayoutContext2 context, IBand section, bool consumeWhiteSpace)
        {
            if (section == null)
            {
                return null;
            }

            // The band is cast to IReportItemContainer so its children go on a canvas of the
            // band's converted size. CanShrink, CanGrow and consumeWhiteSpace are passed through.
            SegmentFactory<SegmentFactory<ILayoutItem>> bandChain = CanvasLayout.Canvas((IReportItemContainer)section, context, UnitConverter.ToLayoutUnits(section.Width), UnitConverter.ToLayoutUnits(section.Height), section.CanShrink, section.CanGrow, consumeWhiteSpace);

            // Band-level keep-together follows the same galley-mode and SectionSize rules as
            // group-level keep-together.
            if (section.KeepTogether)
            {
                if (!context.GalleyMode)
                {
                    bandChain = LayoutHelpers.KeepTogether(bandChain, context.SectionSize ?? Size<int>.Empty);
                }
            }

            return bandChain;
        }

        /// <summary>
        /// Repeats the header on each page the content spans, combining each page's pieces into a
        /// vertical DirectionalComposite tagged with item.
        /// </summary>
        private static SegmentFactory<SegmentFactory<DirectionalComposite>> Repeat(
            SegmentFactory<SegmentFactory<ILayoutItem>> header,
            SegmentFactory<SegmentFactory<ILayoutItem>> content,
            object item)
        {
            return Repeat<DirectionalComposite>(
                header,
                content,
                (width, height, pageContent) =>
                    new DirectionalComposite(Direction.Vertical, item, width, height, LazyListExtensions.AsEnumerable(pageContent))
            );
        }

        private static SegmentFactory<SegmentFactory<TR>> Repeat<TR>(
            SegmentFactory<SegmentFactory<ILayoutItem>> header,
            SegmentFactory<SegmentFactory<ILayoutItem>> content,
            Func<int, int, LazyList<ILayoutItem>, TR> combine)
        {
            // Per page, the header and content slices are chopped together; a missing slice
            // becomes an empty item. An unsplit slice continues as a zero-width empty item of the
            // body's height, while a split slice continues with its Tail.
            return LayoutCombinators.Repeat<SegmentFactory<ILayoutItem>, SegmentFactory<ILayoutItem>, SegmentFactory<TR>>(
                header,
                content,
                (height, headerSlice, contentSlice) => LayoutCombinators.Chop<ILayoutItem, TR>(
                    LazyListExtensions.ToLazyList(new[] { headerSlice, contentSlice }.Select(x => x == null ? LayoutCombinators.Empty<ILayoutItem>(EmptyItem.Instance) : x.Body)),
                    slices => LazyListExtensions.Select<ILayoutSegment<ILayoutItem>, SegmentFactory<ILayoutItem>>(
                        slices,
                        slice => !slice.IsSplit
                            ? new SegmentFactory<ILayoutItem>(remaining => SliceResults.Complete<EmptyItem>(0, EmptyItem.New(0, slice.Body.Height), EndSection.None))
                            : slice.Tail),
                    (width, slices) => combine(width, height, LazyListExtensions.Select<ILayoutSegment<ILayoutItem>, ILayoutItem>(slices, s => s.Body))),
                false,
                0,
                true);
        }

        private static SegmentFactory<SegmentFactory<DirectionalComposite>> RepeatFooter(
            SegmentFactory<SegmentFactory<ILayoutItem>> content,
            SegmentFactory<SegmentFactory<ILayoutItem>> footer,
            bool printAtBottom,
            object item)
        {
            return RepeatFooter<DirectionalComposite>(
                content,
                footer,
                printAtBottom,
                (width, height, pageContent) =>
                    new DirectionalComposite(Direction.Vertical, item, width, height, pageContent)
            );
        }

        /// <summary>
        /// Like Repeat, but the footer follows the content on every page, and printAtBottom is
        /// handed to LayoutCombinators.RepeatFooter.
        /// </summary>
        private static SegmentFactory<SegmentFactory<TR>> RepeatFooter<TR>(
            SegmentFactory<SegmentFactory<ILayoutItem>> content,
            SegmentFactory<SegmentFactory<ILayoutItem>> footer,
            bool printAtBottom,
            Func<int, int, IEnumerable<ILayoutItem>, TR> combine)
        {
            return LayoutCombinators.RepeatFooter<SegmentFactory<ILayoutItem>, SegmentFactory<ILayoutItem>, SegmentFactory<TR>>(
                content,
                footer,
                (height, contentSlice, footerSlice) => LayoutCombinators.Chop<ILayoutItem, TR>(
                    LazyListExtensions.ToLazyList(new[] { contentSlice, footerSlice }.Select(x => x == null ? LayoutCombinators.Empty<ILayoutItem>(EmptyItem.Instance) : x.Body)),
                    slices => LazyListExtensions.Select<ILayoutSegment<ILayoutItem>, SegmentFactory<ILayoutItem>>(
                        slices,
                        slice => !slice.IsSplit
                            ? new SegmentFactory<ILayoutItem>(remaining => SliceResults.Complete<EmptyItem>(0, EmptyItem.New(0, slice.Body.Height), EndSection.None))
                            : slice.Tail),
                    (width, slices) =>
                    {
                        // Materialised into a list so a spacer can be inserted between content and
                        // footer.
                        IList<ILayoutItem> layouts = LazyListExtensions.ToList(LazyListExtensions.Select<ILayoutSegment<ILayoutItem>, ILayoutItem>(slices, s => s.Body));
                        int dataHeight = layouts.Sum(l => l.Height);
                        // Fills unused height so the footer ends at the bottom. For example,
                        // height 5000 with 3000 of content and a 500 footer inserts a 1500 spacer
                        // at index 1, before the footer.
                        if (height > dataHeight)
                        {
                            layouts.Insert(1, EmptyItem.New(width, height - dataHeight));
                        }
                        return combine(width, height, layouts);
                    }),
                printAtBottom);
        }

        private static SegmentFactory<SegmentFactory<DirectionalComposite>> PreventOrphans(SegmentFactory<SegmentFactory<ILayoutItem>> pageheader, SegmentFactory<SegmentFactory<ILayoutItem>> content, int orphanStepback, object item)
        {
            return PreventOrphans<DirectionalComposite>(pageheader, content, orphanStepback, (width, height, pageContent) =>
                new DirectionalComposite(Direction.Vertical, item, width, height, LazyListExtensions.AsEnumerable(pageContent))
            );
        }

        /// <summary>
        /// Delegates orphan control to LayoutCombinators.PreventOrphans with the given stepback. It
        /// uses the same chop-and-continue scheme as Repeat, so parent and child pieces end up in
        /// one composite per page.
        /// </summary>
        private static SegmentFactory<SegmentFactory<TR>> PreventOrphans<TR>(
                    SegmentFactory<SegmentFactory<ILayoutItem>> parent,
                    SegmentFactory<SegmentFactory<ILayoutItem>> child,
                    int orphanStepback,
                    Func<int, int, LazyList<ILayoutItem>, TR> combine)
        {
            return LayoutCombinators.PreventOrphans<SegmentFactory<ILayoutItem>, SegmentFactory<TR>>(
                parent,
                child,
                orphanStepback,
                (height, parentSlice, childSlice) => LayoutCombinators.Chop<ILayoutItem, TR>(
                    LazyListExtensions.ToLazyList(new[] { parentSlice, childSlice }.Select(x => x == null ? LayoutCombinators.Empty<ILayoutItem>(EmptyItem.Instance) : x.Body)),
                    slices => LazyListExtensions.Select<ILayoutSegment<ILayoutItem>, SegmentFactory<ILayoutItem>>(
                        slices,
                        slice => !slice.IsSplit
                            ? new SegmentFactory<ILayoutItem>(remaining => SliceResults.Complete<EmptyItem>(0, EmptyItem.New(0, slice.Body.Height), EndSection.None))
                            : slice.Tail),
                    (width, slices) => combine(width, height, LazyListExtensions.Select<ILayoutSegment<ILayoutItem>, ILayoutItem>(slices, s => s.Body))));
        }

        /// <summary>
        /// Place the content at the end of the slice, shifted down by an empty item.
        /// </summary>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> PlaceAtEnd<TI>(SegmentFactory<SegmentFactory<TI>> content, PageSlicing2 slicer)
            where TI : ILayoutItem
        {
            // The slicer's Shift is subtracted from the placement shift, so the spacer leaves that
            // much room below the content. For example, a shift of 2000 with Shift 720 gives a
            // 1280 spacer, and a composite of height 2000 plus the item height.
            int totalSlice = slicer.Shift;
            return LayoutCombinators.PlaceAtEnd<SegmentFactory<TI>, SegmentFactory<ILayoutItem>>(
                content,
                slicer.Slice,
                (shift, items) => LayoutCombinators.Select<DirectionalComposite, TI>(
                    items,
                    item => new DirectionalComposite(
                        Direction.Vertical,
                        item.Width,
                        shift + item.Height,
                        new ILayoutItem[] { EmptyItem.New(item.Width, shift - totalSlice), item })),
                items => LayoutCombinators.Select<ILayoutItem, TI>(items, item => item));
        }
    }
}
