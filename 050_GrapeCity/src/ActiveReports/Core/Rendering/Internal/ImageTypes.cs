/*
 * Holds the MIME type string used to identify SVG images.
 */
using System.Buffers;
using System.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ImageTypes
	{
		public const string ImageSvg = "image/svg+xml";
	}
}
