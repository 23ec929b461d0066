/*
 * Draws bubble charts: each point becomes a marker placed at its X and Y values and sized from a
 * third value. Draw first walks the filtered series to size the MarkerLayer. It then sets
 * maxBubbleSize and bubbleScale for each series before DrawBubbles reads them through
 * GetBubbleSize, so that order must hold. Subclasses change where X, Y and size come from, and
 * which points are drawn, by overriding GetSeriesValues, GetPointRange and SeriesIndex.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class BubbleSeriesView : SeriesRenderer
	{
		private float maxBubbleSize;
		private double bubbleOffset;
		private double bubbleScale = 1;
		public BubbleSeriesView(SeriesView layer)
			: base(layer)
		{
		}
		public override void Draw(ProjectionRenderer device, ref RenderContext layerDrawContext)
		{
			IEnumerable selSeries = this.GetFilteredSeriesColl();
			int groupCount = 0, markersCount = 0;
			foreach (ChartSeries2 s in selSeries)
			{
				int start, end;
				this.GetPointRange(s, out start, out end);
				// The marker layer must hold the longest point range among all series.
				markersCount = Math.Max(markersCount, end - start + 1);
				groupCount++;
			}
			MarkerLayer markerLayout = new MarkerLayer(Layer, layerDrawContext.zPos, layerDrawContext.zScale, false);
			markerLayout.InitMarkerPositions(groupCount, markersCount);

			int grIndex = 0;
			foreach (ChartSeries2 s in selSeries)
			{
				BubbleStyle style = s.Style as BubbleStyle;
				// A series without a BubbleStyle is drawn with default circles.
				if (style == null)
					style = new BubbleStyle((LineStyle2)null, SeriesMarker.MarkerType.Circle);
				// The largest bubble is a fraction of the smaller axis extent; extents of 400 and
				// 300 with factor 0.1 give 30.
				maxBubbleSize = Math.Min(Layer.AxisX.WorldWidth, Layer.AxisY.WorldWidth) * style.MaxBubbleSizeFactor;
				double max = style.MaxValue;
				double min = style.MinValue;
				// Style bounds left as NaN are filled from the range of the size series that
				// SeriesIndex gives for Value.
				if (double.IsNaN(max) || double.IsNaN(min))
				{
					double sMinValue, sMaxValue;
					s.SeriesSet[this.SeriesIndex(SeriesIndexes.Value)].CalcMinMaxValue(
						out sMinValue, out sMaxValue);
					if (double.IsNaN(max))
						max = sMaxValue;
					if (double.IsNaN(min))
						min = sMinValue;
				}
				bubbleOffset = min;
				// Sizes scale so that max maps near maxBubbleSize. A zero max or a tiny limit
				// gives a scale of 0, so every bubble gets the smallest size.
				if (max != 0 && maxBubbleSize > 1)
				{
					bubbleScale = Math.Abs((maxBubbleSize - 1) / max);
				}
				else
				{
					bubbleScale = 0;
				}
				this.DrawBubbles(device, s, grIndex++, markerLayout);
			}
			markerLayout.FillSeriesColl(GetFilteredSeriesColl());
			layerDrawContext.MarkerLayers.Add(markerLayout);
		}
		protected void DrawBubbles(ProjectionRenderer device, ChartSeries2 s, int grIndex, MarkerLayer markerLayout)
		{
			int start, end;
			this.GetPointRange(s, out start, out end);
			if (end < start)
			{
				return;
			}
			AggregatableSeriesData xs, ys, bs;
			this.GetSeriesValues(s, out xs, out ys, out bs);

			// A single marker object is reconfigured for each point before it is added.
			MarkerGraphic markerShape = new MarkerGraphic(SeriesMarker.MarkerType.None, PointF.Empty, 0);
			for (int onPage = start; onPage <= end; ++onPage)
			{
				// Points with missing Y, or with a null X, Y or size, are skipped and get no
				// marker position.
				if (ys == null || ys.IsEmpty(onPage) ||
					xs.IsNull(onPage) || ys.IsNull(onPage) || bs.IsNull(onPage))
				{
					continue;
				}
				using (new ChartUtilities.MouseHandlerScope(s.ControlMouseHandler, device, onPage))
				{
					LineStyle2 style = s.Point[onPage].SeriesStyle as LineStyle2;
					BubbleStyle bubbleStyle = style as BubbleStyle;
					if (bubbleStyle == null)
						bubbleStyle = new BubbleStyle(style, SeriesMarker.MarkerType.Circle);
					PointF center = new PointF(
						Layer.AxisX.ToWorldFromValue(xs[onPage]), Layer.AxisY.ToWorldFromValue(ys[onPage]));
					markerShape.Type = bubbleStyle.BubbleShape;
					markerShape.LineStyle = bubbleStyle.BorderLine;
					markerShape.Position = center;
					markerShape.Size = GetBubbleSize((float)bs[onPage]);

					if (bubbleStyle.Backdrop != null)
					{
						// This changes the style's own backdrop: it is inverted and fitted to the
						// bubble's square bounds. Size 30 at (100,50) gives the rectangle
						// (85,35,30,30).
						bubbleStyle.Backdrop.GraphicsBackdrop.IsInvertedY = true;
						PointF lt = new PointF(center.X, center.Y);
						RectangleF rect = new RectangleF(lt.X, lt.Y, 0, 0);
						rect.Inflate(markerShape.Size / 2, markerShape.Size / 2);
						bubbleStyle.Backdrop.GraphicsBackdrop.FitToRectangle(rect);
						markerShape.FillStyle = bubbleStyle.Backdrop.GraphicsBackdrop;
					}
					else
					{
						markerShape.FillStyle = null;
					}
					// The recorded marker position sits half a bubble from the centre along Y, at
					// the bubble's edge.
					center.Y += markerShape.Size / 2;
					markerLayout.PutMarkerPosition(grIndex, onPage - start, center);
					device.AddItem(markerShape);
				}
			}
		}
		protected float GetBubbleSize(double value)
		{
			// size = value * scale + 1, clamped to [1, maxBubbleSize]. For example, value 5 and
			// scale 2 give 11.
			double rc = (float)value * bubbleScale + 1;
			rc = Math.Min((double)maxBubbleSize, rc);
			rc = Math.Max(1, rc);
			return (float)rc;
		}
		/// <summary>
		/// Size is read from index 2, X from index 0 and Y from index 1, three series in all.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes idx)
		{
			int rc = -1;
			switch (idx)
			{
				case SeriesIndexes.Count:
					rc = 3;
					break;
				case SeriesIndexes.Value:
					rc = 2;
					break;
				case SeriesIndexes.XValue:
					rc = 0;
					break;
				case SeriesIndexes.YValue:
					rc = 1;
					break;
			}
			return rc;
		}
		protected virtual void GetSeriesValues(ChartSeries2 p, out AggregatableSeriesData xs, out AggregatableSeriesData ys, out AggregatableSeriesData bs)
		{
			// All three series are required; fewer throws InvalidOperationException.
			if (p.SeriesSet.Count < 3)
			{
				throw new System.InvalidOperationException(string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					"You should specify at least {0} series in the series view for this chart type",
					3));
			}
			xs = p.SeriesSet[0];
			ys = p.SeriesSet[1];
			bs = p.SeriesSet[2];
		}
		protected virtual void GetPointRange(ChartSeries2 p, out int start, out int end)
		{
			start = 0;
			end = p.Series.Count - 1;
		}
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
		}
	}
}
