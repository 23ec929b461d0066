using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Legend item for HLOC and HLOC-closed series</summary>
	internal sealed class OhlcLegendItem : LegendItem3 { // internal
		private ChartSeries2 seriesView;
		private bool fullHloc;

		public OhlcLegendItem(ChartSeries2 seriesView, string legendText, bool fullHLOC) : 
			base(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.None, seriesView, legendText) {
			this.seriesView = seriesView;
			this.fullHloc = fullHLOC;
		}

		protected override void UpdateMarkerSize(int height){
			// The extra 5 px gives room for the open and close ticks.
			this.MarkerSize = new Size((int)(height * 1.2f + 0.5f), (int)(height * 1.5f + 0.5f + 5f));
		}

		protected override SceneItem CreateMarkerGraphic(LegendItem2 item, System.Drawing.RectangleF bounds){
			OhlcGraphic gxoReduced = new OhlcGraphic();
			gxoReduced.DrawStyle = seriesView.Style as OhlcStyle;
			// When fullHloc is false, open and close are passed as zero.
			gxoReduced.SetValues(bounds.Left + bounds.Width / 2, bounds.Top, bounds.Bottom, fullHloc ? bounds.Top + bounds.Height / 3f : 0d, fullHloc ? bounds.Top + bounds.Height * 2f / 3f : 0d);
			return gxoReduced;
		}

	}//OhlcLegendItem
}
