/*
 * Draws a funnel. Each data point becomes a horizontal slice, and the slices are stacked top to
 * bottom. A slice's height is proportional to the point's share of the total. Each slice is a
 * trapezoid whose upper edge is as wide as the total still remaining and whose lower edge shrinks
 * to what remains after that point. DrawColumns computes each slice's rectangle and narrowing
 * factor and passes them to CreateItem, and also to CreateLabelItems when a label format is set.
 * Subclasses replace the drawn shape through CreateItem and the draw order through OrderItems,
 * which ShapeSeries uses to depth-sort its 3D shapes. All slices are drawn before the labels, so
 * labels sit on top.
 */
using System.Drawing;
using System.Collections;
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class BarSeries : BarSeriesBase
	{
		protected override void DrawColumns(Graphics3DBase device, ChartLayer styleChart, PointF chartStart, float chartWidth, float chartHeight, ChartSeries2 sv)
		{
			double totalUnitWidth;
			// rh holds the per-point values and totalUnitWidth their sum; every vertical size
			// below is a fraction of that sum.
			IList<double> rh = GetMialWidthList(sv, out totalUnitWidth);

			int n = rh.Count;
			if (n <= 0 || totalUnitWidth <= 0.0) return;

			if (sv.Style == null && !sv.Point.HasPerPointStyles)
				return;

			FunnelSeriesStyle fig = sv.Style as FunnelSeriesStyle;
			// mSep is the fraction of the total reserved for each of the n-1 gaps between slices;
			// fig may be null here.
			float mSep = GetMialSeparatingWidth(n, fig);

			ArrayList mColl = new ArrayList(n);
			ArrayList auxcoll = new ArrayList();

			// The chart spans one unit across and totalUnitWidth units down, so unitBarWidth
			// equals chartWidth and unitBarHeight is the height of one data unit.
			float totalUnitWidthF = 1.0f, totalUnitHeightF = (float)totalUnitWidth;
			float unitBarWidth = chartWidth / totalUnitWidthF;
			float unitBarHeight = chartHeight / totalUnitHeightF;

			// Running sum, in data units, of the slices and gaps already placed; it gives the next
			// slice's vertical offset and its remaining width.
			float marginalUnitWidth = 0f;
			for (int i = 0; i < n; i++)
			{
				double width = rh[i];

				if (sv.Series.IsEmpty(i))
					continue; //skip empty data points
				if (width <= 0)
					continue;

				// Scaling each value by 1-(n-1)*mSep makes the slices plus n-1 gaps of total*mSep
				// add up to exactly the total.
				float barWidth = (float)width * (1 - (n - 1) * mSep);
				float barStart = (totalUnitHeightF - marginalUnitWidth) * totalUnitWidthF / totalUnitHeightF;
				// Example with values 6, 3, 1 and no gap: slice 0 gets barStart 1 and topFactor
				// 0.4, slice 1 gets 0.4 and 0.25, and slice 2 gets 0.1 and 0. barStart is the
				// slice's top width as a fraction of the chart; topFactor is its bottom width as a
				// fraction of its top.
				float topFactor = Math.Max(0, ((float)totalUnitWidth - marginalUnitWidth - barWidth) / ((float)totalUnitWidth - marginalUnitWidth));
				// Centring the rectangle on chartStart.X makes chartStart.X the funnel's axis and
				// chartWidth its full top width.
				RectangleF mRect = new RectangleF((float)chartStart.X + unitBarWidth * (totalUnitWidthF - barStart) / 2f - chartWidth / 2f,
					(float)chartStart.Y + unitBarHeight * marginalUnitWidth,
					unitBarWidth * barStart, unitBarHeight * barWidth);

				ChartDrawable m = CreateItem(mRect, topFactor, i, sv);
				mColl.Add(m);

				if (sv.Marker != null &&
					sv.Marker.Label != null &&
					sv.Marker.Label.Format.Length > 0)
					auxcoll.AddRange(CreateLabelItems(chartStart, mRect, topFactor, chartWidth, sv, fig, i, styleChart));

				// Skipped points do not advance the offset, so the next slice moves up into their
				// place.
				marginalUnitWidth += barWidth + (float)totalUnitWidth * mSep;
			}

			// Items are ordered before any is drawn; the labels follow in one batch after every
			// slice.
			OrderItems(mColl, device);
			foreach (ChartDrawable marker in mColl)
				marker.Draw(device);

			if (auxcoll.Count > 0)
				device.Draw(auxcoll);
		}

		/// <summary>
		/// The point's own marker wins over the series marker. Outside labels also get a callout
		/// line running from the slice's slanted edge to the chart edge.
		/// </summary>
		protected ArrayList CreateLabelItems(PointF chartStart, RectangleF mRect, float topFactor, float chartWidth, ChartSeries2 sv, FunnelSeriesStyle fig, int j, ChartLayer styleChart)
		{
			ArrayList marker = new ArrayList();
			Marker2 ser_mkr = sv.Point[j].Marker;
			if (ser_mkr == null)
				ser_mkr = sv.Marker;

			TextAnchor anch;
			PointF midbox;
			if (fig != null && fig.OutsideLabels)
			{
				PointF[] pp = new PointF[2];
				if (fig.OutsideLabelsPlacement == LabelsPlacement.Right)
				{
					// (3+topFactor)/4 is midway between the top-right corner (factor 1) and the
					// bottom-right corner ((1+topFactor)/2), so the point lies on the slanted edge
					// at mid height, moved 3 units outward.
					pp[0] = new PointF(mRect.X + mRect.Width * ((3.0f + topFactor) / 4.0f) + 3.0f, //fig rectangle
						mRect.Y + mRect.Height / 2.0f);
					pp[1] = new PointF(chartStart.X + chartWidth / 2.0f, //chart rectangle
						pp[0].Y);
					anch = TextAnchor.MiddleLeft;
					midbox = pp[1];
				}
				else
				{
					// (1-topFactor)/4 is the same midpoint on the left slanted edge, moved 3 units
					// outward.
					pp[1] = new PointF(mRect.X + mRect.Width * ((1.0f - topFactor) / 4.0f) - 3.0f, //fig rectangle
						mRect.Y + mRect.Height / 2.0f);
					pp[0] = new PointF(chartStart.X - chartWidth / 2.0f, //chart rectangle
						pp[1].Y);
					anch = TextAnchor.MiddleRight;
					midbox = pp[0];
				}

				Polyline3D cl = new Polyline3D(pp);
				// Without a CalloutLine, the line takes the label font colour.
				if (fig.CalloutLine == null)
					cl.LineStyle = new Pen2(ser_mkr.Label.Font.Color);
				else
					cl.LineStyle = fig.CalloutLine;

				marker.Add(cl);
			}
			else
			{
				// Inside labels are centred on the funnel axis at the slice's mid height.
				midbox = new PointF(chartStart.X, mRect.Y + mRect.Height / 2.0f);
				anch = TextAnchor.Center;
			}

			TextStyle2 style = new TextStyle2();
			style.Anchor = anch;
			style.Color = ser_mkr.Label.Font.Color;
			style.Font = ser_mkr.Label.Font.SysFont;
			style.Angle = ser_mkr.Label.Font.Angle;
			style.ExternalBounds = logArea;
			string data = styleChart.GetLabelText(sv, j, ser_mkr.Label.Format);
			TextLabel mm = new TextLabel(style, midbox, data);
			mm.BoundFillStyle = ser_mkr.Label.Backdrop.GraphicsBackdrop;
			mm.BoundLineStyle = ser_mkr.Label.BorderLine;
			marker.Add(mm);

			return marker;
		}

		protected virtual ChartDrawable CreateItem(RectangleF mRect, float topFactor, int seriesIndex, ChartSeries2 sv)
		{
			return new BarItem2(mRect, topFactor, seriesIndex, sv.ControlMouseHandler)
			{
				FillStyle = sv.GetPointFillStyle(seriesIndex, mRect, false),
				LineStyle = sv.GetPointBorderStyle(seriesIndex)
			};
		}

		/// <summary>
		/// No-op by default, so slices are drawn in data order from top to bottom.
		/// </summary>
		protected virtual void OrderItems(ArrayList coll, Graphics3DBase device)
		{
		}

		private class BarItem2 : ChartDrawable
		{
			private RectangleF mRect;
			private float topFactor;

			public BarItem2(RectangleF mRect, float topFactor, int itemIndex, ShapeHandler mouseHandler): base(itemIndex, mouseHandler)
			{
				this.mRect = mRect;
				this.topFactor = topFactor;
			}

			public ChartBackdrop FillStyle { get; set; }

			public Pen2 LineStyle { get; set; }

			protected override void DrawItem(Graphics3DBase device)
			{
				float left = mRect.X;
				float top = mRect.Y;
				float width = mRect.Width;
				float height = mRect.Height;
				// Vertices run top-left, bottom-left, bottom-right, top-right. The top edge spans
				// the full rectangle width; the bottom edge is topFactor of it, centred, so a
				// topFactor of 0 gives a triangle.
				PointF[] points = new PointF[] { new PointF(left, top), new PointF(left + width * (1f - topFactor) / 2f, top + height), new PointF(left + width * (1f + topFactor) / 2f, top + height), new PointF(left + width, top) };
				// Fill and outline are independent: a null or no-fill backdrop still allows the
				// border, and a null pen leaves only the fill.
				if (FillStyle != null && !FillStyle.IsNoFill)
				{
					device.FillPolygon(FillStyle, points);
				}
				if (LineStyle != null)
				{
					device.DrawPolygon(LineStyle, points, true);
				}
			}
		}
	}
}
