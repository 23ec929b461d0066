/*
 * Small helpers for sequences and WinForms: flattening nested sequences, reading an item by
 * position with a default, lazily inserting an item at a position, and wrapping TreeView changes
 * in BeginUpdate/EndUpdate.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class EnumerableExtensions2
  {
    internal static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> a)
    {
      return a.SelectMany(new System.Func<IEnumerable<T>, IEnumerable<T>>((IEnumerable<T> by) =>
    {
      return by;
    }));
    }

    /// <summary>
    /// Skips b items and takes the first item left, so an index at or past the end yields
    /// default(T) instead of throwing.
    /// </summary>
    internal static T NthOrDefault<T>(this IEnumerable<T> a, int b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("items");
      }
      if (b < 0)
      {
        throw new ArgumentException("index < 0");
      }
      return a.Skip<T>(b).FirstOrDefault<T>();
    }

    /// <summary>
    /// Lazily yields b just before the item at position c; for example, [x,y] with c=1 gives x,b,y.
    /// </summary>
    internal static IEnumerable<T> InsertOrAppend<T>(this IEnumerable<T> a, T b, int c)
    {
      int by = 0;
      foreach (T t in a)
      {
        if (by == c)
        {
          yield return b;
        }
        yield return t;
        by++;
      }
      // After the loop, by equals the item count, so a c at or past the end appends b ([x,y] with
      // c=5 gives x,y,b); a negative c never matches, and b is left out.
      if (by <= c)
      {
        yield return b;
      }
    }

    internal static TreeView UpdateContent(this TreeView a, System.Action b)
    {
      a.BeginUpdate();
      b.Invoke();
      a.EndUpdate();
      return a;
    }
  }
}
