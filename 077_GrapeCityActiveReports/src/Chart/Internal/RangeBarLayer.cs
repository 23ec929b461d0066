/*
 * Draws a range bar for each point, from slot 0 and slot 1 of the series set, through the
 * OhlcGraphic drawer inherited from StockLayer.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region RangeBarLayer

	/// <summary>
	/// Range bar layer drawn from a low and a high value per point
	/// </summary>
	internal sealed class RangeBarLayer : StockLayer
	{
		/// <summary>
		/// Standard constructor
		/// </summary>
		public RangeBarLayer( SeriesView layer ) : base( layer )
		{
		}

		protected override void PositionPoint(
			ProjectionRenderer device,
			float x,
			int pointIndex,
			out PointF texturePosition )
		{
			// A null in either slot draws nothing and leaves an empty texture position.
			if( this.SeriesSetValues[ 0 ].IsNull( pointIndex ) ||
				this.SeriesSetValues[ 1 ].IsNull( pointIndex ) )
			{
				texturePosition = PointF.Empty;
				return;
			}
			double from = this.Layer.AxisY.ToWorldFromValue( this.SeriesSetValues[ 0 ][ pointIndex ] );
			double to = this.Layer.AxisY.ToWorldFromValue( this.SeriesSetValues[ 1 ][ pointIndex ] );
			// Open and close are passed as 0, and the style's OpenLine and CloseLine are set to
			// null before drawing. The texture is anchored at the world Y of slot 0.
			this.Drawer.SetValues( x, from, to, 0d, 0d );
			this.Drawer.DrawStyle = this.CurrentSeries.Point[ this.startIndex + pointIndex ].SeriesStyle as OhlcStyle;
			this.Drawer.DrawStyle.OpenLine = null;
			this.Drawer.DrawStyle.CloseLine = null;
			this.Drawer.Draw2( device );
			texturePosition = new PointF( x, (float)from );
		}

		public override int SeriesIndex( SeriesIndexes idx )
		{
			// Two slots, with Value and Y both in slot 0; X and any other index give -1.
			int res = -1;
			switch( idx )
			{
				case SeriesIndexes.Count:
					res = 2;
					break;
				case SeriesIndexes.Value:
					res = 0;
					break;
				case SeriesIndexes.YValue:
					res = 0;
					break;
			}
			return res;
		}
	}

	#endregion //RangeBarLayer
}
