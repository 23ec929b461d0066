using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Tools.Image
{
	/// <summary>
	/// Locates the image source of the current map based on image source lookup value
	/// </summary>
	public class MapImageLocator : IMapImageLocator
	{
		/// <summary>
		/// Creates an instance of the map image locator class
		/// </summary>
		/// <param name="service">Extension image locator service</param>
		public MapImageLocator(IImageLocatorService service)
		{
			// The service is used as given; it is not checked for null here.
			_service = service;
		}

		/// <summary>
		/// Creates an instance of the map image locator class
		/// </summary>
		/// <param name="resourceLocator">Resource locator</param>
		/// <param name="imageConverterService"> Converter service for image conversion from one image source to another</param>
		/// <param name="report">Report</param>
		public MapImageLocator(ResourceLocator resourceLocator, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService imageConverterService, Report report)
		{
			// Builds the default locator service from the report's resource locator and converter,
			// so map images resolve the same way as other report images.
			_service = new GrapeCity.ActiveReports.Rendering.Image.ImageLocatorService(resourceLocator, imageConverterService, report);
		}

		/// <summary>
		/// Receives an image source
		/// </summary>
		/// <param name="imageSource">Image source</param>
		/// <param name="mimeType">Mime type</param>
		/// <param name="value">Data</param>
		public ImageInfo GetImageInfo(ImageSource imageSource, string mimeType, object value)
		{
			// The value is wrapped as an in-memory image and passed to the service with false for
			// its second argument.
			return _service.GetImageData(new MemoryImage()
			{
				Source = imageSource,
				MimeType = mimeType,
				Value = value
			}, false);
		}

		private readonly IImageLocatorService _service;
	}
}
