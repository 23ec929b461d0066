/*
 * Compiles field expressions into a function that computes one Aggregate per resolved call over a
 * query's records. MakeFn resolves each field into an AggregateCall, which is a function kind plus
 * compiled argument evaluators. It drops calls equal to the enum's default value. It also
 * precomputes whether any field nests aggregates and whether every call is First. Each invocation
 * of Run creates fresh accumulators and walks the records through an evaluation context.
 * Accumulate then evaluates each call's arguments and feeds them into that call's accumulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
namespace GrapeCity.Data.DataEngine.Functions2;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
internal static class AggregateCompiler
{
    private static Aggregate[] EmptyAggregates(QueryContext query)
    {
      return Array.Empty<Aggregate>();
    }

    /// <summary>
    /// Yields only the outermost aggregate calls. Once a node is a known aggregate, its subtree is
    /// not searched. For Sum(x) + Max(Count(y)) this yields Sum(x) and Max(Count(y)), but not
    /// Count(y).
    /// </summary>
    internal static IEnumerable<ExpressionInfo> GetChildrenRecursive(ExpressionInfo expression)
    {
      FunctionExpressionInfo function = expression as FunctionExpressionInfo;
      if (function != null && function.MethodName != null && AggregateFunctions.Lookup.ContainsKey(function.MethodName))
      {
        yield return expression;
        yield break;
      }
      foreach (ExpressionInfo item in expression.Children().SelectMany(GetChildrenRecursive))
        yield return item;
    }

    /// <summary>
    /// Searches inside each outer aggregate's arguments, where GetChildrenRecursive stopped.
    /// Max(Count(y)) therefore returns true.
    /// </summary>
    private static bool HasNestedAggregates(ExpressionInfo expression)
    {
      return GetChildrenRecursive(expression)
        .SelectMany(aggregate => aggregate.Children())
        .SelectMany(GetChildrenRecursive)
        .Any();
    }

    public static Func<QueryContext, Aggregate[]> MakeFn(Eval.CompileContext context, ExpressionInfo[] fields)
    {
      AggregateCall[] aggrs = fields
        .Select(field => CompileAggregate(context, field))
        .Where(aggr => aggr.Func != default(AggregateFunction))
        .ToArray();
      // The returned function ignores its query and yields an empty array.
      if (aggrs.Length == 0)
        return EmptyAggregates;
      bool nestedAggregates = fields.Any(HasNestedAggregates);
      bool onlyFirst = Array.TrueForAll(aggrs, aggr => aggr.Func == AggregateFunction.First);
      // The closure captures only the call array and flags. Every invocation builds its own
      // Aggregate instances.
      return query => Run(query, aggrs, nestedAggregates, onlyFirst);
    }

    private static Aggregate[] Run(QueryContext query, AggregateCall[] aggrs, bool nestedAggregates, bool onlyFirst)
    {
      Aggregate[] results = Array.ConvertAll(aggrs, aggr => Aggregate.Create(aggr.Func));
      Eval.ILookupStore<ExpressionInfo> lookup = (Eval.ILookupStore<ExpressionInfo>)query.Context.Lookup;
      // An outer context over the whole data set is built only when nested aggregates exist;
      // otherwise it stays null.
      Eval.IContext outer = nestedAggregates ? Eval.CreateContext(query.Data, query.ExpressionContext, lookup) : null;
      Record[] records = query.Data.Records as Record[];
      // A one-element record array is bound directly in a fresh context, which skips the
      // mutable-context loop.
      if (records != null && records.Length == 1)
      {
        Accumulate(Eval.CreateContext(records[0], outer, query.ExpressionContext, lookup), aggrs, results);
        return results;
      }
      bool empty = true;
      // A single mutable context is rebound to each record with SetData instead of being recreated
      // per record.
      Eval.IMutableContext context = (Eval.IMutableContext)Eval.CreateContext((Record)null, outer, query.ExpressionContext, lookup);
      foreach (Record record in query.Data.Records)
      {
        empty = false;
        context.SetData(record);
        Accumulate(context, aggrs, results);
        // When every call is First, the first record is enough.
        if (onlyFirst)
          break;
      }
      // With no records, the unbound context is still accumulated once. First and Last get
      // evaluated there, while other calls are skipped if its Data is empty.
      if (empty)
        Accumulate(context, aggrs, results);
      return results;
    }

    private static bool NeedsData(AggregateFunction func)
    {
      return func != AggregateFunction.First && func != AggregateFunction.Last;
    }

    private static void Accumulate(Eval.IContext context, AggregateCall[] calls, Aggregate[] results)
    {
      for (int i = 0; i < calls.Length; i++)
      {
        AggregateCall call = calls[i];
        // A call for which NeedsData is true is left as created when the context has no data.
        if (!context.Data.Any() && NeedsData(call.Func))
          continue;
        if (call.IsSingleArgument)
        {
          Variant value = call.Args[0].Invoke(context);
          // An Aggregate object is a partial result, so it is merged with Combine. The slot is
          // reassigned because Combine returns the merged aggregate.
          if (value.Type == VariantType.Object && value.ToObject() is Aggregate partial)
          {
            results[i] = results[i].Combine(ref partial);
            continue;
          }
          // Array results are unpacked, and each element is accumulated separately.
          if (value.Type == VariantType.Array && value.ToObject() is object[] items)
          {
            foreach (object item in items)
              results[i].Accumulate(Variant.FromObject(item));
            continue;
          }
          results[i].Accumulate(value);
        }
        else
        {
          // All argument evaluators run against the same context, and the resulting values are
          // passed together.
          Variant[] values = ArrayExtensions.ConvertArray<Eval.EvalFn, Eval.IContext, Variant>(call.Args, context, (fn, ctx) => fn.Invoke(ctx));
          results[i].Accumulate(values);
        }
      }
    }

    private static AggregateCall CompileAggregate(Eval.CompileContext context, ExpressionInfo expression)
    {
      // A directly resolved function keeps the whole expression as its single compiled argument.
      AggregateFunction func = AggregateDataProviderExtension.ResolveAggregateFunction(context, expression);
      if (func != AggregateDataProviderExtension.NoAggregate)
        return new AggregateCall(func, new Eval.EvalFn[] { Eval.Compile(expression, context) });
      // A non-function expression is wrapped as First(expression) before being described, so a
      // plain field becomes a First aggregate. A null description yields an Empty call with no
      // arguments.
      AggregateInfo info = AggregateHelper.Describe(expression as FunctionExpressionInfo ?? (FunctionExpressionInfo)ExpressionInfo.Parse(string.Format("=First({0})", expression.Expression)));
      if (info == null)
        return new AggregateCall(AggregateFunction.Empty, new Eval.EvalFn[0]);
      return new AggregateCall(info.Func, Array.ConvertAll(info.Arguments, argument => Eval.Compile(argument, context)));
    }

    private struct AggregateCall
    {
      public readonly AggregateFunction Func;
      public readonly Eval.EvalFn[] Args;
      public readonly bool IsSingleArgument;

      public AggregateCall(AggregateFunction func, Eval.EvalFn[] args)
      {
        Args = args;
        Func = func;
        // Only the first argument of these functions is evaluated in Accumulate. Any other
        // function gets all of its argument values as an array.
        switch (func)
        {
          case AggregateFunction.Sum:
          case AggregateFunction.Avg:
          case AggregateFunction.Max:
          case AggregateFunction.Min:
          case AggregateFunction.Count:
          case AggregateFunction.CountDistinct:
          case AggregateFunction.StDev:
          case AggregateFunction.StDevP:
          case AggregateFunction.Var:
          case AggregateFunction.VarP:
          case AggregateFunction.First:
          case AggregateFunction.Last:
          case AggregateFunction.Median:
          case AggregateFunction.Mode:
            IsSingleArgument = true;
            break;
          default:
            IsSingleArgument = false;
            break;
        }
      }
    }
}
