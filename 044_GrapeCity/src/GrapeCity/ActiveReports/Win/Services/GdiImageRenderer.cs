/*
 * Renders a layout area to an image. SVG requests go to the optional SVG renderer when one is
 * supplied. All other requests go to RenderInternal, which paints the area through the shared
 * graphical renderer. For EMF types it paints onto an EMF+ dual metafile, and otherwise onto a
 * bitmap at the requested DPI. If the metafile cannot be created or serialised, the output falls
 * back to PNG. Render draws content and background, RenderBackground draws background only, and
 * neither asks for borders.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IImageRenderer"/> interface
	/// </summary>
	/// <remarks>
	/// This class is designed to be used via a DI container.
	/// </remarks>
	[CLSCompliant(false), EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiImageRenderer : IImageRenderer
	{
		private const int PixelsPerInch = 96;

		private readonly IRenderersFactory _renderersFactory;
		private readonly IFontsFactory _fonts;
		/// <summary>
		/// When this is null, an SVG request falls through to RenderInternal. Since SVG is not an
		/// EMF type, the result comes back as PNG.
		/// </summary>
		private readonly IImageRenderer? _svgRenderer;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="renderersFactory">The factory for renderers</param>
		/// <param name="fonts">The fonts factory</param>
		/// <param name="svgRenderer">The image renderer for SVG</param>
		public GdiImageRenderer(IRenderersFactory renderersFactory, IFontsFactory? fonts, IImageRenderer? svgRenderer)
		{
			// The results are discarded. These lines only touch the Metafile and
			// GraphicsCanvasFactory types.
			var _ = typeof(Metafile).AssemblyQualifiedName;
			_ = typeof(GraphicsCanvasFactory).AssemblyQualifiedName;
			_renderersFactory = renderersFactory;
			// May be null. Each use falls back to GlobalFonts.Fonts.
			_fonts = fonts;
			_svgRenderer = svgRenderer;
		}

		/// <summary>
		/// Render ILayoutArea to image
		/// </summary>
		/// <param name="layoutArea">Document to render</param>
		/// <param name="mimeType">Requested image format</param>
		/// <param name="dpi">Image dpi</param>
		/// <returns>Rendered result</returns>
		public ImageInfo Render(ILayoutArea layoutArea, string mimeType, SizeF dpi)
		{
			if (mimeType == Mimes.ImageSvg)
				if (_svgRenderer != null)
					return _svgRenderer.Render(layoutArea, mimeType, dpi);

			return RenderInternal(layoutArea, mimeType, dpi);
		}

		/// <summary>
		/// Render ILayoutArea to image
		/// </summary>
		/// <param name="layoutArea">Document to render</param>
		/// <param name="mimeType">Requested image format</param>
		/// <param name="dpi">Image dpi</param>
		/// <returns>Rendered result</returns>
		public ImageInfo RenderBackground(ILayoutArea layoutArea, string mimeType, SizeF dpi)
		{
			if (mimeType == Mimes.ImageSvg)
				if (_svgRenderer != null)
					return _svgRenderer.RenderBackground(layoutArea, mimeType, dpi);

			// Passing doContent = false leaves only the background to be painted.
			return RenderInternal(layoutArea, mimeType, dpi, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImageInfo RenderInternal(ILayoutArea layoutArea, string mimeType, SizeF dpi, bool doContent = true, bool doBackground = true, bool doBorders = false)
		{
			// A 1x1 bitmap supplies the reference device context for the metafile. The frame is
			// given in pixels of the target size, and the HDC is released before the metafile is
			// returned.
			[MethodImpl(MethodImplOptions.NoInlining)]
			static System.Drawing.Image CreateMetafile(Size imageSize)
			{
				using (Bitmap refBmp = new Bitmap(1, 1))
				using (Graphics refGr = Graphics.FromImage(refBmp))
				{
					IntPtr hdc = refGr.GetHdc();
					Rectangle frameRect = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
					var imb = new Metafile(hdc, frameRect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);

					refGr.ReleaseHdc(hdc);

					return imb;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static ImageInfo SaveMetafile(string mimeType, System.Drawing.Image nonScaledImage, MemoryStream output)
			{
				// Copies the finished EMF into output and returns it with the requested MIME type.
				var hemf = ((Metafile)nonScaledImage).GetHenhmetafile();
				var ipWmf = hemf.ToInt32();
				try
				{
				// The first call, with a null buffer, returns the size needed. The second call
				// copies the bits, and they are written only if that copy reports success.
				int length = GetEnhMetaFileBits(ipWmf, 0, null);
				byte[] arMeta = new byte[length];
				if (GetEnhMetaFileBits(ipWmf, length, arMeta) > 0)
				{
					output.Write(arMeta, 0, length);
					output.Flush();
				}
				}
				finally
				{
					// The native EMF handle is deleted even if the copy throws.
					DeleteEnhMetaFile(hemf);
				}
				output.Position = 0;
				return new ImageInfo(output, mimeType);
			}

			// A zero or negative DPI on either axis becomes 96.
			float dpix = dpi.Width;
			float dpiy = dpi.Height;
			if (dpix <= 0)
				dpix = PixelsPerInch;
			if (dpiy <= 0)
				dpiy = PixelsPerInch;

			dpi = new SizeF(dpix, dpiy);

			// Layout sizes are divided by 1440 per inch, then truncated. For example, 11520 wide
			// at 96 DPI gives 11520*96/1440 = 768 px.
			Size imageSize = new Size((int)((float)layoutArea.Width * dpi.Width / 1440f), (int)((float)layoutArea.Height * dpi.Height / 1440f));
			// Anything under one pixel on either side yields an empty ImageInfo.
			if (imageSize.Width < 1 || imageSize.Height < 1)
				return new ImageInfo();

			System.Drawing.Image? nonScaledImage = null;
			if (mimeType == Mimes.ImageEmf || mimeType == Mimes.ImageXEmf)
			{
				try
				{
					nonScaledImage = CreateMetafile(imageSize);
				}
				catch (Exception)
				{
					// Switching the MIME type here sends the later save step down the PNG path.
					mimeType = Mimes.ImagePng;
				}
			}

			if (nonScaledImage == null)
			{
				nonScaledImage = new Bitmap(imageSize.Width, imageSize.Height);
				((Bitmap)nonScaledImage).SetResolution(dpi.Width, dpi.Height);
			}

			// Not disposed here, because it becomes the stream of the returned ImageInfo.
			var output = new MemoryStream();
			using (nonScaledImage)
			{
				using (Graphics gp = Graphics.FromImage(nonScaledImage))
				{
					gp.CompositingQuality = CompositingQuality.HighQuality;
					gp.InterpolationMode = InterpolationMode.Bicubic;
					gp.SmoothingMode = SmoothingMode.HighQuality;
					gp.PixelOffsetMode = PixelOffsetMode.Half;
					gp.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
					// The background starts transparent, so unpainted areas stay see-through in
					// PNG output.
					gp.Clear(System.Drawing.Color.Transparent);

					var lineBreak = layoutArea.GetLineBreaking();
					var fontHinting = layoutArea.IsTrueTypeFontHinting() ? FontHinting.AlwaysTrueTypeHinted : FontHinting.Default;
					IDrawingCanvas canvas = GraphicsCanvasFactory.Create(gp, _fonts ?? GlobalFonts.Fonts,
						new GraphicsCanvasFactory.CanvasSettings()
						{
							ImageConverterService = ImageConverterService.InstanceViewer,
							GraphicsUnit = GraphicsUnit.Point,
							LineBreaking = lineBreak,
							FontHinting = fontHinting
						});
					var metricsProvider = new TextMetricsProvider(_fonts ?? GlobalFonts.Fonts, new TextMetricsProvider.TextSettings() { LineBreaking = lineBreak });

					// Shifting by the area's left and top places the area's top-left corner at the
					// image origin.
					canvas.Transform = MatrixEx.Translate(canvas.Transform, -layoutArea.Left, -layoutArea.Top);

					Rendering.GraphicalRenderer.Instance.Render(
						CreateRenderContext(canvas, metricsProvider, _renderersFactory, doContent, doBackground, doBorders),
						layoutArea);
					// The canvas is released before the Graphics that wraps it is disposed.
					if (canvas is IDisposable disposableCanvas) disposableCanvas.Dispose();
				}

				// This runs after the Graphics is disposed, so recording into the metafile has
				// ended and its bits can be read.
				if (mimeType == Mimes.ImageEmf || mimeType == Mimes.ImageXEmf)
				{
					try
					{
						return SaveMetafile(mimeType, nonScaledImage, output);
					}
					catch (Exception) { }
				}

				// This is reached for bitmap output and also when SaveMetafile throws. In both
				// cases PNG is returned.
				nonScaledImage.Save(output, System.Drawing.Imaging.ImageFormat.Png);
				output.Position = 0;
				return new ImageInfo(output, Mimes.ImagePng);
			}
		}

		/// <summary>
		/// Called twice by SaveMetafile: first to get the size, then to copy the bits.
		/// </summary>
		[DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits")]
		private static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[]? lpbBuffer);

		[DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
		private static extern bool DeleteEnhMetaFile(IntPtr hemf);

		private static GraphicsRenderContext CreateRenderContext(
			IDrawingCanvas canvas,
			ITextMetricsProvider metricsProvider,
			IRenderersFactory renderersFactory,
			bool doContent = true,
			bool doBackground = true,
			bool doBorders = false)
		{
			var deviceSettings = new TargetDevice();
			return new GraphicsRenderContext(deviceSettings, canvas, metricsProvider, renderersFactory, null, null, doContent, doBackground, doBorders);
		}

		/// <summary>
		/// Reports FormFieldInput as supported, with kind WPF. Every other feature is reported
		/// unsupported.
		/// </summary>
		private class TargetDevice : ITargetDevice
		{
			public DeviceCapabilities this[Features feature]
			{
				get
				{
					if (feature == Features.FormFieldInput)
						return new DeviceCapabilities(true, TargetDeviceKind.WPF);
					return new DeviceCapabilities(false, null);
				}
			}
		}
	}
}
