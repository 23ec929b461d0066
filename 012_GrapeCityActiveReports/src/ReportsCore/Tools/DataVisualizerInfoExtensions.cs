/*
 * Renders a data visualizer into a PNG image of a given pixel size. GetImage returns an empty
 * ImageInfo for a size that is not positive, and replaces any DPI that is not positive with 96.
 * GetImageWithGcDoc then draws the visualizer on a transparent GcBitmap through a GraphicsCanvas
 * and returns the encoded stream.
 */
using System;
using System.IO;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.Documents.Imaging;


namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	/// <summary>
	/// Extension methods for <see cref="DataVisualizerInfo"/>.
	/// </summary>
	public static class DataVisualizerInfoExtensions
	{
		/// <summary>
		/// Gets the <see cref="ImageInfo"/> for the visualizer with specified size.
		/// </summary>
		[CLSCompliant(false)]
		public static Extensibility.Rendering.ImageInfo GetImage(this ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo buffer,
			int width, int height, float dpiX, float dpiY, ActiveReports.Rendering.GraphicalRenderers.BackgroundRepeatOption? repeatOption = null, Drawing.Core.IFontsFactory fonts = null)
		{
			if (width <= 0 || height <= 0)
			{
				return new Extensibility.Rendering.ImageInfo();
			}

			if (dpiX <= 0)
			{
				dpiX = 96;
			}

			if (dpiY <= 0)
			{
				dpiY = 96;
			}

			return GetImageWithGcDoc(buffer, width, height, dpiX, dpiY, repeatOption, fonts);

		}

		private static Extensibility.Rendering.ImageInfo GetImageWithGcDoc(ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo buffer,
			int width, int height, float dpiX, float dpiY, ActiveReports.Rendering.GraphicalRenderers.BackgroundRepeatOption? repeatOption = null, Drawing.Core.IFontsFactory fonts = null)
		{
			// The bitmap is disposed on exit, but the PNG MemoryStream handed to the returned
			// ImageInfo is not, so the caller owns that stream.
			using (var gcBitmap = new GcBitmap(width, height, false, dpiX, dpiY, false))
			{
				gcBitmap.ApplyLicenseKey(GcBitmapHelper.LicenseKey);
				using (var graphics = gcBitmap.CreateGraphics(Color.Transparent))
				using (var imageManager = new ImageManager(ImageConverterService.InstanceExport))
				using (var canvas = new GraphicsCanvas(graphics, fonts ?? GlobalFonts.Fonts, new GraphicsCanvas.CanvasSettings { ImageManager = imageManager }))
				{
					// The target rectangle is in twips, computed as pixels * 1440 / DPI; for
					// example, 96 px at 96 DPI gives 1440 twips. The canvas, graphics and image
					// manager are released when this block ends, before the PNG is saved.
					ActiveReports.Rendering.GraphicalRenderers.DataVisualizerRenderer.Render(buffer, canvas,
						new RectangleF(0, 0, width * 1440 / dpiX, height * 1440 / dpiY), null, repeatOption);
				}

				var memStream = new MemoryStream();
				gcBitmap.SaveAsPng(memStream);
				memStream.Position = 0;
				return new Extensibility.Rendering.ImageInfo(memStream, "image/png");
			}
		}
	}
}
