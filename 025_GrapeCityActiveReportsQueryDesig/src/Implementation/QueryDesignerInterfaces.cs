/*
 * Defines what a hosting application supplies to the query designer: the data schema, query
 * execution with a preview limit, and validation that returns a string. The internal host also
 * exposes the SQL dialect and a converter that rewrites a query's parameter syntax into that
 * dialect and back.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    public interface IParametersConverter
    {
        string ConvertToSqlDialect(string query, SqlDialect dialect);
        string ConvertFromSqlDialect(string sql, IEnumerable<QueryParameterInfo> parameters, SqlDialect dialect);
    }

    public interface IQueryDesignerHost
    {
        DataSchema Schema { get; }

        DataTable ExecuteQuery(string query, IDataParameter[] parameters, int previewLimit);
        string ValidateQuery(string query, IDataParameter[] parameters);
    }

    public interface IQueryDesignerHostInternal : IQueryDesignerHost
    {
        SqlDialect Dialect { get; }
        IParametersConverter ParametersConverter { get; }
    }
}
