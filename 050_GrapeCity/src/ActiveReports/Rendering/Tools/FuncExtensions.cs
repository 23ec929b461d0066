using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Provides extensions for delegates such as <see cref="Func{TResult}"/>.
    /// </summary>
    public static class FuncExtensions
    {
        internal static TResult Convert<TSource, TResult>(this TSource obj, Func<TSource, TResult> convert)
        {
            return convert(obj);
        }

        /// <summary>
        /// Tries to memoize function result. Caches result for each input once.
        /// </summary>
        /// <typeparam name="T">Func argument type.</typeparam>
        /// <typeparam name="TResult">Func result type.</typeparam>
        /// <param name="func">Func.</param>
        /// <param name="threadSafe">If need to use optimized thread safe dictionary.</param>
        /// <param name="comparer">Key comparer.</param>
        /// <param name="useCacheCondition">Cache is used of condition passed argument is true.</param>
        /// <returns>Memoized function.</returns>
        public static Func<T, TResult> Memoize<T, TResult>(this Func<T, TResult> func, bool threadSafe = false, IEqualityComparer<T> comparer = null, Func<T, bool> useCacheCondition = null)
        {
            // A null func gives back null, not a wrapper, so callers must check the result.
            if (func == null)
            {
                return null;
            }

            IDictionary<T, TResult> mem;
            if (threadSafe)
            {
                mem = comparer != null ? new ConcurrentDictionary<T, TResult>(comparer) : new ConcurrentDictionary<T, TResult>();
            }
            else
            {
                mem = comparer != null ? new Dictionary<T, TResult>(comparer) : new Dictionary<T, TResult>();
            }

            // Results are stored per key, including null or default results, so a repeated key
            // never runs func again while the entry exists. With the concurrent dictionary, two
            // callers that miss at the same time can both run func, and the last write wins. The
            // plain Dictionary has no locking.
            Func<T, TResult> memTryArg = x =>
            {
                if (mem.TryGetValue(x, out var res))
                {
                    return res;
                }

                res = func(x);
                // The cache is never trimmed. It grows by one entry for every distinct key for the
                // lifetime of the returned delegate.
                mem[x] = res;

                return res;
            };

            if (useCacheCondition == null)
            {
                return memTryArg;
            }

            // When the condition is false, func runs every time and its result is never stored.
            return x => useCacheCondition(x) ? memTryArg(x) : func(x);
        }

        /// <summary>
        /// Tries to memoize function result. Caches result for each input once.
        /// </summary>
        /// <typeparam name="T1">Func 1 argument type.</typeparam>
        /// <typeparam name="T2">Func 2 argument type.</typeparam>
        /// <typeparam name="TResult">Func result type.</typeparam>
        /// <param name="func">Func.</param>
        /// <param name="threadSafe">If need to use optimized thread safe dictionary.</param>
        /// <param name="useCacheCondition">Cache is used of condition passed arguments is true.</param>
        /// <returns>Memoized function.</returns>
        public static Func<T1, T2, TResult> Memoize<T1, T2, TResult>(this Func<T1, T2, TResult> func, bool threadSafe = false, Func<T1, T2, bool> useCacheCondition = null)
        {
            // The arguments are packed into a Tuple so the one-argument cache can key on both
            // values, using Tuple2Comparer to compare item by item.
            var memFunc = Memoize(p => func(p.Item1, p.Item2), threadSafe, new Tuple2Comparer<T1, T2>(), useCacheCondition == null ? null : (Func<Tuple<T1, T2>, bool>)(tuple => useCacheCondition(tuple.Item1, tuple.Item2)));

            // A new Tuple is allocated on every call, even when the call is a cache hit.
            return (p1, p2) => memFunc(new Tuple<T1, T2>(p1, p2));
        }

        /// <summary>
        /// Tries to memoize function result. Caches result for each input once.
        /// </summary>
        /// <typeparam name="T1">Func 1 argument type.</typeparam>
        /// <typeparam name="T2">Func 2 argument type.</typeparam>
        /// <typeparam name="T3">Func 3 argument type.</typeparam>
        /// <typeparam name="TResult">Func result type.</typeparam>
        /// <param name="func">Func.</param>
        /// <param name="threadSafe">If need to use optimized thread safe dictionary.</param>
        /// <returns>Memoized function.</returns>
        public static Func<T1, T2, T3, TResult> Memoize<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func, bool threadSafe = false)
        {
            // There is no cache condition here, so every call goes through the cache.
            var memFunc = Memoize(p => func(p.Item1, p.Item2, p.Item3), threadSafe, new Tuple3Comparer<T1, T2, T3>());

            return (p1, p2, p3) => memFunc(new Tuple<T1, T2, T3>(p1, p2, p3));
        }

        /// <summary>
        /// Tries to memoize function result. Caches result for each input once.
        /// </summary>
        /// <typeparam name="T1">Func 1 argument type.</typeparam>
        /// <typeparam name="T2">Func 2 argument type.</typeparam>
        /// <typeparam name="T3">Func 3 argument type.</typeparam>
        /// <typeparam name="TResult">Func result type.</typeparam>
        /// <param name="func">Func.</param>
        /// <param name="threadSafe">If need to use optimized thread safe dictionary.</param>
        /// <param name="useCacheCondition">Cache is used of condition passed arguments is true.</param>
        /// <returns>Memoized function.</returns>
        public static Func<T1, T2, T3, TResult> Memoize<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func, bool threadSafe, Func<T1, T2, T3, bool> useCacheCondition)
        {
            var memFunc = Memoize(p => func(p.Item1, p.Item2, p.Item3), threadSafe, new Tuple3Comparer<T1, T2, T3>(), useCacheCondition == null ? null : (Func<Tuple<T1, T2, T3>, bool>)(tuple => useCacheCondition(tuple.Item1, tuple.Item2, tuple.Item3)));

            return (p1, p2, p3) => memFunc(new Tuple<T1, T2, T3>(p1, p2, p3));
        }

        private class Tuple2Comparer<T1, T2> : IEqualityComparer<Tuple<T1, T2>>
        {
            public bool Equals(Tuple<T1, T2> x, Tuple<T1, T2> y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                // Instances of different runtime types never compare equal, even when their items
                // match.
                if (x.GetType() != y.GetType())
                {
                    return false;
                }

                return EqualityComparer<T1>.Default.Equals(x.Item1, y.Item1) && EqualityComparer<T2>.Default.Equals(x.Item2, y.Item2);
            }

            public int GetHashCode(Tuple<T1, T2> obj)
            {
                // The first hash is multiplied by 397 before the XOR, so (a, b) and (b, a) usually
                // hash differently.
                return (EqualityComparer<T1>.Default.GetHashCode(obj.Item1) * 397) ^ EqualityComparer<T2>.Default.GetHashCode(obj.Item2);
            }
        }

        private class Tuple3Comparer<T1, T2, T3> : IEqualityComparer<Tuple<T1, T2, T3>>
        {
            public bool Equals(Tuple<T1, T2, T3> x, Tuple<T1, T2, T3> y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                return EqualityComparer<T1>.Default.Equals(x.Item1, y.Item1) &&
                    EqualityComparer<T2>.Default.Equals(x.Item2, y.Item2) &&
                    EqualityComparer<T3>.Default.Equals(x.Item3, y.Item3);
            }

            public int GetHashCode(Tuple<T1, T2, T3> obj)
            {
                // Only the first item is multiplied by 397, so swapping Item2 and Item3 gives the
                // same hash. Equals still tells those keys apart.
                return (EqualityComparer<T1>.Default.GetHashCode(obj.Item1) * 397) ^ EqualityComparer<T2>.Default.GetHashCode(obj.Item2) ^ EqualityComparer<T3>.Default.GetHashCode(obj.Item3);
            }
        }
    }
}
