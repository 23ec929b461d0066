/*
 * Draws a cone or truncated cone standing on the current 3D plane. Its base is an ellipse centred
 * under Bounds, Bounds.Height is its height, and TopRadiusFactor is the ratio of top radius to
 * base radius. Render draws the bottom cap, top cap and side in two passes, holding caps that face
 * the observer for the second pass so they cover the side. GetElementFill gives the caps solid end
 * colours when the fill is a TopBottom gradient.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Cone3D : ChartDrawable
	{
		public Pen2 LineStyle
		{
			get
			{
				return this.lineStyle;
			}
			set
			{
				this.lineStyle = value;
			}
		}

		public ChartBackdrop FillStyle
		{
			get
			{
				return this.fillStyle;
			}
			set
			{
				this.fillStyle = value;
			}
		}

		public System.Drawing.RectangleF Bounds
		{
			get
			{
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}

		public float TopRadiusFactor
		{
			get
			{
				return this.topRadiusFactor;
			}
			set
			{
				// Factor 0 gives a pointed top whose cap is skipped, 1 gives a cylinder, and
				// values above 1 widen the top; 10 is the largest accepted.
				if (value < 0f || value > 10f)
				{
					throw new System.ArgumentOutOfRangeException("Cone3D.TopRadiusFactor", value, "Should be positive and less than 10");
				}
				this.topRadiusFactor = value;
			}
		}

		public float Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				// Scales the ellipse radius going into the plane relative to the radius across;
				// zero is accepted and flattens the ellipse.
				if (value < 0f)
				{
					throw new System.ArgumentOutOfRangeException("Cone3D.Depth", value, "Should be positive");
				}
				this.depth = value;
			}
		}

		public Cone3D(Pen2 lineStyle, ChartBackdrop fillStyle, System.Drawing.RectangleF bounds)
		{
			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.bounds = bounds;
		}

		protected override void Render(Graphics3DBase graphics)
		{
			using (new Graphics3DBase.StateScope(graphics))
			{
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisX = graphics.PlaneAxisX;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisY = graphics.PlaneAxisY;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d depthAxis = -graphics.PlaneNormal;
				float radiusX = this.bounds.Width / 2f;
				// The across radius is half the width, and the depth radius is that value times
				// Depth: width 40 and Depth 0.5 give 20 and 10.
				float radiusY = this.bounds.Width / 2f * this.depth;
				float height = this.bounds.Height;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d center = graphics.PlaneOrigin;
				center += axisX * (this.bounds.X + radiusX);
				center += axisY * this.bounds.Y;
				// The wider end keeps the full radii and the other end is scaled down: factor 0.5
				// gives a top at half size, while factor 2 gives topScale 1 and bottomScale 0.5.
				bool narrowsToTop = this.topRadiusFactor <= 1f;
				float topScale = narrowsToTop ? this.topRadiusFactor : 1f;
				float bottomScale = narrowsToTop ? 1f : (1f / this.topRadiusFactor);
				// Caps facing the observer are drawn in pass 1 and the others in pass 0. The side
				// is always in pass 0, after any hidden cap and before any visible one.
				int bottomPass = graphics.IsPlaneOrientedToObserver(center, axisX, -depthAxis) ? 1 : 0;
				int topPass = graphics.IsPlaneOrientedToObserver(center + axisY * height, axisX, depthAxis) ? 1 : 0;
				int sidePass = 0;
				// Cap rectangles are centred on the cap plane's origin, so the ellipse drawn
				// around (0,0) sits on the cone's axis; 6.2831855 below is a full 2π sweep.
				System.Drawing.RectangleF bottomBounds = new System.Drawing.RectangleF(-radiusX * bottomScale, -radiusY * bottomScale, 2f * radiusX * bottomScale, 2f * radiusY * bottomScale);
				System.Drawing.RectangleF topBounds = new System.Drawing.RectangleF(-radiusX * topScale, -radiusY * topScale, 2f * radiusX * topScale, 2f * radiusY * topScale);
				for (int pass = 0; pass < 2; pass++)
				{
					if (pass == bottomPass)
					{
						ChartBackdrop bottomFill = this.GetElementFill(Cone3D.ConeElements.Bottom);
						bottomFill.FitToRectangle(bottomBounds);
						graphics.SetPlane(center, axisX, -depthAxis);
						graphics.FillCone(this.lineStyle, bottomFill, new System.Drawing.PointF(0f, 0f), 0f, 0f, bottomBounds.Width / 2f, bottomBounds.Height / 2f, 0f, 6.2831855f, false);
					}
					if (pass == topPass)
					{
						ChartBackdrop topFill = this.GetElementFill(Cone3D.ConeElements.Top);
						topFill.FitToRectangle(topBounds);
						// A zero topScale means a pointed top, so there is no top cap to draw.
						if (topScale != 0f)
						{
							graphics.SetPlane(center + axisY * height, axisX, depthAxis);
							graphics.FillCone(this.lineStyle, topFill, new System.Drawing.PointF(0f, 0f), 0f, 0f, topBounds.Width / 2f, topBounds.Height / 2f, 0f, 6.2831855f, false);
						}
					}
					if (pass == sidePass)
					{
						graphics.SetPlane(center, axisX, depthAxis);
						// The side is filled without an outline, from the bottom ellipse up
						// through height, with topRadiusFactor passed on for the taper.
						graphics.FillSector(null, this.GetElementFill(Cone3D.ConeElements.Side), new System.Drawing.PointF(0f, 0f), bottomBounds, height, 0f, 6.2831855f, this.topRadiusFactor);
					}
				}
			}
		}

		/// <summary>
		/// Reports the bottom edge of Bounds.
		/// </summary>
		public override float GetVerticalPosition()
		{
			return this.bounds.Bottom;
		}

		/// <summary>
		/// With a TopBottom gradient, the top cap gets solid Color2 and the bottom solid Color
		/// while the side keeps the gradient. Any other fill or gradient type is returned unchanged
		/// for every element.
		/// </summary>
		private ChartBackdrop GetElementFill(Cone3D.ConeElements element)
		{
			if (this.fillStyle.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
			{
				if (element == Cone3D.ConeElements.Top && this.fillStyle.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom)
				{
					return new ChartBackdrop(this.fillStyle.Color2, this.fillStyle.Alpha);
				}
				if (element == Cone3D.ConeElements.Bottom && this.fillStyle.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom)
				{
					return new ChartBackdrop(this.fillStyle.Color, this.fillStyle.Alpha);
				}
				return this.fillStyle;
			}
			else
			{
				return this.fillStyle;
			}
		}

		private Pen2 lineStyle;

		private ChartBackdrop fillStyle;

		private System.Drawing.RectangleF bounds;

		private float topRadiusFactor = 1f;

		private float depth = 1f;

		private enum ConeElements
		{
			Top,
			Bottom,
			Side
		}
	}
}
