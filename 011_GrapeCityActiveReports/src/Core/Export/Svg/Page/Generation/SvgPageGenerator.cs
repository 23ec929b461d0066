/*
 * Base for the SVG page generators: a subclass turns each report page into a drawing canvas, while
 * pages added through AddPage collect in a list until SavePages writes them out. The interactivity
 * renderer is chosen once from the settings and receives GetPage and GetVerticalOffset as
 * delegates, so subclass overrides decide which SvgPage and offset a page number maps to.
 * Disposing the generator saves any pending pages and then releases the image manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal abstract class SvgPageGenerator : IGenerator, IDisposable
	{
		protected const int PixelsPerInch = 96;

		private readonly Func<StreamInfo, Stream> _getStream;
		private readonly IRenderersFactory _renderersFactory;
		private readonly IInteractivityRenderer _interactivityRenderer;
		private IFontsFactory _fonts;
		private readonly ImageManager _images;
		private ITextMetricsProvider _metricsProvider;
		public Action OnPageReady;
		protected readonly SvgGeneratorSettings settings;
		protected readonly IdCounter idCounter = new IdCounter();
		private readonly List<SvgPage> _pages = new List<SvgPage>();

		protected SvgPageGenerator(
			Func<StreamInfo, Stream> getStream,
			IRenderersFactory renderersFactory,
			SvgGeneratorSettings settings,
			IFontsFactory fonts,
			IImageConverterService converterService,
			ILinkProvider linkProvider,
			ITextMetricsProvider textMetricsProvider)
		{
			// settings must be assigned before CreateInteractivityRenderer below, which reads
			// InteractivityType.
			this.settings = settings;
			_getStream = getStream;
			_renderersFactory = renderersFactory;
			_fonts = fonts;
			_images = new ImageManager(converterService);
			_metricsProvider = textMetricsProvider ?? throw new ArgumentNullException(nameof(textMetricsProvider));
			_interactivityRenderer = CreateInteractivityRenderer(linkProvider);
		}

		public void SavePages()
		{
			for (var i = 0; i < _pages.Count; i++)
			{
				var canvas = _pages[i];
				// Files are numbered from one, so the first page is streamed as _page1.svg; each
				// page is disposed after saving, and OnPageReady fires once per page.
				using (var stream = _getStream(new StreamInfo($"_page{i + 1}.svg", global::GrapeCity.ActiveReports.Export.Svg.Page.ResourceType.Page)))
				{
					canvas.Save(stream);
				}
				canvas.Dispose();
				OnPageReady?.Invoke();
			}
			// Clearing leaves nothing for a later call or Dispose to save again.
			_pages.Clear();
		}

		private IInteractivityRenderer CreateInteractivityRenderer(ILinkProvider linkProvider)
		{
			switch (settings.InteractivityType)
			{
				case InteractivityType.BuiltinHyperlinks:
					return new SvgInteractivityRenderer(linkProvider, GetPage, GetVerticalOffset);
				case InteractivityType.InteractivityAreas:
					return new SvgActionInteractivityRenderer(linkProvider, GetPage);
				case InteractivityType.None:
					// None leaves the renderer null, so IGenerator.InteractivityRenderer returns
					// null.
					return null;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		protected IDrawingCanvas GetPageCanvas(int pageNumber)
		{
			var page = GetPage(pageNumber);
			var fonts = _fonts;

			var drawingCanvas = SvgDrawingCanvas.Create(
				page,
				fonts,
				null,
				new GrapeCity.ActiveReports.Drawing.Core.GraphicsCanvas.CanvasSettings
				{
					LineBreaking = settings.LineBreaking,
					ImageManager = _images
				});
			return drawingCanvas;
		}

		protected SvgPage AddPage(SizeF size, int pageNumber)
		{
			// Every page receives the same IdCounter instance, and gets fonts only when the fonts
			// factory is an IGlobalFontsProvider.
			var page = new SvgPage(settings.DrawTextAsPath, size, (_fonts as IGlobalFontsProvider)?.GetFonts(), idCounter, settings.EmbedFonts);

			if (settings.WritePageInfo)
			{
				// Example: page 3 at 816 by 1056 pixels gets "@ar.page.metadata { pageindex: 2,
				// width:"816px", height:"1056px" }"; the index is zero-based and sizes are
				// truncated to integers.
				page.Comment = "@ar.page.metadata { " +
					$"pageindex: {pageNumber - 1}, " +
					$"width:\"{(int)size.Width}px\", " +
					$"height:\"{(int)size.Height}px\" " +
					"}";
			}
			_pages.Add(page);
			return page;
		}

		void IDisposable.Dispose()
		{
			_fonts = null;
			_metricsProvider = null;
			// Pending pages are saved before the image manager is disposed.
			if (_pages.Count > 0)
				SavePages();
			_images?.Dispose();
		}

		ITextMetricsProvider IGenerator.MetricsProvider => _metricsProvider;
		IRenderersFactory IGenerator.RenderersFactory => _renderersFactory;
		IInteractivityRenderer IGenerator.InteractivityRenderer => _interactivityRenderer;
		void IGenerator.Init(IReport reportMetaCanvas)
		{
		}
		IDrawingCanvas IGenerator.NewPage(int pageNumber, SizeF pageSize)
		{
			return CreatePageCanvas(pageNumber, pageSize);
		}

		protected abstract IDrawingCanvas CreatePageCanvas(int pageNumber, SizeF size);
		/// <summary>
		/// The default lookup assumes pages were added in order starting at page 1.
		/// </summary>
		protected virtual SvgPage GetPage(int pageNumber) => _pages[pageNumber - 1];
		protected virtual float GetVerticalOffset(int pageNumber) { return 0f; }
	}
}
