/*
 * Turns a query's parameter collection into the array of parameter descriptions the query designer
 * takes, keeping each parameter's name and leaving its value null.
 */
using System.Collections;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    internal static class QueryParameterCollectionExtensions
    {
        public static QueryParameterInfo[] ConvertToParametersInfo(this QueryParameterCollection queryParameters)
        {
            // OfType keeps only the QueryParameter items and skips anything else.
            return ((IEnumerable) queryParameters)
                .OfType<QueryParameter>()
                .Select(parameter => new QueryParameterInfo(parameter.Name, null))
                .ToArray();
        }
    }
}
