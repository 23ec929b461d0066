/*
 * Fills a strip along a spline: Render passes the line style, fill, Width, Tension and points
 * straight to Graphics3DBase.FillStrip, which does all the geometry.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class FilledSpline3D : PolylineBase
	{
		public FilledSpline3D(Pen2 lineStyle, ChartBackdrop fillStyle, float width, float tension, System.Drawing.PointF[] pointData) : base(lineStyle, fillStyle, width, pointData)
		{
			this.tension = tension;
		}

		protected override void Render(Graphics3DBase graphics)
		{
			graphics.FillStrip(this.LineStyle, this.FillStyle, this.Width, this.Tension, this.PointData);
		}

		/// <summary>
		/// Curve tension passed on to FillStrip; no range is checked here.
		/// </summary>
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

		private float tension;
	}
}
