/*
 * Builds IBlockLayoutResult values for section layout, each made of a size, a body, a tail group
 * holding what is left to lay out, and an EndSection marker. No state is stored apart from these
 * four fields: complete, split, failed and page-break states are all worked out from them. A tail
 * accepted by LayoutCombinators.IsZero means nothing remains, and any other tail means a split.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The factory-class for getting bodies with functions to return tails.
    /// </summary>
    internal static class SectionResults
    {
        /// <summary>
        /// A complete result carries a null tail.
        /// </summary>
        public static IBlockLayoutResult<TR> Complete<TR>(int size, TR value, EndSection endSection = EndSection.None)
            =>
            new SectionResult<TR>(size, value, null, endSection);

        /// <summary>
        /// The remainder must not be null; use SplitOrComplete when it may be.
        /// </summary>
        public static IBlockLayoutResult<TR> Split<TR>(int size, TR value, ILayoutGroup<TR> reminder, EndSection endSection = EndSection.None)
        {
            if (reminder == null)
                throw new ArgumentNullException(nameof(reminder));
            return new SectionResult<TR>(size, value, reminder, endSection);
        }

        /// <summary>
        /// One cached failure instance is shared per type argument.
        /// </summary>
        public static IBlockLayoutResult<TR> Fail<TR>()
            => SectionResult<TR>.FailInstance;

        public static IBlockLayoutResult<TR> SplitOrComplete<TR>(int size, TR value, ILayoutGroup<TR> reminder, EndSection endSection = EndSection.None)
            =>
            reminder == null
                ? Complete(size, value, endSection)
                : Split(size, value, reminder, endSection);

        /// <summary>
        /// Size 0 and a default body push all content to the tail; the PageBreak default makes
        /// IsPageBreak true.
        /// </summary>
        public static IBlockLayoutResult<TR> PageBreak<TR>(ILayoutGroup<TR> tail, EndSection endSection = EndSection.PageBreak)
            =>
            new SectionResult<TR>(0, default(TR), tail, endSection);

        /// <summary>
        /// The tail is LayoutCombinators.Zero, which is what IsPageBreakAfter compares against.
        /// </summary>
        public static IBlockLayoutResult<TR> PageBreakAfter<TR>(int size, TR value, EndSection endSection = EndSection.PageBreak)
            =>
            new SectionResult<TR>(size, value, LayoutCombinators.Zero<TR>(), endSection);

        private sealed class SectionResult<T0> : IBlockLayoutResult<T0>
        {
            internal SectionResult(int size, T0 body, ILayoutGroup<T0> tail, EndSection endSection = EndSection.None)
            {
                Size = size;
                Body = body;
                Tail = tail;
                EndSection = endSection;
            }

            public int Size { get; private set; }
            public T0 Body { get; private set; }
            public ILayoutGroup<T0> Tail { get; private set; }
            public EndSection EndSection { get; }
            /// <summary>
            /// For example, Fail gives size 0, default body and null tail; any nonzero size or
            /// non-default body is not a failure.
            /// </summary>
            public bool IsFailed => Size == 0 && Equals(Body, default(T0)) && LayoutCombinators.IsZero(Tail);
            public bool IsSplit => !LayoutCombinators.IsZero(Tail);
            public bool IsCompleted => !IsFailed && LayoutCombinators.IsZero(Tail);
            /// <summary>
            /// This depends only on the marker and body, so a Complete with a default body and a
            /// PageBreak marker also counts.
            /// </summary>
            public bool IsPageBreak => EndSection != EndSection.None && Equals(Body, default(T0));
            /// <summary>
            /// Reference comparison against the Zero group, not an IsZero check.
            /// </summary>
            public bool IsPageBreakAfter => EndSection != EndSection.None && Tail == LayoutCombinators.Zero<T0>();

            public static readonly SectionResult<T0> FailInstance = new SectionResult<T0>(0, default(T0), null);
        }
    }

    internal static class SectionResultExtensions
    {
        /// <summary>
        /// True for results that are neither failed nor body-less page breaks.
        /// </summary>
        public static bool IsNotEmpty<T>(this IBlockLayoutResult<T> self)
            => !self.IsFailed && !self.IsPageBreak;
    }
}
