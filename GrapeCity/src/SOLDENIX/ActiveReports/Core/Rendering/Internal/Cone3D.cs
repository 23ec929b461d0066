/*
 * Draws a cone or truncated cone on the viewport's current plane: an elliptical bottom cap at
 * bounds.Y, a side surface Height tall, and an elliptical top cap. The wider end always gets half
 * of bounds.Width as its X radius, and TopRadiusFactor sets the other end relative to it. Depth
 * sets each ellipse's second radius as a multiple of its X radius. Caps facing away from the
 * observer are painted in a first pass before the side, and facing caps in a second pass over it.
 * GetElementFill turns a top-to-bottom gradient into solid colors on the two caps.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Cone3D : Drawable
	{
		/// <summary>
		/// Holds cone elements
		/// </summary>
		private enum ConeElements
		{
			Top,
			Bottom,
			Side
		}

		/// <summary>
		/// Radius factor of the top
		/// </summary>
		private float topRadiusFactor = 1;

		/// <summary>
		/// Cone depth factor
		/// </summary>
		private float depth = 1;

		/// <summary>
		/// Border properties
		/// </summary>
		private Pen2 lineStyle;

		/// <summary>
		/// Fill properties
		/// </summary>
		private BackdropFill fillStyle;

		/// <summary>
		/// Position of the cone
		/// </summary>
		private RectangleF bounds;

		public Pen2 LineStyle
		{
			get
			{
				return lineStyle;
			}
			set
			{
				lineStyle = value;
			}
		}

		public BackdropFill FillStyle
		{
			get
			{
				return fillStyle;
			}
			set
			{
				fillStyle = value;
			}
		}

		public RectangleF Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		public float TopRadiusFactor
		{
			get
			{
				return topRadiusFactor;
			}
			set
			{
				// Accepts 0 through 10 inclusive; 0 makes the top a point, and values above 1 make
				// the top the wider end.
				if (value < 0 || value > 10)
				{
					throw new ArgumentOutOfRangeException("Cone3D.TopRadiusFactor", (object)value, "Should be positive and less than 10");
				}
				topRadiusFactor = value;
			}
		}

		public float Depth
		{
			get
			{
				return depth;
			}
			set
			{
				// Zero is accepted and flattens both caps, since each ellipse's second radius
				// becomes 0.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Cone3D.Depth", (object)value, "Should be positive");
				}
				depth = value;
			}
		}

		public Cone3D(Pen2 line, BackdropFill fill, RectangleF rect)
		{
			lineStyle = line;
			fillStyle = fill;
			bounds = rect;
		}



		/// <summary>
		/// The main Paint function
		/// </summary>
		/// <param name="viewport">Given graphic surface</param>
		protected override void RenderContent(Viewport3D viewport)
		{
			using (new Viewport3D.StateScope(viewport))
			{
				Vector3d axisX = viewport.PlaneAxisX;
				Vector3d axisY = viewport.PlaneAxisY;
				Vector3d normal = -viewport.PlaneNormal;
				float radiusX = bounds.Width / 2;
				// The second radius also comes from Width, scaled by Depth: Width 40 and Depth 0.5
				// give radii 20 and 10.
				float radiusY = bounds.Width / 2 * depth;
				float height = bounds.Height;

				Vector3d baseCenter = viewport.PlaneOrigin;
				baseCenter += axisX * (bounds.X + radiusX) + axisY * bounds.Y;

				// Keeps the wider end at full size: factor 0.5 gives top 0.5 and bottom 1, and
				// factor 2 gives top 1 and bottom 0.5, so with Width 40 the smaller end's X radius
				// is 10.
				bool topIsSmaller = topRadiusFactor <= 1;
				float topScale = topIsSmaller ? topRadiusFactor : 1;
				float bottomScale = topIsSmaller ? 1 : 1 / topRadiusFactor;

				// Each cap is drawn in pass 1 if it faces the observer and in pass 0 if not. The
				// side is always pass 0, after any hidden cap, so it covers hidden caps and is
				// covered by facing ones. The bottom plane uses -normal and the top plane normal
				// as its Y axis, so the caps face opposite ways.
				int bottomPass = viewport.IsPlaneOrientedToObserver(baseCenter, axisX, -normal) ? 1 : 0;
				int topPass = viewport.IsPlaneOrientedToObserver(baseCenter + axisY * height, axisX, normal) ? 1 : 0;
				int sidePass = 0;
				RectangleF bottomRect = new RectangleF(-radiusX * bottomScale, -radiusY * bottomScale, 2 * radiusX * bottomScale, 2 * radiusY * bottomScale);
				RectangleF topRect = new RectangleF(-radiusX * topScale, -radiusY * topScale, 2 * radiusX * topScale, 2 * radiusY * topScale);

				for (int pass = 0; pass < 2; pass++)
				{
					if (pass == bottomPass)
					{
						BackdropFill bottomFill = GetElementFill(ConeElements.Bottom);
						bottomFill.FitToRectangle(bottomRect);
						viewport.SetPlane(baseCenter, axisX, -normal);
						viewport.FillSectorBackdrop(lineStyle, bottomFill, new PointF(0, 0), 0, 0, bottomRect.Width / 2, bottomRect.Height / 2, 0, 2 * (float)Math.PI, false);
					}

					if (pass == topPass)
					{
						BackdropFill topFill = GetElementFill(ConeElements.Top);
						topFill.FitToRectangle(topRect);

						// A top scale of 0 means a pointed cone, so no top ellipse is drawn,
						// though the fill is still fitted.
						if (topScale != 0)
						{
							viewport.SetPlane(baseCenter + axisY * height, axisX, normal);
							viewport.FillSectorBackdrop(lineStyle, topFill, new PointF(0, 0), 0, 0, topRect.Width / 2, topRect.Height / 2, 0, 2 * (float)Math.PI, false);
						}
					}

					if (pass == sidePass)
					{
						viewport.SetPlane(baseCenter, axisX, normal);
						// The side is painted with no pen, from the full bottom rectangle, with
						// topRadiusFactor passed unchanged.
						viewport.DrawSectorBackdrop(null, GetElementFill(ConeElements.Side), new PointF(0, 0), bottomRect, height, 0, 2 * (float)Math.PI, topRadiusFactor);
					}
				}
			}
		}

		/// <summary>
		/// Reports the bounds' bottom edge, that is Y plus Height.
		/// </summary>
		public override float GetVerticalPosition()
		{
			return bounds.Bottom;
		}

		/// <summary>
		/// With a TopBottom gradient the top cap gets solid Color2 and the bottom cap solid Color;
		/// the side, other gradient types and non-gradient fills keep the fill object itself.
		/// </summary>
		private BackdropFill GetElementFill(ConeElements element)
		{
			if (fillStyle.Style == BackdropStyle.Gradient)
			{
				if (element == ConeElements.Top && fillStyle.Gradient == GradientType.TopBottom)
				{
					return new BackdropFill(fillStyle.Color2, fillStyle.Alpha);
				}

				if (element == ConeElements.Bottom && fillStyle.Gradient == GradientType.TopBottom)
				{
					return new BackdropFill(fillStyle.Color, fillStyle.Alpha);
				}

				return fillStyle;
			}
			return fillStyle;
		}
	}
}
