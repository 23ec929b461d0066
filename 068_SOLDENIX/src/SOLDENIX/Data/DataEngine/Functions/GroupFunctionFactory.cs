/*
 * Builds the step that splits a group context's records into child contexts for a group
 * definition. With no definition the input context comes back unchanged. With an empty expression
 * list it becomes one context over all records or one per record. Otherwise the expressions are
 * compiled once against the data set, each record is evaluated, and records sharing a key become
 * one child context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Def;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.DataEngine.Functions
{
    static class GroupFunctionFactory
    {
        public static ContextProducer MakeFn(
            DataSet dataSet,
            Group def,
            bool handleEmptyGroups = false)
        {
            if (def == null)
            {
                // A null definition means no grouping, so the parent context flows through
                // unchanged.
                return new ContextProducer(UnGroup);
            }

            if (def.GroupExpressions.Length == 0)
            {
                return new ContextProducer(
                    handleEmptyGroups ? UnGroupHandleEmptyGroups : UnGroupOmitEmpty);
            }

            var ctx = CompileContextFactory.MakeCompileContext(dataSet);

            // Expressions are compiled once here, so each call of the returned producer only
            // invokes them.
            var fields = def.GroupExpressions.ConvertArray(ctx, Eval.Compile);
            // This counter lives in the closure and is never reset, so row numbers keep rising
            // across every call of the returned producer and are consumed only when its result is
            // enumerated.
            var rowNumber = 1;
            return new ContextProducer(Group);

            // Groups come out in the order their keys first appear. One expression uses its plain
            // value as the key; several are wrapped so keys compare element by element.
            IEnumerable<GroupContext> Group(GroupContext item) =>
                from record in item.Data.Records
                let tx = Eval.CreateContext(record, item.ExpressionContext, null, rowNumber++)
                let vals = fields.ConvertArray(tx, (fn, c) => fn.Invoke(c))
                let key = vals.Length == 1 ? (object)vals[0].ToObject() : new VariantArrayKey(vals)
                group record by key into g
                select g into g
                select item.MakeContext(new RecordSet(g, null));
        }

        /// <summary>
        /// `Equals` needs the same length and equal values at each position. The hash XORs the
        /// length with each value's hash, for example 2 ^ 5 ^ 3 = 4, so swapped values hash alike
        /// yet stay unequal.
        /// </summary>
        class VariantArrayKey : IEquatable<VariantArrayKey>
        {
            public readonly Variant[] Values;

            public VariantArrayKey(Variant[] values)
            {
                Values = values;
            }

            public bool Equals(VariantArrayKey other)
            {
                if (other == null) return false;
                if (ReferenceEquals(this, other)) return true;
                if (other.Values.Length != Values.Length) return false;
                return !Values.Where((t, i) => !Equals(t, other.Values[i])).Any();
            }

            public override bool Equals(object obj) => Equals(obj as VariantArrayKey);

            public override int GetHashCode()
            {
                var result = Values.Length;
                for (var i = 0; i < Values.Length; i++)
                    result ^= Values[i].GetHashCode();
                return result;
            }
        }

        static IEnumerable<GroupContext> UnGroup(GroupContext item)
            => new[] { item };

        /// <summary>
        /// Yields exactly one context even when the parent has no records.
        /// </summary>
        static IEnumerable<GroupContext> UnGroupHandleEmptyGroups(GroupContext item)
            => new List<GroupContext>
            {
                item.MakeContext(new RecordSet(item.Data.Records, null))
            };

        /// <summary>
        /// Yields one single-row context per record, so an empty parent yields nothing.
        /// </summary>
        static IEnumerable<GroupContext> UnGroupOmitEmpty(GroupContext ctx)
            => ctx.Data.Records.Select(r => ctx.MakeContext(RecordSet.SingleRow(r)));
    }
}
