using System;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using ImageFormats = GrapeCity.ActiveReports.Export.Image.Page.ImageFormats;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
	internal class BitmapImageRenderer : IImageRenderer
	{
		public BitmapImageRenderer(IFontsFactory fonts, IRenderersFactory renderersFactory, IImageConverterService converterService, LineBreakingAlgorithm lineBreaking, bool withInteractivity, bool withInteractiveParameters)
		{
			_fonts = fonts;
			_renderersFactory = renderersFactory;
			_converterService = converterService;
			_lineBreaking = lineBreaking;
			_withInteractivity = withInteractivity;
			_withInteractiveParameters = withInteractiveParameters;
		}

		/// <summary>
		/// Renders the whole <paramref name="area" /> to the image.
		/// </summary>
		/// <param name="area">Area to render to the image.</param>
		/// <param name="mimeType">The image mime type.</param>
		/// <param name="dpi">DPI (size in pixel of 1000 twips).</param>
		/// <returns>The image info</returns>
		public ImageInfo Render(ILayoutArea area, string mimeType, System.Drawing.SizeF dpi)
		{
			return RenderInternal(area, mimeType, dpi);
		}

		/// <summary>
		/// Renders the background of the <paramref name="area" /> to the image.
		/// </summary>
		/// <param name="area">Area to render to the image.</param>
		/// <param name="mimeType">The image mime type.</param>
		/// <param name="dpi">DPI (size in pixel of 1000 twips).</param>
		/// <returns>The image info</returns>
		public ImageInfo RenderBackground(ILayoutArea area, string mimeType, System.Drawing.SizeF dpi)
		{
			return RenderInternal(area, mimeType, dpi, false, true, false);
		}

		private ImageInfo RenderInternal(ILayoutArea area, string mimeType, System.Drawing.SizeF dpi, bool withChildren = true, bool eval = true, bool ignoreVisibility = false)
		{
			// The stream is not disposed here; it is handed back to the caller inside ImageInfo.
			var memoryStream = new System.IO.MemoryStream();
			var imageFormat = GetMime(mimeType);
			// An unrecognised MIME type renders as PNG (GetMime's fallback; ImageFormats has no Default), and the
			// reported MIME type is rewritten to match the bytes produced.
			if(imageFormat == ImageFormats.Png)
				mimeType = "image/png";
			// A transparent background and quality 100 are fixed here, independent of the export
			// settings.
			var generator = GeneratorFactory.CreateBitmapGenerator(new ImageSettings()
			{
				BackgroundColor = System.Drawing.Color.Transparent,
				DpiX = dpi.Width,
				DpiY = dpi.Height,
				Format = imageFormat,
				JpegQuality = 100
			}, i => { return memoryStream.MakeUndisposable(); }, _renderersFactory, _fonts, _converterService, _lineBreaking);

			using (generator as IDisposable)
			{
				var renderer = new ItemRenderer(area, generator, _withInteractivity, _withInteractiveParameters);
				renderer.Render(GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind.All, withChildren, eval, ignoreVisibility);
			}
			// The stream is rewound so readers of the returned ImageInfo start at the first byte.
			memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
			return new ImageInfo(memoryStream, mimeType);
		}

		private static ImageFormats GetMime(string mimeType)
		{
			// The match ignores case, for example "IMAGE/PNG" maps to Png; a null mimeType throws
			// here.
			switch (mimeType.ToLower())
			{
				case "image/png": return ImageFormats.Png;
				case "image/gif": return ImageFormats.Gif;
				case "image/bmp": return ImageFormats.Bmp;
				case "image/jpeg": return ImageFormats.Jpeg;
				case "image/tiff": return ImageFormats.Tiff;
			}

			// Any other MIME type falls back to Png.
			return ImageFormats.Png;
		}

		private readonly IFontsFactory _fonts;

		private readonly IRenderersFactory _renderersFactory;

		private readonly IImageConverterService _converterService;
		private readonly LineBreakingAlgorithm _lineBreaking;
		private readonly bool _withInteractivity;
		private readonly bool _withInteractiveParameters;
	}
}
