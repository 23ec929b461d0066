/*
 * A closed four-point polyline for an axis-aligned rectangle, stored as the corners (x, y+h), (x,
 * y), (x+w, y) and (x+w, y+h). Drawing is skipped whenever any two corners coincide, as happens
 * with zero width or height.
 */
using System;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class RectangleShape : Polyline
	{
		public PointF BottomLeft {
			// Points[0], the corner at (x, y + height) written by Bounds.
			get{ return Points[0];}
			set{ Points[0] = value;}
		}

		public RectangleF Bounds {
			// Overwrites all four corners in place, in the four-element array allocated by the
			// private constructor.
			set {
				Points[1] = new PointF (value.X, value.Y);
				Points[2] = new PointF (value.X + value.Width, value.Y);
				Points[3] = new PointF (value.X + value.Width, value.Y + value.Height);
				Points[0] = new PointF (value.X, value.Y+value.Height);
			}
		}


		private RectangleShape () : base(new PointF[4] ) {
		}

		public override bool IsClosed {
			get{ return true;}
			// Setting true is ignored and setting false throws, so the shape always reports closed
			// and Polyline fills it whenever a fill style is set.
			set { if (!value) throw new System.ArgumentException ("Rectangle should be closed", "IsClosed"); }
		}

		public override float GetVerticalPosition() {
			// The Y of Points[0], which is y + height of the last bounds set.
			return Points[0].Y;
		}


		public RectangleShape(GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, 
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, float x, float y, float width, float height) : this(lineStyle, fillStyle, new RectangleF(x, y, width, height)) {}
		
		public RectangleShape(GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, 
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, RectangleF bounds) : this() {
			LineStyle = lineStyle;
			FillStyle = fillStyle;
			Bounds = bounds;
		}

		protected override void DrawContent(ProjectionRenderer renderer) {
			// E.g. width 0 makes Points[1] equal Points[2], so the method returns before drawing
			// anything; four distinct corners fall through to Polyline's fill and outline.
			HashSet<PointF> hashPoint = new HashSet<PointF>();
			foreach (var point in Points)
			{
				if (hashPoint.Contains(point))
					return;
				hashPoint.Add(point); 
			}
			base.DrawContent(renderer);
		}
		
	}
}
