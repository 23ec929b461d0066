/*
 * Exposes events raised when a data source schema update starts and stops.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface IDataSourceSchemaUpdateService
    {
        event DataSourceSchemaUpdateEventHandler UpdateStarted;
        event DataSourceSchemaUpdateEventHandler UpdateStopped;
    }
}
