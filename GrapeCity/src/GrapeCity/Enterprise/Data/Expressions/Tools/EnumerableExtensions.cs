/*
 * Provides deferred LINQ-style helpers that run only when enumerated. The three Flatten overloads
 * walk a tree depth-first or follow a chain of single links. Select and SelectWithNext read one
 * element ahead, so each call knows whether the current item is first or last, or what comes after
 * it. ZipEx pairs two sequences with a running index and stops at the shorter one. AsIndexed,
 * WithIndex and Repeat wrap values in immutable OrderedItem pairs or in repeated sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Data.Expressions.Tools
{
    /// <summary>
    /// コレクションの汎用拡張メソッド集。
    /// </summary>
    [Obsolete("Will be internal. Write your own.")]
    public static class EnumerableExtensions
    {
        /// <summary>
        /// 再帰的な要素をフラット化して要素一覧にして返します。
        /// </summary>
        /// <typeparam name="T">要素の型。</typeparam>
        /// <param name="source">対象の再帰的コレクション。</param>
        /// <param name="childSelector">親子関係を表すプロパティを選択します。この関数は同型を返さねばなりません。</param>
        /// <returns>再帰的な要素をフラット化して返します。</returns>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childSelector)
        {
            // Traversal is pre-order: each item comes out before its descendants. Every tree level
            // adds one nested iterator, so a very deep tree builds a long chain of enumerators.
            foreach (var item in source)
            {
                yield return item;

                // childSelector must return a sequence for every item, using an empty one for
                // leaves, because a null result makes this recursive foreach throw when it runs.
                foreach (var child in childSelector(item).Flatten(childSelector))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// 再帰的な要素をフラット化して要素一覧にして返します。
        /// </summary>
        /// <typeparam name="T">要素の型。</typeparam>
        /// <param name="source">対象の再帰的コレクション。</param>
        /// <param name="childSelector">親子関係を表すプロパティを選択します。この関数は同型を返さねばなりません。</param>
        /// <returns>再起的な要素をフラット化して返します</returns>
        public static IEnumerable<T> Flatten<T>(this T source, Func<T, IEnumerable<T>> childSelector)
        {
            // The root itself comes first. Its subtree follows in the same pre-order, with the
            // collection overload doing the recursion.
            yield return source;

            foreach (var child in childSelector(source).Flatten(childSelector))
            {
                yield return child;
            }
        }

        public static IEnumerable<T> Flatten<T>(this T source, Func<T, T> childSelector)
        {
            var item = source;
            // The do-while yields source before any null check, so a null source still yields one
            // null. For a chain A to B to null, the output is A, then B.
            do
            {
                yield return item;
                item = childSelector(item);
            }
            while (item != null);
        }


        /// <summary>
        /// コレクションの要素を限定的に変換します。変換時に前後の有無を教えます。
        /// </summary>
        public static IEnumerable<TR> Select<T, TR>(this IEnumerable<T> items, Func<T, bool, bool, TR> selector)
        {
            // The enumerator is read one element ahead, so isLast is already known when the
            // current item reaches selector.
            using (var e = items.GetEnumerator())
            {
                bool isFirst = true;
                bool isLast = false;
                while (!isLast)
                {
                    // Only the first pass calls MoveNext here; later passes reuse the look-ahead
                    // MoveNext from the previous pass. An empty source yields nothing.
                    if (isFirst && !e.MoveNext())
                        break;

                    var item = e.Current;
                    // For [a, b, c] the selector receives (a, true, false), (b, false, false) and
                    // (c, false, true). A single element x receives (x, true, true).
                    isLast = !e.MoveNext();
                    yield return selector(item, isFirst, isLast);
                    isFirst = false;
                }
            }
        }



        /// <summary>
        /// ２つのコレクションを結合します。
        /// 両方のコレクションに値が存在しない場合、値は返りません。
        /// そのため、２つのコレクションの要素数は異なる場合があります。
        /// </summary>
        /// <typeparam name="T1">１つ目のコレクションの値のタイプ。</typeparam>
        /// <typeparam name="T2">２つ目のコレクションの値のタイプ。</typeparam>
        /// <typeparam name="TR">結果のタイプ。</typeparam>
        /// <param name="first">１つ目のコレクション。</param>
        /// <param name="second">２つ目のコレクション。</param>
        /// <param name="selector">結合された値を生成する関数。</param>
        /// <returns>生成した値のコレクション。</returns>
        public static IEnumerable<TR> ZipEx<T1, T2, TR>(this IEnumerable<T1> first, IEnumerable<T2> second, Func<T1, T2, TR> selector)
        {
            // The index is dropped by wrapping selector for the indexed overload, which also does
            // the null checks.
            return first.ZipEx(second, (i, f, s) => selector(f, s));
        }

        /// <summary>
        /// ２つのコレクションを結合します。
        /// 両方のコレクションに値が存在しない場合、値は返りません。
        /// そのため、２つのコレクションの要素数は異なる場合があります。
        /// </summary>
        /// <typeparam name="T1">１つ目のコレクションの値のタイプ。</typeparam>
        /// <typeparam name="T2">２つ目のコレクションの値のタイプ。</typeparam>
        /// <typeparam name="TR">結果のタイプ。</typeparam>
        /// <param name="first">１つ目のコレクション。</param>
        /// <param name="second">２つ目のコレクション。</param>
        /// <param name="selector">結合された値を生成する関数。</param>
        /// <returns>生成した値のコレクション。</returns>
        public static IEnumerable<TR> ZipEx<T1, T2, TR>(this IEnumerable<T1> first, IEnumerable<T2> second, Func<int, T1, T2, TR> selector)
        {
            // Because the method is an iterator, these argument checks run when enumeration
            // starts, not at the call site.
            if (first == null)
                throw new ArgumentNullException("first");

            if (second == null)
                throw new ArgumentNullException("second");

            if (selector == null)
                throw new ArgumentNullException("selector");


            int i = 0;
            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            {
                // The && short-circuits, so once first runs out, second is not advanced again.
                // Sequences of 3 and 5 elements give 3 results, with indices 0 to 2.
                while (e1.MoveNext() && e2.MoveNext())
                    yield return selector(i++, e1.Current, e2.Current);
            }
        }

        /// <summary>
        /// コレクションを順序インデクサ型に変換します。
        /// この関数は遅延評価です。
        /// </summary>
        public static IEnumerable<OrderedItem<T>> AsIndexed<T>(this IEnumerable<T> items)
        {
            // The two-parameter lambda binds to the standard indexed Enumerable.Select, so indices
            // start at 0 and follow source order.
            return items.Select((item, i1) => new OrderedItem<T>(i1, item));
        }

        /// <summary>
        /// 要素に順序付けインデクスを付けます。
        /// </summary>
        public static OrderedItem<T> WithIndex<T>(this T item, int index)
        {
            return new OrderedItem<T>(index, item);
        }
        /// <summary>
        /// 指定された要素を指定された回数だけ繰り返すコレクションを返します。
        /// この関数は遅延評価です。
        /// </summary>
        public static IEnumerable<T> Repeat<T>(this T item, int times)
        {
            // A times value of zero or less yields nothing. Otherwise the same item value is
            // yielded on every pass.
            while (times-- > 0)
            {
                yield return item;
            }
        }

        /// <summary>
        /// コレクション中の要素、および次の値に対して指定した変換関数を適用し、
        /// 結果の値のシーケンスを返します。
        /// </summary>
        /// <typeparam name="TSource">列である要素の型。</typeparam>
        /// <typeparam name="TResult">投影によって返される値の型。</typeparam>
        /// <param name="source">投影される値のシーケンスを返すソース コレクション。</param>
        /// <param name="projection">投影する際に現在の要素、及びソースコレクション中の次の要素に対して呼び出される関数。</param>
        public static IEnumerable<TResult> SelectWithNext<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TSource, TResult> projection)
        {
            // Each element is paired with its successor. For [1, 2, 3], projection receives (1,
            // 2), then (2, 3), then (3, default).
            using (var e = source.GetEnumerator())
            {
                // An empty source yields nothing, while a single element x yields projection(x,
                // default).
                if (!e.MoveNext())
                    yield break;

                var current = e.Current;
                while (e.MoveNext())
                {
                    yield return projection(current, e.Current);
                    current = e.Current;
                }
                // The last element is paired with default(TSource), so projection cannot tell a
                // real null or zero successor from the end of the sequence.
                yield return projection(current, default(TSource));
            }
        }
    }

    /// <summary>
    /// ソート済みコレクションの要素の順序インデックスを含む値を表します。
    /// </summary>
    /// <typeparam name="T">実際のタイプ。</typeparam>
    public struct OrderedItem<T>
    {
        /// <summary>
        /// 要素の順序インデックスを取得します。
        /// </summary>
        public readonly int Index;

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        public readonly T Item;

        /// <summary>
        /// <see cref="OrderedItem{T}"/>を初期化します。
        /// </summary>
        /// <param name="index">要素の順序インデックス。</param>
        /// <param name="item">要素。</param>
        public OrderedItem(int index, T item)
        {
            this.Index = index;
            this.Item = item;
        }
    }
}
