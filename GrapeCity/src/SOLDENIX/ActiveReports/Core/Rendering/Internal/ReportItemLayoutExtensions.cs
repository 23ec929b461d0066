/*
 * Lays out a report item whose type names a layout manager through LayoutManagerAttribute,
 * producing nested groups: an outer vertical group whose pieces are each a horizontal group of
 * SizedItem. The vertical pass calls the manager's Measure for each offered height and, while
 * content continues, chains a new vertical group seeded with the returned content range. Each
 * vertical piece then runs a horizontal pass that calls Layout per offered width and chains
 * further horizontal groups the same way. A single manager instance, initialized once before any
 * measuring, is shared by every pass. Items whose type yields no manager use the static item
 * layout instead.
 */
using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ReportItemLayoutExtensions
    {
        /// <summary>
        /// The result's leaf items combine the arrangement of their vertical piece with that of
        /// their horizontal piece; a null reportItem throws ArgumentNullException.
        /// </summary>
        public static ILayoutGroup<ILayoutGroup<ILayoutItem>> CustomReportItemLayout(
            this IReportItem reportItem,
            ITextMetricsProvider metricsProvider,
            Size<int> availableSize,
            Size<int>? constraintSize,
            bool isFpl)
        {
            if (reportItem == null)
                throw new ArgumentNullException("reportItem");
            ILayoutManager manager = null;
            // A CustomReportItemWrapper is unwrapped so the attribute lookup and the manager see
            // the original item's type, while reportItem itself still drives the static fallback
            // and the data-region flag.
            IReportItem itemForLayout = reportItem is CustomReportItemWrapper converted ? (IReportItem) converted.OriginalReportItem : reportItem;
            Type type = itemForLayout.GetType();
            if (type.IsDefined(typeof (LayoutManagerAttribute), false))
            {
                var customAttributes = type.GetCustomAttributes(typeof (LayoutManagerAttribute), false);
                // Only the first attribute is used; if its LayoutManagerType does not implement
                // ILayoutManager, the 'as' cast gives null and the static layout is used.
                if (customAttributes.Length != 0 && customAttributes[0] is LayoutManagerAttribute)
                    manager = Activator.CreateInstance(
                            ((LayoutManagerAttribute) customAttributes[0]).LayoutManagerType) as ILayoutManager;
            }
            if (manager == null)
                return StaticLayouts.StaticItemLayout(reportItem, availableSize, constraintSize);
            // Initialize must run before the lazily built groups call Measure or Layout.
            manager.Initialize(itemForLayout, null);
            // Maps each vertical piece (its arrangement, used height and measure result) to a
            // horizontal group that uses that height as its constraint.
            Func<Arrangement, int, LayoutResult, ILayoutGroup<SizedItem>> func = (vArrangement,
                height,
                result) => ReportItemLayoutExtensions.CreateHorizontalLayout<SizedItem>(
                    manager,
                    metricsProvider,
                    result,
                    height,
                    (pieceArrangement,
                    contentWidth,
                    range) =>
                    {
                        // When the item was unwrapped, a custom content range is forked onto
                        // reportItem cast to ICustomReportItem, so the sized pieces carry the item
                        // passed in rather than the original.
                        if (range is ICustomContentRange customContentRange && itemForLayout != (object) reportItem)
                            range = customContentRange.Fork((ICustomReportItem) reportItem);
                        return new SizedItem(
                            range,
                            contentWidth,
                            height,
                            ArrangementUtils.CombineArrangements(vArrangement,
                                pieceArrangement));
                    });
            // A null starting content range makes the manager measure from the beginning of the
            // content.
            return ReportItemLayoutExtensions.CreateVerticalLayout<ILayoutGroup<SizedItem>>(manager, null, metricsProvider, availableSize, isFpl, reportItem is IDataRegion, func);
        }

        private static ILayoutGroup<T0> CreateVerticalLayout<T0>(
            ILayoutManager manager,
            IContentRange contentRange,
            ITextMetricsProvider metricsProvider,
            Size<int> availableSize,
            bool isFpl,
            bool isDataRegion,
            Func<Arrangement, int, LayoutResult, T0> makeResult,
            bool firstPass = true)
        {
            return new ILayoutGroup<T0>(new FirstPassLayout<T0> { availableSize = availableSize, metricsProvider = metricsProvider, contentRange = contentRange, manager = manager, isFpl = isFpl, isDataRegion = isDataRegion, makeResult = makeResult, firstPass = firstPass }.MeasureVertically);
        }

        private static ILayoutGroup<T0> CreateHorizontalLayout<T0>(
            ILayoutManager manager,
            ITextMetricsProvider metricsProvider,
            LayoutResult previousResult,
            int heightConstraint,
            Func<Arrangement, int, IContentRange, T0> makeResult,
            bool firstPass = true)
        {
            return new ILayoutGroup<T0>(new HorizontalPassLayout<T0> { previousResult = previousResult, metricsProvider = metricsProvider, heightConstraint = heightConstraint, firstPass = firstPass, manager = manager, makeResult = makeResult }.MeasureHorizontally);
        }

        /// <summary>
        /// Holds the arguments of one vertical piece; MeasureVertically is the height callback
        /// handed to the layout group.
        /// </summary>
        private sealed class FirstPassLayout<T0>
        {
            public Size<int> availableSize;
            public ITextMetricsProvider metricsProvider;
            public IContentRange contentRange;
            public ILayoutManager manager;
            public bool isFpl;
            public bool isDataRegion;
            public Func<Arrangement, int, LayoutResult, T0> makeResult;
            public bool firstPass;

            internal IBlockLayoutResult<T0> MeasureVertically(int height)
            {
                // A zero or negative offered height fails at once without calling the manager.
                if (height <= 0)
                    return SectionResults.Fail<T0>();
                System.Drawing.SizeF maxSize = new System.Drawing.SizeF(availableSize.Width, availableSize.Height);
                // The offered height bounds this piece while the full available size is passed as
                // the maximum.
                LayoutContext context = new LayoutContext(metricsProvider, contentRange, LayoutDirection.Vertical, new System.Drawing.SizeF(availableSize.Width, height), maxSize);
                LayoutResult result = manager.Measure(context);
                IContentRange nextRange = result.ContentRange;
                // A null content range from Measure means there is nothing to place, so the piece
                // fails.
                if (nextRange == null)
                    return SectionResults.Fail<T0>();
                bool continues = result.ContinueVertically && !result.Complete;
                int actualHeight = (int) Math.Round(result.ActualSize.Height);
                // With height 300 and actual 250 while continuing, FPL items that are not data
                // regions take 300 and others take min(300, 250) = 250; a finished item takes its
                // actual height even when it exceeds the offer, e.g. 350.
                int usedHeight = continues ? (isFpl && !isDataRegion ? height : Math.Min(height, actualHeight)) : actualHeight;
                // The arrangement depends on whether this is the first piece and whether no
                // continuation follows.
                T0 item = makeResult(ArrangementUtils.CreateArrangement(firstPass, !continues), usedHeight, result);
                // The continuation restarts Measure from nextRange with firstPass false.
                ILayoutGroup<T0> next = continues ? CreateVerticalLayout(manager, nextRange, metricsProvider, availableSize, isFpl, isDataRegion, makeResult, false) : null;
                return SectionResults.SplitOrComplete(usedHeight, item, next, EndSection.None);
            }
        }

        /// <summary>
        /// Holds the state of one horizontal piece; MeasureHorizontally is the width callback
        /// handed to the layout group.
        /// </summary>
        private sealed class HorizontalPassLayout<T0>
        {
            public LayoutResult previousResult;
            public ITextMetricsProvider metricsProvider;
            public int heightConstraint;
            public bool firstPass;
            public ILayoutManager manager;
            public Func<Arrangement, int, IContentRange, T0> makeResult;

            internal IBlockLayoutResult<T0> MeasureHorizontally(int width)
            {
                if (width <= 0)
                    return SectionResults.Fail<T0>();
                FormattedContentRange formattedRange = previousResult.ContentRange as FormattedContentRange;
                // A formatted range counts as unfragmented only when both FragmentStart and
                // FragmentLength are -1.
                bool isUnfragmented = formattedRange != null && formattedRange.FragmentStart == -1f && formattedRange.FragmentLength == -1f;
                bool isFormattedText = previousResult.ContentRange.Owner is IFormattedText;
                LayoutContext context = new LayoutContext(metricsProvider, previousResult.ContentRange, LayoutDirection.Horizontal, new System.Drawing.SizeF(width, heightConstraint), default(System.Drawing.SizeF));
                // On the first horizontal piece the vertical Measure result is reused unless the
                // owner is formatted text that is already fragmented; every other case re-measures
                // at this width.
                LayoutResult result = firstPass && (!isFormattedText | isUnfragmented) ? previousResult : manager.Measure(context);
                // The context is adjusted from the measure result before Layout so Layout works
                // from the measured state.
                context = context.AdjustFromResult(result);
                result = manager.Layout(context);
                IContentRange nextRange = result.ContentRange;
                int actualWidth = (int) Math.Round(result.ActualSize.Width);
                bool continues = result.ContinueHorizontally && !result.Complete;
                T0 item = makeResult(ArrangementUtils.CreateArrangement(firstPass, !continues), actualWidth, nextRange);
                // The next piece is seeded with this Layout result, so it measures from the
                // content range left over here.
                ILayoutGroup<T0> next = continues ? CreateHorizontalLayout(manager, metricsProvider, result, heightConstraint, makeResult, false) : null;
                return SectionResults.SplitOrComplete(actualWidth, item, next, EndSection.None);
            }
        }
    }
}
