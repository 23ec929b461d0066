/*
 * Returns the ImageInfo stored under an integer image ID.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
	public interface IImageStore
	{
		ImageInfo Get(int imageId);
	}
}
