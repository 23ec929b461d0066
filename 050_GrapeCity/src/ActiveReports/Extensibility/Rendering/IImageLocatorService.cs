/*
 * Resolves image data from a layout area, an image item or a style; each overload takes a flag
 * that allows metafiles.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IImageLocatorService
	{
		ImageInfo GetImageData(ILayoutArea area, bool allowMetafiles);

		ImageInfo GetImageData(IImage image, bool allowMetafiles);

		ImageInfo GetImageData(IStyle style, bool allowMetafiles);
	}
}
