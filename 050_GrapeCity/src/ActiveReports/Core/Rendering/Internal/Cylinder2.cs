/*
 * Describes an elliptical cylinder sector for 3D chart drawing. It holds outer and inner radii for
 * each axis, a height, start and sweep angles, and a pen and backdrop. The constructor fixes the
 * outer radii and sets the inner ones to zero. InnerFactor and Depth then rescale these radii, and
 * the bounds properties report both ellipses centred on the origin. Rendering passes the object
 * itself to the graphics' Draw method.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Cylinder2 : ChartDrawable
	{
		#region Properties
		private Pen2 lineStyle;
		public Pen2 LineStyle
		{
			get { return lineStyle; }
			set { lineStyle = value; }
		}

		private ChartBackdrop fillStyle;
		public ChartBackdrop FillStyle
		{
			get { return fillStyle; }
			set { fillStyle = value; }
		}

		private float radiusX;
		private float radiusY;
		private float innerRadiusX;
		private float innerRadiusY;

		/// <summary>
		/// Write-only: derives the inner radii from the current outer ones, e.g. rx 10 and ry 6
		/// with a factor of 0.5 give inner radii of 5 and 3.
		/// </summary>
		public float InnerFactor
		{
			set
			{
				innerRadiusX = radiusX * value;
				innerRadiusY = radiusY * value;
			}
		}

		/// <summary>
		/// Ties the vertical radii to the horizontal ones. Combined with InnerFactor the order of
		/// the two setters does not matter: rx 10, factor 0.5 and depth 0.4 give radiusY 4 and
		/// innerRadiusY 2 either way.
		/// </summary>
		public float Depth
		{
            set
			{
				this.radiusY = value * radiusX;
				this.innerRadiusY = value * innerRadiusX;
			}
		}

		private PointF center;
		public PointF Center
		{
			get { return center;}
			set { center = value;}
		}

		public RectangleF OuterBounds
		{
			get
			{
				// Centred on the origin, not on Center.
				return new RectangleF(-radiusX, -radiusY, 2*radiusX, 2*radiusY);
			}
		}
		
		public RectangleF InnerBounds
		{
			get
			{
				// Zero inner radii, the constructor's default, give RectangleF.Empty instead of a
				// zero-size rectangle.
				if(innerRadiusX == 0 && innerRadiusY == 0)
					return RectangleF.Empty;
				else
					return new RectangleF(-innerRadiusX, -innerRadiusY, 2*innerRadiusX, 2*innerRadiusY);
			}
		}

		private float height;
		public float Height
		{
			get { return height; }
		}

		private float startAngle;
		public float StartAngle
		{
			get { return startAngle; }
		}


		private float sweepAngle;
		public float SweepAngle
		{
			get { return sweepAngle; }
		}
		#endregion Properties

		#region ctor
		public Cylinder2(Pen2 lineStyle, ChartBackdrop fillStyle, PointF center, float rx, float ry, float height, float startAngle, float sweepAngle)
		{
            float innerFactor = 0F;
            this.lineStyle = lineStyle;
            this.fillStyle = fillStyle;
			this.center = center;

			this.radiusX = rx;
			this.radiusY = ry;
			this.innerRadiusX = radiusX * innerFactor;
			this.innerRadiusY = radiusY * innerFactor;

			this.height = height;
			this.startAngle = startAngle;
			this.sweepAngle = sweepAngle;
		}
		#endregion ctor

		#region draw
		protected override void Render(Graphics3DBase graphics)
		{
			graphics.Draw(new ChartDrawable[]{this});
		}
		#endregion draw
	}
}
