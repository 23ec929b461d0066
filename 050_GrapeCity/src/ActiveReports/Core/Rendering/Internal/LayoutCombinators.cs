/*
 * Builds paginated layout from composable segment factories: each SegmentFactory is called with
 * the space left and returns a segment that is completed, split with a tail factory for later
 * pages, a page break, a page break after, or failed. Combinators such as ParallelStack, Chop,
 * Clip, Repeat, PreventOrphans, FillSpace and Group wrap inner factories in closures, call them
 * with the space they have left, and rebuild the outcome through makeResult callbacks. The tails
 * they hand back are again factories, so layout moves on lazily, one slice per call. End sections
 * reported by children are merged with a fresh MakeEndSectionCombiner per layout pass, and some
 * closures (Memoize, Replicate) keep state across calls, so the order of calls matters for them.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.SliceResults;

/// <summary>
/// Most members return a closure that does no work until it is called with a space, and split
/// results carry tail factories that are called for the following slices.
/// </summary>
internal static class LayoutCombinators
{
    /// <summary>
    /// A single shared instance per T is returned, which lets IsZero recognise it by reference; it
    /// completes with size 0 and a default body whatever space it gets.
    /// </summary>
    public static SegmentFactory<T> Zero<T>() => EmptyLayout<T>.Instance;

    /// <summary>
    /// A null factory also counts as zero; any other factory that happens to complete with size 0
    /// is not treated as zero here.
    /// </summary>
    public static bool IsZero<T>(this SegmentFactory<T> layout) => layout == null || layout == EmptyLayout<T>.Instance;

    /// <summary>
    /// A degree of 1 skips the batch branch of ParallelStack, so the items are laid out one after
    /// another.
    /// </summary>
    public static SegmentFactory<TR> Stack<TI, TR>(LazyList<SegmentFactory<TI>> items, Func<int, LazyList<ILayoutSegment<TI>>, TR> makeResult) =>
        ParallelStack(items, 1, makeResult);

    /// <summary>
    /// Stacks items vertically: each item gets the space left after the items placed before it, and
    /// makeResult receives the total height and the placed segments in their original order. Items
    /// that do not fit, or the tail of a split item, become a new ParallelStack for the next slice.
    /// With a degree above 1, batches of items are first laid out concurrently, all with the same
    /// space.
    /// </summary>
    public static SegmentFactory<TR> ParallelStack<TI, TR>(LazyList<SegmentFactory<TI>> items, int parallelismDegree, Func<int, LazyList<ILayoutSegment<TI>>, TR> makeResult)
    {
        // special case - no items
        if (items.IsEmpty())
        {
            // With no items, the stack completes with height 0 when there is positive space and
            // fails otherwise.
            return EmptyStack(makeResult);
        }

        // The offset is the space this slice may use; the closure is rebuilt for every
        // continuation, so the locals below start fresh on each page.
        ILayoutSegment<TR> FailFirst(int offset)
        {
            // always propagate failures
            if (offset <= 0)
            {
                return Fail<TR>();
            }

            // stackHeight is the sum of accepted sizes, processed holds accepted segments newest
            // first, and remaining holds the factories left for the next slice.
            var stackHeight = 0;
            var processed = LazyListExtensions.Nil<ILayoutSegment<TI>>();
            var remaining = LazyListExtensions.Nil<SegmentFactory<TI>>();
            var isPageBreakAfter = false;

            // One combiner per slice, so end sections seen on earlier pages do not leak into this
            // one.
            var combine = MakeEndSectionCombiner();

            var endSection = EndSection.None;

            // `~curr` moves to the tail of the lazy list; the walk ends when the tail is null.
            for (var curr = items; curr != null; curr = ~curr)
            {
                // skip zero
                if (curr.Head.IsZero())
                {
                    continue;
                }

                // parallel layout through all elements in pool
                if (parallelismDegree > 1)
                {
                    // Example: offset 100, stackHeight 20, degree 3, results of 30, 40 and 50. All
                    // three get 80; 20+30=50 and 50+40=90 fit, 90+50=140 does not, so the third
                    // item falls through to the sequential attempt below with 10 left. Results
                    // after the first rejected one are dropped, and those items are laid out again
                    // later.
                    var parallelBatch = curr.Take(parallelismDegree);
                    var spaceForAll = offset - stackHeight;
                    // ParallelMap blocks until every item of the batch has returned, and rethrows
                    // the first exception raised by any of them.
                    var parallelResults = ParallelMap(parallelBatch.ToArray(), layout => layout(spaceForAll))
                        .ToLazyList();
                    var lastProcessed = curr;

                    // if we have space then just take result
                    for (; parallelResults != null && parallelResults.Head.IsCompleted && !parallelResults.Head.IsPageBreakAfter && stackHeight + parallelResults.Head.Size <= offset; parallelResults = ~parallelResults)
                    {
                        processed = parallelResults.Head | processed;
                        stackHeight += parallelResults.Head.Size;
                        endSection = combine(parallelResults.Head.EndSection);

                        // processed the layout from tail, moving pointer
                        lastProcessed = curr;
                        curr = ~curr;
                    }
                    // whole batch processed - continue after it
                    if (parallelResults == null)
                    {
                        curr = lastProcessed;
                        continue;
                    }
                }

                // try to fit current layout
                var currentResult = curr.Head(offset - stackHeight);
                // A null result is treated as "nothing to place" and the item is dropped from this
                // stack.
                if (currentResult == null)
                {
                    continue;
                }

                // A failed item ends the slice; it and all later items are kept, so the failed
                // item is tried again with fresh space in the next slice, or the whole stack fails
                // if nothing was placed yet.
                if (currentResult.IsFailed)
                {
                    remaining = curr;
                    break;
                }

                // vertical elements (non zero) AND horizontal elements (Size = 0)
                if (currentResult.IsNotEmpty())
                {
                    processed = currentResult | processed;
                    stackHeight += currentResult.Size;
                }
                else if (currentResult.IsPageBreak && processed.IsEmpty())
                {
                    return PageBreak(ParallelStack(currentResult.Tail | curr.Tail, parallelismDegree, makeResult), currentResult.EndSection);
                }

                // End sections are merged even for results that added no height.
                endSection = combine(currentResult.EndSection);

                if (currentResult.IsSplit)
                {
                    // The split item's tail goes in front of the items after it, so the next slice
                    // resumes exactly where this one stopped.
                    remaining = currentResult.Tail | ~curr;
                    break;
                }

                // hit page break, some sections are missing
                if (currentResult.IsPageBreakAfter)
                {
                    // Later items are left for the next slice; the page-break-after flag only
                    // shapes the result when nothing remains.
                    isPageBreakAfter = true;
                    remaining = ~curr;
                    break;
                }
            }

            // empty - failed to fit
            if (processed.IsEmpty())
            {
                // Nothing placed: null when no items remained (all were zero, null or skipped),
                // otherwise a failure so the caller can move the stack to more space.
                return remaining.IsEmpty() ? (ILayoutSegment<TR>)null : Fail<TR>();
            }

            // processed was built newest first, so it is reversed to give makeResult the
            // top-to-bottom order.
            var result = makeResult(stackHeight, processed.Reverse());

            if (remaining.IsEmpty())
            {
                return !isPageBreakAfter ? Complete(stackHeight, result, endSection) : SliceResults.PageBreakAfter(stackHeight, result, endSection);
            }

            // The continuation keeps the same parallelism degree and result builder.
            var tail = ParallelStack(remaining, parallelismDegree, makeResult);
            return Split(stackHeight, result, tail, endSection);
        }

        return FailFirst;
    }

    /// <summary>
    /// Only the case with no items uses this; it still fails on zero or negative space, like the
    /// general path.
    /// </summary>
    private static SegmentFactory<TR> EmptyStack<TI, TR>(Func<int, LazyList<ILayoutSegment<TI>>, TR> makeResult) =>
        offset => offset > 0
            ? Complete(0, makeResult(0, LazyListExtensions.Nil<ILayoutSegment<TI>>()), EndSection.None)
            : Fail<TR>();

    /// <summary>
    /// Returns a stateful merger: each call records one end section and returns the merge of all
    /// sections seen so far by that instance. No break gives None, only odd breaks give
    /// PageBreakOdd, only even ones give PageBreakEven, and any other mix gives PageBreak. Example:
    /// PageBreakOdd then PageBreak still gives PageBreakOdd, because the plain flag is only
    /// consulted when neither or both parity flags are set; PageBreakOdd then PageBreakEven gives
    /// PageBreak.
    /// </summary>
    public static Func<EndSection, EndSection> MakeEndSectionCombiner()
    {
        var pageBreak = false;
        var pageBreakOdd = false;
        var pageBreakEven = false;

        void RecordSection(EndSection section)
        {
            // Values other than the three page break kinds, such as None, change no flag.
            switch (section)
            {
                case EndSection.PageBreak:
                    pageBreak = true;
                    break;
                case EndSection.PageBreakOdd:
                    pageBreakOdd = true;
                    break;
                case EndSection.PageBreakEven:
                    pageBreakEven = true;
                    break;
            }
        }

        EndSection CurrentSection()
        {
            if (!pageBreakOdd && !pageBreakEven && !pageBreak)
            {
                return EndSection.None;
            }
            if (pageBreakOdd && !pageBreakEven)
            {
                return EndSection.PageBreakOdd;
            }
            if (pageBreakEven && !pageBreakOdd)
            {
                return EndSection.PageBreakEven;
            }
            return EndSection.PageBreak;
        }

        EndSection Combine(EndSection section)
        {
            RecordSection(section);
            return CurrentSection();
        }

        return Combine;
    }

    /// <summary>
    /// Runs map over every element on the thread pool and waits for all of them; results keep the
    /// input order because each work item writes its own index.
    /// </summary>
    internal static T1[] ParallelMap<T0, T1>(T0[] data, Func<T0, T1> map)
    {
        var results = new T1[data.Length];
        var waitHandles = new ManualResetEvent[data.Length];
        Exception error = null;

        for (var i = 0; i < data.Length; i++)
        {
            var currentHandle = waitHandles[i] = new ManualResetEvent(false);

            // The for loop variable is shared by all closures in C#, so each work item captures
            // its own copy of the index.
            var index = i;

            void wrappedAction()
            {
                try
                {
                    results[index] = map(data[index]);
                }
                catch (Exception ex)
                {
                    // Only the first exception is kept; later ones are dropped.
                    Interlocked.CompareExchange(ref error, ex, null);
                }
                finally
                {
                    // The handle is set in finally so WaitAll still returns when map throws; the
                    // exception is kept and thrown again after WaitAll.
                    currentHandle.Set();
                }
            }

            ThreadPool.QueueUserWorkItem(_ => wrappedAction());
        }

        WaitHandle.WaitAll(waitHandles);

        if (error != null)
        {
            // Capturing before throwing keeps the stack trace from the worker thread.
            ExceptionDispatchInfo.Capture(error).Throw();
        }

        return results;
    }

    /// <summary>
    /// The default continuation keeps the tails of split items only; completed items yield null and
    /// are filtered out in the general overload.
    /// </summary>
    public static SegmentFactory<TR> Chop<TI, TR>(LazyList<SegmentFactory<TI>> items, Func<int, LazyList<ILayoutSegment<TI>>, TR> makeResult)
        => Chop<TI, TR>(items, results => results.Select(r => r.IsSplit ? r.Tail : null), makeResult);

    /// <summary>
    /// Lays items out side by side: every item gets the full space, the slice height is the tallest
    /// item, and only unfinished items continue. getReminders picks the factories for the next
    /// slice from this slice's results.
    /// </summary>
    public static SegmentFactory<TR> Chop<TI, TR>(
        LazyList<SegmentFactory<TI>> items,
        Func<LazyList<ILayoutSegment<TI>>, LazyList<SegmentFactory<TI>>> getReminders,
        Func<int, LazyList<ILayoutSegment<TI>>, TR> makeResult)
    {
        ILayoutSegment<TR> Layout(int offset)
        {
            if (offset <= 0)
            {
                return Fail<TR>();
            }
            // unlike Stack, every item is laid out in the same space
            var result = LazyListExtensions.Nil<ILayoutSegment<TI>>();

            // With no items the slice completes at height 0; zero or negative space has already
            // been turned into a failure above.
            if (items.IsEmpty())
            {
                return Complete(0, makeResult(0, result), EndSection.None);
            }

            var success = true;
            var hasPageBreak = false;
            var hasPageBreakAfter = false;

            var combine = MakeEndSectionCombiner();

            var endSection = EndSection.None;

            for (var curr = items; curr != null; curr = ~curr)
            {
                var r = curr.Head(offset);

                // A single null or failed item makes the whole row null or failed, since the items
                // must share the same slice.
                if (r == null)
                {
                    return null;
                }

                if (r.IsFailed)
                {
                    return Fail<TR>();
                }

                hasPageBreak |= r.IsPageBreak;

                hasPageBreakAfter |= r.IsPageBreakAfter;

                success = success && r.IsCompleted;

                endSection = combine(r.EndSection);

                result = r | result;
            }

            // Only reachable with no placed results; with at least one item every pass through the
            // loop adds one.
            if (result == null)
            {
                return Fail<TR>();
            }
            // Results were prepended, so reversing restores the item order that the Zip below and
            // makeResult rely on.
            result = result.Reverse();

            if (hasPageBreak)
            {
                // items that hit a page break continue with their tails, the others start over
                var pools = items.Zip(result,
                    (tail, r) => r.IsPageBreak ? r.Tail : tail);

                return PageBreak(Chop(pools, getReminders, makeResult), endSection);
            }

            // Example: item heights 30, 50 and 20 give a row height of 50.
            var size = result.Max(r => r.Size);

            var resultCalculated = makeResult(size, result);

            // All items completed; a page break after in any of them marks the whole row.
            if (success)
            {
                return !hasPageBreakAfter ? Complete(size, resultCalculated, endSection) : SliceResults.PageBreakAfter(size, resultCalculated, endSection);
            }

            // Example: three columns where only the second splits; the next slice is a Chop over
            // that column's tail alone, laid out with the same reminder rule.
            var tail = getReminders(result).Where(x => x != null);

            return Split(size, resultCalculated, Chop(tail, getReminders, makeResult), endSection);
        }

        return Layout;
    }

    /// <summary>
    /// Same as the main overload with no start padding.
    /// </summary>
    public static SegmentFactory<TR> Static<TR>(int size, int? limitSplitSize, int offset, Func<Arrangement, int, int, TR> makeResult) =>
        Static(size, limitSplitSize, padStart: null, offset, makeResult);

    /// <summary>
    /// Slices a block of known size: size is the total, offset tells makeResult where in the
    /// content this slice starts, and each slice gets an arrangement for first pass and completion.
    /// If size is at most limitSplitSize, the block refuses to split and fails instead.
    /// </summary>
    public static SegmentFactory<TR> Static<TR>(int size, int? limitSplitSize, int? padStart, int offset, Func<Arrangement, int, int, TR> makeResult, bool firstPass = true)
    {
        ILayoutSegment<TR> LayoutLocal(int space)
        {
            // The pad only applies on the first pass and shrinks the content that counts as
            // consumed, not the size reported for the slice.
            var layoutAtOffset = firstPass && padStart.HasValue ? padStart.Value : 0;
            var sizeAvailable = space - layoutAtOffset;
            // The completion test compares size with the whole space, not with space minus the
            // pad.
            if (size <= space)
            {
                return Complete(size, makeResult(ArrangementHelper.CreateArrangement(firstPass, true), size, offset), EndSection.None);
            }
            if (limitSplitSize != null && size <= limitSplitSize.Value)
            {
                return Fail<TR>();
            }
            // Example: size 250, space 100, pad 20: this slice reports 100 and the tail is 170
            // starting at offset+80; next, with space 100 and no pad, 100 is used and 70 remains
            // at offset+180; then 70 fits and completes.
            return Split(space, makeResult(ArrangementHelper.CreateArrangement(firstPass, false), space, offset), Static(size - sizeAvailable, limitSplitSize, padStart, offset + sizeAvailable, makeResult, firstPass: false), EndSection.None);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// All or nothing: completes with exactly size when it fits, otherwise fails; it never splits.
    /// </summary>
    public static SegmentFactory<TR> Fixed<TR>(int size, Func<int, TR> result)
    {
        ILayoutSegment<TR> FixedLocal(int available)
        {
            if (available >= size)
            {
                return Complete(size, result(size), EndSection.None);
            }
            return Fail<TR>();
        }

        return FixedLocal;
    }

    /// <summary>
    /// Breaks anywhere: negative space fails, enough space completes, otherwise the slice takes all
    /// available space and the rest becomes a new Divisible. Example: size 250 with 100 available
    /// gives a 100 slice and a tail of 150. With 0 available and a positive size, the slice has
    /// size 0 and the tail still holds the whole size.
    /// </summary>
    public static SegmentFactory<TResult> Divisible<TResult>(int size, Func<int, TResult> makeResult)
    {
        ILayoutSegment<TResult> DivisibleLocal(int available)
        {
            if (available < 0)
            {
                return Fail<TResult>();
            }
            if (available >= size)
            {
                return Complete(size, makeResult(size), EndSection.None);
            }
            return Split(available, makeResult(available), Divisible(size - available, makeResult), EndSection.None);
        }

        return DivisibleLocal;
    }

    /// <summary>
    /// Completes at size 0 with the given result for any space, including zero or negative.
    /// </summary>
    public static SegmentFactory<TR> Empty<TR>(TR result) =>
        size => Complete(0, result, EndSection.None);

    /// <summary>
    /// Caps content at size: makeResult gets the slice size, whether the content was cut, and the
    /// body. When space is smaller than size, the content is laid out normally and continues in a
    /// Clip whose cap shrinks by what was used. Otherwise content taller than size is cut to
    /// exactly size and completed.
    /// </summary>
    public static SegmentFactory<TR> Clip<TI, TR>(int size, SegmentFactory<TI> layout, Func<int, bool, TI, TR> makeResult)
    {
        ILayoutSegment<TR> LayoutLocal(int space)
        {
            if (space < size)
            {
                // Example: cap 300, space 100, content splits at 100; this slice is uncut, and the
                // tail is a Clip of 200 over the content's tail.
                var firstAttempt = layout(space);
                if (firstAttempt.IsFailed)
                {
                    return Fail<TR>();
                }
                if (firstAttempt.IsPageBreak)
                {
                    return PageBreak(Clip(size, firstAttempt.Tail, makeResult), firstAttempt.EndSection);
                }
                if (firstAttempt.IsCompleted)
                {
                    if (!firstAttempt.IsPageBreakAfter)
                    {
                        return Complete(firstAttempt.Size, makeResult(firstAttempt.Size, false, firstAttempt.Body), firstAttempt.EndSection);
                    }
                    return SliceResults.PageBreakAfter(firstAttempt.Size, makeResult(firstAttempt.Size, false, firstAttempt.Body), firstAttempt.EndSection);
                }

                return Split(firstAttempt.Size, makeResult(firstAttempt.Size, false, firstAttempt.Body), Clip(size - firstAttempt.Size, firstAttempt.Tail, makeResult), firstAttempt.EndSection);
            }

            // Here space is at least size, so any completed or page-break-after result taller than
            // size is cut to size and the remainder is discarded.
            var minSpaceRequired = layout(space);

            if (minSpaceRequired.IsPageBreakAfter)
            {
                return minSpaceRequired.Size > size
                    ? SliceResults.PageBreakAfter(size, makeResult(size, true, minSpaceRequired.Body), minSpaceRequired.EndSection)
                    : SliceResults.PageBreakAfter(minSpaceRequired.Size, makeResult(minSpaceRequired.Size, false, minSpaceRequired.Body), minSpaceRequired.EndSection);
            }

            if (minSpaceRequired.IsCompleted)
            {
                return minSpaceRequired.Size > size
                    ? Complete(size, makeResult(size, true, minSpaceRequired.Body), minSpaceRequired.EndSection)
                    : Complete(minSpaceRequired.Size, makeResult(minSpaceRequired.Size, false, minSpaceRequired.Body), minSpaceRequired.EndSection);
            }

            if (minSpaceRequired.IsPageBreak)
            {
                return PageBreak(Clip(size, minSpaceRequired.Tail, makeResult), minSpaceRequired.EndSection);
            }

            // A split that already used more than size is cut and completed; one within size falls
            // through to measure the whole content.
            if (minSpaceRequired.IsSplit)
            {
                if (minSpaceRequired.Size > size) // not enough space
                {
                    return Complete(size, makeResult(size, true, minSpaceRequired.Body), minSpaceRequired.EndSection);
                }
            }

            // Reached when the content failed in the given space or split within size; unlimited
            // space shows how tall the content is in full.
            var fail = layout(int.MaxValue);
            if (fail.IsFailed)
            {
                return Fail<TR>();
            }

            if (fail.IsPageBreakAfter)
            {
                // Content that would fit inside the cap but did not fit in the given space fails,
                // so the caller can retry with more room.
                return fail.Size <= size
                    ? Fail<TR>()
                    : SliceResults.PageBreakAfter(size, makeResult(size, true, fail.Body), fail.EndSection);
            }
            if (fail.IsCompleted)
            {
                return fail.Size <= size
                    ? Fail<TR>()
                    : Complete(size, makeResult(size, true, fail.Body), fail.EndSection);
            }

            if (fail.IsPageBreak)
            {
                return PageBreak(Clip(size, fail.Tail, makeResult), fail.EndSection);
            }

            // A full-space split taller than the cap is cut and completed; otherwise it keeps
            // splitting under a reduced cap.
            if (fail.Size > size) // not enough space
            {
                return Complete(size, makeResult(size, true, fail.Body), fail.EndSection);
            }
            return Split(fail.Size, makeResult(fail.Size, false, fail.Body), Clip(size - fail.Size, fail.Tail, makeResult), fail.EndSection);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Turns a failure into a thrown LayoutException.InfinitePages instead of returning Fail, so a
    /// caller that would keep retrying on new pages stops.
    /// </summary>
    public static SegmentFactory<TI> EndlessLoopPreventer<TI>(SegmentFactory<TI> layout)
    {
        ILayoutSegment<TI> LayoutLocal(int offset)
        {
            var result = layout(offset);
            if (result.IsFailed)
            {
                throw GrapeCity.ActiveReports.Rendering.Layout.LayoutException.InfinitePages();
            }
            return result;
        }

        return LayoutLocal;
    }

    /// <summary>
    /// A page size of 0 means a split result is never accepted and always becomes a page break.
    /// </summary>
    public static SegmentFactory<TR> KeepTogether<TI, TR>(SegmentFactory<TI> content, Func<ILayoutSegment<TI>, TR> makeResult) =>
        KeepTogether(content, 0, makeResult);

    /// <summary>
    /// Keeps content on one page when it can. A completed result passes through; a split is
    /// accepted only if the content could not be kept together anyway, otherwise the whole content
    /// is pushed to the next page. Example: space 300, pageSize 800, content 500 tall: the 300
    /// split is rejected because content(800) completes, so a page break moves it. With content
    /// 1000 tall, content(800) does not complete and the split is kept.
    /// </summary>
    public static SegmentFactory<TR> KeepTogether<TI, TR>(SegmentFactory<TI> content, int pageSize, Func<ILayoutSegment<TI>, TR> makeResult)
    {
        ILayoutSegment<TR> LayoutLocal(int space)
        {
            var result = content(space);
            if (result.IsFailed)
            {
                return Fail<TR>();
            }

            if (result.IsCompleted)
            {
                return !result.IsPageBreakAfter
                    ? Complete(result.Size, makeResult(result), result.EndSection)
                    : SliceResults.PageBreakAfter(result.Size, makeResult(result), result.EndSection);
            }

            if (result.IsPageBreak)
            {
                return PageBreak(KeepTogether(result.Tail, pageSize, makeResult), result.EndSection);
            }

            if (pageSize > 0 && !result.IsPageBreak)
            {
                // This calls content a second time with the full page size only to test whether it
                // would complete there.
                if (pageSize < space || !content(pageSize).IsCompleted)
                {
                    return Split(result.Size, makeResult(result), result.Tail.Convert(makeResult), result.EndSection);
                }
            }

            // The page break restarts the original content, not the split tail, so the first part
            // laid out here is discarded.
            return PageBreak(content.Convert(makeResult), EndSection.PageBreak);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Maps only the body of every slice, now and in all tails.
    /// </summary>
    public static SegmentFactory<TR> Convert<TR, TI>(
        this SegmentFactory<TI> layout,
        Func<TI, TR> cnv) =>
        size => layout(size).Convert(cnv);

    /// <summary>
    /// The converter sees the whole segment, so it can use its size or state; tails are wrapped
    /// recursively so later slices are mapped too.
    /// </summary>
    public static SegmentFactory<TR> Convert<TR, TI>(
        this SegmentFactory<TI> layout,
        Func<ILayoutSegment<TI>, TR> cnv)
    {
        ILayoutSegment<TR> LayoutLocal(int size)
        {
            var result = layout(size);
            if (result.IsFailed)
            {
                return Fail<TR>();
            }
            if (result.IsPageBreak)
            {
                return PageBreak(result.Tail.Convert(cnv), result.EndSection);
            }
            if (result.IsPageBreakAfter)
            {
                return SliceResults.PageBreakAfter(result.Size, cnv(result), result.EndSection);
            }
            return result.IsCompleted
                ? Complete(result.Size, cnv(result), result.EndSection)
                : Split(result.Size, cnv(result), result.Tail.Convert(cnv), result.EndSection);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Aliases for Convert, called with method syntax in PreventOrphans and WithFooter.
    /// </summary>
    public static SegmentFactory<TR> Select<TR, TI>(this SegmentFactory<TI> layout, Func<ILayoutSegment<TI>, TR> cnv) => layout.Convert(cnv);

    public static SegmentFactory<TR> Select<TR, TI>(this SegmentFactory<TI> layout, Func<TI, TR> cnv) => layout.Convert(cnv);

    /// <summary>
    /// Same mapping as the factory version, applied to a segment already produced; a page break
    /// keeps no body and only its tail is wrapped.
    /// </summary>
    public static ILayoutSegment<TR> Convert<TR, TI>(this ILayoutSegment<TI> result, Func<TI, TR> cnv) =>
        result.IsFailed ? Fail<TR>() :
        result.IsPageBreak ? PageBreak(result.Tail.Convert(cnv), result.EndSection) :
        result.IsPageBreakAfter ? SliceResults.PageBreakAfter(result.Size, cnv(result.Body), result.EndSection) :
        result.IsCompleted ? Complete(result.Size, cnv(result.Body), result.EndSection) :
            Split(result.Size, cnv(result.Body), result.Tail.Convert(cnv), result.EndSection);

    /// <summary>
    /// A null list is returned as is, even when a page break was asked for.
    /// </summary>
    public static LazyList<SegmentFactory<TI>> ApplyPageBreak<TI>(this LazyList<SegmentFactory<TI>> layouts, PageBreakLocation pageBreak, EndSection endSection)
    {
        if (pageBreak != PageBreakLocation.None)
        {
            var l = PageBreakList<TI>(pageBreak, endSection);
            if (layouts == null)
                return layouts;

            layouts = l(layouts);
        }
        return layouts;
    }

    /// <summary>
    /// Returns a list transform: Start breaks before every layout, End after every layout,
    /// StartAndEnd before the first and after every one, Between before every layout but the first.
    /// Example for Between: [a, b, c] becomes [a, break+b, break+c].
    /// </summary>
    public static Func<LazyList<SegmentFactory<TI>>, LazyList<SegmentFactory<TI>>> PageBreakList<TI>(PageBreakLocation pageBreak, EndSection endSection)
    {
        switch (pageBreak)
        {
            // adds a page break before each layout in a sequence
            case PageBreakLocation.Start:
                return layouts => layouts.Select(layout => PageBreakBefore(layout, endSection));
            // adds a page break after each layout in a sequence
            case PageBreakLocation.End:
                return layouts => layouts.Select(layout => PageBreakAfter(layout, endSection));
            // adds a page break before the first and after each layout in a sequence
            case PageBreakLocation.StartAndEnd:
                return layouts => LazyListExtensions.Cons(PageBreakBefore(layouts.Head, endSection), layouts.Tail).Select(layout => PageBreakAfter(layout, endSection));
            // adds a page break between layouts in a sequence
            case PageBreakLocation.Between:
                return layouts => LazyListExtensions.Cons(layouts.Head, layouts.Tail.Select(layout => PageBreakBefore(layout, endSection)));
            default:
                return layouts => layouts;
        }
    }

    /// <summary>
    /// The first call returns only a page break whose continuation is the layout itself, so its
    /// content starts in the next slice; the space argument is not used.
    /// </summary>
    public static SegmentFactory<TI> PageBreakBefore<TI>(
        SegmentFactory<TI> layout,
        EndSection endSection = EndSection.PageBreak) =>
        size => PageBreak(layout, endSection);

    /// <summary>
    /// A failure is returned unchanged; a completed or page-break-after result becomes
    /// page-break-after with the given end section in place of the child's; a split keeps splitting
    /// with the wrapper moved to the tail, so the break follows the last slice.
    /// </summary>
    public static SegmentFactory<TI> PageBreakAfter<TI>(
        SegmentFactory<TI> layout,
        EndSection endSection = EndSection.PageBreak) =>
        size => {
                var r = layout(size);

                if (r.IsFailed)
                    return r;

                return r.IsCompleted || r.IsPageBreakAfter
                    ? SliceResults.PageBreakAfter(r.Size, r.Body, endSection)
                    : Split(r.Size, r.Body, PageBreakAfter(r.Tail, endSection), r.EndSection);
            };

    /// <summary>
    /// Takes exactly the space offered, whatever it is, and builds the body for that size.
    /// </summary>
    public static SegmentFactory<TI> Fill<TI>(Func<int, TI> fillSpace) =>
        // we accept free space and give back fill
        space => Complete(space, fillSpace(space), EndSection.None);

    /// <summary>
    /// The header repeats on every slice above a body that itself repeats the footer after it; the
    /// body-footer pair travels as one segment and is unpacked into GroupResult.
    /// </summary>
    public static SegmentFactory<TR> Group<TH, TB, TF, TR>(
        SegmentFactory<TH> header,
        SegmentFactory<TB> body,
        SegmentFactory<TF> footer,
        Func<int, GroupResult<TH, TB, TF>, TR> makeResult)
    {
        TR SelectH(int size, ILayoutSegment<TH> h, ILayoutSegment<Pair<ILayoutSegment<TB>, ILayoutSegment<TF>>> bf) =>
            makeResult(size, new GroupResult<TH, TB, TF>
            {
                Header = h,
                Body = bf?.Body.bs,
                Footer = bf?.Body.fs
            });
        return Repeat<TH, Pair<ILayoutSegment<TB>, ILayoutSegment<TF>>, TR>(
            header,
            RepeatFooter<TB, TF, Pair<ILayoutSegment<TB>, ILayoutSegment<TF>>>(
                body,
                footer,
                (size, bs, fs) => new Pair<ILayoutSegment<TB>, ILayoutSegment<TF>>(bs, fs),
                takeAllSpace: false),
            SelectH,
            takeAllSpace: false);
    }

    /// <summary>
    /// Chooses how header, body and footer combine from the options. Header handling wraps the body
    /// first, then footer handling wraps that result, so the footer logic treats header plus body
    /// as one body.
    /// </summary>
    public static SegmentFactory<T> Group<T>(
        SegmentFactory<T> header,
        SegmentFactory<T> body,
        SegmentFactory<T> footer,
        SegmentFactory<T> filler,
        GroupOptions options,
        Func<int, ILayoutSegment<T>, ILayoutSegment<T>, ILayoutSegment<T>, T> combine)
    {
        if (combine == null)
        {
            throw new ArgumentNullException(nameof(combine));
        }

        // Adapters fit two segments into the four slots of combine; each leaves one slot null.
        var combineH = new Func<int, ILayoutSegment<T>, ILayoutSegment<T>, T>((size, h, b) => combine(size, h, b, null));
        var combineF = new Func<int, ILayoutSegment<T>, ILayoutSegment<T>, T>((size, b, f) => combine(size, null, b, f));

        var combineB = new Func<int, ILayoutSegment<T>, ILayoutSegment<T>, T>((size, h, f) => combine(size, h, null, f));


        // Without a body the options are not consulted.
        if (body == null)
        {
            if (header == null && footer == null)
            {
                throw new ArgumentNullException(nameof(body));
            }
            // Without a body the header and footer are simply stacked; without a header too, the
            // footer comes to combine in the header slot, where TableLayoutBuilder expects it.
            return StackPair(header, footer, 1, combineB);
        }

        if (header == null && footer == null)
        {
            // No header and no footer: the body is returned as is and the options are ignored.
            return body;
        }

        // Both repeat flags with the footer not pinned to the bottom use nested
        // Repeat/RepeatFooter, bypassing orphan control and parallelism.
        if (options.RepeatHeader && options.RepeatFooter && !options.PrintFooterAtBottom)
        {
            return Repeat(header, RepeatFooter(body, footer, combineF), combineH);
        }

        var optionPreventOrphanStepback = options.PreventOrphanStepback;

        // default value for OrphanStepback is 5
        const int defaultStepback = 5;

        // 0 means "use the default", so a step back of 0 cannot be requested.
        if (optionPreventOrphanStepback == 0)
        {
            optionPreventOrphanStepback = defaultStepback;
        }

        // In order of precedence: a repeated header, a header kept with the start of the body by
        // stepping back, or a plain stack that may use parallel layout.
        if (header != null)
        {
            if (options.RepeatHeader)
            {
                body = Repeat(header, body, combineH, false, 0, options.OptimismEnabled);
            }
            else if (options.PreventOrphanedHeader)
            {
                body = PreventOrphans(header, body, optionPreventOrphanStepback, combineH);
            }
            else
            {
                body = StackPair(header, body, options.ParallelismDegree, combineH);
            }
        }

        if (footer != null)
        {
            // With the footer pinned to the bottom, the filler can first be kept with the body by
            // orphan control, but only when nothing repeats.
            if (options.PrintFooterAtBottom)
            {
                if (options.PreventOrphanedFooter && !options.RepeatFooter && !options.RepeatHeader)
                {
                    body = PreventOrphans(body, filler, optionPreventOrphanStepback, combineF);
                }

                body = GroupWithFooter(body, filler, footer, options, combine);
            }
            else if (options.PreventOrphanedFooter || options.RepeatFooter)
            {
                body = options.RepeatFooter ?
                    RepeatFooter(body, footer, combineF) :
                    PreventOrphans(body, footer, optionPreventOrphanStepback, combineF);
            }
            else
            {
                body = StackWithFooter(body, footer, combineF);
            }
        }
        return body;
    }

    /// <summary>
    /// Places the body, then the footer in the space left. A split body continues through this
    /// function; a page-break-after body or a footer that fails here moves the footer alone to the
    /// next slice; a split footer continues alone.
    /// </summary>
    private static SegmentFactory<T> StackWithFooter<T>(SegmentFactory<T> body, SegmentFactory<T> footer, Func<int, ILayoutSegment<T>, ILayoutSegment<T>, T> combine)
    {
        if (body == null)
        {
            // A null body means only the footer is left; degree 0 means the stack runs
            // sequentially.
            return StackPair(null, footer, 0, (size, f, _) => combine(size, null, f));
        }

        ILayoutSegment<T> LayoutLocal(int offset)
        {
            var br = body(offset);
            if (br.IsFailed)
            {
                return Fail<T>();
            }

            if (br.IsSplit)
            {
                var rest = StackWithFooter(br.Tail, footer, combine);
                return !br.IsPageBreak
                    ? Split(br.Size, combine(br.Size, br, null), rest, br.EndSection)
                    : PageBreak(rest, br.EndSection);
            }

            if (br.IsPageBreakAfter)
            {
                return Split(br.Size, br.Body, StackWithFooter(null, footer, combine), br.EndSection);
            }

            // The footer gets only the space left after this slice of the body.
            var fr = footer(offset - br.Size);
            if (fr.IsFailed)
            {
                return Split(br.Size, combine(br.Size, br, null), StackWithFooter(null, footer, combine), EndSection.None);
            }

            var size = br.Size + fr.Size;
            if (fr.IsSplit)
            {
                // A footer that broke the page contributes no segment to this slice.
                return Split(size, combine(size, br, fr.IsPageBreak ? null : fr), StackWithFooter(null, fr.Tail, combine), EndSection.None);
            }

            return Complete(size, combine(size, br, fr), EndSection.None);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Null parts are dropped before stacking, so when only one part is given it arrives in the
    /// first slot of combine; an empty stack calls combine with two nulls.
    /// </summary>
    private static SegmentFactory<T> StackPair<T>(SegmentFactory<T> first, SegmentFactory<T> second, int parallelismDegree, Func<int, ILayoutSegment<T>, ILayoutSegment<T>, T> combine) =>
        ParallelStack(
            new[] { first, second }.Where(x => x != null).ToLazyList(),
            parallelismDegree,
            (size, r) => !r.IsEmpty() ? combine(size, r.Head, r.Tail?.Head) : combine(size, null, null));

    /// <summary>
    /// Keeps the first completed result of the layout and returns it on every later call, across
    /// all slices that share this factory. Example: a completed size of 40 is returned again for
    /// space 100, and space 30 gives a failure without calling the layout. Results that are not
    /// completed are not kept, so the layout is called again next time.
    /// </summary>
    public static SegmentFactory<T> Memoize<T>(SegmentFactory<T> layout)
    {
        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        ILayoutSegment<T> memo = null;

        ILayoutSegment<T> LayoutLocal(int space)
        {
            if (memo == null)
            {
                var result = layout(space);
                // only completed results are remembered
                if (!result.IsCompleted)
                {
                    return result;
                }
                return memo = result;
            }

            // remembered result does not fit into the given space
            if (space < memo.Size)
            {
                return Fail<T>();
            }

            return memo;
        }

        return LayoutLocal;
    }

    /// <summary>
    /// A null header reduces to the body alone, with null in the header slot of makeResult.
    /// </summary>
    public static SegmentFactory<TR> Repeat<TH, TB, TR>(
        SegmentFactory<TH> header,
        SegmentFactory<TB> body,
        Func<int, ILayoutSegment<TH>, ILayoutSegment<TB>, TR> makeResult,
        bool takeAllSpace = false,
        int attempts = 0,
        bool optimismEnabled = true)
    {
        if (body == null)
        {
            throw new ArgumentNullException(nameof(body));
        }
        if (header == null)
        {
            return body.Convert((ILayoutSegment<TB> p) => makeResult(p.Size, null, p));
        }
        return RepeatCore(header, body, makeResult, takeAllSpace, attempts, optimismEnabled);
    }

    /// <summary>
    /// Lays the header, then the body in the space left, on every slice. attempts counts slices in
    /// which the body placed nothing; on the first such slice the header and body restart together,
    /// and optimismEnabled chooses between returning a page break and retrying at once in the same
    /// space.
    /// </summary>
    private static SegmentFactory<TR> RepeatCore<TH, TB, TR>(
        SegmentFactory<TH> header,
        SegmentFactory<TB> body,
        Func<int, ILayoutSegment<TH>, ILayoutSegment<TB>, TR> makeResult,
        bool takeAllSpace = false,
        int attempts = 0,
        bool optimismEnabled = true)
    {
        if (body == null)
        {
            throw new ArgumentNullException(nameof(body));
        }

        if (header == null)
        {
            throw new ArgumentNullException(nameof(header));
        }

        // Memoized so that a completed header is laid out once and reused on every page at the
        // same size.
        header = Memoize(header);

        ILayoutSegment<TR> LayoutLocal(int space)
        {
            var accumulatedSize = 0;
            var combine = MakeEndSectionCombiner();

            var endSection = EndSection.None;

            // try to fit layout we repeat
            var hr = header(space);
            // The header's end section is recorded even if the header then fails.
            combine(hr.EndSection);
            if (hr.IsFailed)
            {
                return Fail<TR>();
            }

            if (hr.IsPageBreak)
            {
                return PageBreak(
                    Repeat(hr.Tail, body, makeResult, takeAllSpace, attempts, optimismEnabled: true),
                    hr.EndSection);
            }

            accumulatedSize += hr.Size;

            // The body is not tried when the header split or used all the space; both cases count
            // as a failed body.
            var br = hr.IsSplit || space <= accumulatedSize ? Fail<TB>() : body(space - accumulatedSize);

            var nextPageFix = br.IsFailed || br.IsPageBreak;

            endSection = combine(br.EndSection);

            // The first time the body places nothing, this slice places nothing either: header and
            // body (or the body's tail after a break) move on together. A retry without optimism
            // runs with attempts 1, so it takes the later path and yields a slice with the header
            // and no body.
            if (nextPageFix && attempts == 0)
            {
                endSection = combine(EndSection.PageBreak);
                // if failed or page break, we repeat header and whole body from top
                var repeat = Repeat(header, br.Tail ?? body, makeResult, takeAllSpace, br.IsPageBreak ? attempts : attempts + 1, optimismEnabled: true);
                return optimismEnabled
                    ? PageBreak(repeat, endSection)
                    : repeat(space);
            }

            // When the body placed nothing, only the header's size counts.
            accumulatedSize += nextPageFix ?
                0 :
                br.Size;

            // Reports the whole space as used, whatever the content needed.
            if (takeAllSpace)
            {
                accumulatedSize = space;
            }

            var resultc = makeResult(accumulatedSize, hr, nextPageFix ? null : br);
            var isPageFinished = (hr.IsCompleted) && (!nextPageFix);

            // Example: attempts 0 and a completed header with a placed body reset the count to 0;
            // a slice with no body, or attempts of 2 or more, add one.
            var nextAttempts = attempts <= 1 & isPageFinished ? 0 : attempts + 1;

            if (!(hr.IsCompleted) || !br.IsCompleted)
            {
                // When the header has no tail, it is passed again only if nextAttempts is 0;
                // otherwise Repeat gets a null header and lays out the body alone.
                var tail = Repeat(hr.Tail ?? (nextAttempts == 0 ? header : null), br.Tail ?? body, makeResult, takeAllSpace, nextAttempts, true);

                return Split(accumulatedSize, resultc, tail, endSection);
            }

            if (!br.IsPageBreakAfter)
            {
                return Complete(accumulatedSize, resultc, endSection);
            }

            return SliceResults.PageBreakAfter(accumulatedSize, resultc, endSection);
        }

        return LayoutLocal;
    }

    // NOTE: this function works the same as Repeat with the footer repeated after the body
    public static SegmentFactory<TR> RepeatFooter<TB, TF, TR>(
        SegmentFactory<TB> body,
        SegmentFactory<TF> footer,
        Func<int, ILayoutSegment<TB>, ILayoutSegment<TF>, TR> makeResult,
        bool takeAllSpace = false) =>
            Repeat<TF, TB, TR>(footer, body, (size, f, b) => makeResult(size, b, f), takeAllSpace, 0, true);

    /// <summary>
    /// Keeps l2 from being left alone: when l2 places nothing after l1, l1 is laid out again in
    /// stepback less space so part of it moves on with l2. Example: offset 100, l1 completes at 98,
    /// l2 gets nothing in 2; with stepback 5, l1 is tried in 93 and its tail or l2 continues in the
    /// next slice. If l1 is not taller than stepback or the retry fails, both go to the next page.
    /// </summary>
    public static SegmentFactory<TR> PreventOrphans<T, TR>(
        SegmentFactory<T> l1,
        SegmentFactory<T> l2,
        int stepback,
        Func<int, ILayoutSegment<T>, ILayoutSegment<T>, TR> makeResult)
    {
        if (l1 == null)
        {
            throw new ArgumentNullException(nameof(l1));
        }

        if (l2 == null)
        {
            throw new ArgumentNullException(nameof(l2));
        }

        ILayoutSegment<TR> LayoutLocal(int offset)
        {
            if (offset <= 0)
            {
                return Fail<TR>();
            }

            var rFirst = l1(offset);

            if (rFirst.IsFailed)
            {
                return Fail<TR>();
            }

            if (rFirst.IsPageBreak)
            {
                return PageBreak(
                    PreventOrphans(rFirst.Tail, l2, stepback, makeResult),
                    rFirst.EndSection);
            }

            // A split l1 ends this slice without trying l2, and the continuation still guards l2.
            if (rFirst.IsSplit)
            {
                return Split(
                    rFirst.Size,
                    makeResult(rFirst.Size, rFirst, null),
                    PreventOrphans(rFirst.Tail, l2, stepback, makeResult),
                    rFirst.EndSection);
            }

            var rSecond = l2(offset - rFirst.Size);

            if (rSecond.IsNotEmpty())
            {
                // The continuation is null when l2 completed, Zero when it ended with a page break
                // after, and otherwise l2's tail with its slices in the first slot of makeResult.
                var tail = rSecond.IsPageBreakAfter ? Zero<TR>() :
                    rSecond.IsCompleted ? null :
                    rSecond.Tail.Select(makeResultChop(makeResult));

                return SplitOrComplete(rFirst.Size + rSecond.Size, makeResult(rFirst.Size + rSecond.Size, rFirst, rSecond), tail, rSecond.EndSection);
            }
            // we failed to place layout l2, we step back and try to fit l1 into less space
            if (rFirst.Size > stepback)
            {
                // The retry subtracts stepback from l1's own size, not from the offset.
                var rFirstAdjust = l1(rFirst.Size - stepback);
                if (!rFirstAdjust.IsFailed)
                {
                    if (rFirstAdjust.IsPageBreak)
                    {
                        return PageBreak(
                            PreventOrphans(rFirstAdjust.Tail, l2, stepback, makeResult),
                            rFirstAdjust.EndSection);
                    }

                    var resultC = makeResult(rFirstAdjust.Size, rFirstAdjust, null);
                    return rFirstAdjust.IsSplit
                        ? Split(rFirstAdjust.Size, resultC, PreventOrphans(rFirstAdjust.Tail, l2, stepback, makeResult), rFirstAdjust.EndSection)
                        : SplitOrComplete(rFirstAdjust.Size, resultC, l2.Select(makeResultChop(makeResult)), rFirstAdjust.EndSection);
                }
            }

            // we failed to do orphan prevention, both layouts go to the next page
            return PageBreak(Stack(l1 | LazyListExtensions.Cons(l2), makeResultStack(makeResult)), EndSection.PageBreak);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Maps a stacked list of up to two segments into the first and second slots.
    /// </summary>
    private static Func<int, LazyList<ILayoutSegment<T0>>, T1> makeResultStack<T0, T1>(Func<int, ILayoutSegment<T0>, ILayoutSegment<T0>, T1> makeResult)
        => (size, items) => makeResult(size, items.Head, items.Tail?.Head);

    /// <summary>
    /// Puts a single segment into the first slot and leaves the second null.
    /// </summary>
    private static Func<ILayoutSegment<T0>, T1> makeResultChop<T0, T1>(Func<int, ILayoutSegment<T0>, ILayoutSegment<T0>, T1> makeResult)
        => result => makeResult(result.Size, result, null);

    /// <summary>
    /// A completed layout is moved to the end of the space: shiftResult gets the gap above it.
    /// Example: offset 200 and a result of 50 give a shift of 150; the slice reports 200, or 0 when
    /// isSliced. Anything not completed is passed on through makeResult.
    /// </summary>
    public static SegmentFactory<TR> PlaceAtEnd<TI, TR>(SegmentFactory<TI> layout, bool isSliced, Func<int, TI, TR> shiftResult, Func<TI, TR> makeResult)
    {
        ILayoutSegment<TR> LayoutLocal(int offset)
        {
            var r = layout(offset);
            return r.IsCompleted ? Complete(isSliced ? 0 : offset, shiftResult(offset - r.Size, r.Body), r.EndSection) : r.Convert(makeResult);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Uses fillEmpty both for ordinary empty pages and for the last one.
    /// </summary>
    public static SegmentFactory<TR> FillSpace<TI, TF, TR>(
        SegmentFactory<TI> layout,
        Func<int, bool> isLast,
        SegmentFactory<TF> fill,
        SegmentFactory<TF> fillEmpty,
        Func<int, TI, TF, TR> makeResult)
    {
        return FillSpace(layout, 0, isLast, fill, fillEmpty, fillEmpty, makeResult);
    }

    /// <summary>
    /// On every slice lays the layout, then fills the space left. pageNumber counts slices from the
    /// given start and isLast decides whether a slice is the last. It completes only when the
    /// layout is done (or zero) on a slice isLast accepts; until then it keeps splitting with
    /// filler. Example: the layout completes on page 0, isLast(0) is false and isLast(1) is true:
    /// page 0 gets content plus fill, page 1 gets fillEmptyLast (or fill) and completes.
    /// </summary>
    public static SegmentFactory<TR> FillSpace<TI, TF, TR>(
        SegmentFactory<TI> layout,
        int pageNumber,
        Func<int, bool> isLast,
        SegmentFactory<TF> fill,
        SegmentFactory<TF> fillEmpty,
        SegmentFactory<TF> fillEmptyLast,
        Func<int, TI, TF, TR> makeResult)
    {
        ILayoutSegment<TR> LayoutLocal(int offset)
        {
            var isPageLast = isLast(pageNumber);
            var layoutIsZero = layout.IsZero();

            var layoutResult = layout(offset);
            // A zero layout may fail without stopping the fill; its size is still used below.
            if (layoutResult.IsFailed && !layoutIsZero)
            {
                return Fail<TR>();
            }

            var accumulatedOffset = layoutResult.Size;

            var fillResult = layoutIsZero
                ? (isPageLast ? fillEmptyLast ?? fill : fillEmpty ?? fill)(offset - layoutResult.Size)
                : fill(offset - layoutResult.Size);

            var fr = fillResult.Body;

            accumulatedOffset += fillResult.Size;

            // A page-break-after layout that is not completed gets a default fill body, though the
            // fill's size still counts.
            var resultC = layoutIsZero || !layoutResult.IsPageBreakAfter
                ? makeResult(accumulatedOffset, layoutResult.Body, fillResult.Body)
                : makeResult(accumulatedOffset, layoutResult.Body, layoutResult.IsCompleted ? fr : default(TF));

            if ((layoutIsZero || layoutResult.IsCompleted) && isPageLast)
            {
                return Complete(accumulatedOffset, resultC, layoutResult.EndSection);
            }

            // A finished layout has no tail, so Zero keeps the filler pages going until isLast
            // accepts one.
            var tail = FillSpace(layoutResult.Tail ?? Zero<TI>(), pageNumber + 1, isLast, fill, fillEmpty, fillEmptyLast, makeResult);
            return Split(accumulatedOffset, resultC, tail, layoutResult.EndSection);
        }
        return LayoutLocal;
    }

    /// <summary>
    /// Creates layouts by index and places completed ones one after another until the space runs
    /// out or one does not complete; that one is discarded. The index lives in the closure, so a
    /// later call continues numbering unless reset is set. Example: offset 100 and items of 30
    /// place items 0-2 (size 90); item 3 does not complete in 10, and the next call starts at index
    /// 3. It always completes, with a default result if nothing was placed.
    /// </summary>
    public static SegmentFactory<TR> Replicate<T, TR>(Func<int, SegmentFactory<T>> makeLayout, Func<int, LazyList<T>, TR> makeResult, bool reset = false)
    {
        var index = 0;

        ILayoutSegment<TR> LayoutLocal(int offset)
        {
            if (reset)
            {
                index = 0;
            }

            var items = LazyListExtensions.Nil<T>();
            var n = 0;
            var combine = MakeEndSectionCombiner();
            var endSection = EndSection.None;

            while (offset > 0)
            {
                var result = makeLayout(index)(offset);
                if (!result.IsCompleted)
                {
                    break;
                }
                items = result.Body | items;
                offset -= result.Size;
                n += result.Size;
                endSection = combine(result.EndSection);
                index++;
            }

            items = items.Reverse();

            var resultC = !items.IsEmpty()
                ? makeResult(n, items)
                : default(TR);

            return Complete(n, resultC, endSection);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Reserves the footer first, which must complete in the full space, then lays the head in what
    /// is left. If the head completes, both share the slice. Otherwise the head is laid out again
    /// in the full space without the footer, and the footer follows in a later slice.
    /// </summary>
    public static SegmentFactory<TR> WithFooter<TH, TB, TR>(
        SegmentFactory<TH> head,
        SegmentFactory<TB> footer,
        Func<int, ILayoutSegment<TH>, ILayoutSegment<TB>, TR> makeResult)
    {
        if (head == null)
        {
            throw new ArgumentNullException(nameof(head));
        }
        if (footer == null)
        {
            throw new ArgumentNullException(nameof(footer));
        }

        ILayoutSegment<TR> LayoutLocal(int offset)
        {
            var rf = footer(offset);
            if (!rf.IsCompleted)
            {
                return Fail<TR>();
            }

            var hr = head(offset - rf.Size);

            // Page breaks in the head are skipped by calling their tails in the same space, not
            // passed on.
            while (hr.IsPageBreak)
            {
                hr = hr.Tail(offset - rf.Size);
            }

            if (hr.IsCompleted)
            {
                var resultHF = makeResult(hr.Size + rf.Size, hr, rf);
                return Complete(hr.Size + rf.Size, resultHF, EndSection.None);
            }

            hr = head(offset);

            while (hr.IsPageBreak)
            {
                hr = hr.Tail(offset);
            }

            if (hr.IsFailed)
            {
                return Fail<TR>();
            }

            var sizeH = hr.Size;

            // A head that was not split already ended here, so only the footer remains, in the
            // second slot of makeResult.
            var tail = hr.IsSplit
                ? WithFooter(hr.Tail, footer, makeResult)
                : footer.Select((ILayoutSegment<TB> r) => makeResult(r.Size, null, r));

            var resultH = makeResult(sizeH, hr, null);
            return Split(sizeH, resultH, tail, EndSection.None);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Tags each slice with an arrangement built from firstPass and whether the slice completes the
    /// content; tails always get firstPass false, while a page break keeps the current value
    /// because nothing was placed.
    /// </summary>
    public static SegmentFactory<TR> Arrange<TI, TR>(
        SegmentFactory<TI> layout,
        Func<Arrangement, TI, TR> makeResult,
        bool firstPass = false)
    {
        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        ILayoutSegment<TR> LayoutLocal(int offset)
        {
            var r = layout(offset);
            if (r.IsFailed)
            {
                return Fail<TR>();
            }

            if (r.IsPageBreak)
            {
                return PageBreak(Arrange(r.Tail, makeResult, firstPass), r.EndSection);
            }

            var isCompleted = r.IsCompleted;

            var resultC = makeResult(ArrangementHelper.CreateArrangement(firstPass, isCompleted), r.Body);

            if (isCompleted)
            {
                if (!r.IsPageBreakAfter)
                {
                    return Complete(r.Size, resultC, r.EndSection);
                }

                return SliceResults.PageBreakAfter(r.Size, resultC, r.EndSection);
            }

            var tail = Arrange(r.Tail, makeResult, false);

            return Split(r.Size, resultC, tail, r.EndSection);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Lets at most one leading page break through: the first call passes it on, and every
    /// continuation runs with suppressLeading, where breaks at the start of a slice are skipped by
    /// calling their tails in the same space, up to five times.
    /// </summary>
    public static SegmentFactory<T> SuppressPageBreaks<T>(
        SegmentFactory<T> layout,
        bool suppressLeading = false)
    {
        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        ILayoutSegment<T> LayoutLocal(int space)
        {
            var r = layout(space);
            var combine = MakeEndSectionCombiner();
            // The merged end section includes the sections of skipped breaks and is given to new
            // split or page break results; a result returned unchanged keeps its own.
            var combinedEndSection = combine(r.EndSection);
            if (suppressLeading)
            {
                // in case of page break `r.Size` is 0, so the number of rounds is limited
                const int rounds = 5;
                var round = rounds;
                while (r.IsPageBreak && round-- > 0)
                {
                    r = r.Tail(space);
                    combinedEndSection = combine(r.EndSection);
                }
            }
            else if (r.IsPageBreak)
            {
                return PageBreak(SuppressPageBreaks(r.Tail, suppressLeading: true), combinedEndSection);
            }

            return !r.IsSplit
                ? r
                : Split(r.Size, r.Body, SuppressPageBreaks(r.Tail, suppressLeading: true), combinedEndSection);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Makes the content take at least size across slices: if the layout already reaches size, it
    /// passes through with null for updateResult. Otherwise the slice reports min(space, size),
    /// updateResult gets that size, and a tail, if there is one, carries size minus the slice size.
    /// Example: size 120, space 100, the layout splits at 60: the slice reports 100 and the tail
    /// must take at least 20.
    /// </summary>
    public static SegmentFactory<TR> TakeAtLeast<TI, TR>(
        SegmentFactory<TI> layout,
        int size,
        Func<int?, TI, TR> updateResult)
    {
        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        ILayoutSegment<TR> LayoutLocal(int space)
        {
            // we want to take at least our size, or more if the layout wants
            var result = layout(space);

            if (result.IsFailed)
            {
                return Fail<TR>();
            }

            if (result.Size >= size)
            {
                return result.Convert(r => updateResult(null, r));
            }

            if (result.IsPageBreak)
            {
                // we will continue next page with tail of returned result
                return PageBreak(TakeAtLeast(result.Tail, size, updateResult), result.EndSection);
            }

            var sliceSize = Math.Min(space, size);

            var resultC = updateResult(sliceSize, result.Body);

            var tail = NullGuard.IfNotNull(result.Tail, t => TakeAtLeast(t, size - sliceSize, updateResult));
            // The end section of the layout is not carried into this result.
            return SplitOrComplete(sliceSize, resultC, tail, EndSection.None);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Keeps the footer at the bottom: the footer is laid out first in the full space, the body
    /// gets what is left, the filler takes the rest, and combine gets body, filler and footer
    /// together. Example: offset 500, footer 50, body completing at 300: the filler is given 150.
    /// </summary>
    internal static SegmentFactory<T> GroupWithFooter<T>(
        SegmentFactory<T> body,
        SegmentFactory<T> filler,
        SegmentFactory<T> footer,
        GroupOptions options,
        Func<int, ILayoutSegment<T>, ILayoutSegment<T>, ILayoutSegment<T>, T> combine)
    {
        if (filler == null)
        {
            throw new ArgumentNullException(nameof(filler));
        }

        if (footer == null)
        {
            throw new ArgumentNullException(nameof(footer));
        }

        ILayoutSegment<T> LayoutLocal(int offset)
        {
            var remainingSize = offset;

            var fr = footer(remainingSize);

            if (fr.IsFailed)
            {
                return Fail<T>();
            }

            remainingSize -= fr.Size;

            // arrange
            var gr = body(remainingSize);

            remainingSize -= gr.Size;

            if (gr.IsPageBreak)
            {
                return PageBreak(GroupWithFooter(gr.Tail ?? Zero<T>(), filler, footer, options, combine), gr.EndSection);
            }

            // Without a repeated footer, an unfinished body is laid out again in the full space
            // with no footer or filler, and the footer waits for a later slice.
            if (!gr.IsCompleted && !body.IsZero() && !options.RepeatFooter)
            {
                gr = body(offset);
                return Split(gr.Size, combine(gr.Size, gr.Body == null ? null : gr, null, null), GroupWithFooter(gr.Tail ?? Zero<T>(), filler, footer, options, combine), gr.EndSection);
            }

            if (gr.IsFailed && !body.IsZero())
            {
                return Fail<T>();
            }

            // fill remaining space
            var fillerResult = filler(remainingSize);
            // A failed filler is dropped, adding no size.
            if (fillerResult.IsFailed)
            {
                fillerResult = null;
            }

            // sizes
            var sizeBodyFiller = gr.Size + (fillerResult?.Size ?? 0);
            var totalSize = sizeBodyFiller + fr.Size;

            return SplitOrComplete(
                totalSize,
                combine(totalSize, gr.Body == null ? null : gr, fillerResult, fr),
                gr.IsSplit
                    ? GroupWithFooter(gr.Tail ?? Zero<T>(), filler, footer, options, combine)
                    : null,
                gr.EndSection);
        }

        return LayoutLocal;
    }

    /// <summary>
    /// Holds one shared instance per T, which IsZero compares by reference.
    /// </summary>
    private static class EmptyLayout<T>
    {
        public static readonly SegmentFactory<T> Instance = offset => Complete(0, default(T), EndSection.None);
    }

    /// <summary>
    /// Filled by the four-type Group: Body and Footer are null when the body-footer pair segment is
    /// null.
    /// </summary>
    public struct GroupResult<TH, TB, TF>
    {
        public ILayoutSegment<TH> Header;
        public ILayoutSegment<TB> Body;
        public ILayoutSegment<TF> Footer;
    }
}
