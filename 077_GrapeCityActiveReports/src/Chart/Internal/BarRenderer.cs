/*
 * Builds the 3D shape for one bar point, called per point by BarSeriesViewBase.Draw. GetBarBounds
 * gives the bar rectangle, the point's style decides border and fill, and the bar type picks a
 * box, a pyramid or a cone. CreatePyramid and CreateCone are internal static and need only a
 * style, bounds, fills and a direction; both take their taper from GetTopRadiusFactor.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class BarRenderer : BarSeriesViewBase {
		public BarRenderer(SeriesView layer) : base(layer) {
		}
		protected override void BuildShape(ChartSeries2 seriesView, int groupIndex, int index, out SceneItem outShape, out PointF outPoint, MarkerLayer markerLayer) {
			LineStyle2 p = seriesView.Point[index].SeriesStyle as LineStyle2;

			RectangleF axisBounds = RectangleF.Empty;
			PointF point = PointF.Empty;
			// needDraw is true when GetBarBounds reports a bar under 4 units tall or wide, and
			// such bars get no border.
			bool needDraw = !this.GetBarBounds(seriesView, groupIndex, index, ref axisBounds, ref point);

			bool hasBorder = p != null && p.BorderLine != null && p.BorderLine.Weight > 0;
			Graphics.Line border = (!needDraw && hasBorder) ? p.BorderLine : null;

			Graphics.Backdrop backdrop = null;
			if (p != null && p.Backdrop != null && axisBounds.Height > 0) {
				// Cloned, so inverting Y leaves the style's backdrop unchanged.
				backdrop = p.Backdrop.GraphicsBackdrop.Clone() as Graphics.Backdrop;
				backdrop.IsInvertedY = true;
			}
			// A point with neither fill nor border, or a layout whose bar width is effectively
			// zero, records an empty marker position and yields no shape.
			if ((backdrop == null && border == null) || this.BarWidth < float.Epsilon) {
				markerLayer.PutMarkerPosition(groupIndex, index - this.StartIndex, PointF.Empty);
				outShape = null;
				outPoint = PointF.Empty;
				return;
			}
			ThreeDBarStyle barStyle = p as ThreeDBarStyle;
			// Zero and positive values point up; negative values point down.
			Graphics.Shapes.SpikeDirections spikeDirection = seriesView.Series[index] >= 0 ? Graphics.Shapes.SpikeDirections.Up : Graphics.Shapes.SpikeDirections.Down;

			// A null style (the point style is not a ThreeDBarStyle) or BarType Bar is drawn as a
			// box. Past this test barStyle is non-null and not Bar, so Pyramid and Custom build
			// pyramids and every other type builds a cone.
			if (IsPlainBar(barStyle)) {
				float depthPct = 100;
				if (barStyle != null) {
					depthPct = barStyle.DepthPct;
				}
				Box3d rect = new Box3d(border, backdrop, axisBounds);
				// Depth is DepthPct percent of the bar's width, with 100 used when there is no 3D
				// style. Width 20 at 100 gives depth 20 and OffsetZ 10.
				rect.Depth = axisBounds.Width * depthPct / 100;
				rect.OffsetZ = rect.Depth / 2.0f;
				outShape = rect;
			}
			else if (barStyle.BarType == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Bar || barStyle.BarType == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Pyramid || barStyle.BarType == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom) {
				outShape = CreatePyramid(barStyle, axisBounds, backdrop, border, spikeDirection);
			}
			else {
				outShape = CreateCone(barStyle, axisBounds, backdrop, border, spikeDirection);
			}
			outPoint = point;
		}
		internal static SceneItem CreatePyramid(ThreeDBarStyle style, RectangleF bounds, Graphics.Backdrop backdrop, Graphics.Line border, Graphics.Shapes.SpikeDirections spikeDirection) {
			Pyramid3D2 pyramid = new Pyramid3D2(border, backdrop, bounds);
			int vertexNumber;
			float rotationAngle;
			// Custom takes its vertex count and rotation from the style; any other type gets a
			// four-sided base turned 45 degrees.
			if (style.BarType == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom) {
				vertexNumber = style.VertexNumber;
				rotationAngle = style.RotationAngle;
			}
			else {
				vertexNumber = 4;
				rotationAngle = 45;
			}
			pyramid.TopRadiusFactor = GetTopRadiusFactor(style);
			// Depth here is a fraction, so DepthPct 50 gives 0.5. The box above uses an absolute
			// depth instead.
			pyramid.Depth = style.DepthPct / 100f;
			pyramid.VertexCount = vertexNumber;
			// Converts degrees to radians: 45 becomes about 0.785.
			pyramid.RotationAngle = (float)Math.PI * rotationAngle / 180;
			pyramid.SpikeDirection = spikeDirection;
			return pyramid;
		}
		internal static SceneItem CreateCone(ThreeDBarStyle style, RectangleF bounds, Graphics.Backdrop backdrop, Graphics.Line border, Graphics.Shapes.SpikeDirections spikeDirection) {
			return new Cone3d(border, backdrop, bounds) {
				TopRadiusFactor = GetTopRadiusFactor(style),
				Depth = style.DepthPct / 100f,
				SpikeDirection = spikeDirection
			};
		}
		private static bool IsPlainBar(ThreeDBarStyle style) {
			return style == null || style.BarType == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Bar;
		}
		/// <summary>
		/// Returns the ratio of top radius to base radius. Pyramid tapers to 0, Cone and Custom use
		/// BarTopPer (40 gives 0.4), and any other type keeps 1.
		/// </summary>
		private static float GetTopRadiusFactor(ThreeDBarStyle style) {
			int percent;
			switch (style.BarType) {
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Pyramid:
					percent = 0;
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Cone:
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom:
					percent = style.BarTopPer;
					break;
				default:
					percent = 100;
					break;
			}
			return (float)percent / 100;
		}
	}
}
