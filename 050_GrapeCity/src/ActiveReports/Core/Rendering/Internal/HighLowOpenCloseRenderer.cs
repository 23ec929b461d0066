/*
 * Draws open-high-low-close bars. BeginSeries captures the view, its value set and an OhlcBar
 * styled from its OhlcStyle. ComputePoint converts one point's four values to world Y and draws
 * the bar at the given x, and EndSeries clears all three fields. The fields are valid only between
 * BeginSeries and EndSeries, and the subclasses rely on them in their own ComputePoint overrides.
 */
using System.Drawing;
using SeriesIndexes = GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class HighLowOpenCloseRenderer : SeriesLayoutBase
	{
		protected DataSeriesCollection Values;
		protected OhlcBar Drawer;
		protected ChartSeries2 CurrentView;

        protected override void BeginSeries(Graphics3DBase device, ChartSeries2 view)
		{
			this.Values = view.SeriesSet;
			this.Drawer = new OhlcBar {DrawStyle = (view.Style as OhlcStyle)};
			// Ticks are 40 percent of an X cell, so a cell 50 wide gives ticks 20 long.
			this.Drawer.DrawStyle.TickLen = this.Layer.AxisX.CellWidth * 0.4f;
            this.CurrentView = view;
		}

		protected override void EndSeries(Graphics3DBase device, ChartSeries2 view)
		{
			this.Values = null;
			this.Drawer = null;
            this.CurrentView = null;
		}

		protected override void ComputePoint(Graphics3DBase device, float x, int index, out PointF point)
		{
			ChartAxis axisY = this.Layer.AxisY;
			// If any of the four values is null, the bar is not drawn and PointF.Empty is returned
			// as its marker position.
			if (this.Values[0].IsNull(index) || this.Values[1].IsNull(index) || this.Values[2].IsNull(index) || this.Values[3].IsNull(index))
			{
				point = PointF.Empty;
				return;
			}
			double high = axisY.ToWorldFromValue(this.Values[0][index]);
			double low = axisY.ToWorldFromValue(this.Values[1][index]);
			double open = axisY.ToWorldFromValue(this.Values[2][index]);
			double close = axisY.ToWorldFromValue(this.Values[3][index]);
			this.Drawer.SetValues(x, high, low, open, close);
			this.Drawer.Draw(device);
			// The marker is anchored at the bar's high end.
			point = new PointF(x, (float)high);
		}

        /// <summary>
        /// Four value series are reported; every other index is left to the base class.
        /// </summary>
        public override int SeriesIndex(SeriesIndexes idx)
        {
            switch (idx)
            {
                case SeriesIndexes.Count:
                    return 4;
            }
            return base.SeriesIndex(idx);
        }

		/// <summary>
		/// The legend type follows the virtual SeriesIndex(Count), so subclasses reporting 3 or 2
		/// get close-only or plain high-low items without overriding this method.
		/// </summary>
		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            HiLoLegendItem.HiLoType type;
            switch (SeriesIndex(SeriesIndexes.Count))
            {
                case 4:
                    type = HiLoLegendItem.HiLoType.HiLoOpenClose;
                    break;
                case 3:
                    type = HiLoLegendItem.HiLoType.HiLoClose;
                    break;
                default:
                    type = HiLoLegendItem.HiLoType.HiLo;
                    break;
            }
            global::LegendItem2 item = new HiLoLegendItem(seriesView, type);
            return new global::LegendItem2[1] { item };
        }
	}
}
