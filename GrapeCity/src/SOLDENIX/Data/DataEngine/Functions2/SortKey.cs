/*
 * Sorts arrays of group scopes or tablix members by a list of sort keys. A key either reads an
 * aggregate value at a fixed index or, when FieldIndex is negative, runs a compiled expression
 * against a SortContext. That context exposes the scope's aggregate values only through a
 * GetValue(index) call. Apply builds an array with one value per key for each item and orders the
 * items by these arrays, taking each key's direction from its position.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using Expr = GrapeCity.Enterprise.Data.Expressions;
using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// Applies data sets sorting.
	/// </summary>
	internal struct SortKey
	{
		public readonly string SortExpressionScope;
		public readonly int FieldIndex;
		public readonly Def.SortDirection Direction;
		public readonly Eval.EvalFn EvalFn;

		/// <summary>
		/// Optimized.
		/// Sort by aggregate index
		/// </summary>
		public SortKey(string sortExpressionScope, int fieldIndex, Def.SortDirection direction)
		{
			SortExpressionScope = sortExpressionScope;
			FieldIndex = fieldIndex;
			Direction = direction;
			EvalFn = null;
		}

		/// <summary>
		/// Generic.
		/// </summary>
		public SortKey(string sortExpressionScope, Eval.EvalFn resultExpr, Def.SortDirection direction)
		{
			SortExpressionScope = sortExpressionScope;
			// The negative index tells Apply to use EvalFn instead of a direct aggregate lookup.
			FieldIndex = -1;
			Direction = direction;
			EvalFn = resultExpr;
		}

		/// <summary>
		/// Self-explains
		/// </summary>
		public static T[] Apply<T>(T[] items, SortKey[] sort, Func<T, GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.Scope> getItem)
		{
			// With no keys the same array instance is returned; otherwise a new sorted array is
			// made.
			if (sort == null || sort.Length == 0)
				return items;

			// The comparer looks up the direction by key position i, so sort[0] decides first and
			// later keys only break ties.
			var comparer = new SortBuilder.Comparer(i => sort[i].Direction);
			// Enumerable.OrderBy is stable, so items with equal key arrays keep their input order.
			return items.OrderBy(g =>
				System.Array.ConvertAll(sort, srt =>
				{
					var scope = getItem(g);
					if (srt.FieldIndex < 0)
					{
						var val = srt.EvalFn(Eval.CreateContext(new SortContext(scope.Values)));
						return val;
					}
					else
						return scope.Values[srt.FieldIndex].GetValue();
				})
			, comparer).ToArray();
		}


		/// <summary>
		/// Sort tablix scope.
		/// </summary>
		public static DataTree<Aggregate>.Scope[] Apply(DataTree<Aggregate>.Scope[] groups, SortKey[] sort)
		{
			return Apply(groups, sort, m => m);
		}

		/// <summary>
		/// Sort tablix members.
		/// </summary>
		public static DataTree<Aggregate>.TablixMember[] Apply(DataTree<Aggregate>.TablixMember[] members, SortKey[] sort)
		{
			// Members are ordered by the aggregate values of their header scope.
			return Apply(members, sort, m => m.Header);
		}

		/// <summary>
		/// Provides sorting context by aggregates.
		/// </summary>
		private class SortContext : IExpressionContext, Expr.Evaluation.IDynamicObject
		{
			private readonly Aggregate[] _itemValues;
			private readonly CultureInfo _culture;

			/// <summary>
			/// Ctor
			/// </summary>
			public SortContext(Aggregate[] itemValues)
			{
				_itemValues = itemValues;
			}

			public object GetValue(string name)
			{
				// Plain name lookups resolve to null; only the GetValue function call reaches the
				// aggregates.
				return null;
			}

			public object Invoke(string name, object[] args)
			{
				// Any other function, or a call with a different number of arguments, yields null.
				// The argument is unboxed as int, so it must be a boxed Int32 within the Values
				// range.
				if (name != "GetValue" || args.Length != 1)
					return null;
				return _itemValues[(int)args[0]].GetValue();
			}

			public CultureInfo Culture
			{
				get { return _culture; }
			}
		}
	}
}
