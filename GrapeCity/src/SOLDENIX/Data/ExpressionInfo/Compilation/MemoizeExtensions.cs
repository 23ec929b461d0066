/*
 * Wraps a one-argument function so that each distinct argument is computed once. Later calls
 * return the result held in a dictionary captured by the returned closure, and each call to
 * Memoize gets its own cache.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Data.ExpressionInfo.Compilation
{
    static class MemoizeExtensions
    {
        public static Func<T, TResult> Memoize<T, TResult>(this Func<T, TResult> func, bool threadSafe = false)
        {
            var Cache = new Dictionary<T, TResult>();

            if (threadSafe)
                return (T t) =>
                {
                    TResult result;
                    // The lock covers only the lookup and the store, not the call to func. Two
                    // threads that miss on the same key may both compute, and the indexer lets the
                    // later result overwrite the earlier one.
                    lock (Cache)
                        if (Cache.TryGetValue(t, out result))
                            return result;
                    result = func(t);
                    lock (Cache)
                        Cache[t] = result;
                    return result;
                };
            else
                return (T t) =>
                {
                    TResult result;
                    if (Cache.TryGetValue(t, out result))
                        return result;
                    result = func(t);
                    // Add throws on a duplicate key, but here the key was just found missing.
                    Cache.Add(t, result);
                    return result;
                };
        }
    }
}
