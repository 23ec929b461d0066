/*
 * Draws a funnel in which each positive, non-empty value becomes a horizontal slice, stacked
 * downward from center.Y. A slice's height is proportional to its value, and its width shrinks
 * with the share of the total that remains. The overridable CreateShape turns each slice into a
 * Drawable, and SortShapes may reorder the shapes before rendering (it does nothing here).
 * CreateLabels collects labels and optional callout lines, which are drawn after all slices so
 * they stay on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BarRenderer : FunnelRendererBase
    {
        protected override void DrawSeries(Viewport3D graphics, Series2 layer,
            PointF center, float w, float h, SeriesView priceSeries)
        {
            double @base;
            IList<double> bits = this.GetSeriesValues(priceSeries, out @base);
            int bitCnt = bits.Count;
            // Nothing is drawn for an empty series or a non-positive total, nor when there is
            // neither a series style nor any per-point style.
            if (bitCnt <= 0 || @base <= 0) return;
            if (priceSeries.Style == null && !priceSeries.Point.HasPerPointStyles) return;
            
            FunnelSeriesStyle style = priceSeries.Style as FunnelSeriesStyle;
            // calculate gap value
            float gap = FunnelRendererBase.GetPointGap(bitCnt, style);
            // initiate lists
            ArrayList prices = new ArrayList(bitCnt);
            ArrayList markerPoints = new ArrayList();

            // Values are in data units: fullHeight is the total, cw maps a width fraction to
            // pixels and ch maps data units to pixels.
            float tailW = 1.0f;
            float fullHeight = (float) @base;

            float cw = w / tailW;
            float ch = h / fullHeight;
            float yAcc = 0.0f;
            for (int i = 0; i < bitCnt; i++)
            {
                double y = bits[i];
                // Skipped points leave yAcc unchanged, while bitCnt in the height factor still
                // counts them.
                if (priceSeries.Series.IsEmpty(i) || y <= 0)
                    continue;
                // Example with total 100, values 60 and 40, and gap 0.05: the factor is 1 - 1*0.05
                // = 0.95, so the first slice is 57 high and full width with currGap (100-57)/100 =
                // 0.43. yAcc then becomes 57 + 5 = 62, and the second slice is 38 high and 0.38
                // wide with currGap 0, so it ends in a point.
                float height = (float) y * (1 - (bitCnt - 1) * gap);
                float currW = (fullHeight - yAcc) * tailW / fullHeight;
                // currGap is the ratio of the slice's bottom width to its top width, clamped at
                // zero.
                float currGap = Math.Max(0, (fullHeight - yAcc - height) / (fullHeight - yAcc));

                // The left edge works out to center.X - w*currW/2, so every slice is centered on
                // center.X.
                RectangleF bounds = new RectangleF(center.X + cw * (tailW - currW) / 2 - w / 2,
                    center.Y + ch * yAcc, cw * currW, ch * height);
                    
                Drawable vi = this.CreateShape(bounds, currGap, i, priceSeries);
                prices.Add(vi);

                if (priceSeries.Marker != null && priceSeries.Marker.Label != null
                    && priceSeries.Marker.Label.Format.Length > 0)
                {
                    markerPoints.AddRange(this.CreateLabels(center, bounds, currGap, w, priceSeries, style, i, layer));
                }
                // The spacing added after each slice is a fraction of the total, not of the slice.
                yAcc += height + (float) @base * gap;
            }

            this.SortShapes(prices, graphics);
            // Now draw the sorted list
            foreach (Drawable vi in prices)
            {
                vi.Render(graphics);
            }
            if (markerPoints.Count > 0)
                graphics.Draw(markerPoints);
        }

        /// <summary>
        /// Builds a label and, for outside labels, a two-point callout line; the gap parameter
        /// receives the funnel width w from DrawSeries.
        /// </summary>
        protected ArrayList CreateLabels(PointF center, RectangleF bounds, float gapBox,
            float gap, SeriesView priceSeries, FunnelSeriesStyle style, int i, Series2 layer)
        {
            ArrayList markers = new ArrayList();

            // get labels style
            ChartMarker styled = priceSeries.Point[i].Marker;
            // A per-point marker takes precedence over the series marker.
            if (styled == null)
                styled = priceSeries.Marker;

            TextAnchor anchor;
            PointF markerPos;
            string text;

            if (style != null && style.OutsideLabels)
            {
                PointF[] points = new PointF[2];
                if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
                {
                    // Width * (3 + gapBox) / 4 is the trapezoid's right edge at half height,
                    // halfway between wd and wd*(1+gap)/2, plus 3 pixels. The line runs out to
                    // center.X + w/2, and the text is anchored to the left of that end.
                    points[0] = new PointF(bounds.X + bounds.Width * (3 + gapBox) / 4 + 3, 
                        bounds.Y + bounds.Height / 2);
                    points[1] = new PointF(center.X + gap / 2, points[0].Y);
                    anchor = TextAnchor.MiddleLeft;
                    markerPos = points[1];
                }
                else
                {
                    // Mirror image of the right side: width * (1 - gapBox) / 4 is the left edge at
                    // half height, minus 3 pixels.
                    points[1] = new PointF(bounds.X + bounds.Width * (1 - gapBox) / 4 - 3, 
                        bounds.Y + bounds.Height / 2);
                    points[0] = new PointF(center.X - gap / 2, points[1].Y);
                    anchor = TextAnchor.MiddleRight;
                    markerPos = points[0];
                }
                Polygon3D poly = new Polygon3D(points);
                // Without a callout pen, the line takes the label font color.
                if (style.CalloutLine == null)
                    poly.LineStyle = new Pen2(styled.Label.Font.Color);
                else
                    poly.LineStyle = style.CalloutLine;
                
                markers.Add(poly);
            }
            else
            {
                // Inside labels sit on the funnel axis at the slice's vertical middle.
                markerPos = new PointF(center.X, bounds.Y + bounds.Height / 2);
                anchor = TextAnchor.Center;
            }

            TextFont info = new TextFont();
            info.Anchor = anchor;
            info.Color = styled.Label.Font.Color;
            info.Font = styled.Label.Font.SysFont;
            info.Angle = styled.Label.Font.Angle;
            info.ExternalBounds = this.LabelSize;
            text = layer.GetLabelText(priceSeries, i, styled.Label.Format);
            TextLabelShape txt = new TextLabelShape(info, markerPos, text);
            txt.BoundFillStyle = styled.Label.Backdrop.GraphicsBackdrop;
            txt.BoundLineStyle = styled.Label.BorderLine;
            markers.Add(txt);

            return markers;
        }

        protected virtual Drawable CreateShape(RectangleF bounds, float gapBox,
            int i, SeriesView series)
        {
            return new TrapezoidBar(bounds, gapBox, i, series.ControlMouseHandler)
            {
                FillStyle = series.GetPointFillStyle(i, bounds, false),
                LineStyle = series.GetPointBorderStyle(i)
            };
        }

        /// <summary>
        /// Empty here, so slices render in data order; subclasses can reorder them.
        /// </summary>
        protected virtual void SortShapes(ArrayList vis, Viewport3D graphics)
		{
		}

		private class TrapezoidBar : Drawable
		{
			private RectangleF bounds;
			private float gap;
			private Pen2 lineStyle;
			private BackdropFill fillStyle;

			public BackdropFill FillStyle { get => this.fillStyle; set => this.fillStyle = value; }

			public Pen2 LineStyle { get => this.lineStyle; set => this.lineStyle = value; }

			public TrapezoidBar(RectangleF bounds, float gap, int index, IMouseHandler2 handler) 
                                                                :base(index, handler)
			{
				this.bounds = bounds;
				this.gap = gap;
			}

			protected override void RenderContent(Viewport3D graphics)
			{
				float x = this.bounds.X;
				float y = this.bounds.Y;
				float wd = this.bounds.Width;
				float ht = this.bounds.Height;

				// The corners are top-left, then a bottom edge of width wd*gap centered under the
				// top, then top-right. For example, gap 0.43 on a 100-pixel slice gives a bottom
				// from x+28.5 to x+71.5.
				PointF[] p = {
					new PointF(x, y) ,
					new PointF(x + wd * (1 - gap) / 2 , y + ht),
					new PointF(x + wd * (1 + gap) / 2, y + ht),
					new PointF(x + wd , y)
				};
				// A fill marked as no-fill is skipped, and only the outline is drawn.
				if (this.FillStyle != null && !this.FillStyle.IsNoFill)
				{
					graphics.FillPolygonBackdrop(this.FillStyle, p);
				}
				if (this.LineStyle != null)
				{
					graphics.DrawPolygon(this.LineStyle, p, true);
				}
			}

		}
	}
}
