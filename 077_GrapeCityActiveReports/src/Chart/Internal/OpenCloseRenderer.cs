/*
 * Draws a point-and-figure style chart from a high series and a low series. Each visible point
 * spans its full category slot from low to high and is filled with a column of figures, one per
 * BoxSize of range. The columns flip between upswing and downswing from one point to the next.
 * Upswing columns are drawn as crosses and downswing columns through DrawLineSegment. The legend
 * shows one cross entry and one circle entry. SeriesIndex and SeriesIndexA declare the two data
 * series this needs.
 */
using System;
using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class OpenCloseRenderer : UpDownRendererBase
	{	
		public OpenCloseRenderer(SeriesView layer) : base(layer, false)
		{
		}

		#region Base Class Overrides

		public override int SeriesIndex( GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes idx )
		{
			int index = -1;

			switch( idx )
			{
				// Two data series, high and low, against one in the base class.
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
					index = 2;
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
					index = 0;
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.DataPointIndex:
					index = 2;
					break;				
			}
			return index;
		}

		public override int[] SeriesIndexA( GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes idx )
		{
			// For Value and YValue both series indexes 0 and 1 are returned; other kinds fall back
			// to the single-index form.
			int count = SeriesIndex( GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count );

			if( idx == GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value || 
				idx == GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue )
			{
				int[] indexA = new int[ count ];
			
				for( int i = 0; i < count; i ++ )
				{
					indexA[i] = i;
				}
				return indexA;
			}

			return base.SeriesIndexA( idx );
		}

		protected override void DrawSeries( ProjectionRenderer device, 
			ChartSeries2 sv, int markerIndex, ref MarkerLayer markerPositions )
		{
			// SeriesSet[0] is read as highs and SeriesSet[1] as lows; BoxSize comes from the style
			// cast to PointFigureStyle.
			IDataProvider highSeries     = sv.SeriesSet[0],
				lowSeries      = sv.SeriesSet[1];
			float         boxSize         = (sv.Style as PointFigureStyle).BoxSize;
			
			ArrayList    itemList        = new ArrayList();
			bool         upswing         = true;
			int CategoryIndex;
			int ValueCount;
			Layer.AxisX.GetPointsRange(out CategoryIndex, out ValueCount);

			// Same range clipping as the candlestick renderer, except that the count is limited by
			// the shorter of the two series and one point is enough.
			if( CategoryIndex < 0 )
			{
				ValueCount += CategoryIndex;
				CategoryIndex = 0;
			}
			ValueCount = Math.Min( ValueCount, 
				Math.Min(highSeries.Count, lowSeries.Count) - CategoryIndex);

			if (ValueCount < 1)
			{
				return;
			}

			for( int i = 0; i < ValueCount; ++ i )
			{
				int index = CategoryIndex + i;
				double low    = lowSeries[index];
				double high   = highSeries[index];

				// Swap high and low in every interval; the first one also sets the start direction.
				if( low > high )
				{
					double tmp = high;
					high = low;
					low = tmp;
					if( i == 0 )
						upswing = false;
				}
				
				float xLeft, xRight;
				Layer.AxisX.GetPointBounds( index, out xLeft, out xRight);
				float  top    = Layer.AxisY.ToWorldFromValue(low);
				float  height = Layer.AxisY.ToWorldFromValue(high) - top;
				RectangleF bounds = new RectangleF(xLeft, top, xRight - xLeft, height);

				// Math.Round rounds halves to even, so a range of 15-10 with BoxSize 2 gives 2.5
				// and then 2 figures; a range under half a box gives 0 and the column draws
				// nothing.
				int figures = Convert.ToInt32( Math.Round( (high - low)/boxSize ) );

				SceneItem figure = CreateRenkoFigure(bounds, upswing ? Direction.Upswing : Direction.Downswing,
					figures, sv);
				if (figure != null)
				{
					figure.MouseHandler = sv.ControlMouseHandler;
					// ZOrder follows the absolute point index.
					figure.ZOrder = index;
					itemList.Add(figure);
				}

				// After the first column's start direction, the direction alternates every column
				// whatever the data does.
				upswing = !upswing;

				PointF center = new PointF( (xLeft+xRight)/2, top + height/2);
				// Marker positions are keyed by the loop counter i, relative to the first visible
				// point.
				markerPositions.PutMarkerPosition(markerIndex, i, center);
			}
			// This renderer passes false for zSortOn, so SortItems keeps the creation order.
			SortItems( itemList, device );
			foreach(SceneItem item in itemList)
			{
				item.Draw2(device);
			}
		}
		#endregion
		#region Private Members

		private SceneItem CreateRenkoFigure(RectangleF bounds, Direction dir, int figureCount, ChartSeries2 sv)
		{
			PointFigureStyle                     stockStyle = sv.Style as PointFigureStyle;
			// Downtrend or uptrend line by direction, with coral or blue when the style leaves it
			// null.
			GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle  = (dir==Direction.Downswing)?stockStyle.DowntrendLine:stockStyle.UptrendLine;

			if (lineStyle == null)
			{
				lineStyle = GetDefaultLineStyle(dir);
			}

			UpDownLine figure = new UpDownLine(lineStyle, bounds, dir, figureCount);
			return figure;
		}

		private static GrapeCity.ActiveReports.Chart.Graphics.Line GetDefaultLineStyle(Direction dir)
		{
			switch(dir)
			{
				case Direction.Downswing:
					return new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Coral);
				default:
					return new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Blue);
			}
		}

		/// <summary>
		/// Two marker-only legend entries share one transparent backdrop element; each text is the
		/// series label, a colon and the localized up or down description, or the description alone
		/// when there is no label.
		/// </summary>
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			ArrayList items = new ArrayList();
			PointFigureStyle     stockStyle = seriesView.Style as PointFigureStyle;
			
			string serName = SeriesRenderer.GetSeriesLabel(seriesView);
			string title = strings.DescriptionUpswingLine;
			string downTitle = strings.DescriptionDownswingLine;
			string legendText =  serName == string.Empty ? title: serName + ": " + title;

			BackdropElement upSwingBF = new BackdropElement(new GrapeCity.ActiveReports.Chart.Graphics.Backdrop());
			upSwingBF.GraphicsBackdrop.Style = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Transparent;
			SeriesMarker af = new SeriesMarker();
			af.Line = stockStyle.UptrendLine == null? GetDefaultLineStyle(Direction.Upswing):stockStyle.UptrendLine;
			af.Backdrop = upSwingBF;
			af.Type = SeriesMarker.MarkerType.Cross;
			af.Visible = true;
			LegendItemBase legendItem = new LegendItem3(StdLegendMarkers.None, null, legendText, af);

			items.Add(legendItem);

			SeriesMarker af2 = new SeriesMarker();
			af2.Line = stockStyle.DowntrendLine == null? GetDefaultLineStyle(Direction.Downswing):stockStyle.DowntrendLine;
			af2.Backdrop = upSwingBF;
			af2.Type = SeriesMarker.MarkerType.Circle;
			af2.Visible = true;

			legendText =  serName == string.Empty ? downTitle: serName + ": " + downTitle;

			legendItem = new LegendItem3(StdLegendMarkers.None, null, legendText, af2);
			items.Add(legendItem);


			return items.ToArray(typeof(LegendItemBase)) as LegendItemBase[];
		}

		#endregion
		class UpDownLine : SceneItem
		{
			/// <summary>
			/// Fraction of each figure cell left blank at the top; figures take 90% of the cell
			/// height, so 5% also stays free below.
			/// </summary>
			const float   GAP = 0.05f;

			GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
			RectangleF              vBounds;
			Direction               dir;
			int                     figureCount;

			public UpDownLine(Line lineStyle, RectangleF bounds, Direction dir, int figureCount)
			{
				this.lineStyle = lineStyle;
				vBounds = bounds;
				this.dir = dir;
				this.figureCount = figureCount;
			}

			protected override void DrawContent( ProjectionRenderer device)
			{
				float left = vBounds.X;
				float top = vBounds.Y;
				float width = vBounds.Width;
				// The column is split into figureCount equal cells: height 40 with 4 figures gives
				// cells of 10 and figures 9 high at offsets 0.5, 10.5, 20.5 and 30.5.
				float height = vBounds.Height/(float)figureCount;
				float upOfs = height;
				float downOfs = left;

				height *= (0.9f);
				for (int i = 0; i < figureCount; ++i)
				{
					float vTop = top + (i + GAP) * upOfs;
					// An upswing figure is an X of two diagonals across the cell; a downswing
					// figure goes to DrawLineSegment centred in the cell, with half the width and
					// height as its extents.
					if (dir == Direction.Upswing)
					{
						PointF[] p1 = new PointF[]{new PointF(downOfs, vTop),
													  new PointF(downOfs + width, vTop + height)};
						PointF[] p2 = new PointF[]{new PointF(downOfs + width, vTop),
													  new PointF(downOfs, vTop + height)};
						device.DrawPolylineRounded(lineStyle, p1, false, false);
						device.DrawPolylineRounded(lineStyle, p2, false, false);
					}
					else
					{
						device.DrawLineSegment(lineStyle, new PointF(downOfs+width/2, vTop+height/2), width/2, height/2);
					}
				}
			}
		}
	}
}
