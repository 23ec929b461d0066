/*
 * Provides LINQ-style extensions for rendering code: slicing a list, stopping or throwing on
 * cancellation, reporting progress, interleaving several sequences and projecting with
 * neighbouring elements. ForceInBackground enumerates a source on its own thread into a shared
 * concurrent queue. EnumerableQueue drains that queue on the caller's side. The two sides
 * coordinate through a ready event, a stop event and an item-processed event. An exception from
 * the producer is stored and rethrown to the consumer once the queue is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Collection of enumerables extension function.
    /// </summary>
    public static class EnumerableExtension
    {
        /// <summary>
        /// Stops at whichever comes first, the end of the list or startIndex + count; for a 5-item
        /// list, Range(3, 4) yields only indices 3 and 4.
        /// </summary>
        public static IEnumerable<T> Range<T>(this IList<T> list, int startIndex, int count)
        {
            for (int i = startIndex; i < list.Count && i < (startIndex + count); ++i)
                yield return list[i];
        }

        public static IEnumerable<T> ForceInBackground<T>(this IEnumerable<T> src, CancellationToken cancellationToken)
        {
            return ForceInBackground(src, cancellationToken, 0);
        }

        /// <summary>
        /// This method is not an iterator, so the producer thread starts as soon as it is called,
        /// before the result is enumerated. A maxBufferSize of zero or less disables throttling.
        /// </summary>
        public static IEnumerable<T> ForceInBackground<T>(this IEnumerable<T> src, CancellationToken cancellationToken, int maxBufferSize)
        {
            ManualResetEvent stopEvent = new ManualResetEvent(false), readyEvent = new ManualResetEvent(false);
            AutoResetEvent itemProcessed = new AutoResetEvent(false);
            Exception iteratorException = null;
            ConcurrentQueue<T> buffer = new ConcurrentQueue<T>();

            Thread thread = new Thread((a) =>
            {
                // Index 0 means the consumer dequeued an item; index 1 means cancellation was
                // requested.
                var directEvents = new[] { itemProcessed, cancellationToken.WaitHandle };
                try
                {
                    foreach (T item in src)
                    {
                        buffer.Enqueue(item);
                        readyEvent.Set();
                        if (maxBufferSize > 0)
                        {
                            // While the queue holds maxBufferSize items, the producer waits for
                            // the consumer. A cancellation or a 10-second timeout ends the wait
                            // early, and the loop allows at most 10 rounds. With a limit of 4 and
                            // 4 queued, one dequeue brings the count to 3 and releases the
                            // producer.
                            itemProcessed.Reset();
                            for (int i = 0; buffer.Count >= maxBufferSize && i < 10; ++i)
                            {
                                if (WaitHandle.WaitAny(directEvents, 10000) != 0)
                                    break;
                            }
                        }

                        if (cancellationToken.IsCancellationRequested)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Kept for the consumer, which rethrows it only after yielding everything
                    // already queued.
                    iteratorException = ex;
                }
                // Set on every path, including failure, so the consumer's wait loop always has a
                // way to end.
                stopEvent.Set();
            });

            thread.Start();

            return EnumerableQueue(buffer, readyEvent, stopEvent, itemProcessed, () => iteratorException, thread);
        }

        static IEnumerable<T> EnumerableQueue<T>(ConcurrentQueue<T> buffer, ManualResetEvent readyEvent, ManualResetEvent stopEvent, AutoResetEvent itemProcessed,
                                                 Func<Exception> checkException, Thread thread)
        {
            try
            {
                T item;
                // WaitAny returns the lowest signalled index, so the loop continues while
                // readyEvent is set. It ends on stopEvent or after a one-hour timeout.
                WaitHandle[] waitHnd = new WaitHandle[] { readyEvent, stopEvent };

                // Wait for ready/stop event.
                // Wait should terminate on either stop/ready event.
                while (WaitHandle.WaitAny(waitHnd, 3600000) == 0) // 1 hr
                {
                    while (buffer.Count > 0 && buffer.TryDequeue(out item))
                    {
                        // Signalled before yielding so a throttled producer can resume while the
                        // caller handles the item.
                        itemProcessed.Set();
                        yield return item;
                    }
                    readyEvent.Reset();
                }

                // Return the items left in the buffer.
                while (buffer.Count > 0 && buffer.TryDequeue(out item))
                {
                    itemProcessed.Set();
                    yield return item;
                }

                // If there is exception - rethrow it.
                Exception ex = checkException();
                // Raised only after the remaining items were yielded, so the caller sees every
                // item produced before the failure.
                if (ex != null)
                    throw ex;

                // Wait for thread to exit.
                thread.Join(3600000);
            }
            finally
            {
                try
                {
                    // The finally block also runs when the caller stops enumerating early. In that
                    // case the producer may still be running and is aborted.
                    if (thread.IsAlive)
                        thread.Abort();
                }
                catch (PlatformNotSupportedException)
                {
                    // this exception is thrown in .NET Core
                }
            }
        }

        /// <summary>
        /// The token is checked after the source produces each item, so that item is dropped and
        /// enumeration ends without an exception.
        /// </summary>
        public static IEnumerable<T> WithCancellation<T>(this IEnumerable<T> items, CancellationToken token)
        {
            foreach (T item in items)
            {
                if (token.IsCancellationRequested)
                    yield break;
                yield return item;
            }
        }

        public static IEnumerable<T> ThrowIfCancelled<T>(this IEnumerable<T> items, CancellationToken token)
        {
            foreach (T item in items)
            {
                // Throws OperationCanceledException instead of ending quietly.
                token.ThrowIfCancellationRequested();
                yield return item;
            }
        }

        public static IEnumerable<T> WithProgress<T, T2>(this IEnumerable<T> items, IProgress<T2> progress, Func<T, T2> getProgressInfo)
        {
            foreach (T item in items)
            {
                yield return item;
                // Reported after the caller resumes enumeration, so an item is counted only once
                // the caller has finished with it. If the caller stops early, the last item is
                // never reported.
                progress?.Report(getProgressInfo(item));
            }
        }

        /// <summary>
        /// Yields elements round-robin, skipping exhausted sequences. For [[1,2],[x]] the output is
        /// 1, x, 2. All enumerators are created up front and disposed together.
        /// </summary>
        public static IEnumerable<T> SelectManyTransposed<T>(this IEnumerable<IEnumerable<T>> src)
        {
            IEnumerator<T>[] enumerators = src.Select(a => a.GetEnumerator()).ToArray();
            try
            {
                bool anyNext;
                do
                {
                    anyNext = false;

                    foreach (IEnumerator<T> enumerator in enumerators)
                    {
                        if (!enumerator.MoveNext())
                            continue;
                        yield return enumerator.Current;
                        anyNext = true;
                    }
                }
                while (anyNext);
            }
            finally
            {
                Array.ForEach(enumerators, a => a.Dispose());
            }
        }

        public static IEnumerable<TResult> SelectManyWithPrev<TSource, TResult>(this IEnumerable<TSource> source, Func<TResult, TSource, IEnumerable<TResult>> selector)
        {
            // Before the first result, prev is default(TResult). If a selector call yields
            // nothing, prev keeps its earlier value.
            TResult prev = default(TResult);
            using (var sourceEnumerator = source.GetEnumerator())
            {
                while (sourceEnumerator.MoveNext())
                {
                    TSource next = sourceEnumerator.Current;
                    IEnumerator<TResult> enumeratorResult = selector(prev, next).GetEnumerator();
                    try
                    {
                        while (enumeratorResult.MoveNext())
                        {
                            TResult resultElement = enumeratorResult.Current;
                            prev = resultElement;
                            yield return resultElement;
                        }
                    }
                    finally
                    {
                        if (enumeratorResult != null)
                            enumeratorResult.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Passes (previous, current, next) with null at both ends. For [a,b,c] the calls are
        /// (null,a,b), (a,b,c) and (b,c,null). A single item gives (null,a,null), and an empty
        /// input yields nothing.
        /// </summary>
        public static IEnumerable<TResult> SelectWithPrevNext<T, TResult>(this IEnumerable<T> items, Func<T, T, T, TResult> selector) where T : class
        {
            using (IEnumerator<T> enumerator = items.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    yield break;

                T value1 = null, value2 = enumerator.Current;

                while (enumerator.MoveNext())
                {
                    var value3 = enumerator.Current;
                    yield return selector(value1, value2, value3);
                    value1 = value2;
                    value2 = value3;
                }

                yield return selector(value1, value2, null);
            }
        }
    }
}
