/*
 * Handler signature for the events that start and complete schema retrieval.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal delegate void GetSchemaCompletedEventHandler(object sender, GetSchemaCompletedEventArgs args);
}
