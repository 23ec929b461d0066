/*
 * Holds the shared state of strip-like chart shapes: the points, a Width, the outline pen and the
 * fill. It does no drawing itself; FilledSpline3D and ThickLine3D read these values in their own
 * Render.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class PolylineBase : ChartDrawable
	{
		public System.Drawing.PointF[] PointData
		{
			get
			{
				return this.pointData;
			}
			set
			{
				this.pointData = value;
			}
		}

		/// <summary>
		/// Extent of the strip as each subclass uses it; ThickLine3D treats it as the distance from
		/// its front face to its back face.
		/// </summary>
		public float Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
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

		public PolylineBase(Pen2 lineStyle, ChartBackdrop fillStyle, float width, System.Drawing.PointF[] pointData)
		{
			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.width = width;
			this.pointData = pointData;
		}

		private System.Drawing.PointF[] pointData;

		private float width;

		private Pen2 lineStyle;

		private ChartBackdrop fillStyle;
	}
}
