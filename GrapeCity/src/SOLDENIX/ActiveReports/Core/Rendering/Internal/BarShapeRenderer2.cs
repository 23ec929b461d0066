using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.GeometryHelper;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Draws each point as a 3D box, an n-sided prism or a cylinder, depending on the bar type of
	/// the point's style.
	/// </summary>
	internal sealed class BarShapeRenderer2 : ColumnRenderer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BarShapeRenderer2"/> class.
		/// </summary>
		public BarShapeRenderer2() : this(100F)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BarShapeRenderer2"/> class.
		/// </summary>
		/// <param name="barThickness">The bar thickness factor to set.</param>
		public BarShapeRenderer2(float barThickness) : base(barThickness)
		{
		}

		/// <summary>
		/// Creates a graphical representation of the point.
		/// </summary>
		/// <param name="view">The series view.</param>
		/// <param name="seriesIndex">An index of the series which point belongs to.</param>
		/// <param name="pointIndex">An index of the point in the series.</param>
		/// <param name="element">The resulting graphics element.</param>
		/// <param name="textLocation">The desired text location.</param>
		protected override void CreateBarShape(SeriesView view, int seriesIndex, int pointIndex,
			out Drawable element, out PointF textLocation)
		{
			BorderedSeriesStyle style = view.Point[pointIndex].SeriesStyle as BorderedSeriesStyle;
			RectangleF depthRect = RectangleF.Empty;
			PointF point = PointF.Empty;

			// Bounds are computed even when the point is not visible, so the backdrop can still be
			// filled; only the border is dropped for hidden points.
			bool visible = ComputeBarBounds(view, seriesIndex, pointIndex, ref depthRect, ref point);
			bool hasLine = style != null && !LineIsNullOrInvisible(style.BorderLine);
			Pen2 borderLine = visible & hasLine ? style.BorderLine : null;
			BackdropFill backdrop = null;
			if (style != null && style.Backdrop != null &&
			    depthRect.Height > 0.0)
			{
				// The backdrop is cloned before IsFitRequested is set, so the shared style
				// backdrop is never changed.
				backdrop = style.Backdrop.GraphicsBackdrop.Clone() as BackdropFill;
				backdrop.IsFitRequested = true;
			}

			// With nothing to paint, or a bar narrower than float.Epsilon, the marker is cleared
			// so no marker is drawn for the point.
			if (backdrop == null && borderLine == null || BarWidth < float.Epsilon)
			{
				// Marker slots are indexed relative to FirstItemIndex, not by the absolute point
				// index.
				SetMarkerPosition(seriesIndex, pointIndex - FirstItemIndex, PointF.Empty);
				element = null;
				textLocation = PointF.Empty;
				return;
			}

			BarSeriesStyle barStyle = style as BarSeriesStyle;
			// A null bar style also counts as a box, so the branches below only run with a
			// non-null barStyle.
			if (IsBoxBar(barStyle)) //draw 3D bar
			{
				float barFactor = 100.0F;
				if (barStyle != null)
				{
					barFactor = barStyle.DepthPct;
				}

				// Depth and OffsetZ scale with the bar width; with DepthPct 50 and width 20, Depth
				// is 10 and OffsetZ is 5, half the depth.
				Box3D g3dElement = new Box3D(borderLine, backdrop, depthRect) {
					Depth = depthRect.Width * barFactor / 100,
					OffsetZ = depthRect.Width * barFactor / 200
				};
				element = g3dElement;
			}
			else if (barStyle.BarType == BarStyle.Bar || barStyle.BarType == BarStyle.Pyramid || barStyle.BarType == BarStyle.Custom) //draw pyramid or custom shape
			{
				element = CreatePyramid(barStyle, depthRect, backdrop, borderLine);
			}
			else //draw cone shape (default)
			{
				element = CreateCone(barStyle, depthRect, backdrop, borderLine);
			}

			textLocation = point;
		}

		private Drawable CreatePyramid(BarSeriesStyle style, RectangleF rect, BackdropFill backdrop, Pen2 borderLine)
		{
			PyramidShape draw3D = new PyramidShape(borderLine, backdrop, rect);
			int vertexCount;
			float angle;

			// Only the Custom type takes its vertex count and rotation from the style; Bar and
			// Pyramid get a square turned 45 degrees.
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

			draw3D.TopRadiusFactor = 1.0F;
			draw3D.Depth = style.DepthPct / 100;
			draw3D.VertexCount = vertexCount;
			// Converts degrees to radians; 45 degrees becomes about 0.785.
			draw3D.RotationAngle = (float) Math.PI * angle / 180;

			return draw3D;
		}

		private Drawable CreateCone(BarSeriesStyle style, RectangleF rect, BackdropFill backdrop, Pen2 borderLine)
		{
			Cone3D draw3D = new Cone3D(borderLine, backdrop, rect) {
				TopRadiusFactor = 1.0F,
				Depth = style.DepthPct / 100
			};
			return draw3D;
		}

		private static bool IsBoxBar(BarSeriesStyle barStyle)
		{
			return barStyle == null || barStyle.BarType == BarStyle.Bar;
		}
	}
}
