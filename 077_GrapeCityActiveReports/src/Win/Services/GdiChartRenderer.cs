using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;

namespace GrapeCity.ActiveReports.Win.Services
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiChartRenderer : IGdiChartRenderer
	{
		/// <summary>
		/// Renders chart content to a metafile Image object.
		/// </summary>
		/// <param name="chart">The <see cref="SharpGraphCore"/> object.</param>
		/// <param name="boundsRect">The report chart bound rectangle.</param>
		/// <param name="fonts"><see cref="IFontResolver"/> used to resolve fonts for rendering.</param>
		public Image RenderToMetafile(SharpGraphCore chart, Rectangle boundsRect, IFontResolver fonts)
		{
			// The metafile is recorded into this stream, which is then handed to the returned
			// image.
			var ms = new MemoryStream();
			// need lock to prevent distortion in the control image
			float dpiX, dpiY;
			// Metafile creation and drawing happen while holding the shared metafile lock.
			lock (DocumentBase<Page>.MetafileLockObject)
			{
				// The bitmap only supplies a reference device context for the metafile.
				using (var image = new Bitmap(1, 1))
				{
					using (var graphics = Graphics.FromImage(image))
					{
						var hdc = graphics.GetHdc();
						using (var metaFile = new System.Drawing.Imaging.Metafile(ms, hdc, EmfType.EmfPlusDual))
						{
							graphics.ReleaseHdc(hdc);
							// The DPI read from the metafile's Graphics is passed on so the image
							// keeps its physical size.
							DrawContentOnImage(chart, false, metaFile, boundsRect, boundsRect, fonts, out dpiX, out dpiY);
						}
					}
				}
			}

			ms.Position = 0;
			return Image.FromStream(ms, ImageFormat.Emf, boundsRect.Width, boundsRect.Height, dpiX, dpiY);
		}

		/// <summary>
		/// Renders chart content to a PNG Image object.
		/// </summary>
		/// <param name="chart">The <see cref="SharpGraphCore"/> object.</param>
		/// <param name="w">The width of chart to draw.</param>
		/// <param name="h">The height of chart to draw.</param>
		/// <param name="boundsRect">The report chart bound rectangle.</param>
		/// <param name="clipRect">The rectangle to define region that drawn content is clipped into.</param>
		/// <param name="fonts"><see cref="IFontResolver"/> used to resolve fonts for rendering.</param>
		public Image RenderToPng(SharpGraphCore chart, float w, float h, Rectangle boundsRect, Rectangle clipRect, IFontResolver fonts)
		{
			// The bitmap size comes from w and h, truncated, but the returned image is sized from
			// boundsRect; the content is clipped to clipRect.
			using (var image = new Bitmap((int) w, (int) h))
			{
				// Canvases here are always non-cross-platform, because crossplat is left at its
				// default of false.
				DrawContentOnImage(chart, false, image, boundsRect, clipRect, fonts, out var dpiX, out var dpiY);
				var ms = new MemoryStream();
				image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				ms.Position = 0;
				return Image.FromStream(ms, ImageFormat.Png, boundsRect.Width, boundsRect.Height, dpiX, dpiY);
			}
		}

		private void DrawContentOnImage(SharpGraphCore chart, bool designTime, System.Drawing.Image image, Rectangle rectangle, Rectangle clipRect, IFontResolver fonts,
			out float dpiX, out float dpiY)
		{
			using (var graphics = Graphics.FromImage(image))
			{
				// The DPI is read from the target graphics so the caller can size the image.
				dpiX = graphics.DpiX;
				dpiY = graphics.DpiY;
				//need to ensure alpha channel is populated
				graphics.DrawRectangle(Pens.Transparent, rectangle);
				DrawContent(chart, designTime, graphics, rectangle, clipRect, fonts);
			}
		}

		/// <summary>
		/// Renders chart content to GDI+ <see cref="Graphics"/> object.
		/// </summary>
		/// <param name="chart">The <see cref="SharpGraphCore"/> object.</param>
		/// <param name="designTime">True if the chart is instantiated on a designer; otherwise false.</param>
		/// <param name="graphics">The <see cref="Graphics"/> object.</param>
		/// <param name="rectangle">The report chart bound rectangle.</param>
		/// <param name="clipRect">The rectangle to define region that drawn content is clipped into.</param>
		/// <param name="fonts"><see cref="IFontResolver"/> used to resolve fonts for rendering.</param>
		/// <param name="crossplat">Render in crossplatform mode.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawContent(SharpGraphCore chart, bool designTime, Graphics graphics, Rectangle rectangle, Rectangle clipRect,
			IFontResolver fonts, bool crossplat = false)
		{
			GraphicsState gs = null;
			try
			{
				// Saving graphics state before clipping lets the finally block undo the clip even
				// if drawing throws.
				gs = graphics.Save();
				graphics.IntersectClip(clipRect);
				chart.IsDesignMode = designTime;
				// A new factory is created for each draw instead of using Instance; the factory
				// holds no state.
				var factory = new ChartCanvasFactory();
				var canvas = factory.CreateCanvas(graphics, crossplat, fonts);
				// Only the region-tracking canvas implements IDisposable; for the GDI canvas this
				// using disposes nothing.
				using (canvas as IDisposable)
				{
					chart.DrawContent(canvas, rectangle);
				}
			}
			finally
			{
				// gs is null only if Save itself threw, and then there is nothing to restore.
				if (gs != null)
					graphics.Restore(gs);
			}
		}

		/// <summary>The singleton instance of the <see cref="GdiChartRenderer"/>.</summary>
		public static readonly GdiChartRenderer Instance = new GdiChartRenderer();
	}
}
