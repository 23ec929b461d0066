/*
 * Supplies a report object and its resource locator for a report id.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal interface IReportSource
	{
		object GetReport(string reportId);
		ResourceLocator GetResourceLocator(string reportId);
	}
}
