/*
 * Renders a layout area to an EMF or PNG stream. RenderInternal converts the area's size to pixels
 * at the requested DPI. It records into a metafile for either EMF MIME type and into a bitmap
 * otherwise. GraphicalRenderer draws onto a canvas shifted so the area's top-left is the origin,
 * and the image is then serialized. Render draws content and background, RenderBackground only the
 * background, and neither requests borders. An exception while creating or saving the metafile is
 * written to the console and the output becomes PNG.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiImageRenderer : IImageRenderer
	{
		/// <summary>
		/// Fallback DPI for any requested axis that is zero or negative.
		/// </summary>
		private const int PixelsPerInch = 96;
		private readonly IRenderersFactory _renderersFactory;
		private readonly IFontsFactory _fonts;

		public GdiImageRenderer(IRenderersFactory renderersFactory, IFontsFactory fonts)
		{
			var doNotRemove = typeof(Metafile).AssemblyQualifiedName;
			doNotRemove = typeof(GraphicsCanvasFactory).AssemblyQualifiedName;
			_renderersFactory = renderersFactory;
			_fonts = fonts;
		}

		public ImageInfo Render(ILayoutArea layoutArea, string mimeType, SizeF dpi)
			=> RenderInternal(layoutArea, mimeType, dpi);

		/// <summary>
		/// doContent is false, so only the background is painted.
		/// </summary>
		public ImageInfo RenderBackground(ILayoutArea layoutArea, string mimeType, SizeF dpi)
			=> RenderInternal(layoutArea, mimeType, dpi, false, true);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImageInfo RenderInternal(ILayoutArea layoutArea, string mimeType, SizeF dpi, bool doContent = true,
			bool doBackground = true, bool doBorders = false)
		{
			var dpix = dpi.Width;
			var dpiy = dpi.Height;
			if (dpix <= 0) dpix = PixelsPerInch;
			if (dpiy <= 0) dpiy = PixelsPerInch;
			dpi = new SizeF(dpix, dpiy);
			// Each DPI axis falls back on its own, and layout lengths are scaled at 1440 per inch;
			// e.g. 2880 x 1440 at 96 DPI gives 192 x 96 pixels.
			var imageSize = new Size((int)(layoutArea.Width * dpi.Width / 1440), 
				(int)(layoutArea.Height * dpi.Height / 1440));
			// Areas under one pixel on either axis return an empty ImageInfo without drawing.
			if (imageSize.Width < 1 || imageSize.Height < 1)
				return new ImageInfo();

			Image image = null;
			// If metafile creation throws, the error is logged and image stays null, so a bitmap
			// is used instead.
			if (mimeType == "image/emf" || mimeType == "image/x-emf")
			{
				try
				{
					image = CreateMetafile(imageSize);
				}
				catch (Exception ex1)
				{
					Console.WriteLine(ex1);
				}
			}

			if (image == null)
			{
				// The bitmap is given the requested DPI as its resolution.
				image = new Bitmap(imageSize.Width, imageSize.Height);
				((Bitmap)image).SetResolution(dpi.Width, dpi.Height);
			}
			var output = new MemoryStream();
			// The using disposes the image on every return, including the return from SaveMetafile
			// after output has been filled.
			using (image)
			{
				using (var gfx = Graphics.FromImage(image))
				{
					gfx.CompositingQuality = CompositingQuality.HighQuality;
					gfx.InterpolationMode = InterpolationMode.Bicubic;
					gfx.SmoothingMode = SmoothingMode.HighQuality;
					gfx.PixelOffsetMode = PixelOffsetMode.Half;
					gfx.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
					// Clearing to transparent leaves uncovered pixels transparent in the PNG.
					gfx.Clear(Color.Transparent);

					LineBreakingAlgorithm lineBreaking = layoutArea.GetLineBreaking();
					// Canvas and text metrics share the area's line-breaking setting, and both use
					// the global fonts when no font factory was given.
					var canvas = GraphicsCanvasFactory
						.Create(gfx, _fonts ?? GlobalFonts.Fonts,
							new GraphicsCanvasFactory.CanvasSettings() {GraphicsUnit = GraphicsUnit.Point,
																		LineBreaking = lineBreaking});
					var metricsProvider = new TextMetricsProvider(_fonts ?? GlobalFonts.Fonts, 
						new TextMetricsProvider.TextSettings(){LineBreaking = lineBreaking});

					// Prepending the translation maps the area's top-left to the image origin;
					// e.g. an area at 720, 1440 is drawn starting at 0,0.
					canvas.Transform = MatrixEx.Translate(canvas.Transform, -layoutArea.Left, -layoutArea.Top,
						MatrixOrderEx.Prepend);
					GraphicalRenderer.Instance.Render(CreateRenderContext(canvas, metricsProvider, _renderersFactory,
						doContent, doBackground, doBorders), layoutArea);
					(canvas as IDisposable)?.Dispose();
				}

				// The Graphics is disposed before this point, so metafile recording has ended; a
				// failed save is logged and the same image is encoded as PNG.
				if (mimeType == "image/emf" || mimeType == "image/x-emf")
				{
					try
					{
						return SaveMetafile(mimeType, image, output);
					}
					catch (Exception ex2)
					{
						Console.WriteLine(ex2);
					}
				}

				image.Save(output, System.Drawing.Imaging.ImageFormat.Png);
				output.Position = 0;
				return new ImageInfo(output, "image/png");
			}
		}

		/// <summary>
		/// Records against the reference DC of a 1x1 bitmap, with the frame rectangle in pixels of
		/// imageSize; the HDC is released before the Graphics and bitmap are disposed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Image CreateMetafile(Size imageSize)
		{
			Image image1;
			using (var image = new Bitmap(1, 1))
			{
				using (var gfx1 = Graphics.FromImage(image))
				{
					var hDC = gfx1.GetHdc();
					var rect = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
					image1 = new Metafile(hDC, rect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
					gfx1.ReleaseHdc(hDC);
				}
			}

			return image1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static ImageInfo SaveMetafile(string mimeType, Image nonScaledImage, MemoryStream output)
		{
			// The handle is sized with a null-buffer call, then filled by a second call; bytes go
			// to output only when that call returns a positive count, and the handle is deleted in
			// finally.
			var henhmetafile = ((Metafile)nonScaledImage).GetHenhmetafile();
			var handle = henhmetafile.ToInt32();
			try
			{
			var size = GetEnhMetaFileBits(handle, 0, null);
			var buffer = new byte[size];
			var size1 = GetEnhMetaFileBits(handle, size, buffer);
			if (size1 > 0)
			{
				output.Write(buffer, 0, size);
				output.Flush();
			}
			}
			finally
			{
				DeleteEnhMetaFile(henhmetafile);
			}

			// Rewound so the caller reads from the start.
			output.Position = 0;
			return new ImageInfo(output, mimeType);
		}

		[DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits")]
		private static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

		[DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
		private static extern bool DeleteEnhMetaFile(IntPtr hemf);

		private static GraphicsRenderContext CreateRenderContext(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, 
			IRenderersFactory renderersFactory, bool doContent = true, bool doBackground = true, bool doBorders = false)
		{
			// No bookmark service is passed, and the draw flags pass straight through.
			return new GraphicsRenderContext(new DefaultTargetDevice(),
				canvas,
				metricsProvider,
				renderersFactory,
				bookmarkService: null,
				doContent: doContent,
				doBackground: doBackground,
				doBorders: doBorders);
		}

		private class DefaultTargetDevice : ITargetDevice
		{
			/// <summary>
			/// Only Features.TargetDevice is supported, with kind All; every other feature is
			/// unsupported with no kind.
			/// </summary>
			public DeviceCapabilities this[Features feature]
				=> feature == Features.TargetDevice
					? new DeviceCapabilities(true, PageReportModel.TargetDeviceKind.All)
					: new DeviceCapabilities(false, null);
		}
	}
}
