/*
 * Evaluation context in a hierarchy, linked to a Parent and a Previous context. Aggregates,
 * running values, levels, group indices and named slicers are looked up by integer indices and
 * axes, and each result comes back as a Variant.
 */
using static GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal interface HierarchyContext : IContext
  {
    HierarchyContext Parent { get; }

    HierarchyContext Previous { get; }

    Variant GetAggregate(int index, int parent, int axis, bool recursive);

    Variant GetRegionAggregate(int index, int parent, int region);

    /// <summary>
    /// Looks up an earlier context by an array of expression paths rather than by stepping through
    /// Previous.
    /// </summary>
    HierarchyContext FindPrevious(ExpressionPath[] path);

    Variant GetRunningValue(int[] aggregates);

    Variant GetCellRunningValue(int[] data);

    Variant GetLevel(int parent, int axis);

    Variant GetGroupIndex(int distance, int axis);

    Variant GetSlicer(string name);
  }
}
