using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Image;

namespace GrapeCity.ActiveReports.Rendering.Image
{
	/// <summary>
	/// Represents the object that converts an image.
	/// </summary>
	public interface IImageConverterService
	{
		/// <summary>
		/// Converts an image to another format.
		/// </summary>
		/// <param name="image">Source image to convert.</param>
		/// <returns>The converted image.</returns>
		ImageInfo Convert(ImageInfo image);
	}

	/// <summary>
	/// Adds a settings-aware Convert overload and still carries the single-argument Convert from
	/// the base interface.
	/// </summary>
	public interface IImageConverterServiceEx : IImageConverterService
	{
		ImageInfo Convert(ImageInfo image, ImageConversionSettings imageSetting);
	}
}
