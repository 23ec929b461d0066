using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class LineRenderer2 : LineRendererBase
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
		protected override void DrawSegment(Viewport3D graphics, List<PointF> points, SeriesView view)
		{
			BorderedSeriesStyle seriesStyle = view.Style as BorderedSeriesStyle;
			// Also requires a border line with non-zero weight, although the line drawn is Line.
			if (seriesStyle == null || seriesStyle.Line == null || points.Count < 2 || seriesStyle.BorderLine.Weight == 0.0F)
			{
				return;
			}

			graphics.Draw(new Polygon3D(seriesStyle.Line, points.ToArray()));
		}
	}
}
