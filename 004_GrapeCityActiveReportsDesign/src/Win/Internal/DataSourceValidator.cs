/*
 * Validates report data sources and queries for the designer, and runs queries to fill preview
 * tables. ValidateDataSource checks the connection string's expressions, evaluates the connection
 * properties, runs a JSON, XML or CSV specific check and then opens a real connection.
 * ValidateQuery builds a command and reads one row to check the returned fields. Execute runs a
 * query and turns its failures into formatted messages. Every failure becomes user text through
 * ErrorOpeningConnectionMessage or ErrorExecutingQueryMessage, which map provider exception types
 * and their error codes to resource strings. The connection factory, resource locator and
 * expression evaluator are fetched from the stored service provider each time they are used.
 */
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Overrides the validation and execution hooks of DataSourceQueryService. The only instance
    /// state is the service provider, so one instance can serve any number of data sources.
    /// </summary>
    internal sealed class DataSourceValidator : DataSourceQueryService
    {
        #region Static

        /// <summary>
        /// Built on first read of CannotDetermineFieldsProviders and never changed after that.
        /// </summary>
        private static IList _cannotDetermineFieldsProviders;

        /// <summary>
        /// Source of every service this class uses. The constructor guarantees it is non-null.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        private static IList CannotDetermineFieldsProviders
        {
            get
            {
                // ArrayList.Contains compares with Equals, so a provider name matches only in this
                // exact upper case; "object" is not found.
                if (_cannotDetermineFieldsProviders == null)
                {
                    _cannotDetermineFieldsProviders = new ArrayList();
                    _cannotDetermineFieldsProviders.Add("OBJECT");
                    _cannotDetermineFieldsProviders.Add("DATASET");
                }
                return _cannotDetermineFieldsProviders;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved on every access through GetService, while the two properties below use
        /// FindService. The code treats those two as possibly null in places: the XML check uses ?.
        /// on ResourceLocator, the CSV check throws if it is null, and
        /// CheckInvalidExpressionInConnectionString tests the evaluator for null.
        /// </summary>
        private ConnectionFactory ConnectionProvider => ServiceProviderExtensions.GetService<ConnectionFactory>(_serviceProvider);

        private ResourceLocator ResourceLocator { get { return ServiceProviderExtensions.FindService<ResourceLocator>(_serviceProvider); } }

        private IExpressionEvaluatorService Evaluator { get => ServiceProviderExtensions.FindService<IExpressionEvaluatorService>(_serviceProvider); }

        #endregion

        #region Constructors

        /// <summary>
        /// Public factory for the internal constructor. It passes the provider straight through, so
        /// a null provider throws in the constructor.
        /// </summary>
        public static DataSourceValidator Create(IServiceProvider serviceProvider)
        {
            return new DataSourceValidator(serviceProvider);
        }

        internal DataSourceValidator(System.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        #endregion

        #region Methods

        #region ErrorStringBuilding
        /// <summary>
        /// Error while opening connection string
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string ErrorOpeningConnectionMessage(string message)
        {
            // A null message is replaced by an empty string, so the formatted text still has its
            // fixed part and an empty detail.
            return string.Format(CommonResources.ErrorOpeningConnectionMessage, message ?? "");
        }

        /// <summary>
        /// Error building provider-specific error strings
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string ErrorOpeningConnectionMessage(Exception exception)
        {
            // The specific provider types are tested before the general DataException, so if any
            // of them derives from DataException, its own mapping wins. The exception must not be
            // null, because the last branch reads its Message.
            string errorMessage;
            if (exception is XmlDataProviderException xmlException)
            {
                errorMessage = GetXmlDataProviderError(xmlException);
            }
            else if (exception is JsonDataProviderException jsonException)
            {
                errorMessage = GetJsonDataProviderError(jsonException);
            }
            else if (exception is DataSetProviderException datasetException)
            {
                errorMessage = GetDataSetProviderError(datasetException);
            }
            else if (exception is CsvDataProviderException csvException)
            {
                errorMessage = GetCsvDataProviderError(csvException);
            }
            else if (exception is ObjectProviderException objectException)
            {
                errorMessage = GetObjectProviderError(objectException);
            }
            else if (exception is DataException dataException)
            {
                errorMessage = GetDataError(dataException);
            }
            else if (exception is FileNotFoundException)
            {
                // The file name is dropped; every missing file gives the same fixed text.
                errorMessage = CommonResources.CannotFindFile;
            }
            else
            {
                errorMessage = exception.Message;
            }

            return string.Format(CommonResources.ErrorOpeningConnectionMessage, errorMessage);
        }

        private static string GetDataError(DataException dataException)
        {
            string errorMessage;
            // The error code is read as a string from the exception's Data dictionary. Only
            // "SourceNotFound" is special-cased: for example, Data["ErrorCode"]="SourceNotFound"
            // with Data["Source"]="Sheet1" yields the not-found text with "Sheet1" filled in. Any
            // other code, or no code, falls back to the exception's own message.
            if (dataException.Data["ErrorCode"] is string errorCode && errorCode == "SourceNotFound")
            {
                errorMessage = string.Format(CommonResources.ExcelDataSourceNotFound, dataException.Data["Source"]);
            }
            else
            {
                errorMessage = dataException.Message;
            }

            return errorMessage;
        }

        private static string GetCsvDataProviderError(CsvDataProviderException csvException)
        {
            switch (csvException.ErrorCode)
            {
                // An invalid file name and a missing file both map to the same not-found text.
                case CsvDataProviderException.ErrorCodes.ConnectionStringFileNameInvalid:
                    return CommonResources.CsvDataNotFound;
                case CsvDataProviderException.ErrorCodes.FileNotFound:
                    return CommonResources.CsvDataNotFound;
                case CsvDataProviderException.ErrorCodes.NoDataHasBeenSet:
                    return CommonResources.CsvNoDataHasBeenSet;
                case CsvDataProviderException.ErrorCodes.WrongDataSourceType:
                    // The offending type name is taken from the exception's Data under the key
                    // "TypeName".
                    return string.Format(CommonResources.CsvWrongDataSourceType, csvException.Data["TypeName"]);
                default:
                    return csvException.Message;
            }
        }

        private static string GetDataSetProviderError(DataSetProviderException dataSetException)
        {
            switch (dataSetException.ErrorCode)
            {
                case DataSetProviderException.ErrorCodes.NoData:
                    return CommonResources.NoDataNoLocateDataSource;
                case DataSetProviderException.ErrorCodes.QueryMustBeSpecified:
                    return CommonResources.DataSetProviderNotSpecifiedMainTable;
                case DataSetProviderException.ErrorCodes.DataSetReturnedNoData:
                    return CommonResources.DataSetProviderNoData;
                default:
                    return dataSetException.Message;
            }
        }

        private static string GetObjectProviderError(ObjectProviderException objectException)
        {
            switch (objectException.ErrorCode)
            {
                // Codes without a case here fall through to the exception's own message.
                case ObjectProviderException.ErrorCodes.NoData:
                    return CommonResources.NoDataNoLocateDataSource;
                case ObjectProviderException.ErrorCodes.DoesNotSupportIEnumerable:
                    return CommonResources.ObjectProviderDoesNotSupportIEnumerable;
                case ObjectProviderException.ErrorCodes.CommandTextInvalid:
                    // The rejected command text comes from the exception's Data under the key
                    // "CommandText".
                    return string.Format(CommonResources.ObjectProviderCommandTextInvalid, objectException.Data["CommandText"]);
                case ObjectProviderException.ErrorCodes.InstanceShouldImplementIEnumerable:
                    return CommonResources.ObjectProviderNoData;
                default:
                    return objectException.Message;
            }
        }

        private static string GetXmlDataProviderError(XmlDataProviderException xmlException)
        {
            switch (xmlException.ErrorCode)
            {
                case XmlDataProviderException.ErrorCodes.FileNotFound:
                    // The missing location is read from Data["Uri"]; the key, symbol and URI
                    // details below are each read the same way from Data.
                    return string.Format(CommonResources.ResourceNotFound, xmlException.Data["Uri"]);
                case XmlDataProviderException.ErrorCodes.NoData:
                    return CommonResources.NoDataNoLocateDataSource;
                case XmlDataProviderException.ErrorCodes.DataResourceNotAccessible:
                    return CommonResources.XmlDataSourceIsNotAccessible;
                case XmlDataProviderException.ErrorCodes.EmptyQuery:
                    return CommonResources.CommandTextIsEmpty;
                case XmlDataProviderException.ErrorCodes.InvalidConnectionStringFormat:
                    return CommonResources.InvalidDataInConnectionString;
                case XmlDataProviderException.ErrorCodes.InvalidConnectionStringKey:
                    return string.Format(CommonResources.InvalidKeyInConnectionString, xmlException.Data["Key"]);
                case XmlDataProviderException.ErrorCodes.InvalidConnectionStringSymbol:
                    return string.Format(CommonResources.UnexpectedSymbolInConnectionString, xmlException.Data["Symbol"]);
                case XmlDataProviderException.ErrorCodes.ConnectionStringEndedWithoutClose:
                    return CommonResources.UnexpectedEndOfNode;
                default:
                    return xmlException.Message;
            }
        }

        private static string GetJsonDataProviderError(JsonDataProviderException jsonException)
        {
            switch (jsonException.ErrorCode)
            {
                case JsonDataProviderException.ErrorCodes.InvalidJsonData:
                    return CommonResources.InvalidJsonData;
                case JsonDataProviderException.ErrorCodes.InvalidJPath:
                    // Invalid JSON path errors get a finer message built from the inner exception.
                    return GetErrorMessageForInvalidJsonPath(jsonException);
                case JsonDataProviderException.ErrorCodes.EmptyQuery:
                    return CommonResources.CommandTextIsEmpty;
                case JsonDataProviderException.ErrorCodes.FileNotFound:
                    return CommonResources.JsonDataSourceNotFound;
                case JsonDataProviderException.ErrorCodes.NoData:
                    return CommonResources.NoDataNoLocateDataSource;
                case JsonDataProviderException.ErrorCodes.CannotGetData:
                    return CommonResources.JsonDataCannotBeRead;
                case JsonDataProviderException.ErrorCodes.InvalidConnectionStringKey:
                    return string.Format(CommonResources.InvalidKeyInConnectionString, jsonException.Data["Key"]);
                default:
                    return jsonException.Message;
            }
        }

        private static string GetErrorMessageForInvalidJsonPath(JsonDataProviderException jsonException)
        {
            // This default is returned when the inner exception is not a JsonPathException, or
            // when its code is neither of the two handled below.
            var defaultMessage = CommonResources.InvalidJsonPath;
            if (!(jsonException.InnerException is JsonPathException jPathException)) return defaultMessage;
            switch (jPathException.ErrorCode)
            {
                case JsonPathException.ErrorCodes.JsonPathEndedWithoutClose:
                    return CommonResources.UnexpectedEndOfJsonPath;
                case JsonPathException.ErrorCodes.InvalidJsonPathSymbol:
                    return GetErrorMessageForUnexpectedSymbolInJsonPath(jPathException, defaultMessage);
                default:
                    return defaultMessage;
            }
        }

        private static string GetErrorMessageForUnexpectedSymbolInJsonPath(JsonPathException exception, string defaultMessage)
        {
            // A null Data dictionary or a missing "Symbols" entry returns the default message.
            if (exception.Data?.Contains("Symbols") != true) return defaultMessage;
            var symbols = exception.Data["Symbols"] as char[];
            // Only the first symbol is reported. For example, symbols ['x', 'y'] give the
            // unexpected-symbol text with 'x'.
            if (symbols.Any())
            {
                return string.Format(CommonResources.UnexpectedSymbolInJsonPath, symbols.First());
            }

            return defaultMessage;
        }
        #endregion
        /// <summary>
        /// Validates the query.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="query">The query.</param>
        /// <param name="credentials">The credentials.</param>
        /// <param name="invoker">The invoker.</param>
		/// <returns></returns>
        protected override QueryValidation ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, DataSourceCredentials credentials, ISynchronizeInvoke invoker)
        {
            // Declared outside the try so the finally block can close it after any return or
            // exception.
            DbConnection connection = null;
            try
            {
                // Both the connection properties and the query are evaluated through the
                // expression evaluator before the command is built, so expressions in either are
                // resolved first.
                var connectionProperties = GetConnectionProperties(dataSource);
                var dbQuery = query.Evaluate(Evaluator);
                using (var dbCommand = ConnectionProvider.CreateCommand(connectionProperties, dbQuery, credentials))
                {
                    // A factory that cannot build a command for the provider gives an Invalid
                    // result that names the provider.
                    if (dbCommand == null)
                    {
                        var text = string.Format(CommonResources.FailedToCreateCommandForDataProvider, dataSource.ConnectionProperties.DataProvider);
                        return new QueryValidation(QueryValidationResult.Invalid, text, invoker);
                    }

                    // This exception is caught by the catch below and reported as an Invalid
                    // result like any other failure.
                    connection = dbCommand.Connection ?? throw new InvalidOperationException("Connection property of DB command is not initialized.");
                    connection.Open();
                    // SingleRow asks the provider to return at most one row. The field names and
                    // count come from the reader's schema, not from reading rows.
                    using (var dbDataReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        // Names are compared in upper case, so "Name" and "NAME" count as
                        // duplicates and are reported once, as "NAME". ToArray runs the lazy query
                        // while the reader is still open. Duplicates are checked before the
                        // zero-field case.
                        var duplicateFieldNames = GetDuplicateFieldNames(dbDataReader).ToArray();
                        if (duplicateFieldNames.Length > 0)
                        {
                            var text = string.Format(CommonResources.QueryHasDuplicateFields, string.Join(", ", duplicateFieldNames));
                            return new QueryValidation(QueryValidationResult.Invalid, text, invoker);
                        }

                        if (dbDataReader.FieldCount == 0)
                        {
                            var text = CommonResources.InvalidQuery;
                            return new QueryValidation(QueryValidationResult.Invalid, text, invoker);
                        }

                        // The result of Read is ignored, so a query that returns no rows but has
                        // fields is still valid.
                        dbDataReader.Read();
                    }

                    // The OBJECT and DATASET providers are reported as ValidWithoutFields. The
                    // name match is case-sensitive.
                    if (CannotDetermineFields(dataSource.ConnectionProperties.DataProvider))
                    {
                        return new QueryValidation(QueryValidationResult.ValidWithoutFields);
                    }

                    return new QueryValidation(QueryValidationResult.Valid);
                }
            }
            catch (Exception ex)
            {
                // For the EXCEL provider, a DataException gives a fixed query-error text instead
                // of the exception's own message.
                if (ex is DataException && dataSource.ConnectionProperties.DataProvider.Equals("EXCEL", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new QueryValidation(QueryValidationResult.Invalid, CommonResources.InvalidDataSetQueryErrorMessage, invoker);
                }

                // For JSON, a failure is tolerated when the command text is a non-constant
                // expression, and the query is reported ValidWithoutFields.
                if (dataSource.ConnectionProperties.DataProvider.Equals("JSON", StringComparison.InvariantCultureIgnoreCase) && query.CommandText != null && !query.CommandText.IsConstant)
                {
                    return new QueryValidation(QueryValidationResult.ValidWithoutFields);
                }

                // All other failures become Invalid, with the text formatted by
                // ErrorExecutingQueryMessage.
                return new QueryValidation(QueryValidationResult.Invalid, ErrorExecutingQueryMessage(ex), invoker);
            }
            finally
            {
                if (connection != null)
                {
                    // The command is disposed by its using block; the connection is only closed
                    // here.
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Format the error message of executing query error
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string ErrorExecutingQueryMessage(Exception exception)
        {
            // JSON provider exceptions go through the same code mapping as connection errors. An
            // Excel error is recognized by its runtime type name rather than by a type reference,
            // so any DataException subclass with that exact name matches. A null exception gives
            // the template with an empty detail.
            var content = CommonResources.ErrorExecutingQueryMessage;
            if (exception is JsonDataProviderException datasetException)
            {
                var errorMessage = GetJsonDataProviderError(datasetException);
                return string.Format(content, errorMessage);
            }

            if (exception is DataException && exception.GetType().Name == "ExcelDataProviderException")
            {
                string errorMessage;
                // Same SourceNotFound handling as GetDataError, repeated here for the Excel case
                // only.
                if (((DataException)exception).Data["ErrorCode"] is string errorCode && errorCode == "SourceNotFound")
                {
                    errorMessage = string.Format(CommonResources.ExcelDataSourceNotFound, ((DataException)exception).Data["Source"]);
                }
                else
                {
                    errorMessage = ((DataException)exception).Message;
                }

                return string.Format(content, errorMessage);
            }
            content = string.Format(content, exception != null ? exception.Message : "");

            return content;
        }

        /// <summary>
        /// Error while parsing connection string.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string ErrorParsingConnectionMessage(string message)
        {
            return string.Format(CommonResources.ErrorParsingConnectionMessage, message ?? "");
        }

        /// <summary>
        /// Returns true when the connection string should be rejected. A blank provider or a null
        /// connection string counts as invalid. Only the JSON, XML and CSV providers are checked,
        /// by exact case-sensitive name, and every other provider passes. When an evaluator is
        /// available, both it and the expression's own IsValid must accept the string; otherwise
        /// only IsValid is used.
        /// </summary>
        private bool CheckInvalidExpressionInConnectionString(string dataProvider, ExpressionInfo connectionString)
        {
            if (string.IsNullOrWhiteSpace(dataProvider) || connectionString == null)
                return true;
            if (dataProvider != "JSON" && dataProvider != "XML" && dataProvider != "CSV")
                return false;
            var evaluator = ServiceProviderExtensions.FindService<IExpressionEvaluatorService>(_serviceProvider);
            return evaluator == null ? !connectionString.IsValid() : !evaluator.IsValid(connectionString) || !connectionString.IsValid();
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="query">The query.</param>
        /// <param name="credentials">The credentials.</param>
		/// <returns></returns>
        public override ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, DataSourceCredentials credentials)
        {
            // This throw is outside the try below, so a missing connection string reaches the
            // caller.
            ConnectionProperties connectionProperties = GetConnectionProperties(dataSource);
            if (connectionProperties == null)
            {
                throw new NotSupportedException("Connection string is not specified.");
            }

            try
            {
                // The command text expression is converted to a string and used as the stored
                // procedure name. Any failure, such as a connection error or an unknown procedure,
                // gives an empty list, so callers cannot tell "no parameters" from an error.
                var parameters = GetStoredProcedureParameters(connectionProperties, (string)query.CommandText, credentials, query.Timeout);
                return parameters.Select(p => new DataParameter(p.ParameterName, p.Value)).ToArray();
            }
            catch (Exception)
            {
                return new List<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter>();
            }
        }

        /// <summary>
        /// Opens a connection and builds a stored procedure command. It then looks for a public
        /// static DeriveParameters method on the provider's command builder type and calls it
        /// through reflection to fill the command's parameters. Without a command builder, or
        /// without such a method, it returns an empty sequence.
        /// </summary>
        private IEnumerable<DbParameter> GetStoredProcedureParameters(ConnectionProperties connectionProperties, string spName, DataSourceCredentials credentials, int? timeout)
        {
            using (var conn = ConnectionProvider.CreateConnection(connectionProperties, credentials))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = spName;
                    cmd.CommandType = CommandType.StoredProcedure;
                    if (timeout.HasValue)
                    {
                        // With no timeout set, the command keeps the provider's default timeout.
                        cmd.CommandTimeout = timeout.Value;
                    }

                    var cb = ConnectionProvider.CreateCommandBuilder(connectionProperties.DataProvider);
                    if (cb != null)
                    {
                        var deriveParametersMethod = cb.GetType().GetMethod("DeriveParameters", BindingFlags.Static | BindingFlags.Public);
                        if (deriveParametersMethod != null)
                        {
                            try
                            {
                                deriveParametersMethod.Invoke(null, new object[] { cmd });
                            }
                            catch (TargetInvocationException ex)
                            {
                                // Reflection wraps errors from the invoked method, so the inner
                                // exception is rethrown to keep the provider's real error visible.
                                throw ex.InnerException ?? ex;
                            }

                            // Parameters whose names contain RETURN_VALUE (ordinal, case-sensitive
                            // match, e.g. "@RETURN_VALUE") are dropped. Unnamed parameters are
                            // dropped too. ToList builds the list before the command and
                            // connection are disposed.
                            return cmd.Parameters.OfType<DbParameter>().Where(x => x.ParameterName != null && x.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0)
                                .ToList();
                        }
                    }
                }

                return Enumerable.Empty<DbParameter>();
            }
        }

        /// <summary>
        /// Gets the raw properties through the service provider, then resolves their expressions
        /// with the evaluator. ExecuteQuery evaluates the result once more.
        /// </summary>
        private ConnectionProperties GetConnectionProperties(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            var connectionProperties = dataSource.GetConnectionProperties(_serviceProvider);
            return connectionProperties.Evaluate(Evaluator);
        }

        private static bool CannotDetermineFields(string dataprovider)
        {
            // Exact, case-sensitive lookup in the OBJECT/DATASET list.
            return CannotDetermineFieldsProviders.Contains(dataprovider);
        }

        private static IEnumerable<string> GetDuplicateFieldNames(IDataReader reader)
        {
            // Evaluated lazily, each time it is enumerated. Each group key is the upper-cased
            // name, so that is the form in which duplicates are reported. The reader must still be
            // open when the result is enumerated.
            return Enumerable.Range(0, reader.FieldCount)
                .Select(reader.GetName).GroupBy(x => x.ToUpper())
                .Where(g => g.Count() > 1).Select(y => y.Key);
        }

        /// <summary>
        /// Executes the specified dataSource.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="credentials">The credentials.</param>
		/// <param name="query">The query.</param>
        /// <param name="commandBehavior">The command behavior.</param>
        /// <param name="previewLimit">The preview limit.</param>
		/// <returns></returns>
        public override GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceCredentials credentials,
            GrapeCity.ActiveReports.PageReportModel.Query query, CommandBehavior commandBehavior, int previewLimit)
        {
            // A null connection property set throws NotSupportedException before any query runs.
            ConnectionProperties connectionProperties = GetConnectionProperties(dataSource);
            if (connectionProperties == null)
            {
                throw new NotSupportedException("Connection string is not specified.");
            }

            try
            {
                // Only DataSourceException is translated below; any other exception reaches the
                // caller unchanged.
                return ExecuteQuery(connectionProperties, query, credentials, commandBehavior, previewLimit);
            }
            catch (DataSourceException ex)
            {
                if (ex.Code == DataSourceException.Codes.UnableToCreateConnection)
                    throw new Exception(ErrorOpeningConnectionMessage(string.IsNullOrEmpty(ex.Message) ? "Unable to create connection" : ex.Message));
                if (ex.Code == DataSourceException.Codes.UnableToOpenConnection)
                    throw new Exception(ErrorOpeningConnectionMessage(ex));
                if (ex.Code == DataSourceException.Codes.ExecuteQueryError)
                    throw new Exception(ErrorExecutingQueryMessage(ex));
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Evaluates the query and the connection properties, then opens the command's connection.
        /// It reads the results into a table through DataSourceHelper.ReadDataTable with the
        /// preview limit. Open runs before the try, so an exception from Open is not wrapped here
        /// and escapes as thrown.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Data.DataTable ExecuteQuery(ConnectionProperties connectionProperties, GrapeCity.ActiveReports.PageReportModel.Query query, DataSourceCredentials credentials, CommandBehavior commandBehavior, int previewLimit, bool wrapException = true)
        {
            var dbquery = query.Evaluate(Evaluator);
            var cp = connectionProperties.Evaluate(Evaluator);
            using (DbCommand cmd = ConnectionProvider.CreateCommand(cp, dbquery, credentials))
            {
                cmd.Connection.Open();
                try
                {
                    using (DbDataReader reader = cmd.ExecuteReader(commandBehavior))
                    {
                        return DataSourceHelper.ReadDataTable(reader, previewLimit);
                    }
                }
                catch (Exception e) when (wrapException)
                {
                    // When wrapException is true (the default, and what Execute uses), any read
                    // error becomes a DataSourceException with the ExecuteQueryError code. Execute
                    // then turns it into query-error text.
                    throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, e);
                }
                finally
                {
                    // The connection is closed whether reading succeeds or fails. The command
                    // itself is disposed by the outer using block.
                    cmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Validates the data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="credentials">The credentials.</param>
        /// <param name="invoker">The invoker.</param>
        /// <param name="checkRemoteData">If True, remote JSON data is also checked.</param>
		/// <returns></returns>
        protected override DataSourceValidation ValidateDataSource(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceCredentials credentials, ISynchronizeInvoke invoker, bool checkRemoteData)
        {
            // The checks run in this order: the expression check, evaluation of the properties, a
            // null connect string check, the provider-specific connection string check, creating
            // the connection, and finally opening it. The first failing step decides the result.
            // Any exception becomes Invalid with the text from ErrorOpeningConnectionMessage.
            DbConnection connection = null;
            try
            {
                // If ConnectionProperties is null, both arguments are null and the check reports
                // invalid. The data source is then rejected with the invalid-expression message
                // before evaluation is attempted.
                if (CheckInvalidExpressionInConnectionString(dataSource.ConnectionProperties?.DataProvider, dataSource.ConnectionProperties?.ConnectString))
                {
                    var message = CommonResources.InvalidExpressionInConnectionString;
                    return new DataSourceValidation(DataSourceValidationResult.Invalid, message, invoker);
                }

                var connectionProperties = GetConnectionProperties(dataSource);
                if (connectionProperties.ConnectString == null)
                {
                    // Passing null gives the parsing error template with an empty detail.
                    var message = ErrorParsingConnectionMessage(null);
                    return new DataSourceValidation(DataSourceValidationResult.Invalid, message, invoker);
                }

                // checkRemoteData is forwarded and only changes the JSON check. The evaluated
                // connect string is converted to a string before the check.
                var connectionStringResult = ValidateConnectionString(connectionProperties.DataProvider, (string)connectionProperties.ConnectString, checkRemoteData);
                if (!connectionStringResult.IsValid)
                {
                    var message = connectionStringResult.Message;
                    return new DataSourceValidation(DataSourceValidationResult.Invalid, message, invoker);
                }
                connection = ConnectionProvider.CreateConnection(connectionProperties, credentials);
                if (connection == null)
                {
                    // A factory that returns no connection gives NoConnection, which carries no
                    // message and is not Invalid.
                    return new DataSourceValidation(DataSourceValidationResult.NoConnection);
                }

                connection.Open();
                // Success means only that the connection opened; no query is run.
                return new DataSourceValidation(DataSourceValidationResult.Valid);
            }
            catch (Exception ex)
            {
                var message = ErrorOpeningConnectionMessage(ex);
                return new DataSourceValidation(DataSourceValidationResult.Invalid, message, invoker);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Validates the connection string.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="checkRemoteData">If True, remote JSON data is also checked.</param>
		/// <returns></returns>
        public override ValidationStatus ValidateConnectionString(string dataProvider,
            string connectionString, bool checkRemoteData)
        {
            // These argument exceptions are not caught here. When called from ValidateDataSource,
            // they are caught there and formatted.
            if (string.IsNullOrWhiteSpace(dataProvider))
            {
                throw new ArgumentNullException(nameof(dataProvider));
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            bool isValid;
            string errorMessage;

            // The provider name is matched exactly and case-sensitively. Providers other than
            // JSON, XML and CSV are accepted with no check. The JSON and XML helpers take the
            // string as an ExpressionInfo and convert it back to a string themselves.
            switch (dataProvider)
            {
                case "JSON":
                    (isValid, errorMessage) = ValidateJsonConnectionString((ExpressionInfo)connectionString, checkRemoteData);
                    break;
                case "XML":
                    (isValid, errorMessage) = ValidateXmlConnectionString((ExpressionInfo)connectionString);
                    break;
                case "CSV":
                    (isValid, errorMessage) = ValidateCsvConnectionString(connectionString);
                    break;
                default:
                    (isValid, errorMessage) = (true, null);
                    break;
            }

            return new ValidationStatus(isValid, errorMessage);
        }

        /// <summary>
        /// Checks the XML connection by throwing on failure and returning normally on success.
        /// Inline data is parsed. A relative location is looked up through the resource locator,
        /// and a file location must exist on disk. An http or https location must answer a GET with
        /// status 200, and an absolute XSLT location is then checked as well.
        /// </summary>
        internal void ValidateXmlConnectionString(XmlConnectionString connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // Inline data is used only when no Uri is set. DTDs are prohibited and the resolver is
            // null, so parsing loads nothing external. Malformed XML throws from Load. The early
            // return means XsltUri is not checked for inline data.
            if (connectionString.Uri == null && connectionString.Data != null)
            {
                var xmlDocument = new XmlDocument();
                var settings = new XmlReaderSettings()
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                };

                using (var reader = XmlReader.Create(new StringReader(connectionString.Data), settings))
                {
                    xmlDocument.Load(reader);
                }

                return;
            }

            // Sends a synchronous GET and returns true only for a 200 status, so a 404 or 500
            // response gives false. A network failure is rethrown as a plain Exception carrying
            // the formatted connection-error text.
            Func<string, bool> isValidUrl = url =>
            {
                var client = new HttpClient();
                try
                {
                    using (var response = client.GetAsync(url).GetAwaiter().GetResult())
                    {
                        return response.StatusCode == System.Net.HttpStatusCode.OK;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ErrorOpeningConnectionMessage(ex));
                }
            };

            Uri uri;

            // A Uri that is not absolute leaves uri null and is looked up through the resource
            // locator. For example, "data/items.xml" is resolved that way and fails if the locator
            // is missing or returns no value. An absolute file URI is checked with File.Exists on
            // its local path. In both cases the method returns here, so the XSLT location is never
            // checked for file or relative sources.
            if (!Uri.TryCreate(connectionString.Uri, UriKind.Absolute, out uri) || uri.IsFile)
            {
                if (uri == null)
                {
                    var fileResource = ResourceLocator?.GetResource(new ResourceInfo(connectionString.Uri, ResourceType.DataSource));

                    if (fileResource?.Value == null)
                    {
                        throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
                    }
                }
                else if (!File.Exists(uri.LocalPath))
                {
                    throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
                }

                return;
            }

            // Only http and https are fetched. Other absolute schemes pass without a check and go
            // on to the XSLT step.
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                if (!isValidUrl(connectionString.Uri))
                {
                    throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
                }
            }

            // The XSLT check runs only when XsltUri is an absolute location.
            if (Uri.TryCreate(connectionString.XsltUri, UriKind.Absolute, out var xsltUri))
            {

                // A file XSLT location must exist on disk. Any other absolute scheme is fetched
                // with the same GET check as the data location.
                if (xsltUri.IsFile)
                {
                    if (!File.Exists(xsltUri.LocalPath))
                    {
                        throw new FileNotFoundException(DataBindingWizardResources.XsltFileNotFound);
                    }
                }
                else if (!isValidUrl(connectionString.XsltUri))
                {
                    throw new FileNotFoundException(DataBindingWizardResources.XsltFileNotFound);
                }
            }
        }

        /// <summary>
        /// Returns (true, null) on success, or (false, formatted message) when any step throws,
        /// including a blank string or a missing resource locator. Reading FieldCount forces the
        /// CSV reader to open its source through the resource provider and parse far enough to
        /// count the columns. The value itself is discarded.
        /// </summary>
        internal (bool, string) ValidateCsvConnectionString(string connectionString)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(connectionString))
                {
                    throw new ArgumentNullException(nameof(connectionString));
                }

                var provider = new CsvFileResourceProvider(ResourceLocator ?? throw new InvalidOperationException("ResourceLocator is null"));
                _ = new GrapeCity.BI.Data.DataProviders.Csv.CsvDataReader(connectionString, provider.OpenRead).FieldCount;
            }
            catch (Exception ex)
            {
                return (false, ErrorOpeningConnectionMessage(ex));
            }

            return (true, null);
        }

        private (bool isValid, string errorMessage) ValidateJsonConnectionString(ExpressionInfo connectionString, bool checkRemoteData)
        {
            // A string that cannot be parsed into a JSON connection throws ArgumentNullException.
            // That exception is not caught here and reaches the caller.
            var jsonConnection = JsonConnectionString.FromString((string)connectionString);
            if (jsonConnection == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            var queryToValidate =
                new QueryParameters(jsonConnection.Uri, jsonConnection.Method, jsonConnection.Headers, jsonConnection.Body, jsonConnection.Data);
            var isValidQuery = false;
            var queryErrorMessage = string.Empty;
            // The validator reports through callbacks: the first stores the error text, the second
            // marks success. isValidQuery stays false unless the success callback runs.
            // checkRemoteData is passed through to the validator.
            JsonValidator.ValidateQuery(queryToValidate, message => queryErrorMessage = message,
                () => isValidQuery = true, ResourceLocator, false, checkRemoteData);
            if (!isValidQuery)
            {
                return (isValidQuery, queryErrorMessage);
            }

            // SchemaUri takes precedence over SchemaData: when a schema location is set, inline
            // schema data is not checked.
            if (!string.IsNullOrWhiteSpace(jsonConnection?.SchemaUri?.Trim()))
            {
                var isValidSchema = JsonValidator.SchemaValidator.ValidateSchemaResourceFile(ResourceLocator, jsonConnection.SchemaUri, out var schemaErrorMessage);
                return (isValidSchema, schemaErrorMessage);
            }

            if (!string.IsNullOrWhiteSpace(jsonConnection?.SchemaData))
            {
                var isValidSchema = JsonValidator.SchemaValidator.ValidateSchemaData(jsonConnection?.SchemaData, out var schemaErrorMessage);
                return (isValidSchema, schemaErrorMessage);
            }

            // A valid JSON connection returns an empty string as its message, while the XML and
            // CSV checks return null.
            return (true, string.Empty);
        }

        private (bool isValid, string errorMessage) ValidateXmlConnectionString(ExpressionInfo connectionString)
        {
            try
            {
                // Any failure, whether in parsing the string or from the checks that throw, is
                // turned into connection-error text and returned as invalid.
                ValidateXmlConnectionString(XmlConnectionString.FromString((string)connectionString));
            }
            catch (Exception e)
            {
                return (false, ErrorOpeningConnectionMessage(e));
            }

            return (true, null);
        }
        #endregion
    }
}
