/*
 * Extends the hierarchy context with a cross-axis aggregate lookup. It takes row and column member
 * ids, a distance for each, and an expression index.
 */
using static GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal interface CrossAggregateContext : HierarchyContext, IContext
  {
    Variant GetCrossAggregate(
      int memberId,
      int rowDistance,
      int colMemberId,
      int colDistance,
      int exprIndex);
  }
}
