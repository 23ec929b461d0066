/*
 * Extension helpers for null-propagating member chains, for putting side effects into function
 * pipelines, and for small sequence searches. Each multi-step GetSafe overload composes the
 * one-step version, so a null at any stage skips all later selectors and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports
{
  internal static class FunctionalExtensions
  {
    /// <summary>
    /// Returns null without invoking f1 when value is null; the class constraints make default(T2)
    /// null.
    /// </summary>
    public static T2 GetSafe<T1, T2>(
      this T1 value,
      Func<T1, T2> f1)
      where T1 : class
      where T2 : class
    {
      if ((object) value == null)
        return default (T2);
      return f1(value);
    }

    public static T3 GetSafe<T1, T2, T3>(
      this T1 value,
      Func<T1, T2> f1,
      Func<T2, T3> f2)
      where T1 : class
      where T2 : class
      where T3 : class
    {
      return value.GetSafe<T1, T2>(f1).GetSafe<T2, T3>(f2);
    }

    public static T4 GetSafe<T1, T2, T3, T4>(
      this T1 value,
      Func<T1, T2> f1,
      Func<T2, T3> f2,
      Func<T3, T4> f3)
      where T1 : class
      where T2 : class
      where T3 : class
      where T4 : class
    {
      return value.GetSafe<T1, T2>(f1).GetSafe<T2, T3>(f2).GetSafe<T3, T4>(f3);
    }

    public static T5 GetSafe<T1, T2, T3, T4, T5>(
      this T1 value,
      Func<T1, T2> f1,
      Func<T2, T3> f2,
      Func<T3, T4> f3,
      Func<T4, T5> f4)
      where T1 : class
      where T2 : class
      where T3 : class
      where T4 : class
      where T5 : class
    {
      return value.GetSafe<T1, T2, T3, T4>(f1, f2, f3).GetSafe<T4, T5>(f4);
    }

    /// <summary>
    /// Turns an action into an identity function, so a side effect can sit inside a chain of Func
    /// steps.
    /// </summary>
    public static Func<T, T> Tap<T>(Action<T> action)
    {
      return (Func<T, T>) (arg =>
      {
        action(arg);
        return arg;
      });
    }

    public static void ApplyIfNotNull<T>(this T value, Action<T> action) where T : class
    {
      if ((object) value == null)
        return;
      action(value);
    }

    /// <summary>
    /// Tests a whole level before descending into the children it collected, so the shallowest
    /// match wins; an empty level returns default. The child relation must be acyclic, or a missing
    /// match recurses forever.
    /// </summary>
    public static T BreadthFindFirst<T>(
      IEnumerable<T> items,
      Func<T, IEnumerable<T>> getChildren,
      Predicate<T> predicate)
    {
      if (!items.Any<T>())
        return default (T);
      List<T> objList = new List<T>();
      foreach (T obj in items)
      {
        if (predicate(obj))
          return obj;
        objList.AddRange(getChildren(obj));
      }
      return FunctionalExtensions.BreadthFindFirst<T>((IEnumerable<T>) objList, getChildren, predicate);
    }

    internal static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
      if (source == null)
        throw new ArgumentNullException(nameof (source));
      if (action == null)
        throw new ArgumentNullException(nameof (action));
      foreach (T obj in source)
        action(obj);
    }

    /// <summary>
    /// Lazy and endless, so callers must bound it: MakeStream(1, x =&gt; x * 2).Take(4) yields 1,
    /// 2, 4, 8.
    /// </summary>
    public static IEnumerable<T> MakeStream<T>(T initialElement, Func<T, T> f)
    {
      yield return initialElement;
      T element = initialElement;
      while (true)
      {
        element = f(element);
        yield return element;
      }
    }

    /// <summary>
    /// Linear search with the default comparer; for {a, b, a} the index of a is 0, and -1 means
    /// absent.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> coll, T elt)
    {
      int num = 0;
      foreach (T objA in coll)
      {
        if (EqualityComparer<T>.Default.Equals(objA, elt))
          return num;
        ++num;
      }
      return -1;
    }
  }
}
