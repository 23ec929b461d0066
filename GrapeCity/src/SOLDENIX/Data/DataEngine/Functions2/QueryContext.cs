/*
 * Holds the record set and optional scope id used while evaluating a query, on top of one
 * evaluation context and one expression context. CreateInstance builds a root that stores both
 * contexts, and MakeContext derives children that read both through the context they were made
 * from. A child keeps that context's ParentQueryContext instead of pointing to it. IContext.App
 * exposes the same expression context.
 */
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using static GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval;
using System;

namespace GrapeCity.Data.DataEngine.Functions2
{
  internal abstract class QueryContext : IContext
  {
    public abstract IExpressionContext ExpressionContext { get; }

    public abstract EvaluationContext2 Context { get; }

    public int? ScopeId { get; private set; }

    public RecordSet Data { get; private set; }

    public QueryContext ParentQueryContext { get; }

    private QueryContext(QueryContext parent, RecordSet data)
    {
      this.ParentQueryContext = parent;
      // A null record set becomes RecordSet.Empty, so Data is never null.
      this.Data = data ?? RecordSet.Empty;
    }

    /// <summary>
    /// Unlike the constructor, this overload rejects null data. The child's ScopeId is the argument
    /// given, not inherited, so omitting it leaves null.
    /// </summary>
    public QueryContext MakeContext(RecordSet data, int? scopeId = null)
    {
      if (data == null)
        throw new ArgumentNullException(nameof (data));
      return new QueryContext.ChildQueryContext(this, data)
      {
        ScopeId = scopeId
      };
    }

    /// <summary>
    /// Reuses the current Data, so only the scope id differs from this context.
    /// </summary>
    public QueryContext MakeContext(int? scopeId = null)
    {
      return new QueryContext.ChildQueryContext(this, this.Data)
      {
        ScopeId = scopeId
      };
    }

    public static QueryContext CreateInstance(
      EvaluationContext2 dataContext,
      RecordSet data,
      IExpressionContext expressionContext,
      QueryContext parentQueryContext = null)
    {
      return new QueryContext.RootQueryContext(dataContext, data, expressionContext, parentQueryContext);
    }

    IExpressionContext IContext.App => this.ExpressionContext;

    private sealed class RootQueryContext : QueryContext
    {
      private readonly EvaluationContext2 dataContext;
      private readonly IExpressionContext expressionContext;

      public RootQueryContext(
        EvaluationContext2 dataContext,
        RecordSet data,
        IExpressionContext expressionContext,
        QueryContext parentQueryContext = null)
        : base(parentQueryContext, data)
      {
        this.dataContext = dataContext;
        this.expressionContext = expressionContext;
      }

      public override EvaluationContext2 Context => this.dataContext;

      public override IExpressionContext ExpressionContext => this.expressionContext;
    }

    private sealed class ChildQueryContext : QueryContext
    {
      private readonly QueryContext current;

      /// <summary>
      /// Passing current.ParentQueryContext to the base means nested MakeContext calls all share
      /// the root's parent, while Context and ExpressionContext still delegate through each link
      /// back to the root.
      /// </summary>
      public ChildQueryContext(QueryContext current, RecordSet data)
        : base(current.ParentQueryContext, data)
      {
        this.current = current;
      }

      public override IExpressionContext ExpressionContext => this.current.ExpressionContext;

      public override EvaluationContext2 Context => this.current.Context;
    }
  }
}
