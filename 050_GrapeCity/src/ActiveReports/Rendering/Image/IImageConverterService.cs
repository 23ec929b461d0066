/*
 * Image conversion service; the extended interface adds an overload that takes conversion
 * settings, so its implementers must provide both overloads.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Image;

namespace GrapeCity.ActiveReports.Rendering.Image
{
	public interface IImageConverterService
	{
		ImageInfo Convert(ImageInfo image);
	}

	public interface IImageConverterServiceEx : IImageConverterService
	{
		ImageInfo Convert(ImageInfo image, ImageConversionSettings imageSetting);
	}
}
