using System.Drawing.Drawing2D;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Draws a bar between two values, with series 0 as the bottom and series 1 as the top, and no
	/// open or close ticks.
	/// </summary>
	internal sealed class RangeRenderer : StockRenderer
	{
		/// <summary>
		/// Creates graphics for the point.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="left">The left border of point.</param>
		/// <param name="pointIndex">The point index.</param>
		/// <param name="textLocation">The desired text location.</param>
		protected override void ComputePoint(Viewport3D graphics,
			float left, int pointIndex, out PointF textLocation)
		{
			Axis2 axisY = Layer.AxisY;
			// A null in either bound skips the point and leaves the text location empty.
			if (seriesSet[0].IsNull(pointIndex) || seriesSet[1].IsNull(pointIndex))
			{
				textLocation = PointF.Empty;
				return;
			}
			double barBottom = axisY.ToWorldFromValue(seriesSet[0][pointIndex]);
			double barUp = axisY.ToWorldFromValue(seriesSet[1][pointIndex]);

			stockShape.SetValues(left, barBottom, barUp, 0.0, 0.0);
			// The per-point style replaces the shared one; its open and close lines are cleared
			// after assignment, so that point style object itself is changed.
			stockShape.DrawStyle = seriesView.Point[startIndex + pointIndex].SeriesStyle as OhlcStyle;
			stockShape.DrawStyle.OpenLine = null;
			stockShape.DrawStyle.CloseLine = null;
			stockShape.Render(graphics);
			textLocation = new PointF(left, (float) barBottom);
		}

		/// <summary>
		/// Gets the index of the series of the series view that represents the 
		/// specified index of the considered series.
		/// </summary>
		/// <param name="seriesIndex">The index of the desired series.</param>
		/// <returns></returns>
		public override int SeriesIndex(SeriesIndexes seriesIndex)
		{
			int res = -1;
			switch (seriesIndex)
			{
				case SeriesIndexes.Count:
					// Two input series: the low and the high bound.
					res = 2;
					break;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					res = 0;
					break;
			}

			return res;
		}
	}
}
