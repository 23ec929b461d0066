/*
 * Extension helpers for the explorer code: an eager ForEach, a sequence flattener, index-based
 * lookup and insertion on sequences, and a wrapper for TreeView updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal static class Helper
	{
		internal static void ForEach<T>(this IEnumerable<T> source, Action<T> func)
		{
			if (source == null) { throw new ArgumentNullException("source"); }
			foreach (var val in source)
				func(val);
		}

		internal static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> source)
		{
			return source.SelectMany(enumerable => enumerable);
		}

		internal static T NthOrDefault<T>(this IEnumerable<T> items, int index)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			if (index < 0)
			{
				throw new ArgumentException("index < 0");
			}

			return items.Skip(index).FirstOrDefault();
		}

		/// <summary>
		/// A lazy insertion. With a, b, c and index 1 it yields a, x, b, c. An index of 3 or more
		/// appends, giving a, b, c, x. A negative index never yields x.
		/// </summary>
		internal static IEnumerable<T> InsertOrAppend<T>(this IEnumerable<T> items, T item, int index)
		{
			var currentIndex = 0;
			var enumerator = items.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (currentIndex == index)
				{
					yield return item;
				}
				yield return enumerator.Current;
				++currentIndex;
			}

			if (currentIndex <= index)
			{
				yield return item;
			}
		}

		internal static TreeView UpdateContent(this TreeView treeView, Action action)
		{
			// EndUpdate is reached only when the action returns normally.
			treeView.BeginUpdate();
			action();
			treeView.EndUpdate();
			return treeView;
		}
	}
}
