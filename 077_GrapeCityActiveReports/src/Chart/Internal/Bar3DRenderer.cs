/*
 * Replaces the flat bars of BarRenderer2 with three-dimensional solids. BarRenderer2 computes each
 * stacked bar's rectangle and calls CreateBarShape, which here builds either a pyramid-family
 * prism or a cone. Depth, vertex count, rotation and top radius come from ThreeDBarStyle.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class Bar3DRenderer : BarRenderer2
	{
		public Bar3DRenderer(SeriesView layer)
			: base(layer, false)
		{
		}

		protected Bar3DRenderer(SeriesView layer, bool stacked100Pct)
			: base(layer, stacked100Pct)
		{
		}

		protected override SceneItem CreateBarShape(ProjectionRenderer device, RectangleF bounds, LineStyle2 style)
		{
			ThreeDBarStyle barStyle = style as ThreeDBarStyle;
			// A border is used only when the bar is at least 4 units wide and at least 4 units
			// tall in absolute height, and the style is a ThreeDBarStyle with a BorderLine.
			Line border = System.Math.Abs(bounds.Height) >= 4 && bounds.Width >= 4 && barStyle != null && barStyle.BorderLine != null ? barStyle.BorderLine : null;
			Backdrop backdrop = null;
			if (barStyle != null && barStyle.Backdrop != null && bounds.Height > 0)
			{
				// Each bar gets its own copy of the style's backdrop, fitted to that bar.
				backdrop = (Backdrop)barStyle.Backdrop.GraphicsBackdrop.Clone();
				backdrop.IsInvertedY = true;
				backdrop.FitToRectangle(bounds);
			}

			if (backdrop == null && border == null)
			{
				return null;
			}

			// By this point barStyle is non-null, because a border or a backdrop can only have
			// come from it.
			SceneItem shape;
			if (barStyle.BarType == BarStyle.Bar || barStyle.BarType == BarStyle.Pyramid || barStyle.BarType == BarStyle.Custom)
			{
				Pyramid3D2 pyramid = new Pyramid3D2(border, backdrop, bounds);
				int vertexCount;
				float rotationAngle;
				if (barStyle.BarType == BarStyle.Custom)
				{
					vertexCount = barStyle.VertexNumber;
					rotationAngle = barStyle.RotationAngle;
				}
				else
				{
					// Bar and Pyramid use four vertices turned 45 degrees. The degrees are
					// converted to radians below, so 45 becomes PI/4.
					vertexCount = 4;
					rotationAngle = 45F;
				}

				pyramid.TopRadiusFactor = GetTopRadiusFactor(barStyle);
				pyramid.Depth = barStyle.DepthPct / 100F;
				pyramid.VertexCount = vertexCount;
				pyramid.RotationAngle = (float)System.Math.PI * rotationAngle / 180F;
				shape = pyramid;
			}
			else
			{
				shape = new Cone3d(border, backdrop, bounds) { TopRadiusFactor = GetTopRadiusFactor(barStyle), Depth = barStyle.DepthPct / 100F };
			}

			return shape;
		}

		/// <summary>
		/// Pyramid narrows to a point (0). Cone and Custom take BarTopPer as a percentage, so 40
		/// gives 0.4. Any other type keeps the top as wide as the base (1).
		/// </summary>
		private float GetTopRadiusFactor(ThreeDBarStyle style)
		{
			int percent;
			switch (style.BarType)
			{
				case BarStyle.Pyramid:
					percent = 0;
					break;
				case BarStyle.Cone:
				case BarStyle.Custom:
					percent = style.BarTopPer;
					break;
				default:
					percent = 100;
					break;
			}

			return (float)percent / 100F;
		}
	}
}
