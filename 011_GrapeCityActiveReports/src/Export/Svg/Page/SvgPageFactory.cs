namespace GrapeCity.ActiveReports.Export.Svg.Page
{
	/// <summary>
	/// Creates SVG single files used in SVG export.
	/// </summary>
	public class SvgPageFactory
	{
		/// <summary>
		/// Shared by every page this factory creates.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fonts;
		private readonly Core.Export.Svg.Page.Generation.SvgInteractivity2 _interactivityRenderer;
		private readonly GrapeCity.ActiveReports.Drawing.Core.ImageManager _images;
		private readonly SvgPageFactorySettings _settings;
		private readonly ILinkProvider _linkProvider;
		/// <summary>
		/// One counter for all pages from this factory, so the ids it hands out are drawn from a
		/// single sequence across those pages.
		/// </summary>
		private readonly Core.Export.Svg.Page.Generation.IdCounter _idCounter = new Core.Export.Svg.Page.Generation.IdCounter();

		/// <summary>
		/// Initializes a new instance of the <see cref="SvgPageFactory"/> class.
		/// </summary>
		/// <param name="fonts">Provides information about available fonts.</param>
		/// <param name="linkProvider">Provides link for interactivity.</param>
		/// <param name="imageManager">Manages images provided via ImageStore.</param>
		/// <param name="settings">Factory settings.</param>
		public SvgPageFactory(Drawing.Core.IFontsFactory fonts,
			ILinkProvider linkProvider,
			Drawing.Core.ImageManager imageManager,
			SvgPageFactorySettings settings)
		{
			_fonts = fonts;
			// A single interactivity handler is shared by all created pages; the link provider is
			// passed as given, with no default substituted here.
			_interactivityRenderer = new Core.Export.Svg.Page.Generation.SvgInteractivity2(linkProvider);
			_images = imageManager;
			_settings = settings;
			_linkProvider = linkProvider;
		}

		/// <summary>
		/// Gets fonts factory that generator uses.
		/// Fonts factory should include default or linked to document fonts.
		/// </summary>
		public GrapeCity.ActiveReports.Drawing.Core.IFontsFactory Fonts => _fonts;

		/// <summary>
		/// Gets generator settings.
		/// </summary>
		public SvgPageFactorySettings Settings => _settings;

		/// <summary>
		/// Creates svg page.
		/// </summary>
		/// <param name="size">Size of the page to be created.</param>
		/// <returns>Created svg document page.</returns>
		public SvgDocumentPage CreatePage(System.Drawing.SizeF size)
		{
			// The size is taken in inches and converted to pixels at 96 per inch.
			var pageSize = Drawing.Core.Canvas.Converter.ToSize(size, 96);
			// Fonts are passed only when the factory also implements IGlobalFontsProvider.
			var page = new Core.Export.Svg.Page.Generation.SvgPage(_settings.DrawTextAsPath,
				pageSize, (_fonts as Drawing.Core.IGlobalFontsProvider)?.GetFonts(), _idCounter, _settings.EmbedFonts);

			var canvasSettings = new Drawing.Core.GraphicsCanvas.CanvasSettings
			{
				LineBreaking = _settings.LineBreakingAlgorithm,
				ImageManager = _images
			};

			// Unlike the generators, this canvas receives the link provider.
			var drawingCanvas = Core.Export.Svg.Page.Generation.SvgDrawingCanvas.Create(
				page,
				_fonts,
				_linkProvider,
				canvasSettings);

			// The page, its canvas and the shared interactivity handler are returned together.
			return new SvgDocumentPage(page, drawingCanvas, _interactivityRenderer);
		}
	}
}
