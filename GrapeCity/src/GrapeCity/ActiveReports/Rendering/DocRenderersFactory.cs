/*
 * Supplies renderers for report items by handing requests to the shared graphics renderer factory
 * and substituting its own image renderer where an image renderer is asked for. The constructor
 * uses a GDI-based image renderer when running on Windows and one is returned, and otherwise a
 * built-in image renderer; both are built over the same graphics factory and optional fonts.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DocRenderersFactory : IRenderersFactory
	{
		private readonly IRenderersFactory _graphicsFactory;
		private readonly IImageRenderer _imageRenderer;

		public DocRenderersFactory(IFontsFactory fonts = null)
		{
			_graphicsFactory = GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
			var imageRenderer = ReportUtilities.IsWindows ? GrapeCity.ActiveReports.Tools.WinCoreTools.GetGdiImageRenderer(_graphicsFactory, fonts) : null;

			_imageRenderer = imageRenderer ?? new GrapeCity.ActiveReports.Internal.ImageRenderer(_graphicsFactory, fonts);
		}

		/// <summary>
		/// A null item asking for IImageRenderer gets the held image renderer directly; otherwise
		/// the graphics factory is asked first, and the held image renderer is used only when that
		/// factory has none but does have a graphics renderer for the item.
		/// </summary>
		public TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer
		{
			if (reportItem == null && typeof(TRenderer) == typeof(IImageRenderer))
				return (TRenderer)_imageRenderer;

			var renderer = _graphicsFactory.GetRenderer<TRenderer>(reportItem);
			if (renderer == null 
				&& typeof(TRenderer) == typeof(IImageRenderer) 
				&& _graphicsFactory.GetRenderer<IGraphicsRenderer>(reportItem) != null)
				return (TRenderer)_imageRenderer;

			return renderer;
		}
	}
}
