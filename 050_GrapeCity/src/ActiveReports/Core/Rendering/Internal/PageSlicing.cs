/*
 * Cuts a two-level segment factory into pages. The outer factory is sliced by page height into
 * rows, and each row's inner factory by page width into horizontal slices. Paginate chooses
 * down-then-across order, or a transposed order when nOrder is set. Slicing is lazy:
 * PageSliceEnumerator asks a factory for one page at a time, follows its tail, and inserts blank
 * pages to honour even and odd page breaks. A null page size is replaced by Int32.MaxValue.
 */
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Utility;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PageSlicing
    {
        public static IEnumerable<TR> Paginate<TI, TR>(this SegmentFactory<SegmentFactory<TI>> layout, int? pageWidth, int? pageHeight, System.Func<int, int, TI, TR> makeResult, bool nOrder = false, int startPageIndex = 0)
        {
            if (!nOrder)
                return layout.ForEachPageDown(pageWidth, pageHeight, startPageIndex, makeResult);
            return layout.ForEachPageTransposed(pageWidth, pageHeight, startPageIndex, makeResult);
        }

        private static IEnumerable<T1> ForEachPageDown<T0, T1>(this SegmentFactory<SegmentFactory<T0>> layout, int? pageWidth, int? pageHeight, int startPageIndex, System.Func<int, int, T0, T1> makeResult)
        {
            // The counter is shared by all rows, so page indices keep rising across rows while
            // sliceIndex restarts at 0 in each row. For example, two rows of two slices with start
            // 0 give (0,0), (1,1), (2,0), (3,1).
            int pageIndex = startPageIndex;

            return layout
                .SliceAll(pageHeight ?? System.Int32.MaxValue, startPageIndex)
                .SelectMany(content => content.SliceAll(pageWidth ?? int.MaxValue, startPageIndex)
                    .Select((item, sliceIndex) =>
                {
                    var result = makeResult(pageIndex, sliceIndex, item);
                    pageIndex++;
                    return result;
                }));
        }

        private static IEnumerable<T1> ForEachPageTransposed<T0, T1>(this SegmentFactory<SegmentFactory<T0>> layout, int? pageWidth, int? pageHeight, int startPageIndex, System.Func<int, int, T0, T1> makeResult)
        {
            // Each row becomes its own slice sequence, and SelectManyTransposed flattens them. The
            // page index given to makeResult is the position in the flattened sequence, counted
            // from 0, and the slice index is always 0.
            return layout
                .SliceAll(pageHeight ?? System.Int32.MaxValue, startPageIndex)
                .Select(content => content.SliceAll(pageWidth ?? int.MaxValue, startPageIndex))
                .SelectManyTransposed()
                .Select((item, sliceIndex) => makeResult(sliceIndex, 0, item));
        }

        /// <summary>
        /// A null factory yields one default element, so the caller still gets a single page entry;
        /// otherwise slicing is deferred to a lazy enumerator.
        /// </summary>
        public static IEnumerable<TI> SliceAll<TI>(this SegmentFactory<TI> content, int pageSize, int startPageIndex = 0)
        {
            if(content == null)
                return new List<TI> {default(TI)};

            return new PageSliceEnumerator<TI>(content, pageSize, startPageIndex);
        }

        /// <summary>
        /// Serves as its own enumerable and enumerator, so a given instance can be walked only
        /// once, and Reset is not supported.
        /// </summary>
        private class PageSliceEnumerator<T0> : IEnumerator<T0>, IEnumerable<T0>
        {
            private SegmentFactory<T0> _content;
            private readonly int _pageSize;
            private int _pageIndex;
            /// <summary>
            /// End-section kind reported by the previous slice; it decides whether the next call
            /// emits a blank page first.
            /// </summary>
            private GrapeCity.ActiveReports.Layout.EndSection _endSection;

            public PageSliceEnumerator(SegmentFactory<T0> content, int pageSize, int startPageIndex)
            {
                _content = content;
                _pageSize = pageSize;
                _pageIndex = startPageIndex;
            }

            /// <summary>
            /// Dropping the factory makes every later MoveNext return false.
            /// </summary>
            public void Dispose()
            {
                _content = null;
            }

            public bool MoveNext()
            {
                if (_content == null)
                    return false;

                // Emits a blank page without consuming content. After PageBreakEven this happens
                // when the next page number is odd, and after PageBreakOdd when it is even. For
                // example, with _pageIndex 2 after PageBreakEven, page 3 is odd, so a blank is
                // emitted and _pageIndex becomes 3. The next call then sees page 4 and lays out
                // content.
                if (_endSection == GrapeCity.ActiveReports.Layout.EndSection.PageBreakEven && (_pageIndex + 1) % 2 == 1 || 
                    _endSection == GrapeCity.ActiveReports.Layout.EndSection.PageBreakOdd && (_pageIndex + 1) % 2 == 0)
                {
                    Current = default(T0);
                    _pageIndex++;
                    return true;
                }

                // Requests one page of at most _pageSize; the result's Tail is the factory for
                // what remains.
                var res = _content(_pageSize);

                // A failed slice throws, naming the one-based page number.
                if (res.IsFailed)
                    throw new System.Exception("Failed to complete layout on page " + (_pageIndex+1));

                Current = res.Body;
                // A null tail ends enumeration on the next call.
                _content = res.Tail;
                _endSection = res.EndSection;

                _pageIndex++;
                return true;
            }

            public void Reset() { throw new System.NotSupportedException(); }

            public T0 Current { get; private set; }

            object IEnumerator.Current => Current;

            public IEnumerator<T0> GetEnumerator() { return this; }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}
