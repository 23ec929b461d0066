/*
 * Adds to IAggregateContext a lookup of one expression's aggregate at a row member and a column
 * member, each with its own distance.
 */
#region Imports
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
#endregion

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal interface ICrossAggregateContext : IAggregateContext
    {
        Variant GetCrossAggregate(int memberId, int rowDistance, int colMemberId, int colDistance, int exprIndex);
    }
}
