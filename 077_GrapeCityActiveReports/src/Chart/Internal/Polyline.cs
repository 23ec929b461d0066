/*
 * Stores a point sequence with an optional stroke and fill and renders it. A fill is drawn only
 * for a closed shape that has a fill style, and the outline is drawn whenever a line style is set.
 * Constructors that take no join use a round join.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	// polyline
	internal class Polyline : SceneItem
	{
		# region constructors and properties

		private GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
		private LineJoin lineJoin;
		private PointF[] points;
		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle;
		private bool isClosed;

		/// <summary>
		/// Leaves points and styles null and the join at its enum default, so Points must be set
		/// before drawing.
		/// </summary>
		public Polyline(){}

		public Polyline ( GrapeCity.ActiveReports.Chart.Graphics.Line style, PointF[] points ):this(style, points, LineJoin.Round) {
		}

		public Polyline ( GrapeCity.ActiveReports.Chart.Graphics.Line style, PointF[] points, LineJoin lineJoin) {
			lineStyle = style;
			// The array is kept by reference, so later changes made by the caller show up when the
			// shape is drawn.
			this.points = points;
			this.lineJoin = lineJoin;
		}

		/// <summary>
		/// No line style is given, so nothing is stroked unless LineStyle is set later.
		/// </summary>
		public Polyline ( PointF[] points )
			: this ( null, points ) {
		}

		public Polyline ( GrapeCity.ActiveReports.Chart.Graphics.Line style, PointF startPoint, PointF endPoint )
			: this ( style, new PointF[] { startPoint, endPoint } ) {
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop FillStyle  {
			get{ return fillStyle;}
			set{ fillStyle = value;}
		}
	
		public GrapeCity.ActiveReports.Chart.Graphics.Line LineStyle  {
			get{ return lineStyle;}
			set{ lineStyle = value;}
		}

		public PointF[] Points  {
			get{ return points;}
			set{ points = value;}
		}

		/// <summary>
		/// Virtual so that a subclass can pin the value; the draw code reads this property, not the
		/// field.
		/// </summary>
		public virtual bool IsClosed  {
			get{ return isClosed;}
			set{ isClosed = value;}
		}

		public LineJoin LineJoin  {
			get{ return lineJoin;}
			set{ lineJoin = value;}
		}
	
		#endregion
		
		protected override void DrawContent(ProjectionRenderer renderer) 
		{
			// The fill goes first so that the outline is painted on top of it. An open polyline is
			// never filled, even when it has a fill style.
			if(fillStyle != null && IsClosed == true)
				renderer.FillPolygon(FillStyle, Points);
			// IsClosed also tells the renderer to join the last point back to the first.
			if(lineStyle !=null )
					renderer.DrawPolylineJoined(LineStyle, Points, IsClosed, LineJoin);
		}
		
	}
}
