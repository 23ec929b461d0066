/*
 * Builds each bar of a bar layer as a flat RectangleShape; BarSeriesViewBase.Draw calls BuildShape
 * once per visible point.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class BarBorderRenderer : BarSeriesViewBase {
		public BarBorderRenderer(SeriesView layer) : base(layer) {
		}
		protected override void BuildShape(ChartSeries2 seriesView, int groupIndex, int index, out SceneItem shape, out PointF outPoint, MarkerLayer markerLayer) {
			LineStyle2 p = seriesView.Point[index].SeriesStyle as LineStyle2;
			RectangleF axisBounds = RectangleF.Empty;
			PointF point = PointF.Empty;
			// GetBarBounds fills the bounds and the value-end point, and returns false for a bar
			// under 4 units tall or wide; needDraw is then true and the border is dropped.
			bool needDraw = !this.GetBarBounds(seriesView, groupIndex, index, ref axisBounds, ref point);

			bool hasBorder = p != null && p.BorderLine != null && p.BorderLine.Weight > 0;
			Graphics.Line border = (!needDraw && hasBorder) ? p.BorderLine : null;

			Graphics.Backdrop backdrop = null;
			if (p != null && p.Backdrop != null && axisBounds.Height > 0) {
				// Cloning means that setting IsInvertedY changes the copy and not the style's own
				// backdrop; zero-height bars get no fill.
				backdrop = p.Backdrop.GraphicsBackdrop.Clone() as Graphics.Backdrop;
				backdrop.IsInvertedY = true;
			}
			if (backdrop != null || border != null) {
				shape = new RectangleShape(border, backdrop, axisBounds);
				outPoint = point;
			}
			else {
				// With neither fill nor border, the point yields no shape and an empty point.
				shape = null;
				outPoint = PointF.Empty;
			}
		}
	}
}
