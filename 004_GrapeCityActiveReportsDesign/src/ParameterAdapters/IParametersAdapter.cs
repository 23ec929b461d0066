/*
 * Makes sure a data set holds the query parameters that are used. The parameters come as
 * QueryParameterInfo items found in a query, and the SQL dialect is passed with them.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.Design.ParameterAdapters
{
    internal interface IParametersAdapter
    {
        void EnsureParameters(IEnumerable<QueryParameterInfo> usedParameters, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, SqlDialect dialect);
    }
}
