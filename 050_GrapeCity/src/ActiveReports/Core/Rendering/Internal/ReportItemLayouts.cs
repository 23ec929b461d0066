using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Performs the layout of a custom report item and its children.
    /// </summary>
    internal static class ReportItemLayouts
    {
        /// <summary>
        /// Returns custom report item paginated layout to preview adapter.
        /// </summary>
        /// <param name="reportItem">Custom report item.</param>
        /// <param name="metricsProvider">Text metrics provider.</param>
        /// <param name="size">Pagination size.</param>
        /// <param name="pageSize">Constraint for size, in addition to pagination size.</param>
        /// <param name="isFpl">Is fixed page layout.</param>
        /// <returns>Custom report item paginated layout.</returns>
        public static SegmentFactory<SegmentFactory<ILayoutItem>> CustomReportItemLayout(this IReportItem reportItem, ITextMetricsProvider metricsProvider, Size<int> size, Size<int>? pageSize, bool isFpl)
        {
            if (reportItem == null)
            {
                throw new ArgumentNullException(nameof(reportItem));
            }

            ILayoutManager manager = null;

            // An adapter is unwrapped so the layout manager attribute is looked up on the wrapped
            // item's type and the manager is initialized with that item, not with the adapter.
            IReportItem itemForLayout = reportItem is CustomReportItemAdapter customReportItemWrapper
                ? customReportItemWrapper.OriginalReportItem
                : reportItem;

            Type type = itemForLayout.GetType();

            if (type.IsDefined(typeof(LayoutManagerAttribute), false))
            {
                object[] attrs = type.GetCustomAttributes(typeof(LayoutManagerAttribute), false);
                // Only the first attribute is used; a type whose manager type does not implement
                // ILayoutManager yields null here and falls back to the static layout below.
                if (attrs?.Length > 0 && attrs[0] is LayoutManagerAttribute attr)
                {
                    manager = Activator.CreateInstance(attr.LayoutManagerType) as ILayoutManager;
                }
            }

            if (manager == null)
            {
                // The static layout receives the original reportItem, adapter included, because no
                // manager needs the unwrapped item.
                return StaticItemLayouter.StaticItemLayout(reportItem, size, pageSize);
            }

            manager.Initialize(itemForLayout, null);

            // Layout runs in two stages: the outer factory slices vertically by page height, and
            // each vertical slice yields an inner factory that slices that slice horizontally by
            // width.
            return ful(manager, null, metricsProvider, size, isFpl, reportItem is IDataRegion, (arrangement, height, result) =>
            {
                SizedItem Func(Arrangement a, int h, IContentRange c)
                {
                    // If reportItem wraps itemForLayout,
                    // the content range is forked to reference itemForLayout.

                    if (c is ICustomContentRange contentRange)
                    {
                        // The fork happens only when an adapter was unwrapped, so content ranges
                        // produced for the inner item point back to it rather than to the adapter.
                        if (!ReferenceEquals(itemForLayout, reportItem))
                        {
                            c = contentRange.Fork((ICustomReportItem)itemForLayout);
                        }
                    }

                    // The vertical arrangement of the enclosing slice is merged with the
                    // horizontal one, so a piece knows whether it is first or last in both
                    // directions.
                    return new SizedItem(c, h, height, ArrangementHelper.CombineArrangements(arrangement, a));
                }

                return fum(manager, metricsProvider, result, height, Func);
            });
        }

        /// <summary>
        /// Calculate the size and layout of custom report items.
        /// </summary>
        /// <param name="manager">Layout manager.</param>
        /// <param name="contentRange">Content to measure, or null.</param>
        /// <param name="metricsProvider">Text metrics provider.</param>
        /// <param name="size">Pagination size.</param>
        /// <param name="isFpl">Is fixed page layout.</param>
        /// <param name="isDataRegion">Is a data region.</param>
        /// <param name="makeResult">Function, that allows to create a segment using its constructor.</param>
        /// <param name="firstPass">True if first pass.</param>
        /// <typeparam name="T0">Result item type.</typeparam>
        /// <returns>Result.</returns>
        private static SegmentFactory<T0> ful<T0>(ILayoutManager manager, IContentRange contentRange, ITextMetricsProvider metricsProvider, Size<int> size, bool isFpl, bool isDataRegion, Func<Arrangement, int, LayoutResult, T0> makeResult, bool firstPass = true)
        {
            // Each call builds a lazy factory; the manager is measured only when the paginator
            // asks for a slice of a given height.
            return new SegmentFactory<T0>(Func);

            ILayoutSegment<T0> Func(int heightConstraint)
            {
                // Without any space left on the page, the layout fails.

                if (heightConstraint <= 0)
                    return SliceResults.Fail<T0>();

                // The full pagination size is passed as available space while the height
                // constraint is only what remains on the current page.
                var availableSize = new SizeF(size.Width, size.Height);

                var context = new LayoutContext(
                    metricsProvider,
                    contentRange,
                    LayoutDirection.Vertical,
                    new SizeF(size.Width, heightConstraint),
                    availableSize);

                LayoutResult result = manager.Measure(context);

                IContentRange continuation = result.ContentRange;

                // A measure that returns no content range means nothing fits, so the slice fails
                // rather than producing an empty segment.
                if (continuation == null)
                    return SliceResults.Fail<T0>();

                bool continueLayout = result.ContinueVertically && !result.Complete;

                // When the item continues on the next page, in fixed page layout an item that is not a data region
                // takes the entire space on this page; otherwise it takes at most its measured height.

                int usedHeightActual = (int)Math.Round(result.ActualSize.Height);

                // Example: with 500 remaining and a measured height of 320, a continuing
                // non-data-region item in fixed page layout uses 500, otherwise 320; a measured
                // 620 is capped at 500. A completed item always uses its measured height.
                int usedHeight = continueLayout
                    ? isFpl && !isDataRegion
                        ? heightConstraint
                        : Math.Min(heightConstraint, usedHeightActual)
                    : usedHeightActual;

                T0 segment = makeResult(ArrangementHelper.CreateArrangement(firstPass, !continueLayout), usedHeight, result);

                // The continuation starts from the returned content range with firstPass false, so
                // each page resumes where the previous one stopped.
                SegmentFactory<T0> continuationSegment = continueLayout
                    ? ful(manager, continuation, metricsProvider, size, isFpl, isDataRegion, makeResult, firstPass: false)
                    : null;

                return SliceResults.SplitOrComplete(usedHeight, segment, continuationSegment, EndSection.None);
            }
        }

        /// <summary>
        /// Return a new segment for the passsed result.
        /// </summary>
        /// <param name="manager">Layout manager.</param>
        /// <param name="metricsProvider">Metrics provider.</param>
        /// <param name="previousResult">Previous result of current segment layout.</param>
        /// <param name="height">Pagination refine height.</param>
        /// <param name="makeResult">Make segment using its constructor.</param>
        /// <param name="firstPass">Flag's the first rendering segment.</param>
        /// <typeparam name="T0">Result item type.</typeparam>
        /// <returns>Constructed segment.</returns>
        private static SegmentFactory<T0> fum<T0>(ILayoutManager manager, ITextMetricsProvider metricsProvider, LayoutResult previousResult, int height, Func<Arrangement, int, IContentRange, T0> makeResult, bool firstPass = true)
        {
            return new SegmentFactory<T0>(Func);

            ILayoutSegment<T0> Func(int widthConstraint)
            {
                if (widthConstraint <= 0)
                    return SliceResults.Fail<T0>();

                // A content range without a horizontal position reuses the previous result.

                var isCanGrow = previousResult.ContentRange is FormattedContentRange customContentRange &&
                                customContentRange.HorizontalStart == -1 &&
                                customContentRange.HorizontalWidth == -1;

                // Formatted text content is measured again on the first pass.

                var isFormatted = previousResult.ContentRange.Owner is IFormattedText;

                var context = new LayoutContext(
                    metricsProvider,
                    previousResult.ContentRange,
                    LayoutDirection.Horizontal,
                    new SizeF(widthConstraint, height),
                    new SizeF());

                // Operator precedence makes this (firstPass && !isFormatted) | isCanGrow: the
                // vertical result is reused on the first horizontal pass unless the owner is
                // formatted text, and always when the range has no horizontal position.
                LayoutResult result = firstPass && !isFormatted | isCanGrow
                    ? previousResult
                    : manager.Measure(context);

                // Layout is run with a context adjusted from the measure result, so measure must
                // always come before layout.
                context = context.AdjustFromResult(result);

                result = manager.Layout(context);

                var continuation = result.ContentRange;

                var width = result.ActualSize;

                int usedWidthActual = (int)Math.Round(width.Width);

                bool continueLayout = result.ContinueHorizontally && !result.Complete;

                // Unlike the vertical pass, the width is never widened to the constraint; each
                // piece takes its actual laid-out width.
                T0 segment = makeResult(ArrangementHelper.CreateArrangement(firstPass, !continueLayout), usedWidthActual, continuation);

                SegmentFactory<T0> continuationSegment = continueLayout
                    ? fum(manager, metricsProvider, result, height, makeResult, firstPass: false)
                    : null;

                return SliceResults.SplitOrComplete(usedWidthActual, segment, continuationSegment, EndSection.None);
            }
        }
    }
}
