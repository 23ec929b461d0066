/*
 * Describes an elliptical ring sector by its centre, inner and outer radii, and start and sweep
 * angles. It draws the sector with one FillSector call after fitting the fill to the outer
 * ellipse's bounding box. With its default values it is a full ellipse of radius 10 at the origin
 * with no hole.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class RingSector3D : SceneItem
	{
		
		# region properties and constructors
		
		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle;
		private GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
		private PointF center;
		private float innerRX;
		private float innerRY;
		private float outerRX;
		private float outerRY;
		private float startAngle;
		private float sweepAngle;
		
		public Backdrop FillStyle {
			get{ return fillStyle;}
			set{ fillStyle = value;}
		}
		
		public Line LineStyle {
			get{ return lineStyle;}
			set{ lineStyle = value;}
		}
		
		public PointF Center {
			get{ return center;}
			set{ center = value;}
		}
		
		public float InnerRX {
			get{ return innerRX;}
			set{ innerRX = value;}
		}
		
		public float InnerRY {
			get{ return innerRY;}
			set{ innerRY = value;}
		}
		
		public float OuterRX {
			get{ return outerRX;}
			set{ outerRX = value;}
		}
		
		public float OuterRY {
			get{ return outerRY;}
			set{ outerRY = value;}
		}
		
		public float StartAngle {
			get{ return startAngle;}
			set{ startAngle = value;}
		}
		
		public float SweepAngle {
			get{ return sweepAngle;}
			set{ sweepAngle = value;}
		}

		/// <summary>
		/// No fill or line style, item index -1 and no mouse handler.
		/// </summary>
		private RingSector3D() : this(null, null, -1, null)
		{
		}
		
		public RingSector3D(GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle) : this(fillStyle, lineStyle, -1, null)
		{
		}

		/// <summary>
		/// The "as" cast turns a handler object that is not an IMouseHandler into null rather than
		/// throwing.
		/// </summary>
		public RingSector3D(GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, int itemIndex, object mouseHandler) : base(itemIndex, mouseHandler as IMouseHandler)
		{
			Center = new PointF(0, 0);
			// Inner radii of 0 give a solid pie, and the sweep of 6.2831855 radians is a full
			// turn.
			innerRX = 0;
			innerRY = 0;
			outerRX = 10;
			outerRY = 10;
			startAngle = 0;
			sweepAngle = 6.2831855f;
			this.fillStyle = fillStyle;
			this.lineStyle = lineStyle;
		}

		# endregion


		protected override void DrawContent(ProjectionRenderer renderer) {
			// Requires a non-null fill style. The rectangle is the outer ellipse's bounding box;
			// e.g. centre (5,5) with radii 10 and 4 gives (-5, 1, 20, 8), whatever the angles.
			fillStyle.FitToRectangle(new RectangleF(center.X - outerRX, center.Y - outerRY, 2 * outerRX, 2 * outerRY));

			renderer.FillSector(
				lineStyle, 
				fillStyle, 
				center, 
				innerRX, 
				innerRY, 
				outerRX, 
				outerRY, 
				startAngle, 
				sweepAngle, 
				true
				);

		}


	}
}
