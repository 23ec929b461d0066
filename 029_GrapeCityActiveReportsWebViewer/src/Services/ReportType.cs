/*
 * Names three report kinds: section, page and RDL.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Services
{
	internal enum ReportType
	{
		Section,
		Page,
		Rdl
	}
}
