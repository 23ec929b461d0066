using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	/// <summary>
	/// Renderer that exposes layout metadata and hands out pages one at a time by index.
	/// </summary>
	internal interface IImageRenderingExtension : IRenderingExtension
	{
		IMetadataDictionary ReportLayoutMetadata { get; }
		int PreviewPagesLimit { get; }
		IGraphicsPage GetPage(int pageIndex);
	}

	internal interface IRendererProvider
	{
		IImageRenderingExtension Renderer { get; }
	}
}
