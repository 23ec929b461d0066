/*
 * Extension and factory methods that build, combine and transform LazyList values, with a null
 * reference standing for the empty list (Nil). Most transformers return a node whose tail is a
 * delegate, so work on later items runs only when a consumer reads Tail, and each node caches its
 * tail after the first read. Reverse, Fold, Count, All, Skip, SkipWhile, Last and Take walk their
 * input eagerly. New and ToLazyList wrap one shared enumerator, so each node advances it once, in
 * list order, as tails are first read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

/// <summary>
/// LazyList helpers
/// </summary>
internal static class LazyListExtensions
{
	/// <summary>
	/// LazyList cons operator.
	/// </summary>
	/// <param name="head"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	[DebuggerStepThrough]
	public static LazyList<T> ConsOrNil<T>(this T head) where T : class =>
		head != null ? new LazyList<T>(head, Nil<T>()) : Nil<T>();

	/// <summary>
	/// LazyList cons operator.
	/// </summary>
	/// <param name="head"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	[DebuggerStepThrough]
	public static LazyList<T> Cons<T>(this T head) => new LazyList<T>(head, Nil<T>());

	/// <summary>
	/// LazyList cons operator.
	/// </summary>
	/// <param name="head"></param>
	/// <param name="tail"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	[DebuggerStepThrough]
	public static LazyList<T> Cons<T>(this T head, LazyList<T> tail) => new LazyList<T>(head, tail);

	/// <summary>
	/// LazyList cons operator.
	/// </summary>
	/// <param name="head"></param>
	/// <param name="getTail"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	[DebuggerStepThrough]
	public static LazyList<T> Cons<T>(T head, Func<LazyList<T>> getTail) => new LazyList<T>(head, getTail);

	/// <summary>
	/// Nil value of LazyList
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	[DebuggerStepThrough]
	public static LazyList<T> Nil<T>() => null;

	/// <summary>
	/// Create new lazy list using specific item.
	/// </summary>
	/// <param name="values"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static LazyList<T> New<T>(params T[] values)
	{
		// A null or empty array gives Nil rather than an exception.
		if (values == null || values.Length == 0)
			return null;

		// The cast makes the array yield a generic IEnumerator<T>, which the private builder
		// needs.
		return LazyList(((IEnumerable<T>)values).GetEnumerator());
	}

	/// <summary>
	/// Reads the first element now and defers the rest; because Tail caches its result, MoveNext
	/// runs once per node.
	/// </summary>
	[DebuggerStepThrough]
	private static LazyList<T> LazyList<T>(IEnumerator<T> enumerator) =>
		enumerator.MoveNext()
			? Cons(enumerator.Current, () => LazyList(enumerator))
			: null;

	/// <summary>
	/// Convert rhe original sequence to <see cref="LazyList{T}"/>.
	/// </summary>
	/// <param name="seq"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	[DebuggerStepThrough]
	public static LazyList<T> ToLazyList<T>(this IEnumerable<T> seq)
	{
		if (seq == null) throw new ArgumentNullException("seq");

		// An input that is already a LazyList is returned as is, not copied.
		return seq as LazyList<T> ?? LazyList(seq.GetEnumerator());
	}

	/// <summary>
	/// Concet LazyList with specified LazyList.
	/// </summary>
	/// <param name="first"></param>
	/// <param name="second">2nd LazyList to concat with.</param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static LazyList<T> Concat<T>(this LazyList<T> first, Func<LazyList<T>> second)
	{
		if (second == null) throw new ArgumentNullException("second");


		// When first has a tail, concatenation is deferred; when it is the last node, the second
		// delegate becomes its tail factory directly.
		if (first != null)
			return Cons(first.Head, first.Tail != null
				? () => first.Tail.Concat(second)
				: second);

		// An empty first list evaluates the second delegate immediately.
		return second();
	}

	public static LazyList<T> Concat<T>(this LazyList<T> first, LazyList<T> second)
	{
		if (first == null)
			return second;

		if (second == null)
			return first;

		// The last node of first is linked straight to second, so the result shares second's
		// nodes. For example, [1,2] and [3] give 1, then on demand 2.Cons([3]), which yields
		// 1,2,3.
		if (first.Tail == null)
			return first.Head.Cons(second);

		return Cons(first.Head, () => first.Tail.Concat(second));
	}

	/// <summary>
	/// Add item to LazyList.
	/// </summary>
	/// <param name="list"></param>
	/// <param name="item"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static LazyList<T> Add<T>(this LazyList<T> list, T item) => list.Concat(item.Cons());

	/// <summary>
	/// The selector for each later item runs only when that node's Tail is first read.
	/// </summary>
	public static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, TR> selector) =>
		list != null
			? Cons(selector(list.Head), () => list.Tail.Select(selector))
			: null;

	public static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, int, TR> selector) =>
		Select(list, selector, 0);

	/// <summary>
	/// The index starts at 0 and grows by one per node, so [a,b] calls selector(a,0) and then
	/// selector(b,1).
	/// </summary>
	private static LazyList<T1> Select<T0, T1>(LazyList<T0> list, Func<T0, int, T1> selector, int itemIndex) =>
		list != null
			? Cons(selector(list.Head, itemIndex), () => Select(list.Tail, selector, itemIndex + 1))
			: null;

	public static LazyList<TR> SelectWithNext<T, TR>(this LazyList<T> list, Func<T, T, int, TR> selector) =>
		SelectWithPrevAndNext(list, selector, 0);

	/// <summary>
	/// The selector gets the item, the next item (or default at the end) and the index; [a,b] gives
	/// (a,b,0), then (b,default,1).
	/// </summary>
	private static LazyList<T1> SelectWithPrevAndNext<T0, T1>(
		LazyList<T0> list,
		Func<T0, T0, int, T1> selector,
		int itemIndex) =>
		list != null
			? Cons(selector(list.Head, list.Tail != null ? list.Tail.Head : default(T0), itemIndex),
				() => SelectWithPrevAndNext(list.Tail, selector, itemIndex + 1))
			: null;

	public static LazyList<TR> Select<T, TR>(this LazyList<T> list, Func<T, bool, bool, TR> selector) =>
		SelectWithNext(list, selector, true);

	/// <summary>
	/// The first bool is true only for the first item, and the second is true only for the last
	/// one. [a] gives (a,true,true); [a,b] gives (a,true,false), then (b,false,true).
	/// </summary>
	private static LazyList<T1> SelectWithNext<T0, T1>(
		LazyList<T0> list,
		Func<T0, bool, bool, T1> selector,
		bool prevItemIsLast) =>
		list != null
			? Cons(selector(list.Head, prevItemIsLast, list.Tail == null),
				() => SelectWithNext(list.Tail, selector, false))
			: null;

	/// <summary>
	/// Convert LazyList to CLI array.
	/// </summary>
	/// <param name="list"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static T[] ToArray<T>(this LazyList<T> list) => list != null ? list.AsEnumerable().ToArray() : new T[0];

	/// <summary>
	/// Convert LazyList to .Net list.
	/// </summary>
	/// <param name="list"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static IList<T> ToList<T>(this LazyList<T> list) =>
		list != null ? new List<T>(list) : new List<T>();

	/// <summary>
	/// Nil becomes an empty sequence, so LINQ over an empty list does not dereference null.
	/// </summary>
	public static IEnumerable<T> AsEnumerable<T>(this LazyList<T> list) => list ?? Enumerable.Empty<T>();

	public static LazyList<T> Where<T>(this LazyList<T> list, Func<T, bool> filter)
	{
		// Non-matching leading items are skipped eagerly, up to the first match; later items are
		// filtered on demand.
		while (list != null && !filter(list.Head))
			list = list.Tail;

		return list != null ? Cons(list.Head, () => list.Tail.Where(filter)) : null;
	}

	public static LazyList<TR> SelectMany<T, TR>(this LazyList<T> list, Func<T, LazyList<TR>> selector)
	{
		if (list == null)
			return null;

		// A single outer item returns its selected list directly, with no concatenation.
		if (list.Tail == null)
			return selector(list.Head);

		return selector(list.Head).Concat(() => list.Tail.SelectMany(selector));
	}

	public static LazyList<TR> SelectMany<T, TC, TR>(
		this LazyList<T> list,
		Func<T, LazyList<TC>> collectionSelector,
		Func<T, TC, TR> resultSelector) =>
		list.Select(item => new {item, collection = collectionSelector(item)})
			.Select(
				itemAndCollection => itemAndCollection.collection.Select(collectionItem =>
					resultSelector(itemAndCollection.item, collectionItem)))
			.SelectMany(itemsAndResults => itemsAndResults);

	/// <summary>
	/// Eager: the whole list is walked, and every tail is forced. [1,2,3] becomes [3,2,1].
	/// </summary>
	public static LazyList<T> Reverse<T>(this LazyList<T> list)
	{
		var reversed = Nil<T>();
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
			return Nil<TR>();

		// A length mismatch is found only when the walk reaches it. [1,2] zipped with [1] yields
		// its first pair, then throws when that node's Tail is read.
		if (first == null || second == null)
			throw new InvalidOperationException("The lists must have same length.");

		if (first.Tail == null)
		{
			if (second.Tail != null)
				throw new InvalidOperationException("The lists must have same length.");

			return selector(first.Head, second.Head).Cons();
		}

		return Cons(selector(first.Head, second.Head), () => first.Tail.Zip(second.Tail, selector));
	}

	/// <summary>
	/// A count of 3 yields item three times, one node per tail read.
	/// </summary>
	public static LazyList<T> Repeat<T>(int count, T item) =>
		count != 0 ? Cons(item, () => Repeat(count - 1, item)) : Nil<T>();

	public static TR Fold<T, TR>(this LazyList<T> list, TR seed, Func<TR, T, TR> accumulate)
	{
		var result = seed;
		while (list != null)
		{
			result = accumulate(result, list.Head);
			list = list.Tail;
		}

		return result;
	}

	/// <summary>
	/// Reads Head and Tail of sourceList directly, so it expects at least one inner list, and it
	/// zips the inner lists element by element. With +, [[1,2],[3,4]] gives [4,6].
	/// </summary>
	public static LazyList<T> Fold2<T>(this LazyList<LazyList<T>> sourceList, Func<T, T, T> accumulator) =>
		sourceList.Tail.Fold(sourceList.Head, (a, b) => a.Zip(b, accumulator));

	/// <summary>
	/// Forces every tail; Nil gives 0.
	/// </summary>
	public static int Count<T>(this LazyList<T> list) => list.Fold(0, (count, _) => count + 1);

	public static bool All<T>(this LazyList<T> list, Predicate<T> predicate)
	{
		// Unlike most helpers here, a null predicate is rejected up front.
		if (predicate == null)
			throw new ArgumentNullException(nameof(predicate));

		while (list != null)
		{
			if (!predicate(list.Head))
				return false;

			list = list.Tail;
		}

		// An empty list satisfies any predicate.
		return true;
	}

	/// <summary>
	/// Each item is cast only as its node is produced, so a failing cast shows up during
	/// enumeration.
	/// </summary>
	public static LazyList<TR> Cast<TR, T>(this LazyList<T> items) where TR : T => items.Select(item => (TR)item);

	public static bool IsEmpty<T>(this LazyList<T> list) => list == null;

	/// <summary>
	/// The | operator conses onto an already built tail, so the first count nodes are made eagerly.
	/// [1,2,3] with count 2 gives 1 | (2 | null), which is [1,2]; a count of zero or less gives
	/// Nil.
	/// </summary>
	public static LazyList<T> Take<T>(this LazyList<T> list, int count) =>
		list != null && count > 0
			? list.Head | list.Tail.Take(count - 1)
			: null;

	public static LazyList<T> Skip<T>(this LazyList<T> list, int count)
	{
		// The post-decrement means a count of 2 takes two steps, and a negative count skips
		// nothing.
		while (list != null && count-- > 0)
			list = ~list;

		return list;
	}

	public static LazyList<T> SkipWhile<T>(this LazyList<T> list, Func<T, bool> predicate)
	{
		while (list != null && predicate(list.Head))
			list = ~list;

		return list;
	}

	/// <summary>
	/// Returns the last node, a one-item list, not the item itself; Nil gives Nil.
	/// </summary>
	public static LazyList<T> Last<T>(this LazyList<T> list)
	{
		while (list != null && list.Tail != null)
			list = list.Tail;

		return list;
	}

	/// <summary>
	/// Gets the first element of a LazyList, or default(T) if the sequence contains no elements.
	/// </summary>
	/// <param name="list"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static T FirstOrDefault<T>(this LazyList<T> list) => list.IsEmpty() ? default : list.Head;
}
