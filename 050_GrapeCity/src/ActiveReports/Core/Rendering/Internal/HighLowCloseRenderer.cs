/*
 * High-low-close variant of the OHLC renderer. It removes the open tick for the series and draws
 * each point from three value series: high, low and close, with open passed as 0.
 */
using System.Drawing;
using SeriesIndexes = GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class HighLowCloseRenderer : HighLowOpenCloseRenderer
	{
		protected override void BeginSeries(Graphics3DBase device, ChartSeries2 view)
		{
			base.BeginSeries(device, view);
			base.Drawer.DrawStyle.OpenLine = null;
		}

		/// <summary>
		/// Values[0], [1] and [2] are read as high, low and close. The marker point sits at the
		/// high end.
		/// </summary>
		protected override void ComputePoint(Graphics3DBase device, float x, int index, out PointF point)
		{
            var axisY = base.Layer.AxisY;
			double high = axisY.ToWorldFromValue(this.Values[0][index]);
			double low = axisY.ToWorldFromValue(this.Values[1][index]);
			double close = axisY.ToWorldFromValue(this.Values[2][index]);
			base.Drawer.SetValues(x, high, low, 0.0, close);
			base.Drawer.Draw(device);
			point = new PointF(x, (float)high);
		}

        /// <summary>
        /// Three value series are reported; Value and YValue map to series 0, the high, and any
        /// other index returns -1.
        /// </summary>
        public override int SeriesIndex(SeriesIndexes idx)
        {
            int result = -1;
            switch (idx)
            {
                case SeriesIndexes.Count:
                    result = 3;
                    break;
                case SeriesIndexes.Value:
                case SeriesIndexes.YValue:
                    result = 0;
                    break;
            }
            return result;
        }
    }
}
