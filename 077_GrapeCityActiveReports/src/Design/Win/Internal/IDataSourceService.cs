/*
 * Defines the designer's data access contract: running and validating queries, checking data
 * sources, and reading schemas and query parameters. Each has a synchronous form and, for data
 * sets, an asynchronous form that reports through paired Started and Completed events. Async calls
 * take an ISynchronizeInvoke, so results can be marshalled back to its thread. Schemas come back
 * as ISchemaModel or DataSchema and can be kept per data set through ISchemaStore, while
 * IUpdateNotifier signals data set updates.
 */
#nullable disable
global using NestedSchemaField = GrapeCity.ActiveReports.Design.Win.Internal.ISchemaFieldsSource;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
using IDataParameter = GrapeCity.ActiveReports.Extensibility.Data.IDataParameter;
using DataSchema = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IDataSourceService
  {
    /// <summary>
    /// Runs the query with the given credentials and returns the rows as a DataTable, with maxRows
    /// passed through as the row limit.
    /// </summary>
    DataTable Execute(DataSource dataSource, Credentials2 credentials, Query query, int maxRows);

    DataTable Validate(DataSource dataSource, Credentials2 credentials, Query query);

    QueryValidationOutcome ValidateQuery(DataSource dataSource, Query query, Credentials2 credentials);

    QueryValidationOutcome ValidateQuery(DataSource dataSource, IDataSet dataSet, Credentials2 credentials);

    /// <summary>
    /// This method returns nothing, so the outcome can only arrive through the ValidateQuery
    /// events. The invoker is the ISynchronizeInvoke target for marshalling.
    /// </summary>
    void ValidateQueryAsync(DataSource dataSource, IDataSet dataSet, Credentials2 credentials, ISynchronizeInvoke invoker);

    event ValidateQueryEventHandler ValidateQueryCompleted;

    event ValidateQueryEventHandler ValidateQueryStarted;

    /// <summary>
    /// checkConnection defaults to true when the caller omits it.
    /// </summary>
    DataSourceValidationOutcome ValidateDataSource(DataSource dataSource, Credentials2 credentials, bool checkConnection = true);

    void ValidateDataSourceAsync(DataSource dataSource, Credentials2 credentials, ISynchronizeInvoke invoker, bool checkConnection = true);

    event ValidateDataSourceEventHandler ValidateDataSourceCompleted;

    event ValidateDataSourceEventHandler ValidateDataSourceStarted;

    DataSchema GetSchema(DataSource dataSource, Credentials2 credentials);

    /// <summary>
    /// The query and data set overloads return ISchemaModel, while the data-source-only overload
    /// returns the extensibility DataSchema type.
    /// </summary>
    ISchemaModel GetSchema(DataSource dataSource, Query query, Credentials2 credentials);

    ISchemaModel GetSchema(DataSource dataSource, IDataSet dataSet, Credentials2 credentials);

    /// <summary>
    /// Like the other Async methods, this returns void and reports through GetSchemaStarted and
    /// GetSchemaCompleted.
    /// </summary>
    void GetSchemaAsync(DataSource dataSource, IDataSet dataSet, Credentials2 credentials, ISynchronizeInvoke invoker);

    event GetSchemaEventHandler GetSchemaCompleted;

    event GetSchemaEventHandler GetSchemaStarted;

    ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query, Credentials2 credentials);

    ICollection<IDataParameter> GetParameters(DataSource dataSource, IDataSet dataSet, Credentials2 credentials);

    void GetParametersAsync(DataSource dataSource, IDataSet dataSet, Credentials2 credentials, ISynchronizeInvoke invoker);

    event GetParametersEventHandler GetParametersCompleted;

    event GetParametersEventHandler GetParametersStarted;

    /// <summary>
    /// Lists the data providers the service offers.
    /// </summary>
    GrapeCity.ActiveReports.Configuration.DataProviderInfo[] AvailableDataProviders { get; }
  }

  internal delegate void ValidateQueryEventHandler(object sender, ValidateQueryEventArgs e);

  internal delegate void ValidateDataSourceEventHandler(object sender, ValidateDataSourceEventArgs e);

  internal delegate void GetSchemaEventHandler(object sender, GetSchemaEventArgs e);

  internal delegate void GetParametersEventHandler(object sender, GetParametersEventArgs e);

  internal interface ISchemaModel
  {
    ReadOnlyCollection<ISchemaField> Fields { get; }
  }

  /// <summary>
  /// ISchemaModel exposes its fields as a concrete ReadOnlyCollection, whereas this interface
  /// exposes an IReadOnlyCollection, so any read-only collection type can back it.
  /// </summary>
  internal interface ISchemaFieldsSource
  {
    IReadOnlyCollection<ISchemaField> Fields { get; }
  }

  /// <summary>
  /// Every member except Clear takes an IDataSet, so stored schemas are addressed one data set at a
  /// time, and Clear drops them all.
  /// </summary>
  internal interface ISchemaStore
  {
    ISchemaModel GetSchema(IDataSet dataSet);

    void SetSchema(IDataSet dataSet, ISchemaModel schema);

    void Remove(IDataSet dataSet);

    void Clear();
  }

  internal interface IUpdateNotifier
  {
    event UpdateEventHandler UpdateStarted;

    event UpdateEventHandler UpdateStopped;
  }

  /// <summary>
  /// Both IUpdateNotifier events share this delegate.
  /// </summary>
  internal delegate void UpdateEventHandler(object sender, DataSetUpdateEventArgs e);
}
