/*
 * Ensures the given query parameters on a data set, with the SQL dialect passed alongside.
 */
#nullable disable
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IQueryParameterBinder
  {
    void EnsureParameters(IEnumerable<QueryParameterInfo> parameters, IDataSet dataSet, SqlDialect dialect);
  }
}
