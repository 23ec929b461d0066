/*
 * Provides a small pattern-matching chain. Match wraps a value in a MatchBlock, and each When
 * tests the value's type plus an optional guard. The first successful When stores its result in a
 * new block, and every later When returns that block unchanged. End yields the stored result, or
 * the fallback (default when none is given).
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal static class MatchExtensions
	{
		public sealed class MatchBlock<T, TResult>
		{
			private readonly TResult _fallBackResult;

			public T Item { get; private set; }

			public TResult Result { get; private set; }

			/// <summary>
			/// End returns the fallback when no branch matched. Example: 5.Match&lt;object,
			/// string&gt;("none").When&lt;string&gt;(s =&gt; s).End returns "none", because 5 is
			/// not a string.
			/// </summary>
			public TResult End
			{
				get
				{
					if (!Matched)
					{
						return _fallBackResult;
					}
					return Result;
				}
			}

			public bool Matched { get; private set; }

			public MatchBlock(T item)
				: this(item, matched: false, default, default)
			{
			}

			public MatchBlock(T item, TResult fallbackValue)
				: this(item, matched: false, default, fallbackValue)
			{
			}

			private MatchBlock(T item, bool matched, TResult result, TResult fallBackResult)
			{
				_fallBackResult = fallBackResult;
				Item = item;
				Matched = matched;
				Result = result;
			}

			public MatchBlock<T, TResult> When<TExpected>(Func<TExpected, TResult> func) where TExpected : T
			{
				return When((TExpected _) => true, func);
			}

			/// <summary>
			/// Values are compared with object.Equals, so value types match by value.
			/// </summary>
			public MatchBlock<T, TResult> When<TExpected>(TExpected value, Func<TExpected, TResult> func) where TExpected : T
			{
				return When((TExpected item) => object.Equals(item, value), func);
			}

			/// <summary>
			/// Blocks are never changed in place: a match returns a new block, so the starting
			/// block stays reusable. The `is` test means a null Item never matches. The guard runs
			/// only after the type test passes, and func runs only when the guard passes.
			/// </summary>
			public MatchBlock<T, TResult> When<TExpected>(Predicate<TExpected> guardCondition, Func<TExpected, TResult> func) where TExpected : T
			{
				if (Matched)
				{
					return this;
				}
				if (!(Item is TExpected))
				{
					return this;
				}
				TExpected arg = (TExpected)(object)Item;
				if (guardCondition(arg))
				{
					return new MatchBlock<T, TResult>(Item, matched: true, func(arg), _fallBackResult);
				}
				return this;
			}

			/// <summary>
			/// As When&lt;T&gt; with an always-true guard, Otherwise matches any non-null item that
			/// no earlier branch took.
			/// </summary>
			public MatchBlock<T, TResult> Otherwise(Func<T, TResult> func)
			{
				return When<T>((T expected) => func(expected));
			}
		}

		public static MatchBlock<T, TResult> Match<T, TResult>(this T item)
		{
			return new MatchBlock<T, TResult>(item);
		}

		public static MatchBlock<T, TResult> Match<T, TResult>(this T item, TResult fallbackValue)
		{
			return new MatchBlock<T, TResult>(item, fallbackValue);
		}
	}
}
