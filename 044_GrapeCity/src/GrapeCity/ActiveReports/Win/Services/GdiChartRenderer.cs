using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using Image = System.Drawing.Image;
using IImage = GrapeCity.ActiveReports.Document.Drawing.Image;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;
using GrapeCity.ActiveReports.Document.Rendering;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// SharpGraphLib Renderer Tool
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[System.CLSCompliant(false)]
	public sealed class GdiChartRenderer : IGdiChartRenderer
	{
		/// <summary>
		/// Static instance of GdiChartRenderer using default input parameters.
		/// </summary>
		public static readonly GdiChartRenderer Instance = new GdiChartRenderer();
		/// <summary>
		/// Renders the specified chart core as EMF (metafile).
		/// </summary>
		/// <param name="chart">The chart core.</param>
		/// <param name="boundsRect">The bounds rectangle.</param>
		/// <returns></returns>
		public IImage RenderToMetafile(SharpGraphCore chart, System.Drawing.Rectangle boundsRect, IFontResolver fonts)
		{
			var mstream = new MemoryStream();
			float dpiX, dpiY;
			// The region of metafile's non-transparent pixels does not cover the whole area of metafile,
			// so specified bounds is incorrect after loading from stream.
			// Do not use using here because loading metafile from non-static stream binds it,
			// so we need to hold it till the end of the report
			lock (DocumentBase<Document.Section.Page>.MetafileLockObject)
			{
				// The bitmap only provides a reference HDC for the metafile.
				using (var image = new Bitmap(1, 1))
				using (var g = System.Drawing.Graphics.FromImage(image))
				{
					var hdc = g.GetHdc();
					using (var metafile = new Metafile(mstream, hdc, EmfType.EmfPlusDual))
					{
						g.ReleaseHdc(hdc);
						// Bounds double as the clip, so the whole chart is drawn. The DPI comes
						// from the metafile's Graphics.
						DrawContentOnImage(chart, false, metafile, boundsRect, boundsRect, fonts, out dpiX, out dpiY);
					}
				}
			}
			mstream.Position = 0;
			return IImage.FromStream(mstream, ImageFormat.Emf, boundsRect.Width, boundsRect.Height, dpiX, dpiY);
		}

		/// <summary>
		/// Renders the specified chart core as PNG (raster).
		/// </summary>
		/// <param name="chart">The chart core.</param>
		/// <param name="w">The width in pixels</param>
		/// <param name="h">The height in pixels</param>
		/// <param name="boundsRect">The bounds rectangle.</param>
		/// <param name="clipRect">The clipping rectangle</param>
		/// <returns></returns>
		public IImage RenderToPng(SharpGraphCore chart, float w, float h, System.Drawing.Rectangle boundsRect, System.Drawing.Rectangle clipRect, IFontResolver fonts)
		{
			// The bitmap size is truncated from w and h; chart content outside it is lost.
			using (var image = new Bitmap((int)w, (int)h))
			{
				float dpiX, dpiY;
				DrawContentOnImage(chart, false, image, boundsRect, clipRect, fonts, out dpiX, out dpiY);
				var stream = new MemoryStream();
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				// The reported size is boundsRect, which can differ from the bitmap's pixel size.
				return IImage.FromStream(stream, ImageFormat.Png, boundsRect.Width, boundsRect.Height, dpiX, dpiY);
			}
		}

		private void DrawContentOnImage(SharpGraphCore chart, bool designTime, Image image, System.Drawing.Rectangle rectangle, System.Drawing.Rectangle clipRect, IFontResolver fonts, out float dpiX, out float dpiY)
		{
			using (var g = System.Drawing.Graphics.FromImage(image))
			{
				dpiX = g.DpiX;
				dpiY = g.DpiY;
				// Draws nothing visible but spans the rectangle in a metafile (see the note in
				// RenderToMetafile).
				g.DrawRectangle(Pens.Transparent, rectangle);
				DrawContent(chart, designTime, g, rectangle, clipRect, fonts);
			}
		}

		/// <summary>
		/// SharpGraphCore.DrawContent wrapper
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawContent(SharpGraphCore chart, bool designTime, System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Rectangle clipRect, IFontResolver fonts, bool crossplat = false)
		{
			System.Drawing.Drawing2D.GraphicsState state = null;
			try
			{
				// The clip and state changes made here are undone in finally, even if drawing
				// throws. state stays null if Save fails.
				state = graphics.Save();
				graphics.IntersectClip(clipRect);
				// The chart keeps this mode after the call.
				chart.IsDesignMode = designTime;
				var canvas = ChartCanvasFactory.Instance.CreateCanvas(graphics, crossplat, fonts);
				// Only disposable canvases are disposed; using with null does nothing.
				using (canvas as System.IDisposable)
				{
					chart.DrawContent(canvas, rectangle);
				}
			}
			finally
			{
				if (state != null)
					graphics.Restore(state);
			}
		}
	}
}
