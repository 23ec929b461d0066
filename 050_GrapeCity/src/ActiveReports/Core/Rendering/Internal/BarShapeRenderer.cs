/*
 * Builds the 3D drawable for one bar of a bar-type series. ComputeBarBounds from the base class
 * supplies the bar's bounds and marker position. The point's GraphicStyle then supplies a border
 * pen and a cloned backdrop, and its Bar3DStyle decides between a box, a pyramid and a cone. When
 * neither fill nor border would show, or the bar width is below float.Epsilon, it records an empty
 * marker position and returns a null shape, so callers of GetBarShape must accept null.
 */
using System.Drawing;
using BarStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class BarShapeRenderer : BarRendererBase
	{
		/// <summary>
		/// With no argument, a bar gap of 100 percent is passed on to the base renderer.
		/// </summary>
		public BarShapeRenderer() : this(100.0f) {}
		public BarShapeRenderer(float barGapPct) : base(barGapPct) {}

		protected override void GetBarShape(ChartSeries2 series, int seriesIndex, int pointIndex, out ChartDrawable shape, out PointF markerPosition)
		{
			GraphicStyle style = series.Point[pointIndex].SeriesStyle as GraphicStyle;
			RectangleF bounds = RectangleF.Empty;
			PointF position = PointF.Empty;
			// ComputeBarBounds fills bounds and position; a false result drops the border pen
			// below, while the backdrop depends only on a positive height.
			bool visible = this.ComputeBarBounds(series, seriesIndex, pointIndex, ref bounds, ref position);
			bool hasBorder = style != null && !GraphicsHelper.LineIsNullOrInvisible(style.BorderLine);
			Pen2 borderLine = visible & hasBorder ? style.BorderLine : null;
			ChartBackdrop backdrop = null;
			if (style != null && style.Backdrop != null && bounds.Height > 0.0f)
			{
				// The clone, not the style's own backdrop, gets NeedsRefresh set.
				backdrop = style.Backdrop.GraphicsBackdrop.Clone() as ChartBackdrop;
				backdrop.NeedsRefresh = true;
			}

			// Marker slots are relative: the series index is offset by InitSeriesNo and the point
			// index by FirstPointIndex.
			if ((backdrop == null && borderLine == null) || this.BarWidth < float.Epsilon)
			{
				this.PutMarkerPosition(seriesIndex - this.InitSeriesNo, pointIndex - this.FirstPointIndex, PointF.Empty);
				shape = null;
				markerPosition = PointF.Empty;
				return;
			}
			Bar3DStyle bar3D = style as Bar3DStyle;
			if (IsPlainBar(bar3D))
			{
				float depthPct = 100.0f;
				if (bar3D != null)
					depthPct = bar3D.DepthPct;
				// Depth is a percentage of the bar width and OffsetZ is half of it; width 20 with
				// DepthPct 50 gives Depth 10 and OffsetZ 5, and with no Bar3DStyle the depth
				// equals the width.
				shape = new Box3D(borderLine, backdrop, bounds) {Depth = bounds.Width * depthPct / 100.0f, OffsetZ = 0.5f * (bounds.Width * depthPct / 100.0f)};
			}
			else if (bar3D.BarType == BarStyle.Default || bar3D.BarType == BarStyle.Pyramid || bar3D.BarType == BarStyle.Custom)
				shape = this.CreatePyramid(bar3D, bounds, backdrop, borderLine);
			else
				shape = this.CreateCone(bar3D, bounds, backdrop, borderLine);
			markerPosition = position;
		}

		/// <summary>
		/// Custom bars take their vertex count and rotation from the style; Default and Pyramid get
		/// 4 vertices at 45 degrees. The angle is converted from degrees to radians, so 45 becomes
		/// about 0.785.
		/// </summary>
		private ChartDrawable CreatePyramid(Bar3DStyle style, RectangleF bounds, ChartBackdrop backdrop, Pen2 line)
		{
			Pyramid2 pyramid = new Pyramid2(line, backdrop, bounds);
			int vertexCount;
			float angle;
			if (style.BarType == BarStyle.Custom)
			{
				vertexCount = style.VertexNumber;
				angle = style.RotationAngle;
			}
			else
			{
				vertexCount = 4;
				angle = 45.0f;
			}
			pyramid.TopRadiusFactor = 1.00f;
			pyramid.Depth = style.DepthPct / 100.00f;
			pyramid.VertexCount = vertexCount;
			pyramid.RotationAngle = (3.1415926535897931f * angle) / 180f;
			return pyramid;
		}

		/// <summary>
		/// The cone keeps a top radius factor of 1 and takes DepthPct as a fraction, so 50 becomes
		/// 0.5.
		/// </summary>
		private ChartDrawable CreateCone(Bar3DStyle style, RectangleF bounds, ChartBackdrop backdrop, Pen2 line)
		{
			Cone3D cone = new Cone3D(line, backdrop, bounds)
				{TopRadiusFactor = 1.00f, Depth = style.DepthPct / 100.00f};
			return cone;
		}


		/// <summary>
		/// A null style counts as a plain bar, so the BarType checks in GetBarShape are only
		/// reached with a non-null Bar3DStyle.
		/// </summary>
		private static bool IsPlainBar(Bar3DStyle style)
		{
			return style == null || style.BarType == BarStyle.Bar;
		}
	}
}
