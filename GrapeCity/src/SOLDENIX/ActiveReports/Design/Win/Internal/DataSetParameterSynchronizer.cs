/*
 * Adds the parameters detected in a query's SQL to a data set's query parameter list, giving each
 * new entry an empty value. For dialects with unnamed parameters the list is rebuilt in detection
 * order, with one entry per occurrence. Otherwise existing entries are left as they are, and only
 * names not yet present are appended, matched case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSetParameterSynchronizer : IQueryParameterBinder
    {
        public virtual void EnsureParameters(IEnumerable<QueryParameterInfo> parameters, IDataSet dataSet, SqlDialect dialect)
        {
            if (dialect.UnnamedParameters)
            {
                // Unnamed markers are positional, so earlier entries and their values are
                // discarded, and a repeated name gets one entry per occurrence.
                dataSet.Query.QueryParameters.Clear();
                foreach (var param in parameters)
                {
                    dataSet.Query.QueryParameters.Add(new QueryParameter()
                    {
                        Name = param.Name,
                        Value = string.Empty,
                    });
                }
            }
            else
            {
                var queryParameters = dataSet.Query.QueryParameters.OfType<QueryParameter>().ToList();
                foreach (var parameter in parameters.Where(p => queryParameters.All(qp => !string.Equals(qp.Name, p.Name, StringComparison.Ordinal))))
                {
                    // The filter above checks a snapshot taken before the loop, so this check on
                    // the live list is what keeps a name detected twice, as in [a, a], from being
                    // added twice.
                    if (!dataSet.Query.QueryParameters.OfType<QueryParameter>().Any(qp => string.Equals(qp.Name, parameter.Name, StringComparison.Ordinal)))
                    {
                        dataSet.Query.QueryParameters.Add(new QueryParameter()
                        {
                            Name = parameter.Name,
                            Value = string.Empty,
                        });
                    }
                }
            }
        }
    }
}
