/*
 * Picks the page generator for bitmap and TIFF output. When WIC is supported and the process is
 * not on Azure, it first tries a WIC-backed generator. If building that throws, the exception is
 * swallowed and a GcBitmap-backed generator is returned instead. Both paths receive the same
 * settings, stream provider and services.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
	internal static class GeneratorFactory
	{
		public static IGenerator CreateBitmapGenerator(ImageSettings info, Func<int, Stream> pageStream,
			IRenderersFactory renderersFactory, IFontsFactory fonts, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
		{
			if (WicSupport.IsSupported
				&& !AzureEnvironment.IsAzure)
			{
				// Any exception, including a failure to load WIC types, lands in the empty catch
				// and falls through to the fallback below.
				try
				{
					return CreateBitmapWic(info, pageStream, renderersFactory, fonts, converterService, lineBreaking);
				}
				catch (Exception)
				{
				}
			}

			// The fallback is the same PageGenerator, but with GcBitmapSurface creating and
			// loading images.
			return new PageGenerator(info, pageStream, renderersFactory, GcBitmapSurface.Create, GcBitmapSurface.Load, fonts, converterService, lineBreaking);
		}

		/// <summary>
		/// NoInlining keeps the WIC references in their own method, so they are resolved when this
		/// method is JIT-compiled at its call inside the caller's try, not when the caller itself
		/// is compiled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static IGenerator CreateBitmapWic(ImageSettings info, Func<int, Stream> pageStream,
			IRenderersFactory renderersFactory, IFontsFactory fonts, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
		{
			return new PageGenerator(info, pageStream, renderersFactory, WicImage.Create,
				WicImage.Load, fonts, converterService, lineBreaking);
		}


		public static IGenerator CreateTiffGenerator(PageExportOptions info, Func<int, Stream> pageStream,
			IRenderersFactory renderersFactory, IFontsFactory fonts, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
		{
			if (WicSupport.IsSupported
				&& !AzureEnvironment.IsAzure)
			{
				try
				{
					return CreateTiffWic(info, pageStream, renderersFactory, fonts, converterService, lineBreaking);
				}
				catch (Exception)
				{
				}
			}

			// This is the TIFF fallback when WIC is unavailable or failed.
			return new BitmapTiffGenerator(info, pageStream, renderersFactory, fonts, converterService, lineBreaking);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static IGenerator CreateTiffWic(PageExportOptions info, Func<int, Stream> pageStream,
			IRenderersFactory renderersFactory, IFontsFactory fonts, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
		{
			return new WicTiffGenerator(info, pageStream, renderersFactory, fonts, converterService, lineBreaking);
		}
	}
}
