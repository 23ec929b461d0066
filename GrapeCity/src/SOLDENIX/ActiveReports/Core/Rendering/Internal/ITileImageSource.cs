/*
 * Returns a stream holding a tile's image data.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ITileImageSource
	{
		Stream GetTileImage();
	}
}
