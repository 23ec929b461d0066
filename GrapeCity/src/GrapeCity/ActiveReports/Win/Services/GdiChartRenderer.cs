/*
 * Renders a chart model to an EMF+ metafile or a PNG bitmap, and lets callers that already hold a
 * Graphics draw into it directly. Both image paths open a Graphics on a fresh image through
 * DrawContentOnImage, which calls DrawContent. DrawContent clips, sets the chart's design mode,
 * wraps the Graphics in a chart canvas and restores the Graphics state afterwards. Metafile
 * recording is serialized on the shared document lock.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Document.Drawing;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiChartRenderer : IGdiChartRenderer
	{
		public static readonly GdiChartRenderer Instance = new GdiChartRenderer();

		/// <summary>
		/// The metafile records into mem against the device context of a throwaway 1x1 bitmap.
		/// boundsRect is both the draw and the clip rectangle, and the result is tagged with its
		/// size at 96 DPI.
		/// </summary>
		public Image RenderToMetafile(SharpGraphCore chart, Rectangle boundsRect, IFontResolver fonts)
		{
			var mem = new MemoryStream();
			lock (Core.Document.DocumentBase<Document.Section.Page>.MetafileLockObject)
			{
				using (var sampleBitmap = new Bitmap(1, 1))
				{
					using (var graphics = Graphics.FromImage(sampleBitmap))
					{
						var hdc = graphics.GetHdc();
						using (var mfImage = new Metafile(mem, hdc, EmfType.EmfPlusDual))
						{
							graphics.ReleaseHdc(hdc);
							DrawContentOnImage(chart, false, mfImage, boundsRect, boundsRect, fonts);
						}
					}
				}
			}
			mem.Position = 0;
			return Image.FromStream(mem, GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf, boundsRect.Width, boundsRect.Height, 96f, 96f);
		}

		/// <summary>
		/// The bitmap is w x h pixels, truncated to whole numbers. The chart is drawn into
		/// boundsRect, clipped to clipRect.
		/// </summary>
		public Image RenderToPng(SharpGraphCore chart, float w, float h, Rectangle boundsRect, Rectangle clipRect, IFontResolver fonts)
		{
			using (var nonScaledImage = new Bitmap((int)w, (int)h))
			{
				DrawContentOnImage(chart, false, nonScaledImage, boundsRect, clipRect, fonts);
				var stream = new MemoryStream();
				nonScaledImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				return Image.FromStream(stream);
			}
		}

		private void DrawContentOnImage(SharpGraphCore chart, bool designTime, System.Drawing.Image image, Rectangle rectangle, Rectangle clipRect, IFontResolver fonts)
		{
			using (var g = Graphics.FromImage(image))
			{
				g.DrawRectangle(Pens.Transparent, rectangle);
				DrawContent(chart, designTime, g, rectangle, clipRect, fonts);
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawContent(SharpGraphCore chart, bool designTime, Graphics graphics, Rectangle rectangle, Rectangle clipRect, IFontResolver fonts, bool crossplat = false)
		{
			// Saving before IntersectClip and restoring in finally keeps the clip and any state
			// changed while drawing off the caller's Graphics, even when drawing throws.
			GraphicsState state = null;
			try
			{
				state = graphics.Save();
				graphics.IntersectClip(clipRect);
				// IsDesignMode is set on the chart itself and stays set after this call.
				chart.IsDesignMode = designTime;
				var svc = new ChartCanvasFactory();
				Canvas canvas = svc.CreateCanvas(graphics, crossplat, fonts);
				// The canvas is disposed only if it implements IDisposable; a using over a null
				// reference does nothing.
				using (canvas as IDisposable)
				{
					chart.DrawContent(canvas, rectangle);
				}
			}
			finally
			{
				if (state != null)
				{
					graphics.Restore(state);
				}
			}
		}
	}
}
