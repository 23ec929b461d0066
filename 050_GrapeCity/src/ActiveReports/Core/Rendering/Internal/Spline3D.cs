/*
 * Strokes a curve through Points in the current plane with LineStyle and Tension using
 * Graphics3DBase.DrawPolyline; it has no fill.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Spline3D : ChartDrawable
	{
		public System.Drawing.PointF[] Points
		{
			get
			{
				return this.points;
			}
			set
			{
				this.points = value;
			}
		}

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

		public float Tension
		{
			get
			{
				return this.tension;
			}
			set
			{
				this.tension = value;
			}
		}

		public Spline3D()
		{
		}

		public Spline3D(Pen2 lineStyle, System.Drawing.PointF[] pointData)
		{
			this.lineStyle = lineStyle;
			this.points = pointData;
		}

		protected override void Render(Graphics3DBase graphics)
		{
			// Null or single-point data draws nothing, since a curve needs at least two points.
			if (this.points != null && this.points.Length > 1)
			{
				graphics.DrawPolyline(this.LineStyle, this.Tension, this.points);
			}
		}

		/// <summary>
		/// Same value the tension field starts with.
		/// </summary>
		public const float DEF_TENSION = 0.5f;

		private Pen2 lineStyle;

		private System.Drawing.PointF[] points;

		private float tension = 0.5f;
	}
}
