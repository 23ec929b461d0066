using System.IO;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ITileImageSource
	{
		Stream GetTileImage();
	}
}
