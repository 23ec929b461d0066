/*
 * Runs report queries and reads their schemas for the Windows designer. It also derives
 * stored-procedure parameters and checks XML, CSV and JSON connection strings. ExecuteQuery and
 * GetQuerySchema first pass the query and connection properties through EvaluateQuery and
 * EvaluateConnectionProperties. They then build a command through the provider factory, open its
 * connection, read from it and close the connection in a finally block. The factory, evaluator and
 * resource locator are fixed at construction and shared by all instance methods, while the static
 * helpers take the evaluator as an argument.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

  /// <summary>
  /// Provides query execution and data access functions for Report Designer(Win).
  /// </summary>
  internal class DataSourceManager
  {
    /// <summary>
    /// Compared with the unevaluated DataProvider in GetQuerySchema to choose the reader behavior
    /// in GetSchema; it is a static field that is not readonly, so it can be reassigned.
    /// </summary>
    internal static string OleDbProvider = "OLEDB";
    /// <summary>
    /// Null when the evaluator-only constructor is used; ExecuteQuery, GetQuerySchema and
    /// GetStoredProcedureParameters dereference it, so they need an instance built with a factory.
    /// </summary>
    private readonly GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory _factory;
    private readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _evaluatorService;
    /// <summary>
    /// Optional; handed to every command and connection the factory creates, and
    /// ValidateCsvConnectionString reports an error when it is null.
    /// </summary>
    private readonly ResourceLocator _resourceLocator;

    /// <summary>
    /// The constructors chain so that the evaluator is set first, then the factory, then the
    /// locator.
    /// </summary>
    public DataSourceManager(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService, ResourceLocator resourceLocator = null)
      : this(factory, evaluatorService)
    {
      _resourceLocator = resourceLocator;
    }
    internal DataSourceManager(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService)
      : this(evaluatorService)
    {
      _factory = factory;
    }

    internal DataSourceManager(IExpressionEvaluatorService evaluatorService)
    {
      // A null evaluator is replaced by a default one, so after construction the field is never
      // null.
      _evaluatorService = evaluatorService ?? GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeEvaluator(null);
    }

    /// <summary>
    /// Returns at most maxRows rows plus the column list, with each column type stored as its
    /// Type.ToString() text, for example "System.Int32".
    /// </summary>
    public GrapeCity.ActiveReports.Extensibility.Data.DataTable ExecuteQuery(GrapeCity.ActiveReports.PageReportModel.ConnectionProperties properties, GrapeCity.ActiveReports.PageReportModel.Query query, Tuple<string, string> cscdentials, CommandBehavior behavior, int maxRows, bool convertToSchemaException = true)
    {
      var evaluatedQuery = EvaluateQuery(query);
      var evaluatedConnectionProperties = EvaluateConnectionProperties(properties);

      // Connection is not supposed to be opened there
      var command = _factory.CreateCommand(
        evaluatedConnectionProperties, evaluatedQuery, t => _evaluatorService.Evaluate(t),
        null,
        _resourceLocator,
        new LoginPasswordCredentials(cscdentials?.Item1, cscdentials?.Item2),
        null);
      // The factory hands back an unopened connection, so it is opened here; the finally block
      // closes it on every path.
      command.Connection.Open();
      try
      {
        
        var columns = new List<GrapeCity.ActiveReports.Extensibility.Data.DataColumn>();
        var rows = new List<GrapeCity.ActiveReports.Extensibility.Data.DataRow>();
        using (var reader = command.ExecuteReader(behavior))
        {
          // Read() is checked before the row limit, so the reader advances once past the last kept
          // row. For example, maxRows 2 over 5 rows keeps rows 0 and 1. A maxRows of zero or less
          // keeps no rows at all.
          for (var rowIndex = 0; reader.Read() && (maxRows > 0 && rowIndex < maxRows); rowIndex++)
          {
            var items = new List<object>();
            for (var i = 0; i < reader.FieldCount; i++)
            {
              // Columns are collected only while the first row is read, and a null field type
              // falls back to object.
              if (rows.Count == 0)
              {
                var name = reader.GetName(i);
                var fieldType = reader.GetFieldType(i) ?? typeof(object);
                columns.Add(new GrapeCity.ActiveReports.Extensibility.Data.DataColumn(name, fieldType.ToString()));
              }
              items.Add(reader.GetValue(i));
            }
            rows.Add(new GrapeCity.ActiveReports.Extensibility.Data.DataRow(items.ToArray()));
          }
          // When no row was kept (an empty result or maxRows of zero or less), the columns come
          // from the reader's schema instead, so the caller still gets field names.
          if (columns.Count == 0)
            columns.AddRange(GetColumnsFromSingleResultReader(reader).Select(f => new GrapeCity.ActiveReports.Extensibility.Data.DataColumn(f.Name, f.DataType.ToString())));
        }
        return new GrapeCity.ActiveReports.Extensibility.Data.DataTable(columns, rows);
      }
      catch (Exception ex)
      {
        // With the flag set, any failure becomes a DataSourceException with ExecuteQueryError;
        // otherwise the original exception is rethrown with its stack intact.
        if (convertToSchemaException)
          throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
        throw;
      }
      finally
      {
        command.Connection.Close();
      }
    }

    /// <summary>
    /// Follows the same evaluate, create and open path as ExecuteQuery, but returns field
    /// definitions instead of rows.
    /// </summary>
    public ISchemaModel GetQuerySchema(GrapeCity.ActiveReports.PageReportModel.ConnectionProperties properties, GrapeCity.ActiveReports.PageReportModel.Query query, Tuple<string, string> cscdentials)
    {
      System.Data.Common.DbCommand command = null;
      try
      {
        var evaluatedConnectionProperties = EvaluateConnectionProperties(properties);
        var evaluatedQuery = EvaluateQuery(query);
        command = _factory.CreateCommand(
          evaluatedConnectionProperties, evaluatedQuery, t => _evaluatorService.Evaluate(t),
          null,
          _resourceLocator,
          new LoginPasswordCredentials(cscdentials?.Item1, cscdentials?.Item2),
          null);
        command.Connection.Open();
        return GetSchema(command, properties.DataProvider == OleDbProvider);
      }
      catch (TypeInitializationException)
      {
        throw;
      }
      catch (FileLoadException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
      }
      finally
      {
        // The command stays null if evaluation or CreateCommand threw, hence the null-conditional
        // close.
        command?.Connection.Close();
      }
    }

    /// <summary>
    /// Returns the same instance when there is nothing to evaluate. Otherwise it returns a new
    /// Query with the evaluated text and evaluated parameters, leaving the caller's query
    /// unchanged. A text the evaluator rejects raises a DataSourceException.
    /// </summary>
    internal GrapeCity.ActiveReports.PageReportModel.Query EvaluateQuery(GrapeCity.ActiveReports.PageReportModel.Query query)
    {
      if (_evaluatorService == null || query == null || query.CommandText == null)
        return query;
      if (!_evaluatorService.IsValid(query.CommandText))
        throw new DataSourceException(ReportSmartPanel.ExpressionValueIsNotValidText);
      var evaluatedQuery = new GrapeCity.ActiveReports.PageReportModel.Query
      {
        CommandText = _evaluatorService.Evaluate(query.CommandText)?.ToString(),
        CommandType = query.CommandType,
        DataSourceName = query.DataSourceName,
        Timeout = query.Timeout
      };
      // Parameters are added only when present; EvaluateQueryParameters is lazy, so their values
      // are evaluated during AddRange.
      if (query.QueryParameters != null && query.QueryParameters.Count > 0)
      {
        var queryParameters = EvaluateQueryParameters(query.QueryParameters);
        evaluatedQuery.QueryParameters.AddRange(queryParameters);
      }
      return evaluatedQuery;
    }

    /// <summary>
    /// Uses the same pattern as EvaluateQuery: it either returns the input as is or returns a new
    /// copy whose ConnectString has been evaluated, with the other settings copied over.
    /// </summary>
    internal GrapeCity.ActiveReports.PageReportModel.ConnectionProperties EvaluateConnectionProperties(GrapeCity.ActiveReports.PageReportModel.ConnectionProperties properties)
    {
      if (_evaluatorService == null || properties == null || properties.ConnectString == null)
        return properties;
      if (!_evaluatorService.IsValid(properties.ConnectString))
        throw new DataSourceException(ReportSmartPanel.ExpressionValueIsNotValidText);
      return new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
      {
        ConnectString = _evaluatorService.Evaluate(properties.ConnectString)?.ToString(),
        IntegratedSecurity = properties.IntegratedSecurity,
        ConnectStringType = properties.ConnectStringType,
        DataProvider = properties.DataProvider,
        Prompt = properties.Prompt
      };
    }

    /// <summary>
    /// Only the schema is needed, so the reader is opened with SingleRow, or with SingleResult for
    /// an OLE DB command that has parameters. The reader is disposed here, but the connection is
    /// left for the caller to close.
    /// </summary>
    public static ISchemaModel GetSchema(IDbCommand command, bool isOleDbProvider)
    {
      var parameters = isOleDbProvider && command.Parameters.Count > 0
        ? CommandBehavior.SingleResult
        : CommandBehavior.SingleRow;
      using (var reader = command.ExecuteReader(parameters))
      {
        return new SchemaResult(GetColumnsFromSingleResultReader(reader));
      }
    }

    /// <summary>
    /// Opens its own connection, disposed by the using block, and passes the evaluator as a
    /// callback instead of evaluating the properties first. The provider's command builder then
    /// fills in the parameters of the stored procedure.
    /// </summary>
    public IEnumerable<DbParameter> GetStoredProcedureParameters(GrapeCity.ActiveReports.PageReportModel.ConnectionProperties properties, string query, Tuple<string, string> cscdentials, int? timeout)
    {
      using (var connection = _factory.CreateConnection(properties, t => _evaluatorService.Evaluate(t), new LoginPasswordCredentials(cscdentials?.Item1, cscdentials?.Item2), _resourceLocator, null))
      {
        connection.Open();
        using (var command = connection.CreateCommand())
        {
          command.CommandText = query;
          command.CommandType = CommandType.StoredProcedure;
          if (timeout != null)
            command.CommandTimeout = timeout.Value;

          var factory = _factory.GetFactory(properties.DataProvider);

          var builder = factory.CreateCommandBuilder();

          if (builder != null)
          {
            // DeriveParameters is a public static method on each provider's builder type rather
            // than a member of DbCommandBuilder, so it is looked up by reflection.
            var method = builder.GetType().GetMethod("DeriveParameters", BindingFlags.Public | BindingFlags.Static);
            if (method != null)
            {
              try
              {
                method.Invoke(null, new[] { command });
              }
              catch (TargetInvocationException e)
              {
                // Unwraps the reflection wrapper so the caller sees the provider's own exception.
                throw e.InnerException ?? e;
              }

              // Drops parameters with no name and those whose name contains "RETURN_VALUE"
              // (ordinal, case-sensitive), so a name such as "@RETURN_VALUE" is removed.
              return command.Parameters
                .OfType<DbParameter>()
                .Where(p => p.ParameterName != null && p.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0)
                .ToList();
            }
          }
          // Returned when the provider supplies no command builder or its builder has no static
          // DeriveParameters.
          return Enumerable.Empty<DbParameter>();
        }
      }
    }

    /// <summary>
    /// Reports problems by throwing rather than by returning a result. Inline data (no Uri) is only
    /// parsed with XmlDocument.LoadXml, which throws on malformed XML. Otherwise the location of
    /// the data is checked.
    /// </summary>
    internal void ValidateXmlConnectionString(GrapeCity.BI.Data.DataProviders.Xml.XmlConnectionString connectionString)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (connectionString.Uri == null && connectionString.Data != null)
      {
        new System.Xml.XmlDocument().LoadXml(connectionString.Data);
      }
      else
      {
        // Sends a request and treats only 200 OK as found; any failure is rethrown as a plain
        // Exception that carries only the original message.
        Func<string, bool> validate = (s) =>
        {
          var request = WebRequest.Create(s);
          try
          {
            using (var webResponse = (HttpWebResponse)request.GetResponse())
            {
              return webResponse.StatusCode == HttpStatusCode.OK;
            }
          }
          catch (Exception e)
          {
            throw new Exception(e.Message);
          }
        };

        // Relative or unparsable locations and file URIs take this branch.
        if (!Uri.TryCreate(connectionString.Uri, UriKind.Absolute, out var uri) || uri.IsFile)
        {
          // A null uri means the location was not absolute, so it is resolved as a DataFile
          // through the resource locator; a missing locator or missing resource both report the
          // file as not found.
          if (uri == null)
          {
            if (_resourceLocator?.GetResource(new ResourceInfo(connectionString.Uri, ResourceType.DataFile)).Value == null)
              throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
          }
          else if (!File.Exists(uri.LocalPath))
            throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
          // Returning here means file-based data skips the XSLT check below.
          return;
        }
        else
        {
          // Only HTTP and HTTPS locations are requested; other absolute schemes pass without a
          // check.
          if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
          {
            if (!validate(connectionString.Uri))
              throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
          }
        }
        // The XSLT check runs only when XsltUri is an absolute location; a relative one is left
        // unchecked, as the data connection resolves it itself.
        if (Uri.TryCreate(connectionString.XsltUri, UriKind.Absolute, out var xsltUri))
        {
          // A local XSLT path is checked on disk, and any other absolute XSLT location through the
          // same web request.
          if (xsltUri.IsFile)
          {
            if (!File.Exists(xsltUri.LocalPath))
              throw new FileNotFoundException(DataBindingWizardResources.XsltFileNotFound);
          }
          else if (!validate(connectionString.XsltUri))
            throw new FileNotFoundException(DataBindingWizardResources.XsltFileNotFound);
        }
      }
    }

    /// <summary>
    /// Turns every exception into (false, message) and returns (true, null) on success. It builds a
    /// CSV reader whose files open through the resource locator and reads FieldCount, so a failure
    /// to open or read the source surfaces as an exception.
    /// </summary>
    internal (bool isValid, string errorMessage) ValidateCsvConnectionString(string connectionString)
    {
      try
      {
        // A blank string or a missing locator raises ArgumentNullException, and its message
        // becomes the returned error text.
        if (string.IsNullOrWhiteSpace(connectionString))
          throw new ArgumentNullException("connectionString");
        if (_resourceLocator == null)
          throw new ArgumentNullException("_resourceLocator");
        _ = new GrapeCity.BI.Data.DataProviders.Csv.CsvDataReader(connectionString, new CsvFileResourceProvider(_resourceLocator).OpenRead).FieldCount;
      }
      catch (Exception e)
      {
        return (false, e.Message);
      }
      return (true, null);
    }

    /// <summary>
    /// Unlike the CSV and XML checks, an exception from parsing the connection string propagates to
    /// the caller. The query is validated first, then any schema. SchemaUri takes priority over
    /// SchemaData.
    /// </summary>
    internal (bool isValid, string errorMessage) ValidateJsonConnectionString(ExpressionInfo expressionValue, bool convertSchemaToList)
    {
      var jsonConnectionString = GrapeCity.BI.Data.DataProviders.Json.JsonConnectionString.FromString((string)expressionValue);

      // Raised when the expression text cannot be parsed into a JSON connection string.
      if (jsonConnectionString == null)
        throw new ArgumentNullException("connectionString");

      var parameters = new QueryParameters(
        jsonConnectionString.Uri,
        jsonConnectionString.Method,
        jsonConnectionString.Headers,
        jsonConnectionString.Body,
        jsonConnectionString.Data
      );

      // Both values are written only by the callbacks passed to ValidateQuery.
      var isValid = false;
      var errorMessage = string.Empty;

      // Validated at once (not deferred), so the flags below are set when the call returns.
      JsonValidator.ValidateQuery(
        parameters,
        m => errorMessage = m,
        () => isValid = true,
        _resourceLocator,
        deferred: false
      );

      // The error text is whatever the error callback received, or empty if it was never called.
      if (!isValid)
        return (false, errorMessage);

      // When both a schema URI and inline schema data are set, only the URI is checked.
      if (!string.IsNullOrWhiteSpace(jsonConnectionString?.SchemaUri?.Trim()))
      {
        isValid = JsonValidator.SchemaValidator.ValidateSchemaResourceFile(
          _resourceLocator,
          path: jsonConnectionString.SchemaUri,
          out errorMessage
        );

        return (isValid, errorMessage);
      }

      if (!string.IsNullOrWhiteSpace(jsonConnectionString?.SchemaData))
      {
        isValid = JsonValidator.SchemaValidator.ValidateSchemaData(
          jsonConnectionString?.SchemaData,
          out errorMessage
        );

        return (isValid, errorMessage);
      }

      // Without a schema, success is reported with an empty message, whereas the CSV and XML
      // checks return null on success.
      return (true, string.Empty);
    }

    /// <summary>
    /// Casts the expression to its string form, parses it and turns any exception from parsing or
    /// validation into (false, message).
    /// </summary>
    internal (bool isValid, string errorMessage) ValidateXmlConnectionString(ExpressionInfo xmlConnectionString)
    {
      try
      {
        ValidateXmlConnectionString(GrapeCity.BI.Data.DataProviders.Xml.XmlConnectionString.FromString((string)xmlConnectionString));
      }
      catch (Exception e)
      {
        return (false, e.Message);
      }
      return (true, null);
    }

    /// <summary>
    /// ReadOnlyCollection wraps the given array as a view rather than copying it.
    /// </summary>
    protected sealed class SchemaResult : ISchemaModel
    {
      public ReadOnlyCollection<ISchemaField> Fields { get; }

      public SchemaResult(ISchemaField[] fields)
      {
        Fields = new ReadOnlyCollection<ISchemaField>(fields);
      }
    }

    protected class SchemaField : ISchemaField
    {
      public string Name { get; }
      public Type DataType { get; }

      public SchemaField(string name, Type dataType)
      {
        Name = name;
        DataType = dataType;
      }
    }

    /// <summary>
    /// Describes a column whose values are nested readers, and carries the fields of that child
    /// reader.
    /// </summary>
    protected sealed class NestedSchemaField : SchemaField, ISchemaFieldsSource
    {
      public NestedSchemaField(string name, Type dataType, IReadOnlyCollection<ISchemaField> fields)
        : base(name, dataType)
      {
        Fields = fields;
      }

      public IReadOnlyCollection<ISchemaField> Fields { get; }
    }

    /// <summary>
    /// Builds one field per reader column in column order. A column typed as IDataReader is
    /// expanded recursively through GetData, which needs the reader to be on a row. The reader is
    /// therefore advanced once, at the first nested column, and later nested columns at the same
    /// level reuse that row.
    /// </summary>
    private static ISchemaField[] GetColumnsFromSingleResultReader(IDataReader reader)
    {
      var canRead = true;
      var list = new ISchemaField[reader.FieldCount];
      for (var i = 0; i < reader.FieldCount; i++)
      {
        var type = reader.GetFieldType(i);
        var name = reader.GetName(i);
        if (type == typeof(IDataReader))
        {
          // Move to first records set (r.Read) if no one record are read in recordset fields
          if (canRead)
          {
            reader.Read();
            canRead = false;
          }

          var chieldReader = reader.GetData(i);
          list[i] = new NestedSchemaField(name, type, GetColumnsFromSingleResultReader(chieldReader));
        }
        else
        {
          list[i] = new SchemaField(name, type);
        }
      }

      return list;
    }

    /// <summary>
    /// The name comes from DataSetUtils given the names already used and the type is kept, but the
    /// result is always a flat SchemaField, so the child fields of a nested field are not carried
    /// over.
    /// </summary>
    internal static ISchemaField GetFieldWithValidName(ISchemaField field, List<string> currentNames)
    {
      var validName = DataSetUtils.GetValidFieldName(field, currentNames);
      return new SchemaField(validName, field.DataType);
    }

    /// <summary>
    /// A null value becomes DBNull. An expression is evaluated when an evaluator is given, with a
    /// null result becoming DBNull. Anything else, including an expression with no evaluator, is
    /// passed on as its string form.
    /// </summary>
    private static object EvaluateQueryParamerterValue(ExpressionInfo value,
      IExpressionEvaluatorService evaluatorService)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      if (value.IsExpression)
      {
        if (evaluatorService != null)
        {
          return EvaluateExpressionAsObject(value, evaluatorService) ?? DBNull.Value;
        }
      }
      return value.ToString();
    }

    /// <summary>
    /// Sets parameters collection for the given Command using its connection and query parameters by
    /// using <see cref="ExpressionInfo"/> adapted well for execution context
    /// </summary>
    /// <param name="adapter">
    /// <see cref="IDbCommandParametersAdapter"/> to use for parameters setup
    /// </param>
    /// <param name="queryParameters"> Query parameters collection </param>
    /// <param name="command"> Command to set parameters </param>
    /// <param name="evaluatorService"> <see cref="IExpressionEvaluatorService"/> is used to evaluate parameters values</param>
    public static void SetCommandParameters(
      IDbCommandParametersAdapter adapter,
      GrapeCity.ActiveReports.PageReportModel.QueryParameterCollection queryParameters,
      System.Data.Common.DbCommand command,
      IExpressionEvaluatorService evaluatorService)
    {
      // With an adapter, duplicate names are dropped before the adapter sets the parameters.
      // Without one, the command's parameters are cleared and one is added per query parameter,
      // duplicates included.
      if (adapter != null)
      {
        var parameters = new List<CommandParameter>();

        foreach (var queryParameter in queryParameters)
        {
          // Parameters should have different names
          if (!parameters.Any(p => p.Name == queryParameter.Name) && queryParameter != null)
          {
            var value = EvaluateQueryParamerterValue(
              queryParameter.Value, evaluatorService) ?? DBNull.Value;
            var parameter = new CommandParameter(queryParameter.Name, value);
            parameters.Add(parameter);
          }
        }
        adapter.SetParameters(command, parameters);
      }
      else
      {
        command.Parameters.Clear();
        foreach (var queryParameter in queryParameters)
        {
          var parameter = command.CreateParameter();
          parameter.ParameterName = queryParameter.Name;
          // Without an evaluator, EvaluateExpressionAsObject returns the ExpressionInfo object
          // itself, so that object becomes the parameter value.
          parameter.Value = EvaluateExpressionAsObject(queryParameter.Value, evaluatorService) ?? DBNull.Value;
          command.Parameters.Add(parameter);
        }
      }
    }

    /// <summary>
    /// Evaluates <see cref="GrapeCity.ActiveReports.PageReportModel.QueryParameter.Value"/>, if it is the expression
    /// </summary>
    /// <param name="queryParameters"> Query parameters to evaluate </param>
    /// <returns> Collection of evaluated <see cref="GrapeCity.ActiveReports.PageReportModel.QueryParameter"/> </returns>
    internal IEnumerable<GrapeCity.ActiveReports.PageReportModel.QueryParameter> EvaluateQueryParameters(GrapeCity.ActiveReports.PageReportModel.QueryParameterCollection queryParameters)
    {
      // Evaluation is deferred until the sequence is enumerated, and each call to Evaluate happens
      // once per enumeration.
      foreach (var param in queryParameters)
      {
        var evaluatedValue = EvaluateExpressionAsObject(param.Value, _evaluatorService);
        // A null value, an empty array (for example a multi-value parameter with nothing selected)
        // or an empty string becomes a parameter with a null Value; any other value becomes a
        // typed constant.
        if (evaluatedValue is null ||
          evaluatedValue is object[] p && p.Length == 0 ||
          evaluatedValue is string s && s == string.Empty)
        {
          yield return new GrapeCity.ActiveReports.PageReportModel.QueryParameter
          {
            Name = param.Name,
            Value = null
          };
        }
        else
        {
          yield return new GrapeCity.ActiveReports.PageReportModel.QueryParameter
          {
            Name = param.Name,
            Value = CreateTypedConstantExpression(evaluatedValue)
          };
        }
      }
    }

    /// <summary>
    /// The text form uses the invariant culture, so 1.5 becomes "1.5" under any current culture.
    /// Type codes not listed below, such as Char or Object, keep the String result type, while the
    /// original object is still stored as the constant's value.
    /// </summary>
    private static ConstantExpressionInfo CreateTypedConstantExpression(object value)
    {
      var stringValue = Convert.ToString(value, CultureInfo.InvariantCulture);
      var resultType = ExpressionResultType.String;
      switch (Type.GetTypeCode(value.GetType()))
      {
        case TypeCode.Boolean:
          resultType = ExpressionResultType.Boolean;
          break;
        case TypeCode.SByte:
        case TypeCode.Byte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
          resultType = ExpressionResultType.Integer;
          break;
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
          resultType = ExpressionResultType.Float;
          break;
        case TypeCode.DateTime:
          resultType = ExpressionResultType.DateTime;
          break;
      }
      return new ConstantExpressionInfo(stringValue, value, resultType, true);
    }

    /// <summary>
    /// Evaluates <see cref="ExpressionInfo"/> object
    /// </summary>
    /// <param name="expression"> <see cref="ExpressionInfo"/> to evaluate </param>
    /// <param name="evaluatorService"> Evaluator </param>
    /// <returns> Evaluated value </returns>
    internal static object EvaluateExpressionAsObject(ExpressionInfo expression,
      IExpressionEvaluatorService evaluatorService)
    {
      // With no evaluator the expression object itself is returned, not a computed value.
      if (evaluatorService is null)
        return expression;
      else
        return evaluatorService.Evaluate(expression);
    }

    /// <summary>
    /// Returns the invariant name of the first available provider, or an empty string when the
    /// service provider, the data source service or its provider list is missing or empty.
    /// </summary>
    public static string GetDefaultDataProvider(IServiceProvider serviceProvider)
    {
      if (serviceProvider is null)
        return string.Empty;

      var dataProviderService = serviceProvider.GetService<IDataSourceService>();

      if (dataProviderService is null)
        return string.Empty;

      if (!dataProviderService.AvailableDataProviders.Any())
        return string.Empty;

      return dataProviderService.AvailableDataProviders[0].InvariantName;
    }

    /// <summary>
    /// Keeps only the field name and pairs it with the given type; the overload below uses object
    /// as the type.
    /// </summary>
    public static ISchemaField ConvertToSchemaField(GrapeCity.ActiveReports.PageReportModel.Field field, Type type)
    {
      return new SchemaField(field.Name, type);
    }

    public static ISchemaField ConvertToSchemaField(GrapeCity.ActiveReports.PageReportModel.Field field)
    {
      return ConvertToSchemaField(field, typeof(object));
    }
  }
}
