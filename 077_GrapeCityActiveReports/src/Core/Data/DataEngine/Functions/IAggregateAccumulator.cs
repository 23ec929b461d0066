/*
 * Folds one Variant value into an Aggregate passed by reference, so changes to it, or a
 * replacement, reach the caller's variable.
 */
#region Imports
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
#endregion

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal interface IAggregateAccumulator
    {
        void Accumulate(ref Aggregate agg, Variant value);
    }
}
