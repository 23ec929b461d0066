using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class LazyListExtensions
    {
        /// <summary>
        /// In these helpers a null list is the empty list, as Nil shows.
        /// </summary>
        [DebuggerStepThrough]
        public static LazyList<T> ConsOrNil<T>(this T item) where T : class
        {
            // A null item gives the empty list, not a one-item list holding null.
            return item != null ? Cons(item, Nil<T>()) : Nil<T>();
        }

        [DebuggerStepThrough]
        public static LazyList<T> Cons<T>(this T item)
        {
            return Cons(item, Nil<T>());
        }

        [DebuggerStepThrough]
        public static LazyList<T> Cons<T>(this T item, LazyList<T> tail)
        {
            return new LazyList<T>(item, tail);
        }

        [DebuggerStepThrough]
        public static LazyList<T> Cons<T>(T head, Func<LazyList<T>> tailFunc)
        {
            return new LazyList<T>(head, tailFunc);
        }

        [DebuggerStepThrough]
        public static LazyList<T> Nil<T>()
        {
            return null;
        }

        public static LazyList<T> New<T>(params T[] items)
        {
            if (items == null || items.Length == 0)
            {
                return null;
            }
            // The array enumerator is advanced only when a tail is requested, and all tails share
            // that one enumerator.
            return NewInternal(((IEnumerable<T>)items).GetEnumerator());
        }

        [DebuggerStepThrough]
        private static LazyList<T> NewInternal<T>(IEnumerator<T> enumerator)
        {
            if (!enumerator.MoveNext())
            {
                return null;
            }
            return Cons(enumerator.Current, () => NewInternal(enumerator));
        }

        [DebuggerStepThrough]
        public static LazyList<T> ToLazyList<T>(this IEnumerable<T> seq)
        {
            if (seq == null)
            {
                throw new ArgumentNullException("seq");
            }
            // A sequence that is already a LazyList is returned as is, not re-wrapped.
            return (seq as LazyList<T>) ?? NewInternal(seq.GetEnumerator());
        }

        public static LazyList<T> Concat<T>(this LazyList<T> first, Func<LazyList<T>> second)
        {
            if (second == null)
            {
                throw new ArgumentNullException("second");
            }
            // When first has one item, the second thunk becomes its tail directly. This avoids an
            // extra wrapping layer.
            return first == null
                ? second()
                : Cons(first.Head, first.Tail == null ? second : () => Concat(first.Tail, second));
        }

        public static LazyList<T> Concat<T>(this LazyList<T> first, LazyList<T> second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            if (first.Tail == null)
            {
                return first.Head.Cons(second);
            }
            return Cons(first.Head, () => Concat(first.Tail, second));
        }

        public static LazyList<T> Add<T>(this LazyList<T> list1, T item)
        {
            return list1.Concat(item.Cons());
        }

        public static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, TR> selector)
        {
            // The selector runs at once for the head; later items are mapped only when their tail
            // is requested.
            return list == null ? null : Cons(selector(list.Head), () => list.Tail.Select(selector));
        }

        public static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, int, TR> selector)
        {
            return list.Select(selector, 0);
        }

        private static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, int, TR> selector, int itemIndex)
        {
            return list == null
                ? null
                : Cons(selector(list.Head, itemIndex), () => list.Tail.Select(selector, itemIndex + 1));
        }

        public static LazyList<TR> SelectWithNext<T, TR>(this LazyList<T> list, Func<T, T, int, TR> selector)
        {
            return list.SelectWithNext(selector, 0);
        }

        private static LazyList<TR> SelectWithNext<T, TR>(this LazyList<T> list, Func<T, T, int, TR> selector, int itemIndex)
        {
            // The last item is paired with default(T) as its "next" value.
            return list == null
                ? null
                : Cons(selector(list.Head, list.Tail == null ? default(T) : list.Tail.Head, itemIndex),
                    () => list.Tail.SelectWithNext(selector, itemIndex + 1));
        }

        public static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, bool, bool, TR> selector)
        {
            return list.Select(selector, true);
        }

        private static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, bool, bool, TR> selector, bool isFirst)
        {
            // Passes isFirst and isLast flags. A one-item list gets both as true.
            return list == null
                ? null
                : Cons(selector(list.Head, isFirst, list.Tail == null), () => list.Tail.Select(selector, false));
        }

        public static T[] ToArray<T>(this LazyList<T> list)
        {
            return list == null ? new T[0] : list.AsEnumerable<T>().ToArray<T>();
        }

        public static IList<T> ToList<T>(this LazyList<T> list)
        {
            return list == null ? new List<T>() : new List<T>(list);
        }

        public static IEnumerable<T> AsEnumerable<T>(this LazyList<T> lst)
        {
            return lst ?? Enumerable.Empty<T>();
        }

        public static LazyList<T> Where<T>(this LazyList<T> list, Func<T, bool> filter)
        {
            // Skips non-matching items eagerly up to the first match. On a list with no match this
            // walks the whole list.
            while (list != null && !filter(list.Head))
            {
                list = list.Tail;
            }
            return list == null ? null : Cons(list.Head, () => list.Tail.Where(filter));
        }

        public static LazyList<TR> SelectMany<T, TR>(this LazyList<T> list, Func<T, LazyList<TR>> selector)
        {
            if (list == null)
            {
                return null;
            }
            // With a single item, the selector result is returned as is, with nothing added after
            // it.
            if (list.Tail == null)
            {
                return selector(list.Head);
            }
            return selector(list.Head).Concat(() => list.Tail.SelectMany(selector));
        }

        public static LazyList<TR> SelectMany<T, TC, TR>(this LazyList<T> source, Func<T, LazyList<TC>> collectionSelector, Func<T, TC, TR> resultSelector)
        {
            return source.Select(item => new
            {
                item,
                collection = collectionSelector(item)
            }).Select(it => it.collection.Select(col => resultSelector(it.item, col))).SelectMany(it => it);
        }

        /// <summary>
        /// Forces the whole list and builds a new one in reverse order.
        /// </summary>
        public static LazyList<T> Reverse<T>(this LazyList<T> list)
        {
            LazyList<T> reversed = Nil<T>();
            while (list != null)
            {
                reversed = list.Head.Cons(reversed);
                list = list.Tail;
            }
            return reversed;
        }

        public static LazyList<TR> Zip<T1, T2, TR>(this LazyList<T1> first, LazyList<T2> second, Func<T1, T2, TR> selector)
        {
            if (first == null && second == null)
            {
                return Nil<TR>();
            }
            if (first == null || second == null)
            {
                throw new InvalidOperationException("The lists must have same length.");
            }
            // A length mismatch is detected only when the shorter list's end is reached. An error
            // can therefore surface while enumerating, not when Zip is called.
            return first.Tail == null
                ? second.Tail != null ? throw new InvalidOperationException("The lists must have same length.") : selector(first.Head, second.Head).Cons()
                : Cons(selector(first.Head, second.Head), () => Zip(first.Tail, second.Tail, selector));
        }

        public static LazyList<T> Repeat<T>(int count, T item)
        {
            // Example: count 3 gives three copies of item, built one at a time as tails are
            // requested.
            return count == 0 ? null : Cons(item, () => Repeat(count - 1, item));
        }

        public static TR Fold<T, TR>(this LazyList<T> list, TR seed, Func<TR, T, TR> accumulator)
        {
            TR result = seed;
            for (LazyList<T> current = list; current != null; current = current.Tail)
            {
                result = accumulator(result, current.Head);
            }
            return result;
        }

        public static LazyList<T> Fold2<T>(this LazyList<LazyList<T>> list, Func<T, T, T> accumulator)
        {
            // Combines the inner lists element by element, so all of them must have the same
            // length. Example: [[1,2],[3,4]] with + gives [4,6].
            return list.Tail.Fold(list.Head, (LazyList<T> s, LazyList<T> x) => s.Zip(x, accumulator));
        }

        public static int Count<T>(this LazyList<T> list)
        {
            // Walks the whole list.
            return list.Fold(0, (int count, T _) => count + 1);
        }

        public static bool All<T>(this LazyList<T> list, Predicate<T> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }
            for (LazyList<T> current = list; current != null; current = current.Tail)
            {
                if (!predicate(current.Head))
                {
                    return false;
                }
            }
            return true;
        }

        public static LazyList<TR> Cast<TR, T>(this LazyList<T> list) where TR : T
        {
            return list.Select((T item) => (TR)((object)item));
        }

        public static bool IsEmpty<T>(this LazyList<T> list)
        {
            return list == null;
        }

        public static LazyList<T> Take<T>(this LazyList<T> list, int length)
        {
            return list == null || length <= 0 ? null : list.Head | list.Tail.Take(length - 1);
        }

        public static LazyList<T> Skip<T>(this LazyList<T> list, int length)
        {
            while (list != null && length-- > 0)
            {
                list = ~list;
            }
            return list;
        }

        public static LazyList<T> SkipWhile<T>(this LazyList<T> list, Func<T, bool> predicate)
        {
            while (list != null && predicate(list.Head))
            {
                list = ~list;
            }
            return list;
        }

        public static LazyList<T> Last<T>(this LazyList<T> list)
        {
            // Returns the last node, not its value; an empty list gives null.
            while (list != null && list.Tail != null)
            {
                list = list.Tail;
            }
            return list;
        }

        public static T FirstOrDefault<T>(this LazyList<T> list)
        {
            // An empty list gives default(T).
            return (!list.IsEmpty()) ? list.Head : default(T);
        }
    }
}
