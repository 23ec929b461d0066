/*
 * Small array helpers that build a new result array by applying a function to each element, or to
 * pairs of elements taken from two arrays at the same position.
 */
using System;
using System.Linq;

namespace GrapeCity.Data.DataEngine.Functions2
{
    internal static class ArrayExtensions
    {
        /// <summary>
        /// Passes the same extra argument to every call, so a caller can supply context without
        /// capturing it in a closure.
        /// </summary>
        public static TResult[] ConvertArray<TSource, TArg, TResult>(this TSource[] source, TArg arg, Func<TSource, TArg, TResult> convert)
        {
            var result = new TResult[source.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = convert(source[i], arg);
            }
            return result;
        }

        /// <summary>
        /// The function also receives the element's position, from 0 to Length - 1.
        /// </summary>
        public static TResult[] ConvertArrayWithIndex<TSource, TResult>(this TSource[] source, Func<TSource, int, TResult> convert)
        {
            var result = new TResult[source.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = convert(source[i], i);
            }
            return result;
        }

        /// <summary>
        /// The result is only as long as the shorter array; lengths 3 and 5 give 3 results, and
        /// extra elements of the longer array are ignored.
        /// </summary>
        public static TResult[] ZipToArray<T1,T2,TResult>(this T1[] a1, T2[] a2, Func<T1,T2,TResult> zipFunction)
        {
            var len = Math.Min(a1.Length, a2.Length);
            var result = new TResult[len];
            for (var i = 0; i < len; ++i)
            {
                result[i] = zipFunction(a1[i], a2[i]);
            }
            return result;
        }

        /// <summary>
        /// Same pairing and truncation as the overload above, with one context value passed to
        /// every call.
        /// </summary>
        public static TResult[] ZipToArray<T1, T2, TCtx, TResult>(this T1[] a1, T2[] a2, TCtx ctx, Func<T1, T2, TCtx, TResult> zipFunction)
        {
            var len = Math.Min(a1.Length, a2.Length);
            var result = new TResult[len];
            for (var i = 0; i < len; ++i)
            {
                result[i] = zipFunction(a1[i], a2[i], ctx);
            }
            return result;
        }
    }
}
