/*
 * Gives access to the image rendering extension that supplies graphics pages.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal interface IRendererProvider
	{
		IImageRenderingExtension Renderer { get; }
	}
}
