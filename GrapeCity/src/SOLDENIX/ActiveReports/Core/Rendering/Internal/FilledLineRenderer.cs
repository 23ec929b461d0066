using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.GeometryHelper;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class FilledLineRenderer : LineRendererBase
	{
		/// <summary>
		/// Creates the legend items to be displayed in the legend for the specified series view. 
		/// </summary>
		/// <param name="view">Series view.</param>
		/// <returns>An array of legend items.</returns>
		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			return CreateLegendMarkers(view, StdLegendMarkers.Line);
		}

		/// <summary>
		/// Creates a graphical representation of the line and sends it to Output.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="points">Points to connect with lines.</param>
		/// <param name="view">The series view.</param>
		protected override void DrawSegment(Viewport3D graphics,
			List<PointF> points, SeriesView view)
		{
			LineBackdropStyle style = view.Style as LineBackdropStyle;
			if (style == null)
			{
				return;
			}
			if (points.Count < 2)
			{
				return;
			}

			int len = points.Count;
			int offset = 0;

			// A closing or opening vertical drop, where two end points share X, is cut off the
			// ribbon.
			if (points[len - 1].X == points[len - 2].X)
			{
				len--;
			}

			if (points[0].X == points[1].X)
			{
				len--;
				offset = 1;
			}

			// Both ends may have been trimmed, so the remaining length is checked again.
			if (len < 2)
			{
				return;
			}

			PointF[] p = new PointF[len];
			for (int i = 0; i < len; ++i)
			{
				p[i] = points[i + offset];
			}

			BackdropFill backdrop = null;

			// The line backdrop takes precedence over the general backdrop.
			if (style.LineBackdrop != null)
			{
				backdrop = style.LineBackdrop.GraphicsBackdrop;
			}
			else if (style.Backdrop != null)
			{
				backdrop = style.Backdrop.GraphicsBackdrop;
			}

			Ribbon3D draw3D = new Ribbon3D(style.Line, backdrop, WidthFactor * style.Width, style.Thickness, p);
			// An invisible pen is cleared so the ribbon paints only its fill; if the fill is null
			// too, nothing is drawn.
			if (LineIsNullOrInvisible(draw3D.LineStyle))
			{
				draw3D.LineStyle = null;
			}
			
			if (draw3D.LineStyle != null || draw3D.FillStyle != null)
			{
				graphics.Draw(draw3D);
			}
		}

		/// <summary>
		/// Gets the pseudo 3D thickness for the series view.
		/// </summary>
		/// <param name="view">The series view to measure.</param>
		/// <returns></returns>
		protected override float GetSeriesWidth(SeriesView view)
		{
			LineBackdropStyle style = view.Style as LineBackdropStyle;
			if (style != null)
			{
				return style.Width;
			}

			return base.GetSeriesWidth(view);
		}
	}
}
