/*
 * High-low variant: each point is a bar drawn from the first two value series, with both open and
 * close ticks removed.
 */
using System.Drawing;
using SeriesIndexes = GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class HighLowRenderer : HighLowOpenCloseRenderer
	{
		protected override void ComputePoint(Graphics3DBase device, float x, int index, out PointF point)
		{
            var axisY = base.Layer.AxisY;
			if (this.Values[0].IsNull(index) || this.Values[1].IsNull(index))
			{
				point = PointF.Empty;
				return;
			}
			double high = axisY.ToWorldFromValue(this.Values[0][index]);
			double low = axisY.ToWorldFromValue(this.Values[1][index]);
			this.Drawer.SetValues(x, high, low, 0.0, 0.0);
			// The drawer takes each point's own style, found at firstIndex + index. The open and
			// close lines are then cleared on that style object before drawing.
			base.Drawer.DrawStyle = (this.CurrentView.Point[this.firstIndex + index].SeriesStyle as OhlcStyle);
			base.Drawer.DrawStyle.OpenLine = null;
			base.Drawer.DrawStyle.CloseLine = null;
			base.Drawer.Draw(device);
			point = new PointF(x, (float)high);
		}

        /// <summary>
        /// Two value series are reported; Value and YValue map to series 0, and other indexes
        /// return -1.
        /// </summary>
        public override int SeriesIndex(SeriesIndexes idx)
        {
            int result = -1;
            switch (idx)
            {
                case SeriesIndexes.Count:
                    result = 2;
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
