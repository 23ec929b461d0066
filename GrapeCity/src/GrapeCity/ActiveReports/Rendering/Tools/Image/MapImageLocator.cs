/*
 * Resolves map image data by packing an image source, MIME type and value into a MemoryImage and
 * passing it to an image locator service, either supplied directly or built from a resource
 * locator, converter and report.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Rendering.Tools.Image
{
	public class MapImageLocator : IMapImageLocator
	{
		private readonly IImageLocatorService _service;

		public MapImageLocator(IImageLocatorService service)
		{
			_service = service;
		}

		public MapImageLocator(ResourceLocator resourceLocator, IImageConverterService imageConverterService, Report report)
		{
			_service = new ImageLocatorService(resourceLocator, imageConverterService, report);
		}

		public ImageInfo GetImageInfo(ImageSource imageSource, string mimeType, object value)
		{
			var memoryImage = new Components.MemoryImage() { Source = imageSource, MimeType = mimeType, Value = value };
			return _service.GetImageData(memoryImage, false);
		}
	}
}
