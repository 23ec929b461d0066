/*
 * Adapts the shared canvas item renderer to GDI+ by wrapping the supplied System.Drawing Graphics
 * in a GcGdiGraphics and passing it to the base class. Image resources come from the canvas item's
 * own stream and are wrapped as GcGdiImage. Visibility tests go to the wrapper, and SVGs are drawn
 * with antialiasing switched on only for their duration.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Drawing;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GdiSize = System.Drawing.Size;
using GdiPointF = System.Drawing.PointF;
using GdiRectangleF = System.Drawing.RectangleF;
using static GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.GcGdiGraphics;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi
{
	public sealed class GcGdiCanvasItemRenderer : GcCanvasItemRenderer
	{
		/// <summary>
		/// Casts the base Graphics back to the wrapper built in the constructor.
		/// </summary>
		private GcGdiGraphics GcGdiGraphics => (GcGdiGraphics)Graphics;

		public GcGdiCanvasItemRenderer(
			Graphics graphics,
			FontHinting fontHinting,
			IDocumentFontsFactory fontCache,
			RendererSettings settings)
			: base(new GcGdiGraphics(
					   graphics,
					   fontHinting
				   ), fontCache, settings)
		{
		}

		protected override MemoryStream GetImageStream(ResourcedCanvasItem rci)
		{
			return rci.GetImageStream();
		}

		protected override IImage ToGcImage(MemoryStream ms)
		{
			return new GcGdiImage(ms);
		}

		protected override void RenderSvg(SVG svg)
		{
			var graphics = GcGdiGraphics;
			var smoothingMode = graphics.SmoothingMode;
			// Saves the current mode first so that only the SVG is drawn antialiased.
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			base.RenderSvg(svg);

			// Restores the saved mode so items drawn after the SVG keep their previous smoothing.
			graphics.SmoothingMode = smoothingMode;
		}

		protected override bool IsVisible(GdiRectangleF bounds)
		{
			return GcGdiGraphics.IsVisible(bounds);
		}
	}
}
