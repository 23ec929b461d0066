/*
 * Extension methods that give List<T> and T[] the behaviour of JavaScript Array methods, so that
 * code written in the JavaScript style can run in C#. Many overloads funnel into one core
 * overload. The concat overloads end in the List-to-List copy, the array slice goes through the
 * list slice, the compare-function sorts wrap their function in SortComparer and call the comparer
 * sort, and join and toString share ToStrings. pop, push, shift, reverse, sort, splice, unshift
 * and setLength change the caller's list in place, while concat, filter, map and slice return new
 * lists. In the reduce family a null initial value means none was given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.TypeScript
{
  /**
   * array extension methods which mimics methods in Javascript Array.
   */
  public static partial class ArrayExtension
  {
    /**
     * copy the list, and add it self.
     */
    public static List<T> concat<T>(this List<T> list)
    {
      // Concatenating an empty list gives a shallow copy, so the caller gets a new list and the
      // source stays unchanged.
      return list.concat(new List<T>());
    }

    /**
     * copy the list and adds more items by concatnating
     */
    public static List<T> concat<T>(this List<T> list, params T[] items)
    {
      // The params items are turned into a list and appended after a copy of the source, so
      // [1].concat(2, 3) gives [1,2,3].
      return list.concat(items.ToList<T>());
    }

    /**
     * copy the list and concat lists by concatnating.
     */
    public static List<T> concat<T>(this List<T> list, params List<T>[] items)
    {
      // The argument lists are flattened in order before the single append, so [1].concat([2],
      // [3,4]) gives [1,2,3,4].
      var concatenatedList = new List<T>();

      foreach (var item in items)
      {
        concatenatedList.AddRange(item);
      }

      return list.concat(concatenatedList);
    }

    /**
     * copy the list and concat another list.
     */
    public static List<T> concat<T>(this List<T> list, List<T> items)
    {
      // The copy constructor copies element references only, so reference-type elements are shared
      // between the source and the result.
      var copy = new List<T>(list);
      copy.AddRange(items);

      return copy;
    }

    /**
     * Mimics Array::every
     */
    public static bool every<T>(this List<T> list, Func<T, bool> predicate)
    {
      // All returns true for an empty list, as every does in JavaScript.
      return list.All(predicate);
    }

    /**
     * Mimics Array::every
     * 
     * @summary
     * In .net, List::TrueForAll could be used for this run, TrueForAll, however, uses native foreach loop.
     * behavior of foreach loop differs from js' for loop when the collection is changed within the loop.
     * to avoid confusion, we restore behavior of js' for based TrueForAll.
     */
    public static bool every<T>(this List<T> list, Func<T, int, bool> predicate)
    {
      // Count is read once, so items added by the predicate are not visited, and removing items
      // makes list[i] throw once i passes the new Count.
      for (int i = 0, n = list.Count; i < n; i++)
      {
        if (!predicate(list[i], i))
        {
          return false;
        }
      }
      return true;
    }

    /**
     * Mimics Array::every
     */
    public static bool every<T>(this T[] array, Func<T, bool> predicate)
    {
      // The cast selects LINQ's All for the array; an empty array gives true.
      var enumerable = (IEnumerable<T>)array;
      return enumerable.All(predicate);
    }

    /**
     * Mimics Array<T>::every.
     */
    public static bool every<T>(this T[] array, Func<T, int, bool> predicate)
    {
      // The length is captured once, which is harmless here because an array cannot be resized.
      for (int i = 0, n = array.Length; i < n; i++)
      {
        if (!predicate(array[i], i))
        {
          return false;
        }
      }
      return true;
    }

    /**
     * Mimics Array::filter.
     */
    public static List<T> filter<T>(this List<T> list, Func<T, bool> predicate)
    {
      // Where is lazy, but the List constructor runs it to the end, so the result is a separate
      // list built before the method returns.
      var enumerable = (IEnumerable<T>)list;
      return new List<T>(enumerable.Where(predicate));
    }

    /**
     * Mimics Array::filter.
     */
    public static List<T> filter<T>(this List<T> list, Func<T, int, bool> predicate)
    {
      // LINQ's indexed Where passes each element's position in the source list, starting at 0.
      var enumerable = (IEnumerable<T>)list;
      return new List<T>(enumerable.Where(predicate));
    }

    /**
     * Mimics Array::filter.
     */
    public static List<T> filter<T>(this T[] array, Func<T, bool> predicate)
    {
      var enumerable = (IEnumerable<T>)array;
      return new List<T>(enumerable.Where(predicate));
    }

    /**
     * Mimics Array::find.s
     */
    public static T find<T>(this List<T> list, Predicate<T> match)
    {
      // Find returns default(T) when nothing matches, so a miss cannot be told apart from a match
      // on a default-valued element.
      return list.Find(match);
    }

    /**
     * Mimics Array::findIndex
     */
    public static int findIndex<T>(this List<T> list, Predicate<T> match)
    {
      // Gives -1 when no element matches.
      return list.FindIndex(match);
    }

    /**
     * Mimics Array::forEach
     */
    public static void forEach<T>(this List<T> list, Action<T> action)
    {
      // List.ForEach throws InvalidOperationException if the action adds or removes items during
      // the walk.
      list.ForEach(action);
    }

    /**
     * Mimics Array::forEach
     */
    public static void forEach<T>(this List<T> list, Action<T, int> action)
    {
      // Count is read on every pass, so items the action appends are visited too, unlike the
      // indexed every.
      for (var i = 0; i < list.Count; i++)
      {
        action(list[i], i);
      }
    }

    /**
     * Mimics Array::includes
     */
    public static bool includes<T>(this List<T> list, T item)
    {
      // Contains compares with the default equality comparer of T.
      return list.Contains(item);
    }

    /**
     * Mimics Array::includes.
     */
    public static bool includes<T>(this List<T> list, T item, int index)
    {
      // A negative index is not counted from the end; List.IndexOf throws
      // ArgumentOutOfRangeException for it or for one past Count.
      return list.IndexOf(item, index) >= 0;
    }

    /**
     * Mimics Array::indexOf
     */
    public static int indexOf<T>(this List<T> list, T item)
    {
      // Searches the whole list by starting at position 0.
      return list.indexOf(item, 0);
    }

    /**
     * Mimics Array::indexOf
     */
    public static int indexOf<T>(this List<T> list, T item, int index)
    {
      return list.IndexOf(item, index);
    }

    /**
     * Mimics Array::indexOf
     */
    public static int indexOf<T>(this T[] array, T item)
    {
      return array.indexOf(item, 0);
    }

    /**
     * Mimics Array::indexOf
     */
    public static int indexOf<T>(this T[] array, T item, int index)
    {
      // Array.IndexOf has the same range rules as the list overload: the start must lie within 0
      // to Length.
      return System.Array.IndexOf<T>(array, item, index);
    }

    /**
     * Mimics Array::join
     */
    public static string join<T>(this List<T> list)
    {
      // A comma is the default separator, as in JavaScript.
      return list.join(",");
    }

    /**
     * Mimics Array::join
     */
    public static string join<T>(this List<T> list, string separator)
    {
      // ToStrings turns each element into its JavaScript-style text, so [1.5, null, true] gives
      // "1.5,,true".
      return string.Join(separator, ToStrings(list));
    }

    /**
     * Mimics Array::lastIndexOf
     */
    public static int lastIndexOf<T>(this List<T> list, T item)
    {
      // The search starts at the last element and runs backward; for an empty list the start
      // passed is -1.
      return list.lastIndexOf(item, list.Count - 1);
    }

    /**
     * Mimics Array::lastIndexOf
     */
    public static int lastIndexOf<T>(this List<T> list, T item, int fromIndex)
    {
      // fromIndex is not counted from the end when it is negative; the search runs from fromIndex
      // toward position 0.
      return list.LastIndexOf(item, fromIndex);
    }

    /**
     * Mimics Array::map.
     */
    public static List<U> map<U, T>(this List<T> list, Func<T, U> func)
    {
      // Builds one result per element, in source order.
      var mapped = new List<U>();
      foreach (var value in list)
      {
        mapped.Add(func(value));
      }

      return mapped;
    }

    /**
     * Mimics Array::map.
     */
    public static List<U> map<U, T>(this List<T> list, Func<T, int, U> func)
    {
      // Count is read on every pass, and each call gets the element's position in the list.
      var mapped = new List<U>();

      for (var i = 0; i < list.Count; i++)
      {
        mapped.Add(func(list[i], i));
      }

      return mapped;
    }

    /**
     * Mimics Array::map
     */
    public static List<U> map<U, T>(this T[] list, Func<T, U> func)
    {
      // Builds one result per array element, in order.
      var mapped = new List<U>();
      foreach (var v in list)
      {
        mapped.Add(func(v));
      }
      return mapped;
    }

    /**
     * Mimics Array::map.
     */
    public static List<U> map<U, T>(this T[] list, Func<T, int, U> func)
    {
      // Each call gets the element and its position in the array.
      var mapped = new List<U>();
      for (var i = 0; i < list.Length; i++)
      {
        mapped.Add(func(list[i], i));
      }
      return mapped;
    }

    /**
     * Mimics Array::pop
     */
    public static T pop<T>(this List<T> list)
    {
      // An empty list gives default(T) and stays unchanged, rather than throwing.
      var index = list.Count - 1;
      if (index < 0) return default(T);

      var item = list[index];
      list.RemoveAt(index);
      return item;
    }

    /**
     * Mimics Array::push
     */
    public static int push<T>(this List<T> list, params T[] items)
    {
      // A null argument binds to the params array itself, so push<string>(null) leaves items null
      // and this branch appends one null element.
      if (items == null)
      {
        list.Add(default(T));
      }
      else
      {
        list.AddRange(items);
      }
      // Returns the new length, as JavaScript push does.
      return list.Count;
    }

    /**
     * Mimics Array::reduce
     */
    public static T reduce<T>(this List<T> list, Func<T, T, T> func, T initialValue = default(T))
    {
      // Wraps func in ReduceCore's delegate shape, with the accumulator and element both of type
      // T.
      return list.ReduceCore((T accumulatedValue, T value) => { return func(accumulatedValue, value); }, initialValue);
    }

    /**
     * Mimics Array::reduce
     */
    public static T1 reduce<T1, T>(this List<T> list, Func<T1, T, T1> func, T1 initialValue = default(T1))
    {
      // The accumulator type T1 may differ from the element type T.
      return list.ReduceCore((T1 accumulatedValue, T value) => { return func(accumulatedValue, value); }, initialValue);
    }

    /// <summary>
    /// Folds left to right. A null initial value means none was given: the first element becomes
    /// the seed and folding starts at position 1. For a non-nullable value type A the null test is
    /// never true, so default(A), for example 0, is used as a real seed.
    /// </summary>
    private static A ReduceCore<A, B>(this List<B> list, Func<A, B, A> func, A initialValue = default(A))
    {
      int index;
      A accumulator;
      List<B> elements;

      elements = list;
      // With no seed and no elements there is nothing to return, so an exception is thrown,
      // matching JavaScript's TypeError.
      if (initialValue == null && elements.Count == 0)
      {
        throw new System.InvalidOperationException("Reduce of empty array with no initial value");
      }
      index = 0;
      if (initialValue == null && elements.Count > 0)
      {
        // The first element is used as-is when it is already an A, or when it is null.
        if (elements[0] == null || typeof(A).IsAssignableFrom(elements[0].GetType()))
        {
          initialValue = (A)(object)elements[0];
        }
        else
        {
          // Otherwise it is converted, for example int 1 to double 1.0 when A is double;
          // ChangeType throws InvalidCastException for elements that are not IConvertible.
          initialValue = (A)Convert.ChangeType(elements[0], typeof(A));
        }
        index++;
      }
      accumulator = initialValue;
      for (; index < elements.Count; index++)
      {
        accumulator = func(accumulator, elements[index]);
      }
      return accumulator;
    }

    /**
     * Mimics Array::reduce
     */
    public static T reduce<T>(this List<T> list, Func<T, T, int, T> func, T initialValue = default(T))
    {
      // The same seeding rule holds here, and func receives each element's real position, so the
      // first call gets position 1 when the first element is the seed.
      var elements = list;
      var start = 0;
      if (initialValue == null)
      {
        if (elements.Count == 0)
        {
          throw new System.InvalidOperationException("Reduce of empty array with no initial value");
        }
        else
        {
          initialValue = elements[0];
          ++start;
        }
      }
      T accumulatedValue = initialValue;
      for (int i = start; i < elements.Count; ++i)
      {
        accumulatedValue = func(accumulatedValue, elements[i], i);
      }
      return accumulatedValue;
    }

    /**
     * Mimics Array::reduce
     */
    public static U reduce<U, T>(this List<T> list, Func<U, T, int, U> func, U initialValue = default(U))
    {
      U accumulatedValue;
      var elements = list;
      // With no initial value the accumulator starts at default(U) and every element is folded,
      // from position 0 on; with a string U the first call receives a null accumulator.
      if (initialValue == null)
      {
        if (elements.Count == 0)
        {
          throw new System.InvalidOperationException("Reduce of empty array with no initial value");
        }
        else
        {
          accumulatedValue = default(U);
        }
      }
      else
      {
        accumulatedValue = initialValue;
      }

      for (int i = 0; i < elements.Count; ++i)
      {
        accumulatedValue = func(accumulatedValue, elements[i], i);
      }
      return accumulatedValue;
    }

    /**
     * Mimics Array::reduceRight
     */
    public static T reduceRight<T>(this List<T> list, Func<T, T, T> func, T initialValue = default(T))
    {
      // Folds from the last element backward. For [1,2,3] with (a, v) => a - v and no seed: the
      // seed is 3, then 3-2 gives 1, then 1-1 gives 0.
      var indexBegin = list.Count - 1;
      T accumulatedValue;

      var elements = list;
      if (initialValue == null && elements.Count > 0)
      {
        accumulatedValue = elements[elements.Count - 1];
        indexBegin--;
      }
      else if (initialValue == null && elements.Count <= 0)
      {
        throw new System.InvalidOperationException("Reduce of empty array with no initial value");
      }
      else
      {
        accumulatedValue = initialValue;
      }
      for (; indexBegin >= 0; indexBegin--)
      {
        accumulatedValue = func(accumulatedValue, elements[indexBegin]);
      }
      return accumulatedValue;
    }

    /**
     * Mimics Array::reduceRight
     */
    public static T reduceRight<T>(this List<T> list, Func<T, T, int, T> func, T initialValue = default(T))
    {
      // Same seeding as above, and each call also gets the element's position, counting down.
      int indexBegin = list.Count - 1;
      T accumulatedValue;

      var elements = list;
      if (initialValue == null && elements.Count > 0)
      {
        accumulatedValue = elements[elements.Count - 1];
        indexBegin--;
      }
      else if (initialValue == null && elements.Count <= 0)
      {
        throw new System.InvalidOperationException("Reduce of empty array with no initial value");
      }
      else
      {
        accumulatedValue = initialValue;
      }
      for (int i = indexBegin; i >= 0; --i)
      {
        accumulatedValue = func(accumulatedValue, elements[i], i);
      }
      return accumulatedValue;
    }

    /**
     * Mimics Array::reduceRight
     */
    public static U reduceRight<U, T>(this List<T> list, Func<U, T, int, U> func, U initialValue = default(U))
    {
      // With no initial value the accumulator is default(U), and every element is still visited
      // from Count-1 down to 0.
      int indexBegin = default(int);
      U accumulatedValue;

      var elements = list;
      if (initialValue == null && elements.Count > 0)
      {
        accumulatedValue = default(U);
        indexBegin = elements.Count - 1;
      }
      else if (initialValue == null && elements.Count <= 0)
      {
        throw new System.InvalidOperationException("Reduce of empty array with no initial value");
      }
      else
      {
        accumulatedValue = initialValue;
        indexBegin = elements.Count - 1;
      }
      for (int i = indexBegin; i >= 0; --i)
      {
        accumulatedValue = func(accumulatedValue, elements[i], i);
      }
      return accumulatedValue;
    }

    /**
     * Mimics Array::reverse
     */
    public static List<T> reverse<T>(this List<T> list)
    {
      // Reverses in place and returns the same instance, so any other reference to the list sees
      // the new order.
      list.Reverse();
      return list;
    }

    /**
     * Mimics Array::shift
     */
    public static T shift<T>(this List<T> list)
    {
      // An empty list gives default(T) rather than throwing.
      if (list.Count == 0)
      {
        return default(T);
      }

      T shifted = list[0];
      // RemoveAt(0) moves every remaining element down one place, so each shift costs time linear
      // in Count.
      list.RemoveAt(0);
      return shifted;
    }

    /**
     * Mimics Array::slice
     */
    public static List<T> slice<T>(this List<T> list)
    {
      // Copies the whole list.
      return list.slice<T>(0, list.Count);
    }

    /**
     * Mimics Array::slice
     */
    public static List<T> slice<T>(this List<T> list, int start)
    {
      // Slices from start to the end; a negative start counts from the end.
      return list.slice<T>(start, list.Count);
    }

    /**
     * Mimics Array::slice
     */
    public static List<T> slice<T>(this List<T> list, int begin, int end)
    {
      // Negative bounds count from the end, and both bounds are clamped to 0..Count. With Count 5,
      // slice(-2) gives begin 3 and end 5, so the last two items. slice(4, 2) gives length max(0,
      // -2) = 0, an empty list. GetRange returns a new list.
      var arr = list;
      if (begin < 0)
      {
        begin = System.Math.Max(0, arr.Count + begin);
      }
      begin = System.Math.Min(begin, arr.Count);
      if (end < 0)
      {
        end = System.Math.Max(0, arr.Count + end);
      }
      end = System.Math.Min(end, arr.Count);
      return arr.GetRange(begin, System.Math.Max(0, end - begin));
    }

    /**
     * Mimics Array::slice
     */
    public static List<T> slice<T>(this T[] items)
    {
      // Copies the whole array into a new list.
      return items.slice<T>(0, items.Length);
    }

    /**
     * Mimics Array::slice
     */
    public static List<T> slice<T>(this T[] items, int start)
    {
      // Slices the array from start to its end; a negative start counts from the end.
      return items.slice<T>(start, items.Length);
    }

    /**
     * Mimics Array::slice
     */
    public static List<T> slice<T>(this T[] items, int begin, int end)
    {
      // The array is copied to a list first, so the list slice's clamping rules apply unchanged.
      return items.ToList<T>().slice(begin, end);
    }

    /**
     * Mimics Array::some
     */
    public static bool some<T>(this List<T> list, Func<T, bool> predicate)
    {
      // Any returns false for an empty list.
      return list.Any(predicate);
    }

    /**
     * Mimics Array::some
     */
    public static bool some<T>(this List<T> list, Func<T, int, bool> func)
    {
      // Stops at the first element the function accepts; Count is read on every pass.
      for (var i = 0; i < list.Count; i++)
      {
        if (func(list[i], i))
        {
          return true;
        }
      }
      return false;
    }

    /**
     * Mimics Array::sort.
     */
    public static List<T> sort<T>(this List<T> list, IComparer<T> comparer = null)
    {
      // OrderBy is a stable sort, so equal elements keep their order. With no comparer it uses
      // Comparer<T>.Default, which throws InvalidOperationException when T has no ordering.
      List<T> sorted;
      if (comparer == null)
      {
        sorted = list.OrderBy<T, T>(a => a).ToList<T>();
      }
      else
      {
        sorted = list.OrderBy<T, T>(a => a, comparer).ToList<T>();
      }

      // The sorted copy was already fully built by ToList, so clearing the source here cannot
      // disturb the lazy OrderBy.
      list.Clear();
      list.AddRange(sorted);

      return list;
    }

    /// <summary>
    /// Orders two elements by the sign of a JavaScript style compare function; NaN counts as
    /// equal.
    /// </summary>
    private sealed class SortComparer<T> : IComparer<T>
    {
      /// <summary>
      /// The stored compare function returns a double whose sign gives the order.
      /// </summary>
      private readonly Func<T, T, double> fn;

      public SortComparer(Func<T, T, double> fn)
      {
        this.fn = fn;
      }

      public SortComparer(Comparison<T> comparison)
      {
        // The int result of the Comparison is widened to double, so both constructors share one
        // Compare.
        this.fn = (a, b) => comparison(a, b);
      }

      public int Compare(T x, T y)
      {
        // Only the sign is kept, so 2.5 becomes 1; NaN fails both tests and becomes 0.
        var r = this.fn(x, y);
        return r < 0 ? -1 : (r > 0 ? 1 : 0);
      }
    }

    /// <summary>
    /// Text of each element as Array::join writes it: null gives an empty string, booleans are
    /// lower case and numbers use the invariant culture.
    /// </summary>
    private static IEnumerable<string> ToStrings<T>(List<T> list)
    {
      // The iterator is lazy, so each item's text is made only as string.Join enumerates it.
      foreach (var item in list)
      {
        if (item == null)
          yield return "";
        else if (item is bool b)
          yield return b ? "true" : "false";
        else if (item is IFormattable f)
          yield return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
        else
          yield return item.ToString();
      }
    }

    /**
     * Mimics Array::sort.
     */
    public static List<T> sort<T>(this List<T> list, Func<T, T, double> fn)
    {
      // Accepts a JavaScript-style numeric compare such as (a, b) => a - b and sorts the list in
      // place.
      var comparer = new SortComparer<T>(fn);
      return list.sort<T>(comparer);
    }

    /**
     * Mimics Array::sort.
     */
    public static List<T> sort<T>(this List<T> list, Comparison<T> comparison)
    {
      // A .NET Comparison is wrapped in the same comparer, so both overloads sort stably and in
      // place.
      var comparer = new SortComparer<T>(comparison);
      return list.sort<T>(comparer);
    }

    /**
     * Mimics Array::splice.
     */
    public static List<T> splice<T>(this List<T> list, int? start, int? deleteCount = null, params T[] addItems)
    {
      // A null start means Count, so nothing is removed and the items are appended. A negative
      // start counts from the end, and start is clamped to 0..Count. A null deleteCount removes
      // everything from start on. For [a,b,c,d], splice(1, 2, x) returns [b,c] and leaves [a,x,d].
      var arr = list;

      int index, n;
      if (start.HasValue)
      {
        index = start.Value;
      }
      else
      {
        index = arr.Count;
      }
      if (index < 0)
      {
        index = System.Math.Max(0, arr.Count + index);
      }
      index = System.Math.Min(index, arr.Count);
      if (deleteCount.HasValue)
      {
        n = deleteCount.Value;
      }
      else
      {
        n = arr.Count;
      }
      n = System.Math.Max(0, System.Math.Min(n, arr.Count - index));

      // The removed items are copied out before RemoveRange, so the returned list keeps them.
      var removed = arr.GetRange(index, n);
      arr.RemoveRange(index, n);
      // New items go in at the same position; with none given, nothing is inserted.
      arr.InsertRange(index, addItems);
      return removed;
    }

    /**
     * Mimics Array::unshift.
     */
    public static int unshift<T>(this List<T> list, params T[] items)
    {
      // Items are inserted at the front in the given order, so [3].unshift(1, 2) gives [1,2,3];
      // the new length is returned.
      list.InsertRange(0, items);
      return list.Count;
    }

    /**
     * Mimics Object::valueOf.
     */
    public static List<T> valueOf<T>(this List<T> list)
    {
      // Returns the same instance, not a copy.
      return list;
    }

    /**
     * Mimics Object::toString.
    */
    public static string toString<T>(this List<T> list)
    {
      // Gives the same text as join() with its default comma.
      return string.Join(",", ToStrings(list));
    }

    /// <summary>
    /// Returns the list as a typed list
    /// </summary>
    public static List<U> asArray<U>(this IList list)
    {
      // A list that is already a List<U> is returned as the same instance, so later changes affect
      // both references.
      var typed = list as List<U>;
      if (typed != null)
      {
        return typed;
      }
      if (list.Count == 0)
      {
        return new List<U>();
      }
      // Otherwise a new list is built by casting; Cast does no numeric conversion, so a boxed int
      // read as double throws InvalidCastException.
      return new List<U>(list.Cast<U>());
    }

    /// <summary>
    /// Returns native C# array
    /// </summary>
    public static T[] toArray<T>(this List<T> list)
    {
      // Copies the elements into a new array.
      return list.ToArray();
    }

    /// <summary>
    /// Returns list of native C# objects
    /// </summary>
    public static U[] toArray<U, T>(this T[] array)
    {
      // For int[] to object[], object is assignable from int but int is a value type, so the path
      // falls through to Cast and yields an array of boxed copies.
      var count = array.Length;
      var t = typeof(U);
      if (count == 0)
        return new U[0];
      // When T is a reference type assignable to U, or is U itself, the same array instance is
      // returned through array conversion rather than a copy.
      if (t.IsAssignableFrom(typeof(T)) && (!typeof(T).IsValueType || t == typeof(T)))
        return array as U[];
      return array.Cast<U>().ToArray();
    }

    /**
     * sets length of array
     */
    public static void setLength<T>(this List<T> list, double length)
    {
      // A negative length throws. A fractional length truncates when shrinking, so 2.7 on five
      // items keeps two. When growing, the loop runs while index < length, so 2.5 on an empty list
      // adds three default items.
      if (length < 0)
      {
        throw new ArgumentException("length must be 0 or positive integer.");
      }
      int n = list.Count;
      if (length < n)
      {
        list.RemoveRange((int)length, n - (int)length);
      }
      else if (length > n)
      {
        for (var index = n; index < length; index++)
        {
          list.Add(default(T));
        }
      }
    }

    /// <summary>
    /// Sets the length with the same rules as setLength, then returns the same list so calls can be
    /// chained.
    /// </summary>
    public static List<T> initialize<T>(this List<T> list, double count)
    {
      setLength<T>(list, count);
      return list;
    }

    public static T get<T>(this List<T> list, int index)
    {
      // Reads by position and throws ArgumentOutOfRangeException outside 0..Count-1.
      return list[index];
    }

    public static T get<T>(this List<T> list, double index)
    {
      // The cast truncates toward zero, so 1.9 reads position 1.
      return list[(int)index];
    }

    public static T get<T>(this List<T> list, double? index)
    {
      // A null index throws ArgumentException, not an out-of-range error.
      if (index == null)
        throw new System.ArgumentException("index");

      return list.get((double)index.Value);
    }

    public static T get<T>(this T[] array, int index)
    {
      return array[index];
    }

    public static T get<T>(this T[] array, double index)
    {
      // The cast truncates, so -0.5 reads position 0.
      return array[(int)index];
    }

    public static void set<T>(this List<T> list, double index, T value)
    {
      // The index is truncated, and the position must already exist, since the indexer does not
      // grow the list.
      list[(int)index] = value;
    }

    public static void set<T>(this List<T> list, int index, T value)
    {
      // The position must already exist, since the indexer does not grow the list.
      list[index] = value;
    }
  }
}
