/*
 * Accepts a report part node to add to the host.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IReportPartHost
	{
		void AddReportPart(DependentNode reportPart);
	}
}
