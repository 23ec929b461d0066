using System;
using System.IO;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Page
{
	/// <summary>
	/// Renders a document as a sequence of Bitmap images. One page per bitmap.
	/// </summary>
	public sealed class ImageRendering
	{
		#region Public methods

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Export.Image.Page.ImageRendering" /> class.
		/// </summary>
		/// <param name="fonts">Provider of fonts for measuring texts.</param>
		/// <param name="renderers">Factory of renderers.</param>
		/// <param name="settings">Export settings</param>
		public ImageRendering(IFontsFactory fonts, IRenderersFactory renderers, ExportSettings settings)
		{
			_fonts = fonts;
			_factory = renderers ?? RenderersFactory.Instance;
			_converterService = settings.ConverterService;
			_lineBreaking = settings.LineBreaking;
		}

		/// <summary>
		/// Renders a document as a sequence of Bitmap images. One page per bitmap.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="streamProvider">Provider of output streams. Argument to the callback is a page number of the page being exported.</param>
		/// <param name="settings">Rendering settings.</param>
		public void Render(IReport report, Func<int, Stream> streamProvider, ImageRenderingSettings settings)
		{
			Render(report, streamProvider, settings, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Renders a document as a sequence of Bitmap images. One page per bitmap.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="streamProvider">Provider of output streams. Argument to the callback is a page number of the page being exported.</param>
		/// <param name="settings">Rendering settings.</param>
		/// <param name="cancel">Used to cancel report rendering process.</param>
		public void Render(IReport report, Func<int, Stream> streamProvider, ImageRenderingSettings settings, System.Threading.CancellationToken cancel)
		{
			Render(report, streamProvider, settings, cancel, null);
		}

		/// <summary>
		/// Renders a document as a sequence of Bitmap images. One page per bitmap.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="streamProvider">Provider of output streams. Argument to the callback is a page number of the page being exported.</param>
		/// <param name="settings">Rendering settings.</param>
		/// <param name="cancel">Used to cancel report rendering process.</param>
		/// <param name="progress">Used to report about export progress.</param>
		public void Render(IReport report, Func<int, Stream> streamProvider, ImageRenderingSettings settings, System.Threading.CancellationToken cancel, System.IProgress<ProgressInfo>? progress)
		{
			if (report == null)
				throw new ArgumentNullException(nameof(report));
			if (streamProvider == null)
				throw new ArgumentNullException(nameof(streamProvider));

			// A null settings object is replaced by defaults: 96 by 96 DPI, JPEG quality 90, LZW
			// TIFF compression and a transparent background.
			var settings1 = settings ?? new ImageRenderingSettings();

			// Validation runs before any generator or stream is created, so invalid settings throw
			// without opening an output stream.
			new Validator().ValidateAndTrow(settings1);

			var generator = CreateGenerator(streamProvider, settings1);
			// The generator is disposed only if it implements IDisposable; the as-cast yields null
			// otherwise and using skips disposal.
			using (generator as IDisposable)
			{
				var renderer = new DocumentRenderer(report, generator, cancel);
				// Page margins are included for fixed-page reports, or whenever pagination is
				// requested in the page settings.
				var pgs = new PageGeneratorSettings
				{
					TargetDeviceKind = settings1.Target,
					IncludePageMargins = GrapeCity.ActiveReports.Rendering.Components.LayoutAreaExtensionsPublic.IsFixedPage(report) || settings1.PageSettings.IsPaginated,
					PageSettings = settings1.PageSettings,
					EvalPosition = report.EvaluationPosition,
					ProfessionalEdition = false,
					IsDelayedContentSupported = false,
					InteractivitySupport = InteractivityType.None,
					Watermark = settings1.Watermark
				};
				renderer.Render(pgs, progress);
			}
		}

		/// <summary>
		/// TIFF gets a dedicated generator that writes all pages to one multi-page file; every
		/// other format goes through the bitmap generator, one stream per page.
		/// </summary>
		private IGenerator CreateGenerator(Func<int, Stream> streamProvider, ImageRenderingSettings settings)
		{
			if (settings.OutputFormat == ImageFormats.Tiff)
			{
				return GeneratorFactory.CreateTiffGenerator(new PageExportOptions
				{
					BackgroundColor = settings.BackgroundColor,
					DpiX = settings.DpiX,
					DpiY = settings.DpiY,
					Compression = settings.TiffCompression,
					Dithering = settings.TiffDithering
				}, streamProvider, _factory, _fonts, _converterService, _lineBreaking);
			}

			// TIFF compression and dithering are not passed here, and JPEG quality is used only
			// when the format is JPEG.
			return GeneratorFactory.CreateBitmapGenerator(new ImageSettings
			{
				BackgroundColor = settings.BackgroundColor,
				Format = settings.OutputFormat,
				DpiX = settings.DpiX,
				DpiY = settings.DpiY,
				JpegQuality = settings.JpegQuality,
			}, streamProvider, _factory, _fonts, _converterService, _lineBreaking);
		}
		#endregion

		#region Public types
		#region Validator
		/// <summary>
		/// DPI must be positive because it scales twips to pixels; zero would give an empty bitmap.
		/// JPEG quality must stay between 0 and 100 inclusive.
		/// </summary>
		private class Validator : ValidatorBase<ImageRenderingSettings>
		{
			#region Constructors

			public Validator()
			{
				RuleFor(settings => settings.DpiX).GreaterThan(0d, "'DpiX' must be greater than 0");
				RuleFor(settings => settings.DpiY).GreaterThan(0d, "'DpiY' must be greater than 0");
				RuleFor(settings => settings.PageSettings.StartPage).GreaterThanOrEqualTo(0d, "'PageSettings.StartPage' must be greater than or equal to 0");
				RuleFor(settings => settings.JpegQuality).GreaterThanOrEqualTo(0d, "'JpegQuality' must be greater than or equal to 0")
					.LessThanOrEqualTo(100d, "'JpegQuality' must be less than or equal to 100");
			}

			#endregion
		}
		#endregion
		/// <summary>
		/// Export settings
		/// </summary>
		public struct ExportSettings
		{
			/// <summary>
			/// Converter used for exported images
			/// </summary>
			public IImageConverterService ConverterService;
			/// <summary>
			/// Line braking algorithm
			/// </summary>
			public LineBreakingAlgorithm LineBreaking;
		}
		#endregion

		#region Private members

		#endregion

		#region Private fields
		private readonly IFontsFactory _fonts;
		private readonly IRenderersFactory _factory;
		private readonly IImageConverterService _converterService;
		private readonly LineBreakingAlgorithm _lineBreaking;
		#endregion
	}
}
