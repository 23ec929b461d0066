/*
 * Returns the response for one rendered page, chosen by index.
 */
using GrapeCity.ActiveReports.Aspnetcore.Viewer;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal interface IPageProvider
	{
		Response GetPage(int pageIndex);
	}
}
