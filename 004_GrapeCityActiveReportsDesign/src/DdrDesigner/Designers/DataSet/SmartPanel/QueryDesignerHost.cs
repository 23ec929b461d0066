/*
 * Connects the query designer to one data source with fixed credentials, so it can preview
 * results, validate queries and read the schema. Query text and designer parameters are turned
 * into a report Query through PrepareQuery, and each parameter value becomes a typed constant
 * expression; the schema provider then executes or validates that query. The schema is not stored:
 * each read of Schema calls the supplied delegate again.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Reports;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;

internal class QueryDesignerHost : IQueryDesignerHostInternal, IQueryDesignerHost
{
    private readonly DataSourceCredentials _credentials;
    private readonly SchemaProvider _schemaProvider;
    private readonly DataSource _dataSource;
    private readonly Func<QueryDesigner.Implementation.Data.SchemaModel.DataSchema> _obtainSchema;
    public SqlDialect Dialect { get; private set; }
    public IParametersConverter? ParametersConverter { get; private set; }

    /// <summary>
    /// Gives null when no delegate was supplied; otherwise each access runs the delegate again and
    /// may fetch the schema again.
    /// </summary>
    public QueryDesigner.Implementation.Data.SchemaModel.DataSchema? Schema => _obtainSchema?.Invoke();
    public QueryDesignerHost(Func<QueryDesigner.Implementation.Data.SchemaModel.DataSchema> obtainSchema, DataSource dataSource, DataSourceCredentials credentials, SqlDialect dialect, SchemaProvider schemaProvider,
        IParametersConverter? parametersConverter = null)
    {
        _dataSource = dataSource;
        _credentials = credentials;
        _schemaProvider = schemaProvider;
        _obtainSchema = obtainSchema;
        ParametersConverter = parametersConverter;
        Dialect = dialect;
    }

    /// <summary>
    /// Empty text throws instead of returning a message. The preview runs with SingleResult, so
    /// only the first result set is read, and previewLimit is passed through to cap the rows before
    /// they are mapped to a DataTable.
    /// </summary>
    public DataTable ExecuteQuery(string queryText, IDataParameter[] parameters, int previewLimit)
    {
        if (string.IsNullOrEmpty(queryText))
        {
            throw new ReportException(CommonResources.QueryIsEmptyError);
        }
        Query query = PrepareQuery(queryText, parameters);
        var resultSet = _schemaProvider.Execute(_dataSource, _credentials, query, System.Data.CommandBehavior.SingleResult, previewLimit);
        return DataSchemaMapper.MapDataTable(resultSet);
    }

    /// <inheritdoc />
    public string? ValidateQuery(string queryText, IDataParameter[] parameters)
    {
        if (string.IsNullOrEmpty(queryText))
        {
            return CommonResources.QueryIsEmptyError;
        }
        var query = PrepareQuery(queryText, parameters);
        var result =
            _schemaProvider.ValidateQuery(_dataSource, query, _credentials);
        // Both an Invalid and a NotSupported outcome return the provider's message, so the caller
        // sees them the same way; every other outcome counts as valid.
        return result.Result is QueryValidationResult.Invalid
            or QueryValidationResult.NotSupported
                ? result.Message
                : null;
    }

    /// <summary>
    /// Parameters are copied in order, by name and value only; the query text becomes a plain
    /// expression through the string conversion.
    /// </summary>
    private static Query PrepareQuery(string queryText, IDataParameter[] parameters)
    {
        var query = new Query { CommandText = (ExpressionInfo)queryText };
        foreach (IDataParameter dataParameter in parameters)
        {
            var queryParameter = new QueryParameter { Name = dataParameter.ParameterName };
            queryParameter.Value = CreateTypedConstantExpression(dataParameter.Value);
            query.QueryParameters.Add(queryParameter);
        }
        return query;
    }

    /// <summary>
    /// A null value becomes empty text with the Error result type. Otherwise the value is formatted
    /// with the invariant culture and typed by its TypeCode; for example, 2.5 as double gives "2.5"
    /// and Float, while a string or a Guid stays Undefined.
    /// </summary>
    private static ConstantExpressionInfo CreateTypedConstantExpression(object? value)
    {
        if (value == null)
        {
            return new ConstantExpressionInfo(string.Empty, null, ExpressionResultType.Error, true);
        }
        // The invariant culture keeps the decimal separator a dot on any machine locale.
        string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        ExpressionResultType result = ExpressionResultType.Undefined;
        switch (Type.GetTypeCode(value.GetType()))
        {
            case TypeCode.Boolean:
                result = ExpressionResultType.Boolean;
                break;
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
                result = ExpressionResultType.Integer;
                break;
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                result = ExpressionResultType.Float;
                break;
            case TypeCode.DateTime:
                result = ExpressionResultType.DateTime;
                break;
        }
        return new ConstantExpressionInfo(text, value, result, true);
    }
}
