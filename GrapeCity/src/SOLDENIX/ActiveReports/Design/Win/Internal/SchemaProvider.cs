/*
 * Defines the data access the designer needs: executing and validating queries, validating data
 * sources, reading schemas and query parameters, and listing available providers. Four of these
 * operations also have an Async form that returns void, takes an ISynchronizeInvoke, and is paired
 * with Started and Completed events. Those events are the only channel the interface offers for an
 * Async result. This first line also makes DataSourceSchemaProvider a project-wide alias for the
 * interface.
 */
global using DataSourceSchemaProvider = GrapeCity.ActiveReports.Design.Win.Internal.SchemaProvider;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.PageReportModel;
using DataSchema = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
using IDataParameter = GrapeCity.ActiveReports.Extensibility.Data.IDataParameter;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface SchemaProvider
    {
        /// <summary>
        /// DataTable is the aliased Extensibility.Data type, not System.Data.DataTable; only
        /// Execute takes a maxRows count.
        /// </summary>
        DataTable Execute(DataSource dataSource, Credentials credentials, Query query, int maxRows);
        DataTable Validate(DataSource dataSource, Credentials credentials, Query query);

        /// <summary>
        /// Each query operation is offered for a Query or for an IDataSet, but every Async variant
        /// accepts only the IDataSet form.
        /// </summary>
        QueryValidationOutcome ValidateQuery(DataSource dataSource, Query query, Credentials credentials);
        QueryValidationOutcome ValidateQuery(DataSource dataSource, IDataSet dataSet, Credentials credentials);
        /// <summary>
        /// ISynchronizeInvoke is the standard interface for running a delegate on the thread that
        /// owns an object, such as a Windows Forms control.
        /// </summary>
        void ValidateQueryAsync(DataSource dataSource, IDataSet dataSet, Credentials credentials, ISynchronizeInvoke synchronizer);
        /// <summary>
        /// Subscribe to the Completed event before calling the matching Async method, since a
        /// result raised before subscription cannot be retrieved any other way.
        /// </summary>
        event ValidateQueryEventHandler ValidateQueryCompleted;
        event ValidateQueryEventHandler ValidateQueryStarted;

        /// <summary>
        /// Validates the data source alone: unlike the query checks, it takes no Query or IDataSet.
        /// </summary>
        DataSourceValidationOutcome ValidateDataSource(DataSource dataSource, Credentials credentials);
        void ValidateDataSourceAsync(DataSource dataSource, Credentials credentials, ISynchronizeInvoke synchronizer);
        event ValidateDataSourceEventHandler ValidateDataSourceCompleted;
        event ValidateDataSourceEventHandler ValidateDataSourceStarted;

        /// <summary>
        /// Only this overload returns the aliased Extensibility DataSchema for the whole source;
        /// the Query and IDataSet overloads return DataSchemaResult, whose Fields are SchemaField
        /// items.
        /// </summary>
        DataSchema GetSchema(DataSource dataSource, Credentials credentials);
        DataSchemaResult GetSchema(DataSource dataSource, Query query, Credentials credentials);
        DataSchemaResult GetSchema(DataSource dataSource, IDataSet dataSet, Credentials credentials);
        void GetSchemaAsync(DataSource dataSource, IDataSet dataSet, Credentials credentials, ISynchronizeInvoke synchronizer);
        event GetSchemaEventHandler GetSchemaCompleted;
        event GetSchemaEventHandler GetSchemaStarted;

        /// <summary>
        /// Parameters come back as an ICollection of the aliased Extensibility IDataParameter, not
        /// the System.Data interface.
        /// </summary>
        ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query, Credentials credentials);
        ICollection<IDataParameter> GetParameters(DataSource dataSource, IDataSet dataSet, Credentials credentials);
        void GetParametersAsync(DataSource dataSource, IDataSet dataSet, Credentials credentials, ISynchronizeInvoke synchronizer);
        event GetParametersEventHandler GetParametersCompleted;
        event GetParametersEventHandler GetParametersStarted;

        DataProviderInfo[] AvailableDataProviders { get; }
    }
}
