/*
 * Handler signature for events that start and stop a schema update.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal delegate void DataSourceSchemaUpdateEventHandler(object sender, DataSourceSchemaUpdateEventArgs args);
}
