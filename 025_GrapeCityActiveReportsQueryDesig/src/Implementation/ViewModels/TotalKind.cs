/*
 * Choices for how a column is treated in a grouped query: a plain expression, group-by, a where
 * filter, or one of the aggregate functions.
 */
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels
{
    internal enum TotalKind
    {
        Expression,
        GroupBy,
        Where,
        Count,
        Avg,
        Sum,
        Min,
        Max,
        StDev,
        Var
    }
}
