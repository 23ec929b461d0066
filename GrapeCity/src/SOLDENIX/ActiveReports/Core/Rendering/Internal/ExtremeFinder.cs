/*
 * LINQ-style helpers that pick the element with the largest or smallest key, and thin a sequence
 * by taking every n-th item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ExtremeFinder
	{
		public static T MaxObject<T, U>(this IEnumerable<T> source, Func<T, U> selector) where U : IComparable<U>
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (selector == null)
				throw new ArgumentNullException("selector");

			// Each key is computed once per element; on ties the later element wins. An empty
			// source makes Aggregate throw InvalidOperationException.
			return source.Select(x => new {item = x, key = selector(x)}).Aggregate((x, y) => (x == null) || (x.key.CompareTo(y.key) <= 0) ? y : x).item;
		}

		public static T MinObject<T, U>(this IEnumerable<T> source, Func<T, U> selector) where U : IComparable<U>
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (selector == null)
				throw new ArgumentNullException("selector");

			// On ties the earlier element is kept; an empty source throws as in MaxObject.
			return source.Select(x => new { item = x, key = selector(x) }).Aggregate((x, y) => (x == null) ? y : (y.key.CompareTo(x.key) >= 0 ? x : y)).item;
		}

		/// <summary>
		/// Lazily yields the items at positions 0, step, 2*step and so on, so step 3 over a to g
		/// gives a, d, g. A step of 1 yields everything, and zero or less yields only the first
		/// item.
		/// </summary>
		public static IEnumerable<T> Step<T>(this IEnumerable<T> list, int step)
		{
			int current = 0;
			foreach (T item in list)
			{
				if (current == 0)
				{
					yield return item;
				}
				current++;
				if (current == step)
				{
					current = 0;
				}
			}
		}
	}
}
