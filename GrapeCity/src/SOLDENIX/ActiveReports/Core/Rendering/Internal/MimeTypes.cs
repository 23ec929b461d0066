/*
 * Holds the SVG image media type as a shared string constant.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class MimeTypes
	{
	    public const string ImageSvg = "image/svg+xml";
	}
}
