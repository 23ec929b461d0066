/*
 * Makes a data set's query parameter list match the parameters a query uses. Dialects with unnamed
 * (positional) parameters get the list rebuilt from scratch. Other dialects keep their existing
 * entries and only gain the names they lack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.ParameterAdapters
{
  internal class ArParametersAdapter : IParametersAdapter
  {
    public virtual void EnsureParameters(
      IEnumerable<QueryParameterInfo> usedParameters,
      IDataSet dataSet,
      SqlDialect dialect)
    {
      // Positional parameters are matched by order. The list is therefore cleared and refilled in
      // the used order, with one entry per use and each value set to an empty expression.
      if (dialect.UnnamedParameters)
      {
        dataSet.Query.QueryParameters.Clear();
        foreach (QueryParameterInfo usedParameter in usedParameters)
          dataSet.Query.QueryParameters.Add(new QueryParameter()
          {
            Name = usedParameter.Name,
            Value = (ExpressionInfo) string.Empty
          });
      }
      else
      {
        List<QueryParameter> queryParameterList = dataSet.Query.QueryParameters.OfType<QueryParameter>().ToList<QueryParameter>();
        foreach (QueryParameterInfo parameter in usedParameters.Where<QueryParameterInfo>(x => queryParameterList.All<QueryParameter>(y => !string.Equals(y.Name, x.Name, StringComparison.Ordinal))))
        {
          // This checks the live collection rather than the snapshot taken before the loop. A name
          // listed twice in usedParameters passes the snapshot filter both times but is still
          // added only once.
          if (!dataSet.Query.QueryParameters.OfType<QueryParameter>().Any<QueryParameter>(x => string.Equals(x.Name, parameter.Name, StringComparison.Ordinal)))
            dataSet.Query.QueryParameters.Add(new QueryParameter()
            {
              Name = parameter.Name,
              Value = (ExpressionInfo) string.Empty
            });
        }
      }
    }
  }
}
