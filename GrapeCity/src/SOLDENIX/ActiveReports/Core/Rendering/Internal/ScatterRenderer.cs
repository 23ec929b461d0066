using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// XY line renderer: series 0 gives X and series 1 gives Y, and nulls split the line.
	/// </summary>
	internal class ScatterRenderer : SeriesRenderer2
	{
		protected Axis2 axisX;
		protected Axis2 axisY;

		/// <summary>
		/// Gets a value indicating whether the positions of the axes are really calculated, or only stubs are assigned. Internal use only.
		/// </summary>
		public override bool IsAxisRanged
		{
			get { return false; /* XY series do not affect axis scale calculation */ }
		}

		/// <summary>
		/// Draws chart data.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		public override void Draw(Viewport3D graphics)
		{
			axisX = Layer.AxisX;
			axisY = Layer.AxisY;

			int count = 0;
			int maxPointCount = 0;

			// Markers are reserved for the visible views only, sized by the longest series.
			foreach (SeriesView view in Layer.SeriesViews)
			{
				if (view.Visible)
				{
					maxPointCount = Math.Max(maxPointCount, view.Series.Count);
					count++;
				}
			}

			ReserveMarkers(count, maxPointCount);
			int index = 0;
			foreach (SeriesView view in Layer.SeriesViews)
			{
				if (view.Visible)
				{
					DrawSeriesView(graphics, view, index++);
				}
			}

			DrawMarkers(graphics, Layer);

			// The axes are only held during Draw.
			axisX = null;
			axisY = null;
		}

		/// <summary>
		/// Draws series view.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="view">The series view to draw.</param>
		/// <param name="index">The index of the series view.</param>
		protected void DrawSeriesView(Viewport3D graphics, SeriesView view, int index)
		{
			int ptCount = view.Series.Count;
			if (ptCount <= 0)
			{
				return;
			}
			// Empty series return before this check, so an empty view with one series does not
			// throw.
			if (view.SeriesSet.Count < 2)
			{
				throw new InvalidOperationException("You should specify at least two series in the series view for this chart type");
			}
			WrappedSeries xseries = view.SeriesSet[0];
			WrappedSeries yseries = view.SeriesSet[1];
			List<PointF> points = new List<PointF>();

			Drawable element = CreateLineShape(view.Style);

			for (int i = 0; i < ptCount; ++i)
			{
				// A null in X or Y closes the current run; each run is drawn separately and nulls
				// get no marker.
				if (xseries.IsNull(i) || yseries.IsNull(i)) //draw all previously defined points
				{
					if (points.Count > 0)
					{
						using (new ControlMouseScope(view.ControlMouseHandler, graphics))
						{
							AddSeriesViewGraphics(graphics, element, points.ToArray());
						}
					}

					points.Clear();
				}
				else
				{
					PointF p = new PointF(axisX.ToWorldFromValue(xseries[i]), axisY.ToWorldFromValue(yseries[i]));
					// The marker uses the raw point index i, so gaps keep their slots.
					SetMarkerPosition(index, i, p);
					points.Add(p);
				}
			}

			if (points.Count > 0)
			{
				using (new ControlMouseScope(view.ControlMouseHandler, graphics))
				{
					AddSeriesViewGraphics(graphics, element, points.ToArray());
				}
			}
		}

		/// <summary>
		/// Creates graphics element for the given line style.
		/// </summary>
		/// <param name="aStyle">Series style.</param>
		/// <returns></returns>
		protected virtual Drawable CreateLineShape(SeriesStyle2 aStyle)
		{
			BorderedSeriesStyle definedStyle = aStyle as BorderedSeriesStyle;
			Polygon3D draw3D = new Polygon3D();
			if (definedStyle != null)
			{
				draw3D.LineStyle = definedStyle.Line;
			}

			return draw3D;
		}

		/// <summary>
		/// Draws the specified element with the specified points,
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="element">The element to draw.</param>
		/// <param name="points">Points to use.</param>
		protected virtual void AddSeriesViewGraphics(Viewport3D graphics, Drawable element, PointF[] points)
		{
			Polygon3D draw3D = element as Polygon3D;
			// A single point has no line; only its marker shows.
			if (points.Length > 1)
			{
				if (draw3D.LineStyle != null)
				{
					draw3D.Points = points;
					graphics.Draw(draw3D);
				}
			}
		}

		/// <summary>
		/// Gets the index of the series of the series view that represents the 
		/// specified index of the considered series.
		/// </summary>
		/// <param name="seriesIndex">The index of the desired series.</param>
		/// <returns></returns>
		public override int SeriesIndex(SeriesIndexes seriesIndex)
		{
			int res = -1;
			switch (seriesIndex)
			{
				case SeriesIndexes.Count:
					res = 2;
					break;
				case SeriesIndexes.Value:
					res = 1;
					break;
				case SeriesIndexes.XValue:
					res = 0;
					break;
				case SeriesIndexes.YValue:
					res = 1;
					break;
			}

			return res;
		}

		/// <summary>
		/// Creates the legend items to be displayed in the legend for the specified series view. 
		/// </summary>
		/// <param name="view">Series view.</param>
		/// <returns>An array of legend items.</returns>
		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			LegendItem2 item = new LegendItem2(StdLegendMarkers.Line, view, view.LegendText);
			
			return new LegendItemBase[] { item };
		}
	}
}
