/*
 * Reduces a query's parameter collection to an array of name-only parameter infos, in collection
 * order.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;

internal static class QueryParameterCollectionExtensions
{
    public static QueryParameterInfo[] ConvertToParametersInfo(this QueryParameterCollection parameters)
    {
        // OfType skips null entries and entries that are not QueryParameter; values are dropped.
        return parameters.OfType<QueryParameter>()
            .Select(x => new QueryParameterInfo(x.Name))
            .ToArray();
    }
}
