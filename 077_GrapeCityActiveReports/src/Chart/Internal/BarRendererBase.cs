/*
 * Draws a series as a stack of tapered slices, one per value. Slice heights are proportional to
 * the values, and slice widths shrink linearly, so together the slices trace one triangle that
 * runs from full width down to a point. DrawShapes gets the slice values and lays out each slice's
 * rectangle and taper. It asks the virtual CreateItem for a shape and builds labels through
 * CreateLabels when a label format is set. It then lets the virtual OrderItems reorder the shapes,
 * draws them and adds the labels last. Subclasses change the look by overriding CreateItem and the
 * draw order by overriding OrderItems.
 */
using System;
using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class BarRendererBase : FunnelLayerBase
	{
		public BarRendererBase(SeriesView layer) : base(layer)
		{
		}

		protected override void DrawShapes( ProjectionRenderer device, 
			SeriesView ch, PointF location, float aZSize, float aYSize, ChartSeries2 sv )
		{
			double	valueSum;
			FunnelLayerBase.FunnelSlice[] valueArray = GetSliceValues(sv, out valueSum);
			int          count      = valueArray.Length;
	
			// Nothing is drawn without slices or when the values sum to zero or less, which also
			// keeps the divisions by height below away from zero.
			if(count <=0 || valueSum <= 0)
			{ // no points disp
				return;
			}

			// With neither a series style nor per-point styles the series is skipped.
			if (sv.Style==null && !sv.Point.HasPerPointStyles)
			{
				return;
			}
			FunnelSeriesStyle ss = sv.Style as FunnelSeriesStyle;

			// For a LookingGlass-style marker, this computes an appropriate gap for Showing all the marker values
			// Gap computed as a percen of PointGap, and limited so the total lies within bounds.
			float	GapPct = 0;
			// The integer term (100-count)/(count-1) caps the gap percentage by the slice count;
			// for 3 slices the cap is 97/2 = 48.
			if( ss != null && count > 1)
				GapPct = Math.Min( ss.PointGapPct, (100-count)/(count-1))/100;	// (Max allowed) Value from 0..1

			int countValues = valueArray.Length;
			ArrayList    itemList = new ArrayList(countValues);
			ArrayList    textList = new ArrayList();

			// Applying width to markers
			float     relWidth = 1;

			// The stack's height in value units is the value sum, and ySize converts value units
			// into the aYSize extent.
			float height	= (float) valueSum;
			float zSize     = aZSize / relWidth;
			float ySize     = aYSize / height;

			float lastLocationY= 0;
			for(int valueIndex = 0; valueIndex < countValues; valueIndex ++)
			{
				int seriesIndex = valueArray[valueIndex].Index;

				// Slices are scaled by 1-(n-1)*GapPct so that the slices plus the n-1 gaps added
				// to lastLocationY sum back to valueSum; values 6 and 4 with GapPct 0.1 give
				// slices 5.4 and 3.6 with a gap of 1, filling 10.
				float sliceHeight = 
					(float)(valueArray[valueIndex].IsZero ? double.Epsilon:
					                                        valueArray[valueIndex].Value) * (1-(countValues-1)*GapPct);
				// Adjust height of column there is a minimum distance between columns
				float relHeight   = (height-lastLocationY)*relWidth/height;

				// relWidth defines the width of the pyramid in relation to the series width.
				// Procent difference of the pyramid towards a cylinder.
				float cylinderDifference = Math.Max(0, (height-lastLocationY-sliceHeight) / (height-lastLocationY) );
				// The slice is centred on location.X with width zSize*relHeight; in the example
				// the first slice is full width and the second starts at (10-6.4)/10 = 0.36 of it,
				// while cylinderDifference is 0.46 for the first slice and 0 for the last, which
				// ends in a point.
				RectangleF bounds = new RectangleF(
					location.X + zSize*(1-relHeight)/2-aZSize/2,
					location.Y + ySize*lastLocationY,
					zSize * relHeight,
					ySize * sliceHeight);

				SceneItem item	= CreateItem(bounds, cylinderDifference, seriesIndex, sv);
				itemList.Add(item);


				// Labels are built only when the series marker has a label with a non-empty
				// format.
				if( sv.Marker!=null && sv.Marker.Label != null && sv.Marker.Label.Format.Length > 0)
					textList.AddRange( CreateLabels( location, bounds, cylinderDifference, aZSize, sv, ss,seriesIndex,ch ) );
				lastLocationY += sliceHeight + (float)valueSum*GapPct;
			}
			// OrderItems runs before drawing so a subclass can sort the shapes; the base version
			// keeps creation order.
			OrderItems( itemList, device );
			foreach(SceneItem item in itemList)
			{
				item.Draw2(device);
			}
			if( textList.Count > 0 )
				device.AddItems( textList );
		}

		/// <summary>
		/// Builds the label for one slice, plus a callout polyline when the style asks for outside
		/// labels; the point's own marker is used when set, otherwise the series marker.
		/// </summary>
		protected ArrayList CreateLabels( PointF locationF, RectangleF bounds, float cylinderDifference, float aZSize,
			ChartSeries2 sv, FunnelSeriesStyle seriesStyle, int index,SeriesView ch ) 
		{
			ArrayList labelList = new ArrayList();
			
			SeriesMarker marker = sv.Point[index].Marker;
			if ( marker == null )
			   marker = sv.Marker;
	
			GrapeCity.ActiveReports.Chart.Graphics.TextAnchor anchor;
			System.Drawing.PointF location;

			// Labels are placed outside of the shape with a callout line.
			if(seriesStyle != null && seriesStyle.OutsideLabels)
			{
				PointF[]		outsideLabelPoints    = new PointF[2];

				if(seriesStyle.OutsideLabelsPlacement == LabelsPlacement.Right)
				{
					// The callout starts 3 units right of the midpoint of the slice's right
					// slanted edge, X + Width*(3+cylinderDifference)/4 for a trapezoid narrowing
					// from Width to Width*cylinderDifference, and runs level to the stack's outer
					// right edge at locationF.X + aZSize/2.
					outsideLabelPoints[0]   = new PointF( bounds.X + bounds.Width * (3+cylinderDifference)/4 + 3, 
						bounds.Y+bounds.Height/2);
					outsideLabelPoints[1] = new PointF( locationF.X + aZSize/2, outsideLabelPoints[0].Y); 
					anchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.MiddleLeft;
					location = outsideLabelPoints[1];
				}
				else
				{
					// Mirror of the right case: the midpoint of the left slanted edge is X +
					// Width*(1-cylinderDifference)/4, and the text is right-anchored at the outer
					// left end of the line.
					outsideLabelPoints[1]   = new PointF( bounds.X + bounds.Width * (1-cylinderDifference)/4 - 3, 
						bounds.Y+bounds.Height/2);
					outsideLabelPoints[0] = new PointF( locationF.X - aZSize/2, outsideLabelPoints[1].Y); 
					anchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.MiddleRight;
					location = outsideLabelPoints[0];
				}
				Polyline         calloutLine  = new Polyline( outsideLabelPoints );
				// Without a callout line style the line takes the label's font color.
				if( seriesStyle.CalloutLine == null )
					calloutLine.LineStyle  = new Line(
						marker.Label.Font.Color);
				else
					calloutLine.LineStyle  = seriesStyle.CalloutLine;

				labelList.Add( calloutLine );
			}
			else
			{
				// Inside labels are centred on the stack horizontally and on the slice vertically.
				location = new PointF(locationF.X, bounds.Y + bounds.Height/2);
				anchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.Center;
			}

			TextStyle    labelStyle   = new TextStyle();
			labelStyle.Anchor   = anchor;
			labelStyle.Color    = marker.Label.Font.Color;
			labelStyle.Font     = marker.Label.Font.SysFont;
			labelStyle.Angle    = marker.Label.Font.Angle;
			string       labelText    = ch.GetLabelText(sv, index, marker.Label.Format);

			TextLabel  e = new TextLabel(labelStyle, location, labelText);
			e.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
			e.BoundLineStyle = marker.Label.BorderLine;
			
			labelList.Add( e );

			return labelList;
		}
	

		/// <summary>
		/// Default shape: a flat BarItem given the point's fill and border styles by index.
		/// </summary>
		protected virtual SceneItem CreateItem(RectangleF bounds, float topFactor, int itemIndex, ChartSeries2 sv)
		{
			BarItem fig =   new BarItem( bounds, topFactor, itemIndex, sv.ControlMouseHandler);
			fig.FillStyle = sv.GetPointFillStyle(itemIndex, bounds, false);
			fig.LineStyle = sv.GetPointBorderStyle(itemIndex);
			return fig;
		}

		protected virtual void OrderItems(ArrayList list, ProjectionRenderer device)
		{
		}

		/// <summary>
		/// Flat trapezoid: full width along Y and narrowed, centred, to topRadiusFactor of the
		/// width along Y + height.
		/// </summary>
		class BarItem : SceneItem
		{
			RectangleF          bounds;
			float               topRadiusFactor;
			GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop      fillStyle;

			public GrapeCity.ActiveReports.Chart.Graphics.Backdrop FillStyle
			{
				get
				{
					return this.fillStyle;
				}
				set
				{
					this.fillStyle = value;
				}
			}

			public GrapeCity.ActiveReports.Chart.Graphics.Line LineStyle
			{
				get
				{
					return this.lineStyle;
				}
				set
				{
					this.lineStyle = value;
				}
			}

			public BarItem(RectangleF bounds, float topFactor, int itemIndex, GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler mouseHandler)
				: base(itemIndex, mouseHandler)
			{
				this.bounds = bounds;
				this.topRadiusFactor = topFactor;
			}

			protected override void DrawContent( ProjectionRenderer device)
			{
				float X = bounds.X, Y = bounds.Y, width = bounds.Width, height = bounds.Height;
				// Points run top-left, bottom-left, bottom-right, top-right, so a topRadiusFactor
				// of 0 collapses the bottom edge into one centre point.
				PointF[] points = new PointF[4]{new PointF(X, Y),
												 new PointF(X + width*(1-topRadiusFactor)/2, Y + height),
												 new PointF(X + width*(1+topRadiusFactor)/2, Y + height),
												 new PointF(X + width, Y)};

				// The fill is skipped for a null or invisible backdrop, and the outline is drawn
				// closed when a line style is set.
				if (FillStyle != null && !FillStyle.IsInvisible)
				{
					device.FillPolygon(FillStyle, points);
				}
				if (LineStyle != null)
				{
					device.DrawPolyline(LineStyle, points, true);
				}
			}
		}
	}
}
