/*
 * Exposes start and stop notifications for a schema update, both through a delegate carrying
 * DataSourceUpdateEventArgs.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface DataSourceSchemaUpdateService
    {
        event SchemaUpdateEventHandler UpdateStarted;
        event SchemaUpdateEventHandler UpdateStopped;
    }

    internal delegate void SchemaUpdateEventHandler(object sender, DataSourceUpdateEventArgs e);
}
