/*
 * Brings a data set's query parameter collection in line with the parameters a query uses. For
 * dialects with unnamed parameters, the collection is cleared and rebuilt in usage order, one
 * entry per use, each with an empty value. Otherwise existing parameters are kept, and each used
 * name not already present (ordinal, case-sensitive) is appended with an empty value. In that case
 * parameters no longer used are not removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    
    internal class QueryParameterSynchronizer : DataSetParameterSyncBase
    {
        public virtual void EnsureParameters(IEnumerable<QueryParameterInfo> usedParameters, IDataSet dataSet, SqlDialect dialect)
        {
            if (dialect.UnnamedParameters)
            {
                dataSet.Query.QueryParameters.Clear();
                foreach (QueryParameterInfo info in usedParameters)
                {
                    dataSet.Query.QueryParameters.Add(new QueryParameter()
                    {
                        Name = info.Name,
                        Value = string.Empty
                    });
                }
            } else
            {
                var queryParameters = dataSet.Query.QueryParameters.OfType<QueryParameter>().ToList();
                // The filter compares against a snapshot taken before any additions.
                foreach (var parameter in usedParameters.Where(x => queryParameters.All(y => !string.Equals(y.Name, x.Name, StringComparison.Ordinal))))
                {
                    // Re-checks the live collection, so a name that appears twice in
                    // usedParameters is added only once.
                    if (!dataSet.Query.QueryParameters.OfType<QueryParameter>().Any(x => string.Equals(x.Name, parameter.Name, StringComparison.Ordinal)))
                    {
                        dataSet.Query.QueryParameters.Add(new QueryParameter()
                        {
                            Name = parameter.Name,
                            Value = string.Empty
                        });
                    }
                }
            }
        }
    }
}
