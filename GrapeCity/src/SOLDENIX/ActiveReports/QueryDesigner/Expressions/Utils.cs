/*
 * Small helpers for sequences, dictionaries and read-only item collections used by the expression
 * code. SequenceExtensions adds index search, removal by predicate, pairwise zipping, appending
 * and typed dictionary lookup; CollectionExtensions2 turns a sequence into an IItemCollection and
 * shares one empty instance per element type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal static class SequenceExtensions
	{
		/// <summary>
		/// Removes only the first element that matches, at the position FindIndex reports.
		/// </summary>
		public static void Remove<T>(this IList<T> list, Func<T, bool> predicate)
		{
			int index = list.FindIndex(predicate);
			list.RemoveAt(index);
		}

		/// <summary>
		/// Returns the zero-based position of the first match, or -1 when none match or the
		/// sequence is empty.
		/// </summary>
		public static int FindIndex<T>(this IEnumerable<T> seq, Func<T, bool> predicate)
		{
			int i = 0;
			foreach (T item in seq)
			{
				if (predicate(item))
					return i;
				i++;
			}

			return -1;
		}

		/// <summary>
		/// Runs lazily and stops at the end of the shorter sequence; both enumerators are disposed
		/// when enumeration ends.
		/// </summary>
		public static IEnumerable<TR> Zip<T1, T2, TR>(this IEnumerable<T1> first, IEnumerable<T2> second, Func<T1, T2, TR> selector)
		{
			using (IEnumerator<T1> enumerator1 = first.GetEnumerator())
			using (IEnumerator<T2> enumerator2 = second.GetEnumerator())
			{
				while (enumerator1.MoveNext() && enumerator2.MoveNext())
					yield return selector(enumerator1.Current, enumerator2.Current);
			}
		}

		public static IEnumerable<T> Append<T>(this IEnumerable<T> seq, params T[] items)
		{
			return seq.Concat(items);
		}

		/// <summary>
		/// A missing key returns defval as given, without conversion; a found value goes through
		/// ValueConverter.ConvertTo with valueType.
		/// </summary>
		public static object Get(this IDictionary<string, object> data, string key, object defval, Type valueType)
		{
			object value;
			if (!data.TryGetValue(key, out value))
				return defval;
			return ValueConverter.ConvertTo(value, valueType);
		}
	}

	internal static class CollectionExtensions2
	{
		private class ListItemCollection<T> : IItemCollection<T>
		{
			private readonly IList<T> _items;

			public ListItemCollection(IList<T> items)
			{
				_items = items;
			}

			public int Count
			{
				get { return _items.Count; }
			}

			public System.Collections.Generic.IEnumerator<T> GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			public T this[int index]
			{
				get { return _items[index]; }
			}
		}

		private class EmptyItemCollection<T> : IItemCollection<T>
		{
			private EmptyItemCollection()
			{
			}

			public static readonly IItemCollection<T> Instance = new EmptyItemCollection<T>();

			public System.Collections.Generic.IEnumerator<T> GetEnumerator()
			{
				yield break;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public int Count
			{
				get { return 0; }
			}

			/// <summary>
			/// Every index throws, since the collection is always empty.
			/// </summary>
			public T this[int index]
			{
				get { throw new IndexOutOfRangeException(); }
			}
		}

		/// <summary>
		/// Enumerates the sequence once; an empty sequence gets the shared empty instance, and
		/// anything else is copied into a new list that the wrapper holds.
		/// </summary>
		public static IItemCollection<T> ToItemCollection<T>(this IEnumerable<T> seq)
		{
			using (IEnumerator<T> enumerator = seq.GetEnumerator())
			{
				if (!enumerator.MoveNext())
					return Empty<T>();

				List<T> list = new List<T>();
				do
				{
					list.Add(enumerator.Current);
				} while (enumerator.MoveNext());

				return new ListItemCollection<T>(list);
			}
		}
		public static IItemCollection<T> Empty<T>()
		{
			return EmptyItemCollection<T>.Instance;
		}
	}
}
