/*
 * Extension methods for lazy sequences: slicing a list, enumerating a source on a background
 * thread through a bounded queue, stopping on cancellation, reporting progress, interleaving
 * sequences, and pairing items with their neighbours. In the background pair, ForceInBackground
 * starts a producer thread that fills a ConcurrentQueue and signals events. EnumerableQueue drains
 * that queue on the consumer's thread, rethrows any exception the producer caught, and calls
 * StopThread when enumeration ends or is abandoned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
public static class EnumerableExtension
{
    public static IEnumerable<T> Range<T>(this IList<T> list, int startIndex, int count)
    {
        // Stops at whichever comes first, the list end or count items; for example, Count 5,
        // startIndex 3 and count 10 yield indices 3 and 4.
        for (int i = startIndex; i < list.Count && i < startIndex + count; i++)
            yield return list[i];
    }

    public static IEnumerable<T> ForceInBackground<T>(this IEnumerable<T> src, CancellationToken cancellationToken)
    {
        // A maxBufferSize of 0 leaves the buffer unbounded, so the producer never waits for the
        // consumer.
        return ForceInBackground(src, cancellationToken, 0);
    }

    public static IEnumerable<T> ForceInBackground<T>(this IEnumerable<T> src, CancellationToken cancellationToken, int maxBufferSize)
    {
        // stopEvent marks the end of the producer, readyEvent marks items waiting in the buffer,
        // and itemProcessed is set by the consumer after each dequeue.
        ManualResetEvent stopEvent = new ManualResetEvent(false);
        ManualResetEvent readyEvent = new ManualResetEvent(false);
        AutoResetEvent itemProcessed = new AutoResetEvent(false); // wake up signal after item processed
        Exception iteratorException = null;
        ConcurrentQueue<T> buffer = new ConcurrentQueue<T>();
        var thread = new Thread(_ =>
        {
            WaitHandle[] waitHandles = new WaitHandle[] { itemProcessed, cancellationToken.WaitHandle };
            try
            {
                foreach (var item in src)
                {
                    buffer.Enqueue(item);
                    readyEvent.Set(); // in case the consuming thread waits until buffer became not empty
                    if (maxBufferSize > 0)
                    {
                        // The reset discards signals from earlier dequeues, so only a dequeue
                        // after this point wakes the producer. Any WaitAny result other than 0,
                        // whether cancellation or the 10-second timeout, ends the wait. The buffer
                        // count is re-checked after each dequeue signal, at most 10 times.
                        itemProcessed.Reset();
                        for (int retryCount = 0; buffer.Count >= maxBufferSize && retryCount < 10; retryCount++)
                        {
                            // wait until item is processed (main thread has decreased counter) or timeout
                            if (WaitHandle.WaitAny(waitHandles, (1000 * 10)) != 0)
                                break; // cancelled
                        }
                    }
                    if (cancellationToken.IsCancellationRequested)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Stored here and rethrown on the consumer's thread after the items already queued
                // have been yielded.
                iteratorException = ex;
            }
            // Set on normal completion, after a break, and after an exception, so the consumer's
            // wait always ends.
            stopEvent.Set();
        });
        thread.Start();
        // The thread is already running, so the producer works ahead even before the caller starts
        // enumerating.
        return EnumerableQueue(buffer, readyEvent, stopEvent, itemProcessed, () => iteratorException, thread);
    }

    static IEnumerable<T> EnumerableQueue<T>(ConcurrentQueue<T> buffer, ManualResetEvent readyEvent, ManualResetEvent stopEvent, AutoResetEvent itemProcessed, Func<Exception> checkException, Thread thread)
    {
        WaitHandle[] waitHandles = new WaitHandle[] { readyEvent, stopEvent };
        try
        {
            T item;
            // WaitAny returns the lowest signalled index, so readyEvent wins over stopEvent. The
            // loop exits once only stopEvent is set, or after an hour with no signal.
            while (WaitHandle.WaitAny(waitHandles, (1000 * 60 * 60)) == 0) // wait until something enqueued in buffer or thread stopped
            {
                while (buffer.Count > 0 && buffer.TryDequeue(out item))
                {
                    itemProcessed.Set();
                    yield return item;
                }
                readyEvent.Reset(); // reset event to wait when buffer became not empty or stopped
            }
            // Yields items enqueued just before the producer stopped.
            while (buffer.Count > 0 && buffer.TryDequeue(out item)) // one more check for enqueued items in buffer
            {
                itemProcessed.Set();
                yield return item;
            }
            var ex = checkException();
            if (ex != null) // if exception occured in thread
                throw ex;
            thread.Join(1000 * 60 * 60);
            waitHandles = null;
        }
        finally
        {
            // Also runs when the caller disposes the enumerator early, for example by breaking out
            // of a foreach, so the producer does not go on filling the buffer.
            StopThread(thread);
        }
    }

    private static void StopThread(Thread thread)
    {
        try
        {
            // On runtimes where Thread.Abort throws PlatformNotSupportedException, the exception
            // is swallowed and the thread keeps running.
            if (thread.IsAlive)
                thread.Abort();
        }
        catch (PlatformNotSupportedException)
        {
            // aborting threads is not supported on this platform
        }
    }

    public static IEnumerable<T> WithCancellation<T>(this IEnumerable<T> items, CancellationToken token)
    {
        foreach (var item in items)
        {
            // The token is checked after each item is fetched, and the fetched item is dropped.
            // ThrowIfCancelled throws OperationCanceledException instead of ending quietly.
            if (token.IsCancellationRequested)
            {
                yield break;
            }
            else
                yield return item;
        }
    }

    public static IEnumerable<T> ThrowIfCancelled<T>(this IEnumerable<T> items, CancellationToken token)
    {
        foreach (var item in items)
        {
            token.ThrowIfCancellationRequested();
            yield return item;
        }
    }

    public static IEnumerable<T> WithProgress<T, T2>(this IEnumerable<T> items, IProgress<T2> progress, Func<T, T2> getProgressInfo)
    {
        foreach (T item in items)
        {
            // Progress is reported only when the consumer asks for the next item, that is, after
            // it has handled this one.
            yield return item;
            if (progress != null)
                progress.Report(getProgressInfo(item));
        }
    }

    public static IEnumerable<T> SelectManyTransposed<T>(this IEnumerable<IEnumerable<T>> src)
    {
        // Interleaves the sequences round-robin. For example, [a1,a2], [b1] and [c1,c2,c3] give
        // a1,b1,c1,a2,c2,c3. Exhausted enumerators are skipped, and the loop ends after a pass
        // that yields nothing.
        IEnumerator<T>[] enums = src.Select(e => e.GetEnumerator()).ToArray();
        try
        {
            bool anyLeft;
            do
            {
                anyLeft = false;
                foreach (var e in enums)
                {
                    if (e.MoveNext())
                    {
                        yield return e.Current;
                        anyLeft = true;
                    }
                }
            } while (anyLeft);
        }
        finally
        {
            Array.ForEach(enums, e => e.Dispose());
        }
    }

        /// <summary>
        /// SelectMany with previous element. For first element the previous result will be default(TResult)
        /// </summary>
        public static IEnumerable<TResult> SelectManyWithPrev<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TResult, TSource, IEnumerable<TResult>> selector)
        {
            using (var sourceEnum = source.GetEnumerator())
            {
                TSource sourceItem;
                // prev is the last result yielded across all source items. If a selector yields
                // nothing, the previous value carries over to the next source item.
                var prev = default(TResult);
                while (sourceEnum.MoveNext())
                {
                    sourceItem = sourceEnum.Current;
                    using (var resultEnum = selector(prev, sourceItem).GetEnumerator())
                    {
                        while (resultEnum.MoveNext())
                        {
                            yield return prev = resultEnum.Current;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The selector receives (previous, current, next), with null for the missing neighbour at
        /// either end. An empty sequence yields nothing, and one item x gives selector(null, x,
        /// null). A null element in the sequence cannot be told apart from a missing neighbour.
        /// </summary>
        public static IEnumerable<TResult> SelectWithPrevNext<T, TResult>(this IEnumerable<T> items, Func<T, T, T, TResult> selector)
            where T : class
        {
            T prev = null;
            T current = null;
            using (var enumerator = items.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    prev = null;
                    current = enumerator.Current;
                    while (enumerator.MoveNext())
                    {
                        yield return selector(prev, current, enumerator.Current);
                        prev = current;
                        current = enumerator.Current;
                    }
                    yield return selector(prev, current, null);
                }
            }
        }
    }
}
