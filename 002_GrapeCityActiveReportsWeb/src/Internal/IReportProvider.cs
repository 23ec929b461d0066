/*
 * Resolves a report identifier to a report object and its ResourceLocator.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	internal interface IReportProvider
	{
		object GetReport(string reportId);

		ResourceLocator GetResourceLocator(string reportId);
	}
}
