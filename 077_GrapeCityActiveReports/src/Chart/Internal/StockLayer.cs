/*
 * Draws high-low-open-close points with an OhlcGraphic. Initialize stores the series set, a new
 * drawer and the series for one series, and Reset clears them, so PositionPoint works only between
 * the two. PositionPoint converts the four values to world Y and draws them at the given x.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region StockLayer

	/// <summary>
	/// High-low-open-close layer
	/// </summary>
	internal class StockLayer : LayerBase
	{
		protected SeriesDataCollection SeriesSetValues;
		protected OhlcGraphic Drawer;
		protected ChartSeries2 CurrentSeries;

		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="layer"></param>
		public StockLayer( SeriesView layer ) : base( layer )
		{
		}

		protected override void Initialize( ProjectionRenderer device, ChartSeries2 view )
		{
			this.SeriesSetValues = view.SeriesSet;
			this.Drawer = new OhlcGraphic();
			this.CurrentSeries = view;
		}

		protected override void Reset( ProjectionRenderer device, ChartSeries2 view )
		{
			this.SeriesSetValues = null;
			this.Drawer = null;
			this.CurrentSeries = null;
		}

		protected override void PositionPoint(
			ProjectionRenderer device,
			float x,
			int pointIndex,
			out PointF texturePosition )
		{
			// Slot 0 is high, 1 low, 2 open and 3 close; a null in any of them skips the point
			// with an empty texture position.
			if( this.SeriesSetValues[ 0 ].IsNull( pointIndex ) ||
				this.SeriesSetValues[ 1 ].IsNull( pointIndex ) ||
				this.SeriesSetValues[ 2 ].IsNull( pointIndex ) ||
				this.SeriesSetValues[ 3 ].IsNull( pointIndex ) )
			{
				texturePosition = PointF.Empty;
				return;
			}

			ChartAxis AxisY = this.Layer.AxisY;
			double High = AxisY.ToWorldFromValue( this.SeriesSetValues[ 0 ][ pointIndex ] );
			double Low = AxisY.ToWorldFromValue( this.SeriesSetValues[ 1 ][ pointIndex ] );
			double Open = AxisY.ToWorldFromValue( this.SeriesSetValues[ 2 ][ pointIndex ] );
			double Close = AxisY.ToWorldFromValue( this.SeriesSetValues[ 3 ][ pointIndex ] );
			this.Drawer.SetValues( x, High, Low, Open, Close );
			// Values are read at pointIndex, but the point style is read at startIndex +
			// pointIndex.
			this.Drawer.DrawStyle = this.CurrentSeries.Point[ this.startIndex + pointIndex ].SeriesStyle as OhlcStyle;
			this.Drawer.Draw2( device );
			texturePosition = new PointF( x, (float)High );
		}

		public override int SeriesIndex( SeriesIndexes idx )
		{
			if( idx == SeriesIndexes.Count )
				return 4;
			return base.SeriesIndex( idx );
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			// SeriesIndex is virtual, so a subclass that reports two slots, as RangeBarLayer does,
			// gets isOpenClose false.
			bool isOpenClose = ( this.SeriesIndex( SeriesIndexes.Count ) == 4 );
			LegendItemBase item = new OhlcLegendItem( seriesView, SeriesRenderer.GetSeriesLabel( seriesView ), isOpenClose );
			return new LegendItemBase[] { item };
		}
	}

	#endregion //StockLayer
}
