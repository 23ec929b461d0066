/*
 * Area item that draws its points as a curve, passing every value to the renderer's FillCurve.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class TensionCurve3D : AreaItem
	{
		# region constructors and properties
	
		/// <summary>
		/// Passed unchanged to FillCurve; the line, fill, width and points are kept by the AreaItem
		/// base.
		/// </summary>
		private float tension;

	
		public float Tension {
			get {return tension;}
			set {tension = value;}
		}
		

		public TensionCurve3D(GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, float width, float tension, PointF[] pointData) :
			base(
			lineStyle, 
			fillStyle, 
			width, 
			pointData)
		{
			this.tension = tension;
		}

		#endregion


		protected override void DrawContent(ProjectionRenderer renderer) {
			renderer.FillCurve(LineStyle, FillStyle, Width, Tension, PointData );
		}
	}
}
