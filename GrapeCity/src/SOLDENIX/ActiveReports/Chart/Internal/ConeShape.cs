/*
 * Draws a 3-D cone or truncated cone standing on Bounds, with two elliptical caps and a tapered
 * side, through the projected axes of a GraphicsStateBase. Sharpness sets how much one end
 * shrinks, and SpikeDirection sets which end that is. Rendering takes two passes. Caps facing away
 * are drawn in pass 0, before the side, and caps facing the viewer are drawn in pass 1, over it.
 * With a vertical gradient backdrop, each cap gets one solid end colour.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Shapes;
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ConeShape : ShapeBase2
	{
		private enum ConeElements
		{
			Top,
			Bottom,
			Side
		}
		private Line line;
		private Backdrop backdrop;
		private RectangleF bounds;
		/// <summary>
		/// The default of 1 gives both ends scale 1, so the shape is a cylinder; the setter keeps
		/// values within 0 to 10.
		/// </summary>
		private float sharpness = 1f;
		/// <summary>
		/// Ratio of the depth radius to the width radius; 1 gives circular cross-sections, 0.5
		/// gives ellipses half as deep as wide.
		/// </summary>
		private float baseWidth = 1f;
		private SpikeDirections spikeDirection;
		public Line Line
		{
			get
			{
				return line;
			}
			set
			{
				line = value;
			}
		}
		public Backdrop Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				backdrop = value;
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
		public float Sharpness
		{
			get
			{
				return sharpness;
			}
			set
			{
				// At 0 the narrow end shrinks to a point; at 10 it shrinks to a tenth of the base.
				if (value < 0f || value > 10f)
				{
					throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(16484), value, ResourceStringTable.GetResourceString(16399));
				}
				sharpness = value;
			}
		}
		public float BaseWidth
		{
			get
			{
				return baseWidth;
			}
			set
			{
				// Zero is allowed and flattens the caps to lines of no depth.
				if (value < 0f)
				{
					throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(16419), value, ResourceStringTable.GetResourceString(20416));
				}
				baseWidth = value;
			}
		}
		public SpikeDirections SpikeDirection
		{
			get
			{
				return spikeDirection;
			}
			set
			{
				spikeDirection = value;
			}
		}
		public ConeShape(Line line, Backdrop backdrop, RectangleF bounds)
			: base()
		{
			this.line = line;
			this.backdrop = backdrop;
			this.bounds = bounds;
		}
		protected override void ProcessRender(GraphicsStateBase state)
		{
			using (new GraphicsStateBase.RenderScope(state))
			{
				Vector3 axisX = state.SecondVector;
				Vector3 axisY = state.ThirdVector;
				// The depth axis is the negated cross vector, so +axisZ and -axisZ give the two
				// cap planes opposite facings.
				Vector3 axisZ = -state.CrossVector;
				float radiusX = bounds.Width / 2f;
				float radiusZ = bounds.Width / 2f * baseWidth;
				float height = bounds.Height;
				// Moves the origin to the centre of the bottom cap: the left edge plus radiusX
				// along X, and Y along the vertical axis.
				Vector3 origin = state.FirstVector;
				origin += axisX * (bounds.X + radiusX);
				origin += axisY * bounds.Y;
				// Sharpness 0.5 gives topScale 0.5 and bottomScale 1; sharpness 4 gives topScale 1
				// and bottomScale 0.25; Down then swaps the two.
				bool flag = sharpness <= 1f;
				float topScale = (flag ? sharpness : 1f);
				float bottomScale = (flag ? 1f : (1f / sharpness));
				if (SpikeDirection == SpikeDirections.Down)
				{
					float temp = topScale;
					topScale = bottomScale;
					bottomScale = temp;
				}
				// A visible cap gets pass 1, so it is painted after the side; a hidden cap gets
				// pass 0, so the side covers it.
				int bottomPass = state.CheckInsideVisible(origin, axisX, -axisZ) ? 1 : 0;
				int topPass = state.CheckInsideVisible(origin + axisY * height, axisX, axisZ) ? 1 : 0;
				int sidePass = 0;
				// Cap ellipse bounds centred on the cap origin; width 40, baseWidth 0.5 and scale
				// 1 give (-20, -10, 40, 20).
				RectangleF rect = new RectangleF((0f - radiusX) * bottomScale, (0f - radiusZ) * bottomScale, 2f * radiusX * bottomScale, 2f * radiusZ * bottomScale);
				RectangleF rect2 = new RectangleF((0f - radiusX) * topScale, (0f - radiusZ) * topScale, 2f * radiusX * topScale, 2f * radiusZ * topScale);
				for (int pass = 0; pass < 2; pass++)
				{
					// A scale of 0 means that end is a point, so its cap is skipped.
					if (pass == bottomPass && bottomScale != 0f)
					{
						Backdrop bottomBackdrop = GetElementBackdrop(ConeElements.Bottom);
						bottomBackdrop.FitToRectangle(rect);
						state.SetVectors(origin, axisX, -axisZ);
						state.DrawBackdropRadialFill(line, bottomBackdrop, new PointF(0f, 0f), 0f, 0f, rect.Width / 2f, rect.Height / 2f, 0f, 2f * (float)Math.PI, false);
					}
					if (pass == topPass && topScale != 0f)
					{
						Backdrop topBackdrop = GetElementBackdrop(ConeElements.Top);
						topBackdrop.FitToRectangle(rect2);
						state.SetVectors(origin + axisY * height, axisX, axisZ);
						state.DrawBackdropRadialFill(line, topBackdrop, new PointF(0f, 0f), 0f, 0f, rect2.Width / 2f, rect2.Height / 2f, 0f, 2f * (float)Math.PI, false);
					}
					// The side is drawn in pass 0 after any hidden caps, and only when there is
					// height to span.
					if (pass == sidePass && height >= float.Epsilon)
					{
						Backdrop sideBackdrop = GetElementBackdrop(ConeElements.Side);
						sideBackdrop.FitToRectangle(bounds);
						// The side starts at the end it is drawn from and tapers to the other
						// end, by the ratio of the two scales.
						if (SpikeDirection == SpikeDirections.Up)
						{
							state.SetVectors(origin, axisX, axisZ);
							// The divisor here is bottomScale, which is 1 or 1/sharpness and so
							// never 0.
							state.DrawBackdropGradientFill(null, sideBackdrop, new PointF(0f, 0f), rect, height, 0f, 2f * (float)Math.PI, topScale / bottomScale);
						}
						else
						{
							// Drawn from the top plane with X mirrored, tapering down by the
							// inverse ratio.
							state.SetVectors(origin + axisY * height, -axisX, axisZ);
							state.DrawBackdropGradientFill(null, sideBackdrop, new PointF(0f, 0f), rect2, height, 0f, 2f * (float)Math.PI, bottomScale / topScale);
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns the shared backdrop itself, not a copy, except for caps under a vertical
		/// gradient: the top cap gets a solid Color2 and the bottom cap a solid Color, both with
		/// the original alpha.
		/// </summary>
		private Backdrop GetElementBackdrop(ConeElements element)
		{
			if (backdrop.Style != BackdropStyle.Gradient)
			{
				return backdrop;
			}
			if (element == ConeElements.Top && backdrop.Gradient == GradientType.Vertical)
			{
				return new Backdrop(backdrop.Color2, backdrop.Alpha);
			}
			if (element == ConeElements.Bottom && backdrop.Gradient == GradientType.Vertical)
			{
				return new Backdrop(backdrop.Color, backdrop.Alpha);
			}
			return backdrop;
		}
		/// <summary>
		/// RectangleF.Bottom is Y plus Height, the far vertical edge of Bounds.
		/// </summary>
		public override float GetBottom()
		{
			return bounds.Bottom;
		}
	}
}
