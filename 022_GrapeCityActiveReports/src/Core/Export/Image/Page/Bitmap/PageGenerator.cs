/*
 * Drives per-page bitmap output through two delegates that GeneratorFactory supplies: one creates
 * a drawable bitmap for a page size, and the other loads images from streams. Init sets up a fresh
 * image manager and the text metrics provider. NewPage then wraps each page's bitmap in a
 * GraphicsCanvas that shares that manager, and disposing the canvas encodes the page to its
 * stream. CachedImageManager passes report images through the optional converter before the load
 * delegate.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;
using ImageFormats = GrapeCity.ActiveReports.Export.Image.Page.ImageFormats;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
	using IImage = GrapeCity.Documents.Drawing.IImage;
	internal class PageGenerator : IGenerator, IDisposable
	{
		/// <summary>
		/// Applied to every GcBitmap that GcBitmapSurface.Create makes.
		/// </summary>
		internal const string LicenseKey = "LICENSE-KEY-PLACEHOLDER";
		#region Constructors

		public PageGenerator(ImageSettings info, Func<int, Stream> streamProvider, IRenderersFactory? renderersFactory,
			Func<ImageSettings, System.Drawing.SizeF, IBitmapImage>? createBitmapFn, Func<Stream, IImage> load, IFontsFactory fonts, IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
		{
			_info = info;
			_streamProvider = streamProvider;
			_createFn = createBitmapFn;
			_loadFn = load;
			
			// A null renderers factory falls back to the shared default instance.
			_renderersFactory = renderersFactory ?? RenderersFactory.Instance;
			_fonts = fonts;
			
			_converterService = converterService;
			_lineBreaking = lineBreaking;
			
			// Built here as well, so an image manager exists before Init; Init replaces it and
			// Dispose clears it.
			_imageManager = new CachedImageManager(load, converterService);
		}
		#endregion

		#region Public methods

		#region IDisposable

		/// <summary>
		/// Clearing the field makes a second Dispose skip the image manager, and a later Init
		/// builds a new one.
		/// </summary>
		void IDisposable.Dispose()
		{
			_measuringContext = null;
			
			if (_imageManager != null)
			{
				_imageManager.Dispose();
				_imageManager = null;
			}
		}
		#endregion

		#endregion

		#region Public properties

		/// <summary>
		/// <see cref="IGenerator.InteractivityRenderer"/>
		/// </summary>
		public IInteractivityRenderer? InteractivityRenderer { get; }
		#endregion

		#region Explicit Interface implementation
		#region IGenerator

		/// <summary>
		/// <see cref="IGenerator.Init"/>.
		/// </summary>
		void IGenerator.Init(IReport report)
		{
			// Each render run gets a new image manager built from the stored loader and converter.
			_imageManager = new CachedImageManager(_loadFn, _converterService);
			
			// Uses the same fonts and line-breaking algorithm as the canvases in NewPage, so text
			// is measured with the settings it is drawn with.
			_measuringContext = new TextMetricsProvider(_fonts, new TextMetricsProvider.TextSettings
			{
				LineBreaking = _lineBreaking
			});
		}

		/// <summary>
		/// This stays null until Init runs and becomes null again after disposal.
		/// </summary>
		/// <summary>
		/// Written from its callers (the page and item renderers): each page is drawn in twips on a canvas over a new
		/// bitmap, which is saved to the page's own stream in the settings' format when the canvas is disposed.
		/// </summary>
		GrapeCity.ActiveReports.Drawing.IDrawingCanvas IGenerator.NewPage(int pageNumber, System.Drawing.SizeF pageSize)
		{
			// One bitmap per page, sized from the twip page size by the create delegate.
			var image = _createFn(_info, pageSize);
			var canvas = new GraphicsCanvas(image.Graphics, _fonts,
				new GraphicsCanvas.CanvasSettings { ImageManager = _imageManager, LineBreaking = _lineBreaking });
			// Nothing is written until the canvas is disposed. Then the stream provider is asked
			// for this page's stream, the bitmap is encoded into it, and the using releases the
			// bitmap even if Save throws. The stream itself is not closed here.
			canvas.OnDispose = () =>
			{
				using (image)
					image.Save(_streamProvider(pageNumber), _info.Format);
			};
			return canvas;
		}

		GrapeCity.ActiveReports.Drawing.ITextMetricsProvider? IGenerator.MetricsProvider => _measuringContext;
		
		IRenderersFactory? IGenerator.RenderersFactory => _renderersFactory;

		#endregion
		#endregion

		#region Private members

		#endregion
		#region Private fields

		private readonly ImageSettings _info;
		private readonly Func<int, Stream> _streamProvider;
		private readonly Func<ImageSettings, System.Drawing.SizeF, IBitmapImage>? _createFn;
		private readonly Func<Stream, IImage> _loadFn;
		private CachedImageManager? _imageManager;
		private readonly IRenderersFactory? _renderersFactory;
		private readonly IFontsFactory _fonts;
		/// <summary>
		/// Created by Init and cleared by Dispose; MetricsProvider returns it as is.
		/// </summary>
		private TextMetricsProvider? _measuringContext;

		
		private readonly IImageConverterService? _converterService;
		private readonly LineBreakingAlgorithm _lineBreaking;
		
		#endregion
	}

	/// <summary>
	/// Image manager implemented using GC.Imaging library
	/// </summary>
	internal sealed class CachedImageManager : ImageManager
	{
		#region Constructors

		public CachedImageManager(Func<Stream, IImage> load, IImageConverterService? converterService = null) : base(converterService)
		{
			_converterService = converterService;
			_load = load;
		}

		#endregion

		#region Protected methods
		/// <summary>
		/// A null result from the converter keeps the original image, and either way the loader
		/// decodes from that image's stream.
		/// </summary>
		protected override IImage LoadGcImage(ImageInfo image, string extension)
		{
			if (_converterService != null) image = _converterService.Convert(image) ?? image;
			return _load(image.Stream);
		}
		#endregion

		#region Private fields
		private readonly Func<Stream, IImage> _load;
		private readonly IImageConverterService? _converterService;
		#endregion
	}
}//namespace
