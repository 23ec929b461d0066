using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Open-high-low-close renderer with four input series; the shared bar shape lives only between
	/// BeginDraw and EndDraw.
	/// </summary>
	internal class StockRenderer : PerPointLayerBase
	{
		protected SeriesCollection2 seriesSet;
		protected OhlcBar stockShape;
		protected SeriesView seriesView;

		/// <summary>
		/// Called before the first series is drawn.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="view">Series view that begins drawing.</param>
		protected override void BeginDraw(Viewport3D graphics, SeriesView view)
		{
			seriesSet = view.SeriesSet;
			stockShape = new OhlcBar();
			stockShape.DrawStyle = view.Style as OhlcStyle;
			// The tick length is 40% of an X axis cell, so ticks from neighbouring points do not
			// meet.
			stockShape.DrawStyle.TickLen = Layer.AxisX.CellWidth * 0.4F;
			seriesView = view;
		}

		/// <summary>
		/// Overridden in derived classes to make low level common work after all points are drawn.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="view">View that ends drawing.</param>
		protected override void EndDraw(Viewport3D graphics, SeriesView view)
		{
			seriesSet = null;
			stockShape = null;
			seriesView = null;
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
			Axis2 axisY = Layer.AxisY;
			// Any null among the four values skips the point.
			if (seriesSet[0].IsNull(pointIndex) || seriesSet[1].IsNull(pointIndex) || seriesSet[2].IsNull(pointIndex) ||
				seriesSet[3].IsNull(pointIndex))
			{
				textLocation = PointF.Empty;
				return;
			}
			double barTop = axisY.ToWorldFromValue(seriesSet[0][pointIndex]);
			double barBottom = axisY.ToWorldFromValue(seriesSet[1][pointIndex]);
			double barUp = axisY.ToWorldFromValue(seriesSet[2][pointIndex]);
			double barDown = axisY.ToWorldFromValue(seriesSet[3][pointIndex]);

			stockShape.SetValues(left, barTop, barBottom, barUp, barDown);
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
			if (seriesIndex == SeriesIndexes.Value)
			{
				// The Value index is 4, one past the four inputs; other indexes come from the
				// base.
				return 4;
			}

			return base.SeriesIndex(seriesIndex);
		}

		/// <summary>
		/// Creates the legend items to be displayed in the legend for the specified series view. 
		/// </summary>
		/// <param name="view">Series view.</param>
		/// <returns>An array of legend items.</returns>
		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			HiLoLegendItem.HiLoType hiLoType;

			// The legend glyph follows the series count, so subclasses get the right glyph by
			// overriding SeriesIndex alone.
			switch (SeriesIndex(SeriesIndexes.Count))
			{
				case 4:
					hiLoType = HiLoLegendItem.HiLoType.HiLoOpenClose;
					break;
				case 3:
					hiLoType = HiLoLegendItem.HiLoType.HiLoClose;
					break;
				default:
					hiLoType = HiLoLegendItem.HiLoType.HiLo;
					break;
			}

			LegendItemBase item = new HiLoLegendItem(view, hiLoType);

			return new[] { item };
		}
	}
}
