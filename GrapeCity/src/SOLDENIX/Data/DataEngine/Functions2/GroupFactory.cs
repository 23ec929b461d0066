/*
 * Builds the function that splits a query context's records into one child context per group.
 * MakeFn returns one of four shapes: with no group definition the context passes through
 * unchanged; with a definition that has no expressions it yields either one context holding all
 * records or one context per record; otherwise the group expressions are compiled once against the
 * data set and evaluated per record to form a key. A single expression's value is used as the key
 * directly, while several values are wrapped in VariantArrayKey so GroupBy can compare them
 * element by element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

	internal static class GroupFactory
	{
		/// <summary>
		/// handleEmptyGroups only changes the result when the definition exists but has no group
		/// expressions.
		/// </summary>
		public static GroupFn MakeFn(DataSet dataSet, Group def, bool handleEmptyGroups = false)
		{
			if (def == null)
			{
				return (QueryContext ctx) => new QueryContext[]
				{
					ctx
				};
			}
			if (def.GroupExpressions.Length == 0)
			{
				if (handleEmptyGroups)
				{
					return (QueryContext ctx) => new List<QueryContext>
					{
						ctx.MakeContext(new RecordSet(ctx.Data.Records, null), null)
					};
				}
				// Without handleEmptyGroups every record becomes its own single-row group, so five
				// records give five child contexts.
				return (QueryContext ctx) => ctx.Data.Records.Select((Record rec) => ctx.MakeContext(RecordSet.SingleRow(rec), null));
			}
			Eval.CompileContext compileContext = CompileContexts.MakeCompileContext(dataSet);
			Eval.EvalFn[] fields = ArrayExtensions.ConvertArray<ExpressionInfo, Eval.CompileContext, Eval.EvalFn>(def.GroupExpressions, compileContext, Eval.Compile);
			// The counter is captured by the returned function and never reset, and it advances as
			// records are enumerated, so numbering continues across later calls and
			// re-enumerations.
			int rowNumber = 1;
			// With one group expression the key is its value as an object; with two, values such
			// as East and North become one VariantArrayKey. GroupBy yields groups in order of each
			// key's first appearance, each holding only the original records.
			return (QueryContext ctx) => ctx.Data.Records
				.Select((Record rec) => new RecordContextPair<Record, Eval.IContext>(rec, Eval.CreateContext(rec, ctx.ExpressionContext, null, rowNumber++)))
				.Select((RecordContextPair<Record, Eval.IContext> row) => new ScopedArgs<RecordContextPair<Record, Eval.IContext>, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[]>(row, ArrayExtensions.ConvertArray<Eval.EvalFn, Eval.IContext, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>(fields, row.context, (Eval.EvalFn fn, Eval.IContext context) => fn(context))))
				.Select((ScopedArgs<RecordContextPair<Record, Eval.IContext>, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[]> item) => new KeyedItem<ScopedArgs<RecordContextPair<Record, Eval.IContext>, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[]>, object>(item, (item.vals.Length == 1) ? item.vals[0].ToObject() : new GroupFactory.VariantArrayKey(item.vals)))
				.GroupBy((KeyedItem<ScopedArgs<RecordContextPair<Record, Eval.IContext>, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[]>, object> keyed) => keyed.key, (KeyedItem<ScopedArgs<RecordContextPair<Record, Eval.IContext>, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[]>, object> keyed) => keyed.GetItem().GetRow().record)
				.Select((IGrouping<object, Record> grouping) => ctx.MakeContext(new RecordSet(grouping, null), null));
		}

		/// <summary>
		/// Equality needs the same length and object.Equals on each position in order, so
		/// East,North and North,East are different keys.
		/// </summary>
		private class VariantArrayKey : IEquatable<GroupFactory.VariantArrayKey>
		{
			public VariantArrayKey(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] values)
			{
				this.Values = values;
			}

			public bool Equals(GroupFactory.VariantArrayKey other)
			{
				if (other == null)
				{
					return false;
				}
				// Same instance is equal without comparing elements.
				if (this == other)
				{
					return true;
				}
				if (other.Values.Length != this.Values.Length)
				{
					return false;
				}
				for (int i = 0; i < this.Values.Length; i++)
				{
					if (!object.Equals(this.Values[i], other.Values[i]))
					{
						return false;
					}
				}
				return true;
			}

			public override bool Equals(object obj)
			{
				return this.Equals(obj as GroupFactory.VariantArrayKey);
			}

			/// <summary>
			/// The hash starts from the length and XORs in each element's hash, so arrays that are
			/// equal element by element always share a hash; reversed arrays share one too, but
			/// Equals still separates them.
			/// </summary>
			public override int GetHashCode()
			{
				int num = this.Values.Length;
				for (int i = 0; i < this.Values.Length; i++)
				{
					num ^= this.Values[i].GetHashCode();
				}
				return num;
			}

			public readonly GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] Values;
		}
	}
}
