/*
 * Holds a query's text together with its parameter list; a new instance starts with empty text and
 * a zero-length array rather than nulls.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

#nullable disable
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class QueryDefinition
    {
        public string Query { get; set; }

        public QueryParameterInfo[] Parameters { get; set; }

        public QueryDefinition()
        {
            Query = string.Empty;
            Parameters = new QueryParameterInfo[0];
        }
    }
}
