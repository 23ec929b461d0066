using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Rendering.Image
{
	/// <summary>
	/// Represents a service for handling image bytes in various formats.
	/// </summary>
	public interface IImageConverterService
	{
		/// <summary>
		/// Converts an image to a destination format.
		/// </summary>
		/// <param name="image">The image to convert.</param>
		/// <returns>The image fixed according to the output format.</returns>
		ImageInfo Convert(ImageInfo image);
	}
}
