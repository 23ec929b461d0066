/*
 * Tells whether the viewer shows a report or a dashboard.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Services
{
	internal enum ViewerType
	{
		Report = 0,
		Dashboard = 1
	}
}
