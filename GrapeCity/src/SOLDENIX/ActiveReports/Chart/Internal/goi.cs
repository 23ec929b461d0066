/*
 * Defines three chart shapes that extend ShapeBase2, each holding drawing parameters set through
 * its constructor and properties and drawing itself in ProcessRender through a GraphicsStateBase.
 * BackdropCircle sizes its backdrop to the ellipse's bounding box before drawing a radial fill.
 * LineEllipse keeps base half-sizes alongside scaled ones, and the scaled ones stay zero until
 * ScaleX is assigned. TextLabel2 draws a string at a point, with optional line and backdrop.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class BackdropCircle : ShapeBase2
	{
		private Backdrop backdrop;
		private Line line;
		private PointF center;
		private float startValue;
		private float endValue;
		private float radiusX;
		private float radiusY;
		private float startAngle;
		private float sweepAngle;

		/// <summary>The ellipse's backdrop</summary>
		public Backdrop Backdrop
		{
			get
			{
				return this.backdrop;
			}
			set
			{
				this.backdrop = value;
			}
		}

		/// <summary>The ellipse's border line</summary>
		public Line Line
		{
			get
			{
				return this.line;
			}
			set
			{
				this.line = value;
			}
		}

		/// <summary>Ellipse center</summary>
		public PointF Center
		{
			get
			{
				return this.center;
			}
			set
			{
				this.center = value;
			}
		}

		public float StartValue
		{
			get
			{
				return this.startValue;
			}
			set
			{
				this.startValue = value;
			}
		}

		public float EndValue
		{
			get
			{
				return this.endValue;
			}
			set
			{
				this.endValue = value;
			}
		}

		public float RadiusX
		{
			get
			{
				return this.radiusX;
			}
			set
			{
				this.radiusX = value;
			}
		}

		public float RadiusY
		{
			get
			{
				return this.radiusY;
			}
			set
			{
				this.radiusY = value;
			}
		}

		public float StartAngle
		{
			get
			{
				return this.startAngle;
			}
			set
			{
				this.startAngle = value;
			}
		}

		public float SweepAngle
		{
			get
			{
				return this.sweepAngle;
			}
			set
			{
				this.sweepAngle = value;
			}
		}

		/// <summary>
		/// Chains to the full constructor with no backdrop or line, z-index -1 and no mouse
		/// handler.
		/// </summary>
		private BackdropCircle()
			: this(null, null, -1, null)
		{
		}

		public BackdropCircle(Backdrop backdrop, Line line)
			: this(backdrop, line, -1, null)
		{
		}

		/// <summary>
		/// The handler is cast with "as", so an object that does not implement IMouseHandler
		/// reaches the base as null. Defaults are a centre at the origin, both radii 10, start
		/// angle 0 and a sweep of 2π (about 6.283).
		/// </summary>
		public BackdropCircle(Backdrop backdrop, Line line, int zIndex, object handler)
			: base(zIndex, handler as GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler)
		{
			this.Center = new PointF(0f, 0f);
			this.startValue = 0f;
			this.endValue = 0f;
			this.RadiusX = 10f;
			this.RadiusY = 10f;
			this.StartAngle = 0f;
			this.SweepAngle = 2f * (float)Math.PI;
			this.Backdrop = backdrop;
			this.Line = line;
		}

		protected override void ProcessRender(GraphicsStateBase graphics)
		{
			// Backdrop must be non-null here. It is fitted to the ellipse's bounding box before
			// the fill is drawn. For example, centre (50, 40) with radii 10 and 5 gives the
			// rectangle (40, 35, 20, 10).
			this.backdrop.FitToRectangle(new RectangleF(this.center.X - this.radiusX, this.center.Y - this.radiusY, 2f * this.radiusX, 2f * this.radiusY));
			graphics.DrawBackdropRadialFill(this.Line, this.Backdrop, this.Center, this.startValue, this.endValue, this.RadiusX, this.RadiusY, this.StartAngle, this.SweepAngle, true);
		}
	}

	internal sealed class LineEllipse : ShapeBase2
	{
		private Line line;
		private Backdrop backdrop;
		private PointF center;
		private float baseHalfWidth;
		private float baseHalfHeight;
		private float halfWidth;
		private float halfHeight;
		private float gap;
		private float offset;
		private float thickness;

		public Line Line
		{
			get
			{
				return this.line;
			}
			set
			{
				this.line = value;
			}
		}

		public Backdrop Backdrop
		{
			get
			{
				return this.backdrop;
			}
			set
			{
				this.backdrop = value;
			}
		}

		/// <summary>
		/// Rescales both axes from the base half-sizes. For example, base 20 by 10 with value 0.5
		/// gives half-sizes 10 by 5.
		/// </summary>
		public float ScaleX
		{
			set
			{
				this.halfWidth = this.baseHalfWidth * value;
				this.halfHeight = this.baseHalfHeight * value;
			}
		}

		/// <summary>
		/// Makes height a ratio of width on both the base and the scaled sizes. For example, value
		/// 0.5 with baseHalfWidth 20 and halfWidth 10 gives baseHalfHeight 10 and halfHeight 5. A
		/// later ScaleX recomputes halfHeight from this new base.
		/// </summary>
		public float ScaleY
		{
			set
			{
				this.baseHalfHeight = value * this.baseHalfWidth;
				this.halfHeight = value * this.halfWidth;
			}
		}

		public PointF Center
		{
			get
			{
				return this.center;
			}
			set
			{
				this.center = value;
			}
		}

		/// <summary>
		/// Centred on the origin rather than on Center, and built from the unscaled half-sizes.
		/// </summary>
		public RectangleF BaseBounds
		{
			get
			{
				return new RectangleF(-this.baseHalfWidth, -this.baseHalfHeight, 2f * this.baseHalfWidth, 2f * this.baseHalfHeight);
			}
		}

		public RectangleF Bounds
		{
			get
			{
				// Empty only when both scaled half-sizes are zero, which is the state right after
				// construction.
				if (this.halfWidth == 0f && this.halfHeight == 0f)
				{
					return RectangleF.Empty;
				}
				return new RectangleF(-this.halfWidth, -this.halfHeight, 2f * this.halfWidth, 2f * this.halfHeight);
			}
		}

		public float Gap
		{
			get
			{
				return this.gap;
			}
		}

		public float Offset
		{
			get
			{
				return this.offset;
			}
		}

		public float Thickness
		{
			get
			{
				return this.thickness;
			}
		}

		public LineEllipse(Line line, Backdrop backdrop, PointF center, float halfWidth, float halfHeight, float gap, float offset, float thickness)
		{
			// A scale of zero leaves the scaled half-sizes at zero, so Bounds is empty until
			// ScaleX is set.
			float scale = 0f;
			this.Line = line;
			this.Backdrop = backdrop;
			this.Center = center;
			this.baseHalfWidth = halfWidth;
			this.baseHalfHeight = halfHeight;
			this.halfWidth = this.baseHalfWidth * scale;
			this.halfHeight = this.baseHalfHeight * scale;
			this.gap = gap;
			this.offset = offset;
			this.thickness = thickness;
		}

		protected override void ProcessRender(GraphicsStateBase graphics)
		{
			// Passes this shape to DrawCollection as a one-element array.
			graphics.DrawCollection(new ShapeBase2[] { this });
		}
	}

	internal sealed class TextLabel2 : ShapeBase2
	{
		private TextStyle textStyle;
		private PointF location;
		private string text;
		private Line line;
		private Backdrop backdrop;

		/// <summary>Style to apply to the string to draw</summary>
		public TextStyle TextStyle
		{
			get
			{
				return this.textStyle;
			}
			set
			{
				this.textStyle = value;
			}
		}

		/// <summary>Location at which the string will be drawn</summary>
		public PointF Location
		{
			get
			{
				return this.location;
			}
			set
			{
				this.location = value;
			}
		}

		/// <summary>String that will be drawn</summary>
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

		public Line Line
		{
			get
			{
				return this.line;
			}
			set
			{
				this.line = value;
			}
		}

		/// <summary>Backdrop to use</summary>
		public Backdrop Backdrop
		{
			get
			{
				return this.backdrop;
			}
			set
			{
				this.backdrop = value;
			}
		}

		protected override void ProcessRender(GraphicsStateBase graphics)
		{
			graphics.DrawLabel(this.TextStyle, this.Location, this.Text, this.Line, this.Backdrop, true);
		}

		/// <summary>
		/// Line and Backdrop are not set here, so they stay null unless assigned, and DrawLabel
		/// receives them as they are.
		/// </summary>
		public TextLabel2(TextStyle textStyle, PointF location, string text)
		{
			this.TextStyle = textStyle;
			this.Location = location;
			this.Text = text;
		}
	}
}
