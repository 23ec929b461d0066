using GrapeCity.ActiveReports.Layout;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Result of element layout on composition.
    /// </summary>
    /// <seealso cref="ILayoutSegment{T}" />
    internal static class SliceResults
    {
        /// <summary>
        /// Creates the completed result signaling that the layout is done without ending the page.
        /// </summary>
        /// <typeparam name="TR"></typeparam>
        /// <param name="size">Height of the slice.</param>
        /// <param name="slice">The slice.</param>
        /// <param name="endSection">Which section (if any) had ended. Those sections which do not end, should be passed back wherever the normal progress of the layout.</param>
        /// <returns></returns>
        public static ILayoutSegment<TR> Complete<TR>(int size, TR slice, EndSection endSection = EndSection.None)
        {
            // A null tail is what makes this result count as completed rather than split.
            return new SliceResultData<TR>(size, slice, null, endSection);
        }

        /// <summary>
        /// Creates the layout result of partial layout, whose result is divided onto multiple pages.
        /// </summary>
        /// <typeparam name="TR"></typeparam>
        /// <param name="size">Height of the slice.</param>
        /// <param name="slice">The slice.</param>
        /// <param name="reminder">The reminder.</param>
        /// <param name="endSection">Which section (if any) had ended. Those sections which do not end, should be passed back wherever the normal progress of the layout.</param>
        /// <returns></returns>
        public static ILayoutSegment<TR> Split<TR>(int size, TR slice, SegmentFactory<TR> reminder, EndSection endSection = EndSection.None)
        {
            // Split requires a remainder, because a null tail would make the result read as
            // completed, or as failed when the slice is also empty.
            if (reminder == null) throw new ArgumentNullException(nameof(reminder));
            return new SliceResultData<TR>(size, slice, reminder, endSection);
        }

        /// <summary>
        /// Creates the failed result signalling that the layout has failed.
        /// </summary>
        /// <typeparam name="TR"></typeparam>
        /// <returns></returns>
        public static ILayoutSegment<TR> Fail<TR>()
        {
            // Every failure for a given TR shares this one cached instance, so no allocation
            // happens per failure.
            return SliceResultData<TR>.FailInstance;
        }

        /// <summary>
        /// Creates the specific layout result which might correspond to either split or complete page depending on the activity done within the layout runner.
        /// </summary>
        /// <typeparam name="TR"></typeparam>
        /// <param name="size">The size.</param>
        /// <param name="slice">The slice.</param>
        /// <param name="reminder">The reminder.</param>
        /// <param name="endSection">Which section (if any) had ended. Those sections which do not end, should be passed back wherever the normal progress of the layout.</param>
        /// <returns></returns>
        public static ILayoutSegment<TR> SplitOrComplete<TR>(int size, TR slice, SegmentFactory<TR> reminder, EndSection endSection = EndSection.None)
        {
            if (reminder == null)
            {
                // A null remainder means nothing is left to lay out, so the result is completed
                // rather than a split with an empty tail.
                return Complete(size, slice, endSection);
            }
            else
            {
                return Split(size, slice, reminder, endSection);
            }
        }

        /// <summary>
        /// Creates the result which sign of page break, which means that the tail should be re-laid on the next page. Tail might by null or zer, but must correspond to e this state.
        /// </summary>
        /// <typeparam name="TR"></typeparam>
        /// <param name="tail">The tail.</param>
        /// <returns></returns>
        public static ILayoutSegment<TR> PageBreak<TR>(SegmentFactory<TR> tail, EndSection endSection = EndSection.PageBreak)
        {
            // Size zero and a default body are what mark this as a break before the element, and
            // IsPageBreak relies on the body being default. With a zero tail and EndSection.None
            // it would read as a failure.
            return new SliceResultData<TR>(0, default(TR), tail, endSection);
        }

        /// <summary>
        /// Page break after this element, which can benefit from knowing the size.
        /// </summary>
        /// <typeparam name="TR"></typeparam>
        /// <param name="size">The size.</param>
        /// <param name="head">The head.</param>
        /// <param name="endSection">Which section (if any) had ended. Those sections which do not end, should be passed back wherever the normal progress of the layout.</param>
        /// <returns></returns>
        public static ILayoutSegment<TR> PageBreakAfter<TR>(int size, TR head, EndSection endSection = EndSection.PageBreak)
        {
            // The zero tail marks the break as coming after the element, which IsPageBreakAfter
            // checks; the body and size stay, so the element is still placed on this page.
            return new SliceResultData<TR>(size, head, LayoutCombinators.Zero<TR>(), endSection);
        }

        /// <summary>
        /// One immutable type encodes every outcome. The state is never stored but derived from
        /// Size, Body, Tail and EndSection, so the properties below only stay consistent while the
        /// factory methods keep those combinations.
        /// </summary>
        private sealed class SliceResultData<T0> : ILayoutSegment<T0>
        {
            public SliceResultData(int size, T0 body, SegmentFactory<T0> tail, EndSection endSection = EndSection.None)
            {
                Size = size;
                Body = body;
                Tail = tail;
                EndSection = endSection;
            }

            public int Size {
                get;
                private set;
            }

            public T0 Body {
                get;
                private set;
            }

            public SegmentFactory<T0> Tail {
                get;
                private set;
            }

            public bool IsFailed
            {
                get
                {
                    // Failure is zero size, a default body and a zero tail all together. A
                    // completed result with size zero and a default body would therefore also read
                    // as failed.
                    return this.Size == 0 && Object.Equals(this.Body, default(T0)) && LayoutCombinators.IsZero<T0>(this.Tail);
                }
            }

            public bool IsSplit
            {
                get
                {
                    // Any tail that is not zero counts as a split, including the tail of a
                    // PageBreak result.
                    return !LayoutCombinators.IsZero<T0>(this.Tail);
                }
            }

            public bool IsCompleted
            {
                get
                {
                    return !this.IsFailed && LayoutCombinators.IsZero<T0>(this.Tail);
                }
            }

            public bool IsPageBreak
            {
                get
                {
                    // Only a default body separates a break before the element from one after it,
                    // since both carry an EndSection other than None.
                    return this.EndSection != EndSection.None && Object.Equals(this.Body, default(T0));
                }
            }

            public bool IsPageBreakAfter
            {
                get
                {
                    // This compares against Zero by reference, so it holds only when the tail is
                    // that same instance, not just an equivalent zero.
                    return this.EndSection != EndSection.None && this.Tail == LayoutCombinators.Zero<T0>();
                }
            }

            public EndSection EndSection { get; }

            /// <summary>
            /// The tail is passed as null here and is treated as zero by IsZero, as IsFailed
            /// requires.
            /// </summary>
            public static readonly SliceResultData<T0> FailInstance = new SliceResultData<T0>(0, default(T0), null);
        }

    }
}
