using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section;
using GrapeCity.Documents.Imaging;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.ActiveReports.Core.Export.Tiff.Section
{
	/// <summary>
	/// The cross-platform TIFF export of section document pages: each page is drawn by the document's canvas item
	/// renderer on a white bitmap at the settings' resolution and written as one frame of the TIFF.
	/// </summary>
	public class TiffExport
	{
		public struct ExportSettings
		{
			public LineBreakingAlgorithm LineBreaking;
		}

		private readonly IDocumentFontsFactory _fonts;
		private readonly LineBreakingAlgorithm _lineBreaking;

		public TiffExport(IDocumentFontsFactory fonts, ExportSettings settings)
		{
			_fonts = fonts;
			_lineBreaking = settings.LineBreaking;
		}

		public void Export(IEnumerable<Page> pages, Stream stream, TiffSettings settings)
		{
			using (var writer = new GcTiffWriter(stream, true, false) { DefaultFrameSettings = new TiffFrameSettings { Compression = ToCompression(settings.CompressionScheme) } })
			{
				foreach (var page in pages)
				{
					GcBitmap bitmap;
					try
					{
						bitmap = new GcBitmap((int)Math.Ceiling(page.Size.Width * settings.DpiX), (int)Math.Ceiling(page.Size.Height * settings.DpiY), true, settings.DpiX, settings.DpiY);
					}
					catch (Exception exception)
					{
						throw new TiffExportException(TiffExportException.ErrorCodes.BitmapNotCreated, exception);
					}
					using (bitmap)
					{
						var resources = new Dictionary<int, IDisposable>();
						using (var graphics = bitmap.CreateGraphics(Color.White))
							page.Render(new GcCanvasItemRenderer(graphics, _fonts, new GcCanvasItemRenderer.RendererSettings { Resources = resources, LineBreaking = _lineBreaking }));
						foreach (var resource in resources.Values)
							resource.Dispose();
						writer.AppendFrame(bitmap);
					}
				}
			}
		}

		private static TiffCompression ToCompression(CompressionScheme scheme)
		{
			switch (scheme)
			{
				case CompressionScheme.Ccitt3:
					return TiffCompression.CcittGroup3;
				case CompressionScheme.Ccitt4:
					return TiffCompression.CcittGroup4;
				case CompressionScheme.Lzw:
					return TiffCompression.Lzw;
				case CompressionScheme.Rle:
					return TiffCompression.PackBits;
				default:
					return TiffCompression.None;
			}
		}
	}
}
