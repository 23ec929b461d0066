/*
 * Writes an ImageInfo and returns an integer ID for it.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
	public interface IImageWriter
	{
		int WriteImage(ImageInfo imageInfo);
	}
}
