/*
 * Creates a rendering context for a report part item from a report and its resource locator.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IPartItemContextFactory
	{
		IReportRenderingContext CreatePartItemContext(Report report, ResourceLocator resourceLocator);
	}
}
