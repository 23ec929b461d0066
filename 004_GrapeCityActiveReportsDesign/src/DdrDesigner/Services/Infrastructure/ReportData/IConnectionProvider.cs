/*
 * Creates ADO.NET objects for the designer's data access. It opens a DbConnection from report
 * connection properties and credentials, and builds a DbCommand for a query. It also makes a
 * DbCommandBuilder from a data provider name alone.
 */
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface IConnectionProvider
    {
        /// <summary>
        /// The connection is built from ConnectionProperties in the report model and not from a raw
        /// connection string.
        /// </summary>
        DbConnection CreateConnection(
            GrapeCity.ActiveReports.PageReportModel.ConnectionProperties connectionProperties,
            GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials credentials);

        DbCommand CreateCommand(
            GrapeCity.ActiveReports.PageReportModel.ConnectionProperties connectionProperties,
            Designers.DataSet.SmartPanel.DbQuery query,
            GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials dataProviderName);

        /// <summary>
        /// Takes only a provider name, so no connection or credentials are needed to build it.
        /// </summary>
        DbCommandBuilder CreateCommandBuilder(string dataProviderName);
    }
}
