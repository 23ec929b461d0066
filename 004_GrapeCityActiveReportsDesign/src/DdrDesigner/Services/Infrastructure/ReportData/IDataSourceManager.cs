/*
 * Runs and checks data sources and queries for the designer. It covers execution with a row limit,
 * validation of queries, data sources and connection strings, and reading of query parameters.
 * Most operations take a report DataSource plus credentials. Validation and parameter retrieval
 * each raise a Started and a Completed event, sharing one handler type per pair.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface IDataSourceManager
    {
        /// <summary>
        /// Returns a DataTable for the query. The CommandBehavior goes with the execution, and
        /// previewLimit bounds the rows taken for preview.
        /// </summary>
        GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(DataSource dataSource, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials,
                          Query query, CommandBehavior commandBehavior, int previewLimit);

        /// <summary>
        /// Checks a query given as a Query object; the next overload takes a whole data set.
        /// </summary>
        QueryValidation ValidateQuery(DataSource dataSource, Query query, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);
        QueryValidation ValidateQuery(DataSource dataSource, PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);
        /// <summary>
        /// Asynchronous form with no return value: the outcome comes through
        /// ValidateQueryCompleted, and the ISynchronizeInvoke invoker is given for marshalling back
        /// to the caller's thread.
        /// </summary>
        void ValidateQueryAsync(DataSource dataSource, PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials, ISynchronizeInvoke invoker);

        /// <summary>
        /// Completed and Started share ValidateQueryCompletedEventHandler, so one handler method
        /// can serve both.
        /// </summary>
        event ValidateQueryCompletedEventHandler ValidateQueryCompleted;
        event ValidateQueryCompletedEventHandler ValidateQueryStarted;
        
        /// <summary>
        /// checkRemoteData defaults to true, so a call that omits it also checks remote data.
        /// </summary>
        DataSourceValidation ValidateDataSource(DataSource dataSource, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials, bool checkRemoteData = true);
        /// <summary>
        /// Asynchronous form reporting through ValidateDataSourceCompleted; it takes the same
        /// checkRemoteData default as the synchronous call.
        /// </summary>
        void ValidateDataSourceAsync(DataSource dataSource, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials, ISynchronizeInvoke invoker, bool checkRemoteData = true);

        event ValidateDataSourceCompletedEventHandler ValidateDataSourceCompleted;
        event ValidateDataSourceCompletedEventHandler ValidateDataSourceStarted;

        /// <summary>
        /// Returns the parameters of a query, either as a Query or from a data set, as a collection
        /// of data parameters.
        /// </summary>
        ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(DataSource dataSource, Query query, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);
        ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(DataSource dataSource, PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);

        /// <summary>
        /// Both events use GetParametersEventHandler and bracket parameter retrieval.
        /// </summary>
        event GetParametersEventHandler GetParametersCompleted;
        event GetParametersEventHandler GetParametersStarted;

        /// <summary>
        /// Validates a provider name and connection string without a DataSource; validateRemote has
        /// no default here and must be passed.
        /// </summary>
        ValidateConnectionStringResult ValidateConnectionString(string providerName, string connectionString, bool validateRemote);
    }
}
