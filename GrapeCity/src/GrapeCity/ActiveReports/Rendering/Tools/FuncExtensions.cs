using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Contains extensions for functions
    /// </summary>
    public static class FuncExtensions
    {
		internal static TResult Convert<TSource, TResult>(this TSource source, Func<TSource, TResult> converter) => converter(source);
		#region Memoize

		/// <summary>
		/// Compares tuple keys by their items, not by reference, so equal argument pairs hit the
		/// same cache entry.
		/// </summary>
		private sealed class Tuple2Comparer<T1, T2> : IEqualityComparer<Tuple<T1, T2>> {

            public bool Equals(Tuple<T1, T2> x,Tuple<T1, T2> y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                if (x.GetType() != y.GetType())
                    return false;

                return EqualityComparer<T1>.Default.Equals (x.Item1,y.Item1) &&
                       EqualityComparer<T2>.Default.Equals (x.Item2,y.Item2);
            }

            public int GetHashCode(Tuple<T1, T2> obj)
            {
                // Item1 is multiplied by 397 before XOR so swapped items, such as (1,2) and (2,1),
                // usually hash differently.
                return EqualityComparer<T1>.Default.GetHashCode(obj.Item1)*397 ^ EqualityComparer<T2>.Default.GetHashCode(obj.Item2);
            }
		}
		private sealed class Tuple3Comparer<T1, T2, T3> : IEqualityComparer<Tuple<T1, T2, T3>>
        {

            public bool Equals(Tuple<T1, T2, T3> x, Tuple<T1, T2, T3> y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                return
                    EqualityComparer<T1>.Default.Equals(x.Item1, y.Item1) &&
                    EqualityComparer<T2>.Default.Equals(x.Item2, y.Item2) &&
                    EqualityComparer<T3>.Default.Equals(x.Item3, y.Item3);


            }

            public int GetHashCode(Tuple<T1, T2, T3> obj)
            {
                // Multiplication binds tighter than XOR, so only Item1 is scaled. Item2 and Item3
                // are XORed unscaled and hash alike when swapped.
                return
                    EqualityComparer<T1>.Default.GetHashCode(obj.Item1)*397 ^
                    EqualityComparer<T2>.Default.GetHashCode(obj.Item2) ^
                    EqualityComparer<T3>.Default.GetHashCode(obj.Item3);
            }
        }


        /// <summary>
		/// Enables to cache results of the specific function.
		/// </summary>
		/// <param name="threadSafe">"Defines that concurrent dictionary will be used to store cache items."</param>
		/// <param name="comparer">"Will be used as comparer for dictionary keys"</param>
		/// <returns>Returns delegate that will cache results of call to <paramref name="func"/> for the specific input vale.</returns>
		public static Func<T, TResult> Memoize<T, TResult>(this Func<T, TResult> func, bool threadSafe = false,
														   IEqualityComparer<T> comparer = null,
														   Func<T, bool> useCacheCondition = null)
        {
            // A null function gives a null delegate instead of throwing.
            if (func == null)
                return null;

			IDictionary<T, TResult> mem;
            // Without threadSafe a plain Dictionary is used, so the returned delegate must not be
            // called from several threads at once.
            if (threadSafe)
                mem = comparer != null ? new ConcurrentDictionary<T, TResult>(comparer) : new ConcurrentDictionary<T, TResult>();
            else
                mem = comparer != null ? new Dictionary<T, TResult>(comparer) : new Dictionary<T, TResult>();

			var retFunc = new Func<T, TResult>(a =>
            {
                TResult ret;
                if (mem.TryGetValue(a, out ret))
                {
                    return ret;
                }
                // On a miss func runs outside any lock. With the concurrent store two threads may
                // both compute the same key, and the last write is kept.
                ret = func(a);
                mem[a] = ret;
                return ret;
            });

			// When the condition is false, func is called directly and the result is neither read
			// from nor stored in the cache.
			return useCacheCondition == null ? retFunc : new Func<T, TResult>(a => useCacheCondition(a) ? retFunc(a) : func(a));
		}


		/// <summary>
		/// Enables to cache results of the specific function.
		/// </summary>
		/// <param name="threadSafe">"Defines that concurrent dictionary will be used to store cache items."</param>
		/// <returns>Returns delegate that will cache results of call to <paramref name="func"/> for the specific input vale.</returns>
		public static Func<T1, T2, TResult> Memoize<T1, T2, TResult>(this Func<T1, T2, TResult> func, bool threadSafe = false, Func<T1, T2, bool> useCacheCondition = null)
		{
			// The two arguments are packed into a tuple key so the single-argument cache can be
			// reused.
			var memFunc = new Func<Tuple<T1, T2>, TResult>(a => func(a.Item1, a.Item2)).Memoize(threadSafe, comparer: new Tuple2Comparer<T1, T2>(),
																								 useCacheCondition: useCacheCondition == null ? null : new Func<Tuple<T1, T2>, bool>(a => useCacheCondition(a.Item1, a.Item2)));

			// A new tuple is made per call. Lookups rely on Tuple2Comparer matching by item
			// values.
			return (a, b) => memFunc(new Tuple<T1, T2>(a, b));
		}
		/// <summary>
		/// Enables to cache results of the specific function.
		/// </summary>
		/// <param name="threadSafe">"Defines that concurrent dictionary will be used to store cache items."</param>
		/// <returns>Returns delegate that will cache results of call to <paramref name="func"/> for the specific input vale.</returns>
		public static Func<T1, T2, T3, TResult> Memoize<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func, bool threadSafe = false)

		{

			var memFunc = new Func<Tuple<T1, T2, T3>, TResult>(a => func(a.Item1, a.Item2, a.Item3)).Memoize(threadSafe, comparer: new Tuple3Comparer<T1, T2, T3>());

			return (a, b, c) => memFunc(new Tuple<T1, T2, T3>(a, b, c));
		}



		public static Func<T1, T2, T3, TResult> Memoize<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> func, bool threadSafe, Func<T1, T2, T3, bool> useCacheCondition)

		{

			var memFunc = new Func<Tuple<T1, T2, T3>, TResult>(a => func(a.Item1, a.Item2, a.Item3))
				.Memoize(threadSafe, comparer: new Tuple3Comparer<T1, T2, T3>(),
				  useCacheCondition: useCacheCondition == null ? null : new Func<Tuple<T1, T2, T3>, bool>(a => useCacheCondition(a.Item1, a.Item2, a.Item3)));
			
			return (a, b, c) => memFunc(new Tuple<T1, T2, T3>(a, b, c));
		}

		#endregion

	}
}
