/*
 * Draws stacked area series. Each visible series is filled as a band between the running total of
 * the series before it and that total plus its own values, and its top points become marker
 * positions. Values come from csa, indexed by visible-series ordinal and point, and are summed in
 * acc across the loop, so series are handled in layer order. PercentStackedAreaSeries differs only
 * by setting IsStacked100Pct.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class AreaSeries : AreaSeriesBase
	{
		protected override void DrawAreas(Graphics3DBase device, double[,] csa)
		{
			CategoryAxis2 hor = Layer.AxisX as CategoryAxis2;
			ScaleAxis ver = Layer.AxisY as ScaleAxis;
			// World coordinate of value 0, which is the base of the first band.
			float orgY = ver.ToWorldFromValue(0);

			float[] xw = new float[pointCount];
			double[] acc = new double[pointCount];

			for (int i = 0; i < pointCount; i++)
			{
				acc[i] = 0.0;
				float left, right;
				hor.GetPointBounds(i + firstIndex, out left, out right);
				// Each point sits at the centre of its category slot.
				xw[i] = (left + right) / 2f;
			}
			int n = 0;

			ChartSeries2 previous = null;
			foreach (ChartSeries2 psv in Layer.SeriesViews)
			{
				if (!psv.Visible) continue;
				using (DrawingScope skip = new DrawingScope(psv.ControlMouseHandler, device, new DrawParams(-1, hor)))
				{
					// The first band needs two baseline corners plus the tops; later bands need
					// the previous tops plus the new ones. For example, 5 points give 7 or 10
					// vertices.
					PointF[] pts = new PointF[(previous == null) ? pointCount + 2 : pointCount * 2];

					int k = 0;
					//lower points
					if (previous == null)
					{
						pts[k++] = new PointF(xw[pointCount - 1], orgY);
						pts[k++] = new PointF(xw[0], orgY);
					}
					else
					{
						// Previous tops are added right to left so that, followed by the new tops
						// left to right, the outline goes round the band without crossing itself.
						for (int i = pointCount; --i >= 0;)
						{
							double nextVal = acc[i];
							pts[k++] = new PointF(xw[i], ver.ToWorldFromValue(nextVal));
						}
					}
					//upper points
					for (int i = 0; i < pointCount; i++)
					{
						// acc is updated before the upper edge is built, which leaves it as the
						// lower edge for the next series.
						acc[i] += csa[n, i];
					}
					for (int i = 0; i < pointCount; i++)
					{
						PointF pltx = new PointF(xw[i], ver.ToWorldFromValue(acc[i]));
						pts[k++] = pltx;
						PutMarkerPosition(n, i, pltx);
					}

					// Plot region
					GraphicStyle graphicStyle = psv.Style as GraphicStyle;
					if (graphicStyle != null && graphicStyle.Backdrop != null)
					{
						graphicStyle.Backdrop.GraphicsBackdrop.NeedsRefresh = true;
						float minimumY = float.MaxValue, maximumY = float.MinValue;
						int minYIndex = -1;
						// minYIndex ends as the index of the largest Y. Scanning downward with a
						// strict compare keeps the highest index among ties.
						for (int i = pts.Length; --i >= 0;) //computing min and max values
						{
							minimumY = Math.Min(minimumY, pts[i].Y);
							if (maximumY < pts[i].Y)
							{
								maximumY = pts[i].Y;
								minYIndex = i;
							}
						}
						PointF[] pts2 = new PointF[pts.Length];
						// Starting the vertex list at that point leaves the polygon's shape
						// unchanged.
						for (int i = 0; i < pts.Length; i++)
							pts2[i] = pts[(i + minYIndex) % pts.Length];

						// The backdrop is fitted to the band's bounding box so a gradient spans
						// the band itself.
						RectangleF boundry = new RectangleF(xw[0], minimumY, xw[pointCount - 1] - xw[0], maximumY - minimumY); //plot area region bounding allowing gradient to be correctly rendered
						graphicStyle.Backdrop.GraphicsBackdrop.NeedsRefresh = true;
						graphicStyle.Backdrop.GraphicsBackdrop.FitToRectangle(boundry);
						var sBD = graphicStyle.Backdrop.GraphicsBackdrop;
						if (sBD != null)
							device.FillPolygon(sBD, pts2);
					}

					// Border
					if (graphicStyle != null && graphicStyle.Line != null)
					{
						var lineStyle = graphicStyle.Line;
						if (lineStyle != null) //null ~ invisible
							device.DrawPolygon(lineStyle, pts, true);
					}
				}
				// previous and n advance only for visible series, so csa row n belongs to the n-th
				// visible series.
				previous = psv;
				n++;
			}
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			LegendItem2 model3 = new LegendItem2(StdLegendMarkers.Area, seriesView, seriesView.LegendText);
			return new global::LegendItem2[] { model3 };
		}
	}

	internal sealed class PercentStackedAreaSeries : AreaSeries
	{
		public PercentStackedAreaSeries()
		{
			this.IsStacked100Pct = true;
		}
	}
}
