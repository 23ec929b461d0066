using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ScatterAreaRenderer : ScatterRenderer
	{
		/// <summary>
		/// Creates graphics element for the given line style.
		/// </summary>
		/// <param name="aStyle">Series style.</param>
		/// <returns></returns>
		protected override Drawable CreateLineShape(SeriesStyle2 aStyle)
		{
			// A style other than LineBackdropStyle gives no shape.
			LineBackdropStyle style = aStyle as LineBackdropStyle;
			float thickness = style != null ? Math.Min(style.Width, (Layer.drawWidth * Layer.drawHeight)) : 0f;
			Ribbon3D draw3D = null;
			if (style != null)
			{
				draw3D = new Ribbon3D(style.Line, style.Backdrop.GraphicsBackdrop, thickness, style.Thickness, null);
			}
			
			return draw3D;
		}

		/// <summary>
		/// Draws the specified element with the specified points,
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="element">The element to draw.</param>
		/// <param name="points">Points to use.</param>
		protected override void AddSeriesViewGraphics(Viewport3D graphics, Drawable element, PointF[] points)
		{
			Ribbon3D draw3D = element as Ribbon3D;
			if (draw3D != null && points.Length > 1)
			{
				// One ribbon object is reused for every run of the view, with its points replaced
				// each time.
				draw3D.PointData = points;
				graphics.Draw(draw3D);
			}
		}
	}
}
