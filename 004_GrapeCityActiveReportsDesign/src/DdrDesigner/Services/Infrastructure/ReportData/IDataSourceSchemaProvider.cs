/*
 * Reads data schemas. Overloads that take connection properties or a data source return a
 * DataSchema for the whole source. Overloads that add a Query or a data set return an ISchemaView
 * of that query's fields. GetSchemaStarted and GetSchemaCompleted bracket retrieval.
 */
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface IDataSourceSchemaProvider
    {
        DataSchema GetSchema(ConnectionProperties connectionProperties, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);

        DataSchema GetSchema(DataSource dataSource, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);

        ISchemaView GetSchema(DataSource dataSource, Query query, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);

        ISchemaView GetSchema(DataSource dataSource, PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);

        event GetSchemaCompletedEventHandler GetSchemaCompleted;
        event GetSchemaCompletedEventHandler GetSchemaStarted;
    }
}
