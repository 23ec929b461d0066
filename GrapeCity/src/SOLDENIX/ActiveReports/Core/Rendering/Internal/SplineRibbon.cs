/*
 * Draws a ribbon along a smooth curve through PointData, handing pen, fill, Width and Tension to
 * the viewport in one call.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SplineRibbon : RibbonBase
	{
		/// <summary>
		/// Stores the tension.
		/// </summary>
		private float tension;

		public float Tension
		{
			get
			{
				return tension;
			}
			set
			{
				tension = value;
			}
		}


		public SplineRibbon(Pen2 line, BackdropFill fill, float width, float curveTension, PointF[] points)
			: base(line, fill, width, points)
		{
			tension = curveTension;
		}



		protected override void RenderContent(Viewport3D viewport)
		{
			viewport.FillCurveBackdrop(LineStyle, FillStyle, Width, Tension, PointData);
		}
	}
}
