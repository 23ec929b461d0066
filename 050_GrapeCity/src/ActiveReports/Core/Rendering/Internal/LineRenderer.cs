/*
 * Draws XY line series. Each visible view must have at least two value series, read as X and Y,
 * and is drawn as polylines broken wherever either value is null. Draw sets the axis fields,
 * reserves marker slots, draws each visible series and its markers, then clears the axes.
 * Subclasses change the look through CreateBarStyle, which builds one drawable per series, and
 * DrawPolyline, which draws each run with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SeriesIndexes = GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class LineRenderer : SeriesRendererBase
	{
		/// <summary>
		/// XAxis and YAxis are set only for the duration of Draw.
		/// </summary>
		protected ChartAxis XAxis;

		protected ChartAxis YAxis;

        public override void Draw(Graphics3DBase device)
        {
            this.XAxis = base.Layer.AxisX;
            this.YAxis = base.Layer.AxisY;
            int visibleCount = 0;
            int maxPoints = 0;
            foreach (ChartSeries2 current in base.Layer.SeriesViews)
            {
                if (current.Visible)
                {
                    maxPoints = Math.Max(maxPoints, current.Series.Count);
                    visibleCount++;
                }
            }
            // Slots cover every visible series times the longest visible series; series of 5 and 8
            // points reserve 2 by 8.
            this.ReserveSlots(visibleCount, maxPoints);
            int seriesIndex = 0;
            foreach (ChartSeries2 current2 in base.Layer.SeriesViews)
            {
                if (current2.Visible)
                {
                    // Only visible series take a slot index, so indexes stay contiguous.
                    this.DrawSeries(device, current2, seriesIndex++);
                }
            }
            this.DrawMarkers(device, base.Layer);
            this.XAxis = null;
            this.YAxis = null;
        }

		protected void DrawSeries(Graphics3DBase device, ChartSeries2 view, int seriesIndex)
		{
			int count = view.Series.Count;
			if (count <= 0)
			{
				return;
			}
			// This is checked only when the first series has points, and it throws before anything
			// of that view is drawn.
			if (view.SeriesSet.Count < 2)
			{
				throw new InvalidOperationException("You should specify at least two series in the series view for this chart type");
			}
			DataSeriesCollection seriesSet = view.SeriesSet;
			List<PointF> list = new List<PointF>();
			ChartDrawable barStyle = this.CreateBarStyle(view.Style);
			for (int i = 0; i < count; i++)
			{
				// A null in X or Y ends the current run. With a null at index 2 of points 0 to 4,
				// the runs are [0,1] and [3,4].
				if (seriesSet[0].IsNull(i) || seriesSet[1].IsNull(i))
				{
					if (list.Count > 0)
					{
						using (new DrawingScope(view.ControlMouseHandler, device))
						{
							this.DrawPolyline(device, barStyle, list.ToArray());
						}
					}
					list.Clear();
				}
				else
				{
					PointF point = new PointF(this.XAxis.ToWorldFromValue(seriesSet[0][i]), this.YAxis.ToWorldFromValue(seriesSet[1][i]));
					// Marker positions are recorded even for points in runs too short to draw a
					// line.
					this.PutMarkerPosition(seriesIndex, i, point);
					list.Add(point);
				}
			}
			if (list.Count > 0)
			{
				using (new DrawingScope(view.ControlMouseHandler, device))
				{
					this.DrawPolyline(device, barStyle, list.ToArray());
				}
			}
		}

		/// <summary>
		/// Without a GraphicStyle, no pen is assigned here, and DrawPolyline draws only when
		/// LineStyle is non-null.
		/// </summary>
		protected virtual ChartDrawable CreateBarStyle(SeriesStyleBase style)
		{
			GraphicStyle graphicStyle = style as GraphicStyle;
			Polyline3D polyline = new Polyline3D();
			if (graphicStyle != null)
			{
				polyline.LineStyle = graphicStyle.Line;
			}
			return polyline;
		}

		/// <summary>
		/// The same drawable is reused for every run of the series, getting new Points each time;
		/// runs of one point are skipped.
		/// </summary>
		protected virtual void DrawPolyline(Graphics3DBase device, ChartDrawable shape, PointF[] points)
        {
			Polyline3D polyline = shape as Polyline3D;
			if (points.Length > 1)
			{
				if (polyline.LineStyle != null)
				{
					polyline.Points = points;
					device.Draw(polyline);
				}
			}
		}

        /// <summary>
        /// X is series 0 and Y is series 1; Value means the same as YValue.
        /// </summary>
        public override int SeriesIndex(SeriesIndexes idx)
        {
            int result = -1;
            switch (idx)
            {
                case SeriesIndexes.Count:
                    result = 2;
                    break;
                case SeriesIndexes.Value:
                    result = 1;
                    break;
                case SeriesIndexes.XValue:
                    result = 0;
                    break;
                case SeriesIndexes.YValue:
                    result = 1;
                    break;
            }
            return result;
        }

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			LegendItem2 item = new LegendItem2(StdLegendMarkers.Line, seriesView, seriesView.LegendText);
			return new global::LegendItem2[] { item };
		}

		public override bool IsAxisRanged
		{
			get
			{
				return false;
			}
        }
    }
}
