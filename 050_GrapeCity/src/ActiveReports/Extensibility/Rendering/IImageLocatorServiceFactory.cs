/*
 * Creates an image locator from a resource locator, an image converter service and the report
 * definition.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IImageLocatorServiceFactory
	{
		IImageLocatorService CreateImageLocator(ResourceLocator resourceLocator, IImageConverterService converterService, Report reportDef);
	}
}
