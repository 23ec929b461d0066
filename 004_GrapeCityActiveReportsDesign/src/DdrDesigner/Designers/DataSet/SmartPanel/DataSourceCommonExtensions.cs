/*
 * Turns report data model objects into evaluated, ready-to-run forms. Connection properties are
 * resolved either from a shared data source reference or from the embedded definition. Embedded
 * expression-typed connect strings are evaluated and then mapped through named connection strings.
 * Query, connection and data source extensions run expressions through an optional
 * IExpressionEvaluatorService and return new objects, leaving the sources untouched. The query
 * extensions produce either a provider-neutral DbQuery or a new model Query. In both, parameter
 * values are converted per value: DBNull for null inputs in DbQuery, and typed constant
 * expressions for the model Query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    /// <summary>
    /// Common extensions for data sources.
    /// </summary>
    internal static partial class DataSourceCommonExtensions
    {
        /// <summary>
        /// Gets the <see cref="ConnectionProperties" /> for <see cref="DataSource"/>.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>The connection properties.</returns>
        internal static ConnectionProperties GetConnectionProperties(this DataSource dataSource, IServiceProvider serviceProvider)
        {
            // A non-empty DataSourceReference takes precedence, and the embedded
            // ConnectionProperties are ignored in that case.
            if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
            {
                var resolver = serviceProvider.FindService<ResourceLocator>();
                return GetSharedDataSourceConnectionProperties(resolver, dataSource.DataSourceReference);
            }
            return PrepareConnectionProperties(serviceProvider, dataSource.ConnectionProperties);
        }

        private static ConnectionProperties PrepareConnectionProperties(IServiceProvider serviceProvider, ConnectionProperties connectionProperties)
        {
            // Only expression-typed connect strings are rewritten; any other type returns the same
            // instance at the end.
            if (connectionProperties.ConnectStringType == ConnectStringType.Expression)
            {
                var expressionEvaluatorService = serviceProvider.FindService<IExpressionEvaluatorService>();
                // Without an evaluator, the raw connect string is cast to string and used as is.
                string text = ((expressionEvaluatorService != null) ? expressionEvaluatorService.Evaluate(connectionProperties.ConnectString)?.ToString() : ((string)connectionProperties.ConnectString));
                var service = serviceProvider.FindService<global::GrapeCity.ActiveReports.Design.ArDesigner.IPackageService>();
                string connectionString;
                // The evaluated text is treated as a possible connection string name. An exact,
                // case-sensitive name match in the package service's settings replaces it with the
                // stored connection string; otherwise the text itself is used.
                if (service != null)
                {
                    System.Configuration.ConnectionStringSettings connectionStringSettings = (from x in service.GetConnectionStringSettings()
                        where x.Name.Equals(text)
                        select x).FirstOrDefault();
                    connectionString = ((connectionStringSettings == null) ? text : connectionStringSettings.ConnectionString);
                }
                else
                {
                    connectionString = global::GrapeCity.ActiveReports.ReportsCore.Data.ConnectionStringNames.GetConnectionString(text);
                }
                var expressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(connectionString);
                // A new object is built with type Default, so the result is not treated as an
                // expression again. Provider, security and prompt settings are copied from the
                // source.
                connectionProperties = new ConnectionProperties
                {
                    ConnectString = expressionInfo,
                    ConnectStringType = ConnectStringType.Default,
                    DataProvider = connectionProperties.DataProvider,
                    IntegratedSecurity = connectionProperties.IntegratedSecurity,
                    Prompt = connectionProperties.Prompt
                };
            }
            return connectionProperties;
        }

        internal static ConnectionProperties GetSharedDataSourceConnectionProperties(
            ResourceLocator resourceLocator,
            string dataSourceReference)
        {
            // An empty or null reference yields null instead of an attempt to load a shared data
            // source.
            if (string.IsNullOrEmpty(dataSourceReference))
            {
                return null;
            }

            var ds = DataSourceTools.LoadSharedDataSource(resourceLocator, dataSourceReference);
            // Null when the shared data source cannot be loaded.
            return ds?.ConnectionProperties;
        }

        /// <summary>
        /// Evaluates the expressions declared within the source <see cref="ConnectionProperties"/>
        /// and returns a <see cref="ConnectionProperties"/> with evaluated values.
        /// </summary>
        /// <param name="sourceConnectionProperties">The source connection properties.</param>
        /// <param name="evaluatorService">The expression evaluator service.</param>
        /// <returns>A <see cref="ConnectionProperties"/> with evaluated values.</returns>
        public static ConnectionProperties Evaluate(this ConnectionProperties sourceConnectionProperties,
            IExpressionEvaluatorService evaluatorService)
        {
            // When the evaluator, the properties or the connect string is missing, the same
            // instance is returned without evaluation.
            if (evaluatorService is null || sourceConnectionProperties is null || sourceConnectionProperties.ConnectString == null)
            {
                return sourceConnectionProperties;
            }

            // Validation runs before evaluation, so a malformed expression throws
            // DataSourceException instead of producing a partial result.
            if (!evaluatorService.IsValid(sourceConnectionProperties.ConnectString))
            {
                throw new DataSourceException(Resources.SmartPanels.Report.ExpressionValueIsNotValidText);
            }
            // Unlike PrepareConnectionProperties, the original ConnectStringType is kept here.
            return new ConnectionProperties
            {
                ConnectString = evaluatorService.Evaluate(sourceConnectionProperties.ConnectString)?.ToString(),
                IntegratedSecurity = sourceConnectionProperties.IntegratedSecurity,
                ConnectStringType = sourceConnectionProperties.ConnectStringType,
                DataProvider = sourceConnectionProperties.DataProvider,
                Prompt = sourceConnectionProperties.Prompt
            };
        }

        /// <summary>
        /// Evaluates the expressions declared within the source <see cref="ActiveReports.PageReportModel.Query"/>
        /// and returns a <see cref="DbQuery"/> with evaluated values.
        /// </summary>
        /// <param name="sourceQuery">The source query.</param>
        /// <param name="evaluatorService">The expression evaluator service.</param>
        /// <returns>A <see cref="DbQuery"/> with evaluated values.</returns>
        public static DbQuery Evaluate(this ActiveReports.PageReportModel.Query sourceQuery,
            IExpressionEvaluatorService evaluatorService)
        {
            if (sourceQuery == null)
            {
                return null;
            }

            // Validation is skipped without an evaluator. In that case CommandText becomes the
            // expression object's ToString text.
            if (evaluatorService != null && !evaluatorService.IsValid(sourceQuery.CommandText))
            {
                throw new DataSourceException(Resources.SmartPanels.Report.ExpressionValueIsNotValidText);
            }

            // CommandText & CommandType & QueryParameters
            var dbQuery = new DbQuery
            {
                Timeout = sourceQuery.Timeout,
                CommandText = EvaluateExpressionAsObject(sourceQuery.CommandText, evaluatorService)?.ToString(),
                CommandType = MapCommandType(sourceQuery.CommandType)
            };
            // Parameters stays null when the query has no parameters; it is not set to an empty
            // array.
            if (sourceQuery.QueryParameters is { Count: > 0 })
            {
                dbQuery.Parameters = sourceQuery.QueryParameters
                    .Select(p => new DbQueryParameter
                    {
                        Name = p.Name,
                        Value = EvaluateQueryParameterValue(p, evaluatorService),
                    })
                    .ToArray();
            }

            return dbQuery;
        }

        /// <summary>
        /// Null values and null evaluation results become DBNull.Value, and a VariantError result
        /// throws InvalidDataParameter. Non-expression values, and any value when no evaluator is
        /// given, become their ToString text.
        /// </summary>
        private static object EvaluateQueryParameterValue(QueryParameter parameter, IExpressionEvaluatorService evaluatorService)
        {
            if (parameter.Value == null)
            {
                return DBNull.Value;
            }
            if (parameter.Value.IsExpression && evaluatorService != null)
            {
                var evaluatorResult = EvaluateExpressionAsObject(parameter.Value, evaluatorService);
                if (evaluatorResult is VariantError)
                {
                    throw DataProcessingException.InvalidDataParameter(parameter.Name);
                }
                if (evaluatorResult == null)
                {
                    return DBNull.Value;
                };
                return evaluatorResult;
            }
            return parameter.Value.ToString();
        }

        internal static object EvaluateExpressionAsObject(
            ExpressionInfo expression,
            IExpressionEvaluatorService eval)
        {
            if (eval != null)
            {
                // With an evaluator, this is the evaluated value; without one, it is the
                // unevaluated ExpressionInfo itself.
                return eval.Evaluate(expression);
            }
            return expression;
        }

        /// <summary>
        /// Maps the <see cref="QueryCommandType"/> to the <see cref="CommandType"/>.
        /// </summary>
        private static CommandType MapCommandType(QueryCommandType rdlCommandType)
        {
            switch (rdlCommandType)
            {
                case QueryCommandType.Text:
                    return CommandType.Text;
                case QueryCommandType.TableDirect:
                    return CommandType.TableDirect;
                case QueryCommandType.StoredProcedure:
                    return CommandType.StoredProcedure;
                // Any command type not listed falls back to Text.
                default:
                    return CommandType.Text;
            }
        }

        /// <summary>
        /// Evaluates a ActiveReports.PageReportModel.Query expression and returns a new instance of a ActiveReports.PageReportModel.Query.
        /// </summary>
        /// <param name="sourceQuery">The query to evaluate.</param>
        /// <param name="eval">The expression evaluator service.</param>
        /// <returns>A new instance of a ActiveReports.PageReportModel.Query with all expressions evaluated.</returns>
        public static Query EvaluateAsQuery(this Query sourceQuery, IExpressionEvaluatorService eval)
        {
            // Returns the same instance, not a copy, when the evaluator, the query or the command
            // text is missing.
            if (eval == null || sourceQuery == null || sourceQuery.CommandText == null)
            {
                return sourceQuery;
            }

            if (!eval.IsValid(sourceQuery.CommandText))
            {
                throw new DataSourceException(Resources.SmartPanels.Report.ExpressionValueIsNotValidText);
            }
            var query = new Query
            {
                CommandText = (string)eval.Evaluate(sourceQuery.CommandText)?.ToString(),
                CommandType = sourceQuery.CommandType,
                DataSourceName = sourceQuery.DataSourceName,
                Timeout = sourceQuery.Timeout,
            };
            if (sourceQuery.QueryParameters != null && sourceQuery.QueryParameters.Count > 0)
            {
                // EvaluateQueryParameters is lazy, so parameter expressions are actually evaluated
                // while AddRange enumerates them.
                var parameters = EvaluateQueryParameters(sourceQuery.QueryParameters, eval);
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CollectionExtensions.AddRange(query.QueryParameters, parameters);
            }
            return query;
        }

        private static IEnumerable<QueryParameter> EvaluateQueryParameters(
            QueryParameterCollection queryParameters, IExpressionEvaluatorService evaluatorService)
        {
            return queryParameters.Select(queryParameter =>
            {
                object evaluateRes = EvaluateExpressionAsObject(queryParameter.Value, evaluatorService);
                // Null results, empty strings and empty arrays become a parameter with a null
                // Value. Anything else becomes a typed constant.
                var constantExpression = evaluateRes is null or string { Length: 0 } or object[] { Length: 0 }
                    ? null
                    : CreateTypedConstantExpression(evaluateRes);
                return new QueryParameter
                {
                    Name = queryParameter.Name,
                    Value = constantExpression,
                };
            });
        }

        /// <summary>
        /// The text form uses the invariant culture, and the type code selects the result type. For
        /// example, 2.5 as a double gives "2.5" with Number, and 7 as an Int32 gives "7" with
        /// Integer. Strings and other types stay Undefined.
        /// </summary>
        private static ConstantExpressionInfo CreateTypedConstantExpression(object value)
        {
            var s = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            ExpressionResultType result = ExpressionResultType.Undefined;

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    result = ExpressionResultType.Boolean;
                    break;
                case TypeCode.SByte:
                case TypeCode.Byte:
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
                    result = ExpressionResultType.Number;
                    break;
                case TypeCode.DateTime:
                    result = ExpressionResultType.DateTime;
                    break;
            }

            return new ConstantExpressionInfo(s, value, result, true);
        }

        /// <summary>
        /// Evaluates the connection of a ActiveReports.PageReportModel.DataSource and returns a new instance of a ActiveReports.PageReportModel.DataSource.
        /// </summary>
        /// <param name="dataSource">The data source with the connection string to evaluate.</param>
        /// <param name="eval">The expression evaluator service.</param>
        /// <returns>A new instance of a ActiveReports.PageReportModel.DataSource with the connection string evaluated.</returns>
        public static DataSource Evaluate(this DataSource dataSource, IExpressionEvaluatorService eval)
        {
            // Returns a new DataSource. Because eval.Evaluate is called directly on the reference,
            // a non-null evaluator is needed here, even though the connection properties step
            // tolerates a null one.
            return new DataSource
            {
                ConnectionProperties = dataSource.ConnectionProperties.Evaluate(eval),
                Name = dataSource.Name,
                DataSourceReference = (eval.Evaluate(dataSource.DataSourceReference))?.ToString(),
                Transaction = dataSource.Transaction,
            };
        }
    }


    /// <summary>
    /// Provider-neutral evaluated query built by the Query Evaluate extension. Parameters is null
    /// when the source has no parameters.
    /// </summary>
    internal class DbQuery
    {
        public string CommandText { get; set; }

        public CommandType CommandType { get; set; }

        public DbQueryParameter[] Parameters { get; set; }

        public int Timeout { get; set; }
    }

    internal class DbQueryParameter
    {
        public string Name { get; set; }
        /// <summary>
        /// Holds an evaluated object, DBNull.Value, or a string, as produced by
        /// EvaluateQueryParameterValue.
        /// </summary>
        public object Value { get; set; }
    }
}
