/*
 * Marker image with a color treated as transparent and a resize mode.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapMarkerImage
	{
		ImageInfo Image { get; }
		Color TransparentColor { get; }
		MapImageResizeMode ResizeMode { get; }
	}
}
