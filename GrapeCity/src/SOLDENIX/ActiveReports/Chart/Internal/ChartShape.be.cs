/*
 * Draws chart series: a point-series base that positions one enabled series at category centers,
 * candlestick and open-high-low-close glyphs, and funnel charts laid out either by value height or
 * by value width. The funnel layout computes segment rectangles and width ratios, creates a
 * FunnelSegment for each, then draws all segments before their labels. The layout and
 * FunnelSegment share state through TopShrink and BottomShrink. DrawByHeight sets them in unit
 * space, converts them to pixels after the loop, and only then draws, because FunnelSegment reads
 * them when it renders.
 */
namespace GrapeCity.ActiveReports.Chart.Internal {
	/// <summary>
	/// Derived renderers supply OnBeginSeries, OnEndSeries and ComputePointPosition, and
	/// DrawSeriesCore calls them in that order for each visible point.
	/// </summary>
	internal abstract class PointSeriesRenderer : BoundedLegendRenderer {
		protected abstract void OnBeginSeries(GraphicsStateBase graphics, SeriesDescriptor series);
		protected abstract void OnEndSeries(GraphicsStateBase graphics, SeriesDescriptor series);
		protected abstract void ComputePointPosition(GraphicsStateBase graphics, float position, int index, out System.Drawing.PointF point);
		protected PointSeriesRenderer(LabelLayer layer):base(layer){
		}
		/// <summary>
		/// Returns at most one series: the first enabled one in Model.Series. If no series is
		/// enabled, the list is empty.
		/// </summary>
		public override System.Collections.IEnumerable GetVisibleSeries(){
			System.Collections.ArrayList visible=new System.Collections.ArrayList();
			foreach (SeriesDescriptor series in Model.Series){
				if (!series.Enabled)
					continue;
				visible.Add(series);
				break;
			}
			return visible;
		}
		/// <summary>
		/// Calls are bracketed by OnBeginSeries and OnEndSeries. Between them, ComputePointPosition
		/// is called once per non-hidden category in the horizontal axis's visible range.
		/// </summary>
		protected sealed override void DrawSeriesCore(GraphicsStateBase graphics, ref SeriesData data){
			foreach (SeriesDescriptor series in GetVisibleSeries()){
				if (series == null)
					return;
				System.Drawing.PointF[] points=new System.Drawing.PointF[series.View.Count];
				// The series must hold at least as many entries as the renderer's Count index
				// reports, or drawing stops with an exception.
				if (series.Entries.Count < GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count))
					throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceStringTable.GetResourceString(7853), GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count)));
				OnBeginSeries(graphics, series);
				SeriesView view=series.View;
				int index,count;
				Model.HorizontalAxis.GetVisibleRange(out index, out count);
				// i counts slots in the visible window, while index walks the absolute category
				// numbers starting at the first visible one.
				for (int i=0; i < count; i++, index++){
					if (view.IsRowHidden(index))
						continue;
					// The scope ties whatever is drawn inside it to this point index through the
					// series' mouse handler and ends when it is disposed.
					using (new ChartHelpers.MouseHandlerScope(series.MouseHandler, graphics, index)){
						float start,end;
						Model.HorizontalAxis.GetCategoryRange(index, out start, out end);
						// The point is placed at the category's midpoint. For example, a category
						// spanning 10 to 20 gives position 15.
						ComputePointPosition(graphics, (start + end) / 2f, index, out points[i]);
					}
				}
				OnEndSeries(graphics, series);
				break;
			}
		}
		/// <summary>
		/// For ByHeight and ByArea this returns the identity order 0..Count-1, so series keep their
		/// declared order. Other kinds defer to the base.
		/// </summary>
		public override int[] GetSeriesIndexes(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes kind){
			int seriesCount=GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count);
			switch (kind){
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.ByHeight:
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.ByArea:
					int length=seriesCount, i;
					int[] indexes=new int[length];
					for (i=0; i < length; i++){
						indexes[i]=i;
					}
					return indexes;
			}
			return base.GetSeriesIndexes(kind);
		}
	}
	/// <summary>
	/// Holds one candlestick in device coordinates. Set Connector and call SetGeometry before
	/// rendering, otherwise nothing is drawn.
	/// </summary>
	internal sealed class CandlestickShape:ShapeBase2 {
		private ConnectorStyle style;
		private float high;
		private float low;
		private float open;
		private float close;
		private float x;
		public ConnectorStyle Connector {get{return style;}set{style=value;}}
		/// <summary>
		/// The two extreme values may come in either order. The larger becomes high and the smaller
		/// becomes low, so the wick always spans them.
		/// </summary>
		public void SetGeometry(double xValue,double first,double second,double openValue,double closeValue){
			x=(float)xValue;
			high=(float)System.Math.Max(first, second);
			low=(float)System.Math.Min(first, second);
			open=(float)openValue;
			close=(float)closeValue;
		}
		/// <summary>
		/// Draws the wick first and the body over it. The body appears only when Offset, the full
		/// body width, is positive.
		/// </summary>
		protected override void ProcessRender(GraphicsStateBase graphics){
			if (style == null)
				return;
			if (style.Leader != null){
				if (style.Leader.Weight > 0 && style.Leader.Color != System.Drawing.Color.Transparent){
					// The wick is a vertical line at x from low to high. It is skipped for
					// zero-weight or transparent leader lines.
					System.Drawing.PointF[] leaderPoints=new System.Drawing.PointF[]{new System.Drawing.PointF(x, low), new System.Drawing.PointF(x, high)};
					graphics.DrawLine(style.Leader, leaderPoints, false);
				}
			}
			if (style.Offset > 0f){
				float halfWidth=style.Offset / 2f;
				System.Drawing.PointF[] bodyPoints=new System.Drawing.PointF[]{new System.Drawing.PointF(x - halfWidth, open), new System.Drawing.PointF(x - halfWidth, close), new System.Drawing.PointF(x + halfWidth, close), new System.Drawing.PointF(x + halfWidth, open)};
				// Open below close selects Background, and any other case, including equal values,
				// selects Shadow.
				BackdropElement element=open < close ? style.Background : style.Shadow;
				if (element != null && element.BackdropSource != null){
					// Each time, the fill is fitted to the body's bounding rectangle with the Y
					// axis inverted.
					element.BackdropSource.InvertedY=true;
					System.Drawing.RectangleF bodyBounds=new System.Drawing.RectangleF(x - halfWidth, System.Math.Min(open, close), style.Offset, System.Math.Abs(close - open));
					element.BackdropSource.FitToRectangle(bodyBounds);
					// Bodies 0.5 units tall or less get no fill but can still get the Connector
					// outline.
					if (element.BackdropSource != null && System.Math.Abs(open - close) > 0.5f)
						graphics.DrawBackdropOutline(element.BackdropSource, bodyPoints);
				}
				if (style.Connector != null){
					// The outline is drawn closed over the four body corners.
					graphics.DrawLine(style.Connector, bodyPoints, true);
				}
			}
		}
	}
	/// <summary>
	/// Holds one open-high-low-close bar. FirstLine is required: without it nothing renders, even
	/// if the tick lines are set.
	/// </summary>
	internal sealed class FinancialGeometry:ShapeBase2 {
		private LeaderStyle style;
		private float high;
		private float low;
		private float open;
		private float close;
		private float x;
		public LeaderStyle Bracket {get{return style;}set{style=value;}}
		public void SetGeometry(double xValue,double highValue,double lowValue,double openValue,double closeValue){
			x=(float)xValue;
			high=(float)highValue;
			low=(float)lowValue;
			open=(float)openValue;
			close=(float)closeValue;
		}
		/// <summary>
		/// When Length is positive, the open tick goes Length to the left at the open level and the
		/// close tick goes Length to the right at the close level. The high-low stroke is drawn
		/// last, over both ticks.
		/// </summary>
		protected override void ProcessRender(GraphicsStateBase graphics){
			if (style == null || style.FirstLine == null)
				return;
			if (style.Length > 0f){
				if (style.SecondLine != null){
					DrawSegment(graphics, style.SecondLine, x - style.Length, open, x, open);
				}
				if (style.ThirdLine != null){
					DrawSegment(graphics, style.ThirdLine, x, close, x + style.Length, close);
				}
			}
			DrawSegment(graphics, style.FirstLine, x, high, x, low);
		}
		/// <summary>
		/// Skips null lines and lines with no weight or a transparent color, so each style part can
		/// be left out independently.
		/// </summary>
		private void DrawSegment(GraphicsStateBase graphics,GrapeCity.ActiveReports.Chart.Graphics.Line line,float x1,float y1,float x2,float y2){
			if (line != null){
				if (line.Weight > 0 && line.Color != System.Drawing.Color.Transparent){
					System.Drawing.PointF[] points=new System.Drawing.PointF[]{new System.Drawing.PointF(x1, y1), new System.Drawing.PointF(x2, y2)};
					graphics.DrawLine(line, points, false);
				}
			}
		}
	}
	/// <summary>
	/// Lays out funnel charts. DrawLabel picks the height-based or width-based layout from the
	/// series' FunnelSeriesStyle.
	/// </summary>
	internal class BarSeriesRoot:BarSeriesBase {
		/// <summary>
		/// In DrawByHeight these start as the neck width and neck length in unit space and end as
		/// pixel neck width and absolute neck Y. DrawByWidth sets both to zero.
		/// </summary>
		private float topShrink;
		private float bottomShrink;
		public BarSeriesRoot(LabelLayer layer):base(layer){
		}
		protected float TopShrink{get{return topShrink;}}
		protected float BottomShrink{get{return bottomShrink;}}
		protected override void DrawLabel(GraphicsStateBase graphics,LabelLayer layer,System.Drawing.PointF origin,float width,float height,SeriesDescriptor series){
			if ((series.Style as FunnelSeriesStyle).Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle.YIsHeight){
				DrawByHeight(graphics, layer, origin, width, height, series);
				return;
			}
			DrawByWidth(graphics, layer, origin, width, height, series);
		}
		public override LegendMarker[] GetLegendItems(SeriesDescriptor series){
			switch ((series.Style as FunnelSeriesStyle).Style){
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle.YIsHeight:
					// In YIsHeight mode, the series is marked unselected before its legend items
					// are collected.
					series.Selected=false;
					break;
			}
			return CollectLegendItems(series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
		}
		/// <summary>
		/// Each value's share of the total sets a segment's length along the axis, and the funnel
		/// widens past a neck. Values are laid out from the last to the first, starting at position
		/// 0.
		/// </summary>
		protected void DrawByHeight(GraphicsStateBase graphics,LabelLayer layer,System.Drawing.PointF origin,float width,float height,SeriesDescriptor series){
			double total;
			BarSeriesBase.IndexedValue[] values=ComputeIndexedValues(series, out total);
			int count=values.Length;
			if (count <= 0)
				return;
			if (total <= 0.0)
				return;
			if (series.Style == null && !series.Options.HasItems)
				return;
			FunnelSeriesStyle style=series.Style as FunnelSeriesStyle;
			float neckWidth=0f;
			float neckHeight=0f;
			float gap=0f;
			if (style != null){
				// Width and Height are percentages capped at 50, so the neck is at most half the
				// unit width and half the total length.
				neckWidth=System.Math.Min(style.Width, 50f) / 100f;
				neckHeight=System.Math.Min(style.Height, 50f) / 100f;
				// The gap uses integer division. For count 2 and Offset 5 it is min(5, 98/1)/100 =
				// 0.05. With a single value the gap is 0, which also avoids dividing by zero.
				gap=count > 1 ? System.Math.Min(style.Offset, (100 - count) / (count - 1)) / 100f : 0f;
			}
			System.Collections.ArrayList items=new System.Collections.ArrayList(count);
			System.Collections.ArrayList labels=new System.Collections.ArrayList();
			float unitWidth=1f;
			float totalHeight=(float)total;
			float scaleX=width / unitWidth;
			float scaleY=height / totalHeight;
			topShrink=neckWidth * unitWidth;
			bottomShrink=neckHeight * totalHeight;
			float position=0f;
			for (int i=count - 1; i >= 0; i--){
				int index=values[i].Index;
				// An empty value becomes float.Epsilon, the smallest positive float, so it still
				// gets a segment. Each value is scaled down so that all gaps fit inside the total
				// length.
				float value=(float)(values[i].IsEmpty ? 1.401298464324817E-45 : values[i].Value) * (1f - (count - 1) * gap);
				// Past the neck, width grows linearly from topShrink to 1 over the remaining
				// length. The fallback slope 10000 applies when the neck takes up the entire
				// length.
				float slope=totalHeight - bottomShrink > 0f ? (unitWidth - topShrink) / (totalHeight - bottomShrink) : 10000f;
				float bottomWidth=position + value <= bottomShrink ? 0f : (position + value - bottomShrink) * slope;
				bottomWidth+=topShrink;
				// ratio is the width at the segment's near edge divided by its far width, and
				// 1E-05 keeps the divisor non-zero. Worked example: values 30 and 70, total 100,
				// Width 20, Height 10, Offset 5. The first segment is 66.5 long, and its far width
				// is 56.5*0.8/90 + 0.2 ≈ 0.70, giving ratio ≈ 0.2/0.70 ≈ 0.29.
				float ratio=((position <= bottomShrink ? 0f : (position - bottomShrink) * slope) + topShrink) / (bottomWidth + 1E-05f);
				// The rectangle's width is the far-edge width, centered on origin.X. Its Y offset
				// and height are scaled from value units into pixels.
				System.Drawing.RectangleF bounds=new System.Drawing.RectangleF(origin.X - width / 2f + scaleX * (unitWidth - bottomWidth) / 2f, origin.Y + scaleY * position, scaleX * bottomWidth, scaleY * value);
				// A bottom ratio of 1 means the rectangle's far edge is full width. Only the near
				// edge narrows, by ratio.
				ShapeBase2 shape=CreateItem(bounds, 1f, ratio, index, series);
				if (shape != null)
					items.Add(shape);
				if (series.MarkerKind != null && series.MarkerKind.Label != null && series.MarkerKind.Label.Format.Length > 0){
					labels.AddRange(CreateItemLabels(origin, bounds, ratio, width, series, style, index, layer));
				}
				// Each step advances by the scaled value plus one gap of gap*total. In the
				// example, the second segment starts at 66.5 + 5 = 71.5.
				position+=value + (float)total * gap;
			}
			// Converts the neck into pixel width and an absolute Y before the segments are drawn,
			// because FunnelSegment reads these values during Draw.
			topShrink*=scaleX;
			bottomShrink=origin.Y + bottomShrink * scaleY;
			OnItemsCreated(items, graphics);
			foreach (object entry in items){
				((ShapeBase2)entry).Draw(graphics);
			}
			if (labels.Count > 0){
				graphics.DrawCollection(labels);
			}
		}
		/// <summary>
		/// Each segment spans two neighbouring values, with both edge widths in proportion to the
		/// largest value. This needs at least two values, and each segment takes one equal slot
		/// along the axis.
		/// </summary>
		protected void DrawByWidth(GraphicsStateBase graphics,LabelLayer layer,System.Drawing.PointF origin,float width,float height,SeriesDescriptor series){
			double total;
			BarSeriesBase.IndexedValue[] values=ComputeIndexedValues(series, out total);
			int count=values.Length;
			if (count <= 1)
				return;
			if (total <= 0.0)
				return;
			if (series.Style == null && !series.Options.HasItems)
				return;
			double maximum=double.MinValue;
			for (int i=0; i < count; i++){
				maximum=System.Math.Max(maximum, values[i].Value);
			}
			FunnelSeriesStyle style=series.Style as FunnelSeriesStyle;
			float gap=0f;
			if (style != null){
				gap=System.Math.Min(style.Offset, ((100 - count) / (count - 1))) / 100f;
			}
			System.Collections.ArrayList items=new System.Collections.ArrayList(count);
			System.Collections.ArrayList labels=new System.Collections.ArrayList();
			float maxValue=(float)maximum;
			float steps=count - 1;
			float scaleX=width / maxValue;
			float scaleY=height / steps;
			topShrink=0f;
			bottomShrink=0f;
			float position=0f;
			for (int i=count - 2; i >= 0; i--){
				int index=values[i].Index;
				int nextIndex=values[i + 1].Index;
				double value=values[i].IsEmpty ? double.Epsilon : values[i].Value;
				double nextValue=values[i + 1].IsEmpty ? double.Epsilon : values[i + 1].Value;
				// Slots are one unit long minus their share of the gaps. For example, values 100,
				// 60 and 20 with Offset 5 give gap min(5, 97/2)/100 = 0.05 and a segment height of
				// 0.95.
				float segmentHeight=1f - (count - 2) * gap;
				float segmentWidth=maxValue;
				// Edge widths are fractions of the maximum. In the example, the first segment
				// drawn spans ratios 0.6 to 0.2 and the next spans 1.0 to 0.6.
				float bottomRatio=(float)(value / maxValue);
				float topRatio=(float)(nextValue / maxValue);
				System.Drawing.RectangleF bounds=new System.Drawing.RectangleF(origin.X - width / 2f, origin.Y + scaleY * position, scaleX * segmentWidth, scaleY * segmentHeight);
				ShapeBase2 shape=CreateItem(bounds, bottomRatio, topRatio, index, series);
				if (shape != null)
					items.Add(shape);
				if (series.MarkerKind != null && series.MarkerKind.Label != null && series.MarkerKind.Label.Format.Length > 0){
					labels.AddRange(CreateItemLabelsAlt(origin, bounds, bottomRatio, bounds.Height, width, series, style, index, layer));
					// Each segment labels its own value at its far edge. The first iteration also
					// labels the final value at the near edge, offset 0, so every value gets
					// exactly one label.
					if (i == count - 2)
						labels.AddRange(CreateItemLabelsAlt(origin, bounds, topRatio, 0f, width, series, style, nextIndex, layer));
				}
				// In the example, position moves by 0.95 + 2*0.05 = 1.05, so the two segments fill
				// exactly count - 1 = 2 slots.
				position+=segmentHeight + (count - 1) * gap;
			}
			OnItemsCreated(items, graphics);
			foreach (object entry in items){
				((ShapeBase2)entry).Draw(graphics);
			}
			if (labels.Count > 0){
				graphics.DrawCollection(labels);
			}
		}
		/// <summary>
		/// Per-point markers override the series marker. Outlined styles anchor the text at the
		/// plot's side edge and draw a leader line from the segment toward that edge. Otherwise the
		/// text is centered on the segment's middle.
		/// </summary>
		protected System.Collections.ArrayList CreateItemLabels(System.Drawing.PointF origin,System.Drawing.RectangleF bounds,float ratio,float width,SeriesDescriptor series,FunnelSeriesStyle style,int index,LabelLayer layer){
			System.Collections.ArrayList result=new System.Collections.ArrayList();
			SeriesMarker marker=series.Options[index].Marker;
			if (marker == null)
				marker=series.MarkerKind;
			GrapeCity.ActiveReports.Chart.Graphics.TextAnchor anchor;
			System.Drawing.PointF location;
			if (style.Outlined){
				System.Drawing.PointF[] points=new System.Drawing.PointF[2];
				if (style.LabelPlacement == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement.Right){
					// At mid-height the segment's width fraction is (1+ratio)/2, so its right edge
					// lies at X + W*(3+ratio)/4. Three units of padding are added beyond it.
					points[0]=new System.Drawing.PointF(bounds.X + bounds.Width * (3f + ratio) / 4f + 3, bounds.Y + bounds.Height / 2f);
					points[1]=new System.Drawing.PointF(origin.X + width / 2f, points[0].Y);
					anchor=GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.MiddleLeft;
					location=points[1];
				} else {
					// This is the mirror of the right case: the left edge at mid-height is X +
					// W*(1-ratio)/4, minus three units of padding.
					points[1]=new System.Drawing.PointF(bounds.X + bounds.Width * (1f - ratio) / 4f - 3, bounds.Y + bounds.Height / 2f);
					points[0]=new System.Drawing.PointF(origin.X - width / 2f, points[1].Y);
					anchor=GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.MiddleRight;
					location=points[0];
				}
				LinePath path=new LinePath(points);
				if (style.Border == null){
					// Without a style border, the leader line uses the label's text color.
					path.Line=new GrapeCity.ActiveReports.Chart.Graphics.Line(marker.Label.Appearance.Color);
				} else {
					path.Line=style.Border;
				}
				result.Add(path);
			} else {
				location=new System.Drawing.PointF(origin.X, bounds.Y + bounds.Height / 2f);
				anchor=GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.Center;
			}
			GrapeCity.ActiveReports.Chart.Graphics.TextStyle textStyle=new GrapeCity.ActiveReports.Chart.Graphics.TextStyle{Anchor=anchor, Color=marker.Label.Appearance.Color, Font=marker.Label.Appearance.Font, Angle=marker.Label.Appearance.Angle};
			string text=layer.FormatLabel(series, index, marker.Label.Format);
			TextLabel2 label=new TextLabel2(textStyle, location, text){Backdrop=marker.Label.Background.BackdropSource};
			label.Line=marker.Label.Border;
			result.Add(label);
			return result;
		}
		/// <summary>
		/// Works like CreateItemLabels but places the label at a given offsetY inside the bounds.
		/// The edge is found from origin.X as half of ratio times the rectangle width, which relies
		/// on the rectangle being centered on origin.X.
		/// </summary>
		protected System.Collections.ArrayList CreateItemLabelsAlt(System.Drawing.PointF origin,System.Drawing.RectangleF bounds,float ratio,float offsetY,float width,SeriesDescriptor series,FunnelSeriesStyle style,int index,LabelLayer layer){
			System.Collections.ArrayList result=new System.Collections.ArrayList();
			SeriesMarker marker=series.Options[index].Marker;
			if (marker == null)
				marker=series.MarkerKind;
			GrapeCity.ActiveReports.Chart.Graphics.TextAnchor anchor;
			System.Drawing.PointF location;
			if (style.Outlined){
				System.Drawing.PointF[] points=new System.Drawing.PointF[2];
				if (style.LabelPlacement == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement.Right){
					points[0]=new System.Drawing.PointF(origin.X + bounds.Width * ratio / 2f + 3, bounds.Y + offsetY);
					points[1]=new System.Drawing.PointF(origin.X + width / 2f, points[0].Y);
					anchor=GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.MiddleLeft;
					location=points[1];
				} else {
					points[1]=new System.Drawing.PointF(origin.X - bounds.Width * ratio / 2f - 3, bounds.Y + offsetY);
					points[0]=new System.Drawing.PointF(origin.X - width / 2f, points[1].Y);
					anchor=GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.MiddleRight;
					location=points[0];
				}
				LinePath path=new LinePath(points);
				if (style.Border == null){
					path.Line=new GrapeCity.ActiveReports.Chart.Graphics.Line(marker.Label.Appearance.Color);
				} else {
					path.Line=style.Border;
				}
				result.Add(path);
			} else {
				location=new System.Drawing.PointF(origin.X, bounds.Y + offsetY);
				anchor=GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.Center;
			}
			GrapeCity.ActiveReports.Chart.Graphics.TextStyle textStyle=new GrapeCity.ActiveReports.Chart.Graphics.TextStyle{Anchor=anchor, Color=marker.Label.Appearance.Color, Font=marker.Label.Appearance.Font, Angle=marker.Label.Appearance.Angle};
			string text=layer.FormatLabel(series, index, marker.Label.Format);
			TextLabel2 label=new TextLabel2(textStyle, location, text){Backdrop=marker.Label.Background.BackdropSource};
			label.Line=marker.Label.Border;
			result.Add(label);
			return result;
		}
		/// <summary>
		/// The default item is a FunnelSegment with the point's backdrop and line. Overrides may
		/// return null to skip a point, since the callers ignore nulls.
		/// </summary>
		protected virtual ShapeBase2 CreateItem(System.Drawing.RectangleF bounds,float bottomRatio,float topRatio,int index,SeriesDescriptor series){
			return new FunnelSegment(bounds, bottomRatio, topRatio, this, index, series.MouseHandler){Backdrop=series.GetBackdrop(index, bounds, false), Line=series.GetLine(index)};
		}
		/// <summary>
		/// Called with all created shapes before any are drawn.
		/// </summary>
		protected virtual void OnItemsCreated(System.Collections.ArrayList items,GraphicsStateBase graphics){
		}
		private class FunnelSegment:ShapeBase2 {
			private System.Drawing.RectangleF bounds;
			private float bottomRatio;
			private float topRatio;
			private BarSeriesRoot owner;
			private GrapeCity.ActiveReports.Chart.Graphics.Line line;
			private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
			public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop{get{return backdrop;}set{backdrop=value;}}
			public GrapeCity.ActiveReports.Chart.Graphics.Line Line{get{return line;}set{line=value;}}
			public FunnelSegment(System.Drawing.RectangleF bounds,float bottomRatio,float topRatio,BarSeriesRoot owner,int index,GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler mouseHandler):base(index, mouseHandler){
				this.bounds=bounds;
				this.bottomRatio=bottomRatio;
				this.topRatio=topRatio;
				this.owner=owner;
			}
			/// <summary>
			/// Builds the outline from the owner's neck values read at render time. A segment
			/// entirely past neckY is a trapezoid. A segment entirely within the neck is a straight
			/// band of neck width. A segment that straddles neckY runs straight down to neckY and
			/// then flares to full width at its far edge.
			/// </summary>
			protected override void ProcessRender(GraphicsStateBase graphics){
				float x=bounds.X;
				float y=bounds.Y;
				float width=bounds.Width;
				float height=bounds.Height;
				float neckY=owner.BottomShrink;
				float neckWidth=owner.TopShrink;
				System.Drawing.PointF[] points;
				if (neckY <= y){
					points=new System.Drawing.PointF[]{new System.Drawing.PointF(x + width * (1 - topRatio) / 2f, y), new System.Drawing.PointF(x + width * (1 - bottomRatio) / 2f, y + height), new System.Drawing.PointF(x + width * (1 + bottomRatio) / 2f, y + height), new System.Drawing.PointF(x + width * (1 + topRatio) / 2f, y)};
				} else if (neckY >= y + height){
					points=new System.Drawing.PointF[]{new System.Drawing.PointF(x + (width - neckWidth) / 2f, y), new System.Drawing.PointF(x + (width - neckWidth) / 2f, y + height), new System.Drawing.PointF(x + (width + neckWidth) / 2f, y + height), new System.Drawing.PointF(x + (width + neckWidth) / 2f, y)};
				} else {
					points=new System.Drawing.PointF[]{new System.Drawing.PointF(x + (width - neckWidth) / 2f, y), new System.Drawing.PointF(x + (width - neckWidth) / 2f, neckY), new System.Drawing.PointF(x, y + height), new System.Drawing.PointF(x + width, y + height), new System.Drawing.PointF(x + (width + neckWidth) / 2f, neckY), new System.Drawing.PointF(x + (width + neckWidth) / 2f, y)};
				}
				// The fill is drawn before the outline, and fully transparent backdrops are
				// skipped.
				if (Backdrop != null){
					if (!Backdrop.IsEffectivelyTransparent){
						graphics.DrawBackdropOutline(Backdrop, points);
					}
				}
				if (Line != null){
					graphics.DrawLine(Line, points, true);
				}
			}
		}
	}
}
