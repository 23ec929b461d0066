/*
 * Folds a single value into an aggregate.
 */
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

#nullable disable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal interface IAccumulator
  {
    /// <summary>
    /// The aggregate is passed by ref so the implementation's update reaches the caller.
    /// </summary>
    void Accumulate(ref Aggregate agg, Variant value);
  }
}
