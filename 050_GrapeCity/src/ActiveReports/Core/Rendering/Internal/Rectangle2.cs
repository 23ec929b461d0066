/*
 * Treats a four-point closed polyline as a rectangle. Bounds writes the corners in the order
 * (X,Y+H), (X,Y), (X+W,Y), (X+W,Y+H). Rendering uses a plain FillRect while the corners stay
 * axis-aligned and no border is drawn, and otherwise uses the base polyline drawing.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Rectangle2 : Polyline3D
	{
		private Rectangle2() : base(new PointF[4]) {}

		public PointF BottomLeft
		{
			get { return Points[0];}
			set { Points[0] = value;}
		}

		public RectangleF Bounds
		{
			// Rebuilt from Points[1] and Points[3], so moving either corner changes the reported
			// bounds.
			get { return new RectangleF(Points[1], new SizeF(Points[3].X - Points[1].X, Points[3].Y - Points[1].Y));}
			set 
			{
                Points[1] = new PointF(value.X, value.Y);
				Points[2] = new PointF(value.X + value.Width, value.Y);
				Points[3] = new PointF(value.X + value.Width, value.Y + value.Height);
				Points[0] = new PointF(value.X, value.Y + value.Height);
			}
		}

		#region Closed
		/// <summary>
		/// Always closed: setting false throws an ArgumentException, and setting true is ignored.
		/// </summary>
		public override bool IsClosed
		{
			get { return true; }
			set
			{
				if(!value)
					throw new ArgumentException("Rectangle should be closed");
			}
		}
		#endregion Closed

		#region ctor
		public Rectangle2(Pen2 lineStyle, ChartBackdrop fillStyle, float x, float y, float width, float height) : this(lineStyle, fillStyle, new RectangleF(x, y, width, height))
		{
		}


		public Rectangle2(Pen2 lineStyle, ChartBackdrop fillStyle, RectangleF bounds) : this()
		{
			LineStyle = lineStyle;
			FillStyle = fillStyle;
			Bounds = bounds;
		}
		#endregion ctor

		#region draw
		protected override void Render(Graphics3DBase graphics)
		{
			PointF[] points = Points;
			// If either pair of diagonal corners coincides, for example with zero width and
			// height, nothing is drawn.
			if(points[1] == points[3] || points[0] == points[2])
				return;

			// Any corner moved off the axis-aligned layout, for example through BottomLeft or
			// Points, or a visible border forces polyline drawing.
			if(points[0].X != points[1].X ||
				points[2].X != points[3].X ||
				points[1].Y != points[2].Y ||
				points[3].Y != points[0].Y ||
				LineStyle != null && LineStyle.Style != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None && LineStyle.Style != 0) //not rectangular or has border
				base.Render(graphics);
			else // rectangular, no border
				graphics.FillRect(LineStyle, FillStyle, Bounds, LineStyle != null ? LineStyle.IsCentered : false);
		}

        /// <summary>
        /// Returns Points[0].Y, which Bounds sets to Y + Height.
        /// </summary>
        public override float GetVerticalPosition()
        {
            return Points[0].Y;
        }
		#endregion draw
	}
}
