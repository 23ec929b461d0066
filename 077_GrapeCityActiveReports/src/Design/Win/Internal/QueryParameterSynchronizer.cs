/*
 * Brings a data set's query parameter list into line with the parameters found in its query text,
 * and empties the values of any parameter it adds. Dialects with unnamed parameters get the list
 * rebuilt, while named dialects only get missing names appended.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class QueryParameterSynchronizer : IQueryParameterBinder
    {
        public virtual void EnsureParameters(IEnumerable<QueryParameterInfo> parameters, IDataSet dataSet, SqlDialect dialect)
        {
            // Unnamed parameters are matched by position, so the list is rebuilt to mirror the
            // incoming order and count, and existing values are dropped.
            if (dialect.UnnamedParameters)
            {
                // replace parameters
                dataSet.Query.QueryParameters.Clear();
                foreach (var param in parameters)
                {
                    dataSet.Query.QueryParameters.Add(new QueryParameter()
                    {
                        Name = param.Name, 
                        Value = string.Empty
                    });
                }
            }
            else
            {
                // Existing parameters keep their values, and ones no longer in the query are not
                // removed.
                var currentParameters = dataSet.Query.QueryParameters.OfType<QueryParameter>().ToList();
                var missingParameters = parameters
                    .Where(n => currentParameters.All(
                        q => !string.Equals(q.Name, n.Name, System.StringComparison.Ordinal)));
                foreach (var parameter in missingParameters)
                {
                    // The snapshot above is stale after each add, so the live collection is
                    // checked again; a name repeated in the input is added only once.
                    if (!dataSet.Query.QueryParameters.OfType<QueryParameter>()
                        .Any(n => string.Equals(n.Name, parameter.Name, System.StringComparison.Ordinal)))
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
