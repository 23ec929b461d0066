/*
 * Draws a series as a chain of boxes, one per step between consecutive visible values, colored by
 * whether the value rose above the running high. DrawSeries walks the visible points and tracks a
 * high/low pair. It places each box in the previous point's category slot and records a marker at
 * the box centre. The boxes go to the device after the base's optional sorting. CreateBox is the
 * hook that the 3D subclass overrides.
 */
using System;
using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class CandlestickRenderer : UpDownRendererBase
	{	
		/// <summary>
		/// Fraction of the category width left empty on the left; the box takes 80%, which leaves
		/// the same 10% on the right.
		/// </summary>
		const float GAP = 0.1f;

		public CandlestickRenderer(SeriesView layer) : base(layer, false)
		{
		}

		protected CandlestickRenderer(SeriesView layer, bool zSortOn) : base(layer, zSortOn)
		{
		}

		#region Base Class Overrides
		protected override void DrawSeries( ProjectionRenderer device, 
			ChartSeries2 sv, int markerIndex, ref MarkerLayer markerPositions )
		{
			IDataProvider    series = sv.Series;
			int CategoryIndex;
			int ValueCount;
			Layer.AxisX.GetPointsRange(out CategoryIndex, out ValueCount);

			// A range starting before the first point is shifted to 0 and shortened by the same
			// amount, then clipped to the points the series has.
			if( CategoryIndex < 0 )
			{
				ValueCount += CategoryIndex;
				CategoryIndex = 0;
			}
			ValueCount = Math.Min( ValueCount, series.Count - CategoryIndex);

			if (ValueCount < 2)
			{
				return;
			}
		
			ArrayList    itemList = new ArrayList();
			float        high, low;

			// The running range is seeded from series[CategoryIndex], the first visible point.
			low = high = (float)series[CategoryIndex];
			for(int index = 1; index < ValueCount; ++ index)
			{
				float val = (float)series[CategoryIndex + index];

				
				Direction dir;
				// Values 10, 12, 9 give an upswing box from 10 to 12, then a downswing box from 9
				// up to the old low 10.
				if( val > high )
				{
					dir = Direction.Upswing;
					low = high;
					high = val;
				} 
				else
				{
					dir = Direction.Downswing;
					high = low;
					low = val;
				}
		
				float xLeft, xRight;
				// The box for step index uses the slot of point index-1, the earlier of the two
				// values compared.
				Layer.AxisX.GetPointBounds(CategoryIndex + index - 1, out xLeft, out xRight);
				float wCategGap = (xRight-xLeft)*GAP;
				float  top    = Layer.AxisY.ToWorldFromValue(low);
				float  height = Layer.AxisY.ToWorldFromValue(high) - top;
				float  width  = (xRight - xLeft)*0.8f;
				RectangleF bounds = new RectangleF(xLeft+wCategGap, top, width, height);

				PointF marker;

				// Boxes no wider than 1 unit are not created, but their marker position is still
				// recorded.
				if ( width > 1 )
				{
					SceneItem item = CreateBox( bounds, dir, sv.Style);
					if (item != null)
					{
						itemList.Add(item);
					}
				}
				
				// markerPos in the middle of bounds
				marker = new PointF( xLeft+wCategGap+width/2, top+height/2 );

				markerPositions.PutMarkerPosition(markerIndex, index, marker);
			}

			SortItems( itemList, device );
			using (new ChartUtilities.MouseHandlerScope(sv.ControlMouseHandler, device, new DrawParams(-1, Layer.AxisX)))
			{
				device.AddItems( itemList );
			}
		}

		/// <summary>
		/// Builds a flat rectangle for one box from the RenkoStyle line and the direction's
		/// backdrop.
		/// </summary>
		protected virtual SceneItem CreateBox(RectangleF bounds, Direction dir, StyleBase seriesStyle)
		{
			RectangleStyle_Placeholder:
			;
			RenkoStyle vbf = (seriesStyle as RenkoStyle);
			Backdrop    bf = (dir==Direction.Downswing)?vbf.BoxDownswingBackdrop:vbf.BoxUpswingBackdrop ;

			if (bf == null)
			{
				bf = GetDefaultBackdrop(dir);
			}
			else if ( bounds.Height > 0 )
			{
				// A style backdrop is cloned before it is inverted and fitted, so these per-box
				// changes go to the copy; boxes of zero or negative height use the backdrop
				// unchanged.
				bf = bf.Clone() as Backdrop;
				bf.IsInvertedY = true;
				bf.FitToRectangle( bounds );
			}

			return new RectangleShape(vbf.Line, bf, bounds);
		}

		protected static Backdrop GetDefaultBackdrop(Direction dir)
		{
			switch(dir)
			{
				case Direction.Downswing:
					return new Backdrop(Color.Coral);
				default:
					return new Backdrop(Color.Blue);
			}
		}

		#endregion

		/// <summary>
		/// One legend entry per direction, each falling back to the default backdrop when the style
		/// has none.
		/// </summary>
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			RenkoStyle bf = (seriesView.Style as RenkoStyle);

			return CreateLegendItemsUpDown(StdLegendMarkers.Bar, bf.Line, new BackdropElement(bf.BoxUpswingBackdrop == null ? GetDefaultBackdrop(Direction.Upswing):bf.BoxUpswingBackdrop), StdLegendMarkers.Bar, bf.Line, new BackdropElement(bf.BoxDownswingBackdrop == null ? GetDefaultBackdrop(Direction.Downswing):bf.BoxDownswingBackdrop), SeriesRenderer.GetSeriesLabel(seriesView));
		}
	}
}
