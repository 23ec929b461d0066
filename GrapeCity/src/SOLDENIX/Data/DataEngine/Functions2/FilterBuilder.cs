/*
 * Builds row filters from report filter definitions and applies them to query data.
 * MakeRegionFilter, MakeGroupFilter and Make compile each Filter's expression and values into an
 * evaluator, pick a predicate or ranking by operator, and chain several filters so each one sees
 * only the previous one's output. Apply runs the resulting function over a QueryContext one row at
 * a time and rebuilds a record set from the rows that survive. When a region reads a child data
 * set under a parent data set, the value side is evaluated against the parent context; simple
 * equality filters are answered from a cached dictionary that groups rows by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;
namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
	internal static class FilterBuilder
	{
		/// <summary>
		/// Filter context checked by Validate; each value selects a different set of rules about
		/// which expressions are allowed.
		/// </summary>
		public enum Scope
		{
			DataSet,
			DataRegion,
			Group
		}

		/// <summary>
		/// Evaluates a fixed list of compiled expressions against one member and returns their
		/// values in order.
		/// </summary>
		public delegate Variant[] EvalFn<T>(T scope);

		private class VariantOrder : IComparer<Variant>
		{
			private readonly bool descending;

			private VariantOrder(bool descending)
			{
				this.descending = descending;
			}

			/// <summary>
			/// Never returns 0, so a SortedList using this comparer accepts several items with the
			/// same key instead of throwing on Add.
			/// </summary>
			public int Compare(Variant x, Variant y)
			{
				int num = x.CompareTo(y);
				if (num == 0)
				{
					return -1;
				}
				if (!descending)
				{
					return num;
				}
				if (num <= 0)
				{
					return 1;
				}
				return -1;
			}

			public static readonly IComparer<Variant> Ascending = new VariantOrder(false);

			public static readonly IComparer<Variant> Descending = new VariantOrder(true);
		}

		private class ArrayEqualityComparer<T> : IEqualityComparer<T[]>
		{
			public bool Equals(T[] x, T[] y)
			{
				return x.SequenceEqual(y);
			}

			/// <summary>
			/// Hashes at most the first three elements, so arrays that differ only later share a
			/// hash and are told apart by SequenceEqual.
			/// </summary>
			public int GetHashCode(T[] obj)
			{
				if (obj.Length == 0)
				{
					return 0;
				}
				if (obj.Length == 1)
				{
					return obj[0].GetHashCode();
				}
				if (obj.Length == 2)
				{
					return obj[0].GetHashCode() ^ obj[1].GetHashCode();
				}
				return obj[0].GetHashCode() ^ obj[1].GetHashCode() ^ obj[2].GetHashCode();
			}
		}

		/// <summary>
		/// A null filter leaves data untouched; otherwise each record is wrapped in a single-row
		/// context, filtered, and the first record of each kept context forms the new set.
		/// </summary>
		public static QueryContext Apply(QueryContext data, RowFilterFn<QueryContext> filter)
		{
			if (filter == null)
			{
				return data;
			}
			IEnumerable<QueryContext> collection = filter(from m in data.Data.Records
			select data.MakeContext(RecordSet.SingleRow(m)));
			return data.MakeContext(new RecordSet(from l in collection
			select l.Data.Records.First()));
		}

		/// <summary>
		/// Returns null when there are no filters, which Apply treats as no filtering; aggregate
		/// expressions throw InvalidDefinitionException via Validate.
		/// </summary>
		public static RowFilterFn<QueryContext> MakeRegionFilter(Region def, DataSet dataSet = null, DataSet parentDataSet = null)
		{
			if (def?.Filters == null || def.Filters.Length == 0)
			{
				return null;
			}
			Validate(def.Filters, Scope.DataRegion);
			if (parentDataSet != null && dataSet != null && parentDataSet != dataSet)
			{
				return MakeParentDatasetRegionFilter(def, dataSet, parentDataSet);
			}
			return Make(def.Filters, fields => MakeFieldsFn(fields, Content.Empty, dataSet));
		}

		/// <summary>
		/// Unlike the region variant, a missing filter list yields the pass-through Empty rather
		/// than null.
		/// </summary>
		public static RowFilterFn<QueryContext> MakeGroupFilter(Group def, Content content, DataSet dataSet = null)
		{
			if (def?.Filters == null || def.Filters.Length == 0)
			{
				return Empty<QueryContext>;
			}
			return MakeGroupFilter(def.Filters, content, dataSet);
		}

		public static RowFilterFn<QueryContext> MakeGroupFilter(Filter[] filter, Content content, DataSet dataSet = null)
		{
			if (filter == null || filter.Length == 0)
			{
				return Empty<QueryContext>;
			}
			return Make(filter, fields => MakeFieldsFn(fields, content, dataSet));
		}

		/// <summary>
		/// Identity filter: it returns its input unchanged, so every member passes.
		/// </summary>
		public static IEnumerable<T> Empty<T>(IEnumerable<T> members)
		{
			return members;
		}

		/// <summary>
		/// Expressions are compiled once here; the returned function only evaluates them, yielding
		/// one value per field.
		/// </summary>
		public static EvalFn<QueryContext> MakeFieldsFn(ExpressionInfo[] fields, Content content, DataSet dataSet)
		{
			Eval.CompileContext cc = CompileContexts.MakeCompileContext(dataSet);
			Eval.EvalFn[] fns = Array.ConvertAll(fields, expression => Eval.Compile(expression, cc));
			return ctx => Array.ConvertAll(fns, fn => fn(ctx));
		}

		public static RowFilterFn<T> Make<T>(Filter[] filters, Func<ExpressionInfo[], EvalFn<T>> compile, Func<ExpressionInfo[], EvalFn<T>> compileRight = null)
		{
			if (filters == null || filters.Length == 0)
			{
				return Empty<T>;
			}
			if (filters.Length == 1)
			{
				return MakeFilter(filters[0], compile, compileRight);
			}
			RowFilterFn<T>[] fns = Array.ConvertAll(filters, filter => MakeFilter(filter, compile, compileRight));
			// Filters run in sequence, so several filters act as a logical AND, and a TopN after
			// another filter ranks only the rows that remain.
			return source => fns.Aggregate(source, (current, next) => next(current));
		}

		/// <summary>
		/// The evaluator's array is the expression value followed by the filter values, e.g.
		/// Between gives [value, low, high]; right defaults to left when no separate value compiler
		/// is given.
		/// </summary>
		private static RowFilterFn<T> MakeFilter<T>(Filter source, Func<ExpressionInfo[], EvalFn<T>> left, Func<ExpressionInfo[], EvalFn<T>> right)
		{
			if (right == null)
			{
				right = left;
			}
			EvalFn<T> evalLeft = left(new ExpressionInfo[] { source.Expression });
			EvalFn<T> evalRight = right(source.Values);
			EvalFn<T> eval = member => evalLeft(member).Concat(evalRight(member)).ToArray();
			return MakeSafe(MakeFilter(source.Op, eval));
		}

		/// <summary>
		/// An exception thrown by the wrapped filter call gives an empty result instead of
		/// propagating.
		/// </summary>
		private static RowFilterFn<T> MakeSafe<T>(RowFilterFn<T> filter)
		{
			return source =>
			{
				try
				{
					return filter(source);
				}
				catch
				{
					return Enumerable.Empty<T>();
				}
			};
		}

		/// <summary>
		/// Comparison operators test each member on its own; ranking operators take the count or
		/// percent from args[1].
		/// </summary>
		private static RowFilterFn<T> MakeFilter<T>(FilterOperator op, EvalFn<T> eval)
		{
			switch (op)
			{
			case FilterOperator.Equal:
			case FilterOperator.Like:
			case FilterOperator.NotEqual:
			case FilterOperator.GreaterThan:
			case FilterOperator.GreaterThanOrEqual:
			case FilterOperator.LessThan:
			case FilterOperator.LessThanOrEqual:
			case FilterOperator.In:
			case FilterOperator.Between:
			case FilterOperator.NotBetween:
			case FilterOperator.NotLike:
			case FilterOperator.BetweenExclusive:
			{
				Func<Variant[], bool> predicate = MakeSafePredicate(MakeCompoundFilter(op));
				return source => from member in source
					let args = eval(member)
					where predicate(args)
					select member;
			}
			case FilterOperator.TopN:
				return source => source.Largest(eval, false);
			case FilterOperator.BottomN:
				return source => source.Smallest(eval, false);
			case FilterOperator.TopPercent:
				return source => source.Largest(eval, true);
			case FilterOperator.BottomPercent:
				return source => source.Smallest(eval, true);
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// A predicate that throws counts as false, so that member is excluded.
		/// </summary>
		private static Func<Variant[], bool> MakeSafePredicate(Func<Variant[], bool> fn)
		{
			return args =>
			{
				try
				{
					return fn(args);
				}
				catch (Exception)
				{
					return false;
				}
			};
		}

		private static Func<Variant[], bool> MakeCompoundFilter(FilterOperator source)
		{
			return source switch
			{
				FilterOperator.Equal => args => args[0] == args[1],
				FilterOperator.NotEqual => args =>
				{
					try
					{
						return args[0] != args[1];
					}
					catch
					{
						return true;
					}
				},
				FilterOperator.GreaterThan => args => args[0] > args[1],
				FilterOperator.GreaterThanOrEqual => args => args[0] >= args[1],
				FilterOperator.LessThan => args => args[0] < args[1],
				FilterOperator.LessThanOrEqual => args => args[0] <= args[1],
				FilterOperator.Like => args => StringType.StrLike(args[0].ToString(), args[1].ToString(), CompareMethod.Text),
				FilterOperator.NotLike => args => !StringType.StrLike(args[0].ToString(), args[1].ToString(), CompareMethod.Text),
				FilterOperator.In => args =>
				{
					// Compares args[0] with every later value after Expand flattens them, so a
					// list-valued argument matches if any element equals it.
					Variant v2 = args[0];
					return args.Skip(1).Expand().Any((Variant m) =>
					{
						try
						{
							return m == v2;
						}
						catch
						{
							return false;
						}
					});
				},
				FilterOperator.Between => args =>
				{
					// Inclusive on both ends; NotBetween below is its exact negation, and
					// BetweenExclusive uses strict bounds.
					Variant v = args[0];
					return v >= args[1] && v <= args[2];
				},
				FilterOperator.NotBetween => args =>
				{
					Variant v = args[0];
					return !(v >= args[1]) || !(v <= args[2]);
				},
				FilterOperator.BetweenExclusive => args =>
				{
					Variant v = args[0];
					return v > args[1] && v < args[2];
				},
				_ => throw new NotSupportedException()
			};
		}

		/// <summary>
		/// A Variant holding an IEnumerable object is replaced by its elements, e.g. a list [1, 2]
		/// followed by 3 becomes 1, 2, 3; other values pass through as they are.
		/// </summary>
		private static IEnumerable<Variant> Expand(this IEnumerable<Variant> source)
		{
			return from v in source
				let seq = (v.Type == VariantType.Object) ? (v.ToObject() as IEnumerable) : null
				let vals = (seq != null) ? seq.Cast<object>().Select(Variant.FromObject) : new Variant[1] { v }
				from val in vals
				select val;
		}

		private static IEnumerable<T> Largest<T>(this IEnumerable<T> source, EvalFn<T> eval, bool isPercent)
		{
			return source.SelectRanked(eval, descending: true, isPercent);
		}

		private static IEnumerable<T> Smallest<T>(this IEnumerable<T> source, EvalFn<T> eval, bool isPercent)
		{
			return source.SelectRanked(eval, descending: false, isPercent);
		}

		/// <summary>
		/// Keeps the best limit rows in a sorted list, then restores their source order through the
		/// stored index.
		/// </summary>
		private static IEnumerable<T> SelectRanked<T>(this IEnumerable<T> source, EvalFn<T> eval, bool descending, bool isPercent)
		{
			SortedList<Variant, OrderedItem<T>> sortedList = new SortedList<Variant, OrderedItem<T>>(descending ? VariantOrder.Descending : VariantOrder.Ascending);
			int index = 0;
			long limit = 0L;
			bool isFirstRow = true;
			long rowCount = 0L;
			// A percent limit needs the total row count, so the source is materialized once and
			// reused for the loop.
			if (isPercent)
			{
				List<T> list = source.ToList();
				rowCount = list.Count;
				source = list;
			}
			foreach (T item in source)
			{
				Variant[] array = eval(item);
				// The limit comes from the first row only; later rows' args[1] is ignored.
				if (isFirstRow)
				{
					if (isPercent)
					{
						// Convert.ToInt64 rounds the decimal to the nearest integer, ties to even,
						// e.g. 25 percent of 10 rows gives 2.5, then 2, and 30 percent gives 3.
						limit = Convert.ToInt64((decimal)array[1] * (decimal)rowCount / 100m);
					}
					else
					{
						limit = (long)array[1];
					}
					// A zero or negative limit, including a percent that rounds to 0, returns no
					// rows.
					if (limit <= 0)
					{
						return Enumerable.Empty<T>();
					}
					isFirstRow = false;
				}
				Variant key = array[0];
				sortedList.Add(key, new OrderedItem<T>(index++, item));
				// Only the best limit entries are kept; the last entry in sort order is the worst,
				// so it is removed as soon as the list overflows.
				if (sortedList.Count > limit)
				{
					sortedList.RemoveAt(sortedList.Count - 1);
				}
			}
			// An empty source leaves the list empty, so the result is empty.
			return from m in sortedList.Values
			orderby m.Index
			select m.Item;
		}

		private static RowFilterFn<QueryContext> MakeParentDatasetRegionFilter(Region region, DataSet dataset, DataSet parentDataset)
		{
			// The dictionary lookup path is taken only when every filter is an Equal with one
			// value and the child data set has no parameters.
			if (region.Filters.Length != 0 && Array.TrueForAll(region.Filters, filter => filter.Op == FilterOperator.Equal && filter.Values.Length == 1))
			{
				if (dataset.Parameters == null || dataset.Parameters.Length == 0)
				{
					return MakeParameterlessFilter(region, dataset, parentDataset);
				}
			}
			// Field expressions are evaluated on the child row while the filter values are
			// evaluated on that row's parent query context.
			return Make(region.Filters, fields => MakeFieldsFn(fields, Content.Empty, dataset), fields =>
			{
				EvalFn<QueryContext> fns = MakeFieldsFn(fields, Content.Empty, parentDataset);
				return ctx => fns(ctx.ParentQueryContext);
			});
		}

		private static RowFilterFn<QueryContext> MakeParameterlessFilter(Region region, DataSet dataset, DataSet parentDataset)
		{
			// The one-element array holds the dictionary between calls, so it is built from the
			// rows of the first call and reused afterwards.
			Dictionary<Variant[], List<QueryContext>>[] mem = new Dictionary<Variant[], List<QueryContext>>[1];
			ExpressionInfo[] fields = Array.ConvertAll(region.Filters, filter => filter.Expression);
			EvalFn<QueryContext> fieldsFns = MakeFieldsFn(fields, Content.Empty, dataset);
			ExpressionInfo[] valueExprs = Array.ConvertAll(region.Filters, filter => filter.Values[0]);
			EvalFn<QueryContext> valueExprsFns = MakeFieldsFn(valueExprs, Content.Empty, parentDataset);
			return records =>
			{
				// If the first call has no rows, the cached dictionary stays empty and every call
				// returns nothing.
				Dictionary<Variant[], List<QueryContext>> dictionary = mem[0] ?? (mem[0] = MakeKeyedRecordFns(records, fieldsFns));
				if (dictionary.Count == 0)
				{
					return Enumerable.Empty<QueryContext>();
				}
				// The lookup key comes from the parent context of the first row, and its values
				// line up with the field order used for the dictionary keys.
				Variant[] key = valueExprsFns(records.First().ParentQueryContext);
				if (dictionary.TryGetValue(key, out List<QueryContext> value))
				{
					return value;
				}
				return Enumerable.Empty<QueryContext>();
			};
		}

		/// <summary>
		/// Groups rows by their evaluated field values, keeping each group's rows in input order;
		/// equal value arrays share one entry through ArrayEqualityComparer.
		/// </summary>
		private static Dictionary<Variant[], List<QueryContext>> MakeKeyedRecordFns(IEnumerable<QueryContext> data, EvalFn<QueryContext> fieldEvals)
		{
			Dictionary<Variant[], List<QueryContext>> dictionary = new Dictionary<Variant[], List<QueryContext>>(new ArrayEqualityComparer<Variant>());
			foreach (QueryContext datum in data)
			{
				Variant[] array = fieldEvals(datum);
				if (dictionary.TryGetValue(array, out List<QueryContext> value))
				{
					value.Add(datum);
				}
				else
				{
					dictionary.Add(array, new List<QueryContext> { datum });
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Scope values outside the enum throw ArgumentOutOfRangeException; data set and region
		/// scopes reject aggregates, and group scope uses its own rule.
		/// </summary>
		public static void Validate(IEnumerable<Filter> filters, Scope scope)
		{
			switch (scope)
			{
			default:
				throw new ArgumentOutOfRangeException("scope");
			case Scope.DataSet:
			case Scope.DataRegion:
				if (filters.Any(filter => FilterValidation.IsInvalidForRegion(filter)))
				{
					string text = ((scope == Scope.DataSet) ? "data set" : "data region");
					throw new InvalidDefinitionException($"Aggregate functions cannot be used in {text} filters.");
				}
				return;
			case Scope.Group:
				break;
			}
			if (filters.Any(filter => FilterValidation.IsInvalidForGroup(filter)))
			{
				throw new InvalidDefinitionException("Invalid expressions used in group filters.");
			}
		}
	}
}
