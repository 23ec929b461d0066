/*
 * Handler signature for the events that start and complete parameter retrieval.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal delegate void GetParametersEventHandler(object sender, GetParametersEventArgs args);
}
