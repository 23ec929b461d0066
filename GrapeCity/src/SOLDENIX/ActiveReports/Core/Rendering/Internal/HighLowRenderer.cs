using System.Drawing.Drawing2D;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// High-low-close variant: three series are read and no open tick is drawn.
	/// </summary>
	internal class HighLowRenderer : StockRenderer
	{
		/// <summary>
		/// Called before the first series is drawn.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="view">Series view that begins drawing.</param>
		protected override void BeginDraw(Viewport3D graphics, SeriesView view)
		{
			base.BeginDraw(graphics, view);
			// Clears the open tick on the view-wide style set up by the base, after base.BeginDraw
			// has assigned it.
			stockShape.DrawStyle.OpenLine = null;
		}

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
			// Nulls are not checked here, unlike in the base and range renderers.
			double barTop = Layer.AxisY.ToWorldFromValue(seriesSet[0][pointIndex]);
			double barBottom = Layer.AxisY.ToWorldFromValue(seriesSet[1][pointIndex]);
			double barUp = Layer.AxisY.ToWorldFromValue(seriesSet[2][pointIndex]);
			// The close value goes into the last slot and the fourth slot stays zero.
			stockShape.SetValues(left, barTop, barBottom, 0.0, barUp);
			stockShape.Render(graphics);
			textLocation = new PointF(left, (float) barTop);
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
					// Three input series, which also selects the HiLoClose legend item.
					res = 3;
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
