/*
 * Draws stacked area series. Each visible series becomes one closed polygon: its lower edge is the
 * running total of the earlier series (or the zero baseline for the first series), and its upper
 * edge adds that series' row of the jumps table. Points sit at the middle of each category slot,
 * and the top points also become marker positions. Each polygon is filled with the series backdrop
 * and outlined with its line pen.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class AreaRenderer2: StackedChartBase
    {
        protected override void RenderSeries(Viewport3D graphics, double[,] jumps)
        {
			CategoryAxis2 valueAxis = this.Layer.AxisX as CategoryAxis2;
			LogarithmicAxis categoryAxis = this.Layer.AxisY as LogarithmicAxis;
			// initial value at base of chart
			float zeroAxisPosition = categoryAxis.ToWorldFromValue(0);
			// x_next holds the slot midpoint for each shown point and y_current holds the
			// cumulative stacked value; both are indexed from 0, while the axis is asked for
			// startIndex + i.
			float[] x_next = new float[this.pointCount];
			double[] y_current = new double[this.pointCount];
			for (int i = 0; i < this.pointCount; i++)
			{
				y_current[i] = 0;
				valueAxis.GetPointBounds(i + this.startIndex, out float min, out float max);
				x_next[i] = (min + max) / 2;
			}
			// Counts only visible series, so row k of jumps belongs to the k-th visible series.
			int currSeriesIndex = 0;
			SeriesView viewPrev = null;
			foreach (SeriesView view in this.Layer.SeriesViews)
			{
				if (!view.Visible) continue;
				using (new ControlMouseScope(view.ControlMouseHandler, graphics, new DrawParams2(-1, valueAxis)))
				{
					// The first series needs the two baseline corners plus its n tops; later
					// series need the previous n tops plus the new n tops.
					PointF[] points = new PointF[viewPrev == null ? this.pointCount + 2 : this.pointCount * 2];
					int pointIndex = 0;
					if (viewPrev == null)
					{
						points[pointIndex++] = new PointF(x_next[this.pointCount - 1], zeroAxisPosition);
						points[pointIndex++] = new PointF(x_next[0], zeroAxisPosition);
					}
					else
					{
						// Walking the previous tops right to left and then the new tops left to
						// right traces the band's outline in one direction; with three points the
						// order is prev2, prev1, prev0, new0, new1, new2.
						for (int i = this.pointCount - 1; i >= 0; --i)
						{
							points[pointIndex++] = new PointF(x_next[i], categoryAxis.ToWorldFromValue(y_current[i]));
						}
					}
					for (int i = 0; i < this.pointCount; i++)
					{
						y_current[i] += jumps[currSeriesIndex, i];
					}
					for (int i = 0; i < this.pointCount; i++)
					{
						PointF p = new PointF(x_next[i], categoryAxis.ToWorldFromValue(y_current[i]));
						points[pointIndex++] = p;
						this.SetMarkerPosition(currSeriesIndex, i, p);
					}
					BorderedSeriesStyle style = view.Style as BorderedSeriesStyle;
					if (style != null && style.Backdrop != null)
					{
						style.Backdrop.GraphicsBackdrop.IsFitRequested = true;
						float topY = float.MaxValue, bottomY = float.MinValue;
						int bottomIndex = -1;
						// Finds the smallest Y and the index of the largest Y; on ties the scan
						// from the end keeps the highest index.
						for(int i = points.Length - 1; i >= 0; --i)
                        {
							topY = System.Math.Min(topY, points[i].Y);
							if(bottomY < points[i].Y)
                            {
								bottomY = points[i].Y;
								bottomIndex = i;
                            }
                        }
						PointF[] adjustedPoints = new PointF[points.Length];
						// Rotates the vertex list so the fill polygon starts at the bottom-most
						// vertex; with 5 points and bottomIndex 3 the order becomes 3, 4, 0, 1, 2.
						for(int i = 0; i < points.Length; ++i)
                        {
							adjustedPoints[i] = points[(i + bottomIndex) % points.Length];
                        }
						// The fit area spans from the first to the last slot midpoint and covers
						// the band's full vertical extent.
						RectangleF fitRectangle = new RectangleF(
							x_next[0],
							topY,
							x_next[this.pointCount - 1] - x_next[0],
							bottomY - topY
						);
						style.Backdrop.GraphicsBackdrop.IsFitRequested = true;
						style.Backdrop.GraphicsBackdrop.FitToRectangle(fitRectangle);
						BackdropFill backdrop = style.Backdrop.GraphicsBackdrop;
						if (backdrop != null)
							graphics.FillPolygonBackdrop(backdrop, adjustedPoints);
					}
					if (style != null && style.Line != null)
					{
						Pen2 lineStyle = style.Line;
						// The outline uses the unrotated point order and is closed, so for the
						// first series it includes the baseline edge.
						if (lineStyle != null)
							graphics.DrawPolygon(lineStyle, points, true);
					}
				}
				viewPrev = view;
				++currSeriesIndex;
			}
		}

        public override LegendItemBase[] CreateLegendItems(SeriesView series)
        {
            // Produces a single legend entry with the area marker and the series' legend text.
            LegendItem2 legendItem = new LegendItem2(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area,
                series, series.LegendText);
            return new LegendItemBase [] { legendItem };
        }
    }
    
    internal sealed class StackedAreaRenderer: AreaRenderer2
    {
        public StackedAreaRenderer() : base()
        {
            // Only sets the base flag; all drawing is inherited.
            this.IsStacked100Pct = true;
        }
    }
}
