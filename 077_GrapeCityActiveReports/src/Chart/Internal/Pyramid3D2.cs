/*
 * Draws a regular prism, frustum or pyramid with VertexCount sides inside a rectangle of the
 * current renderer plane. DrawContent builds a unit polygon, then a frame of origin and two axes
 * for the top cap, the bottom cap and each side face, and adds one cap or side polyline per frame
 * after pointing the renderer's plane at that frame. Faces turned away from the observer are added
 * in a first pass, only when the fill is transparent under a non-orthogonal projection. Faces
 * turned toward the observer follow in the second pass, so they paint on top. The renderer field
 * is set at the start of DrawContent and is read by CreatePlanes, and unitVertices must exist
 * before the base vertices, the cap and the planes are built.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Shapes;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class Pyramid3D2 : SceneItem
	{
		#region private fields
		
		/// <summary>
		/// Number of polygon corners and side faces; the setter rejects values below 3.
		/// </summary>
		private int vertexCount = 3;
		/// <summary>
		/// Indices into the array from CreatePlanes: the two caps come first, followed by one side
		/// face per polygon edge.
		/// </summary>
		private const int TopPlaneIdx = 0;
		private const int BottomPlaneIdx = 1;
		private const int FirstSidePlaneIdx = 2;
		private System.Drawing.RectangleF bounds;
		private float topRadiusFactor;
		private float rotationAngle;
		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle;
		private GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
		/// <summary>
		/// Scale between polygon units and plane units; at 1 every multiplication and division by
		/// it leaves values unchanged.
		/// </summary>
		private const float CoordScale = 1f;
		private float depth = 1f;
		private float offsetZ;
		private GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections spikeDirection;
		private PointF[] unitVertices;
		private PointF[] baseVertices;
		private ProjectionRenderer renderer;

		#endregion		
		
		#region public properties

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop FillStyle {
			get{ return fillStyle;}
			set{ fillStyle = value;}
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Line LineStyle {
			get{ return lineStyle;}
			set{ lineStyle = value;}
		}

		public System.Drawing.RectangleF Bounds	{
			get{ return bounds;}
			set{ bounds = value;}
		}

		public float Depth  {
			get{ return depth;}
			set{ depth = value;}
		}
		
		public float OffsetZ {
			get{ return offsetZ;}
			set{ offsetZ = value;}
		}
		
		public int VertexCount {
			get{ return vertexCount;}
			set { 
				if (value < 3) throw new ArgumentOutOfRangeException ("ShapePyramid.Planes", value, "Should be equal or more than 3");
				vertexCount = value; }
		}

		public float TopRadiusFactor {
			get{ return topRadiusFactor;}
			set { 
				// A value of 0 collapses the narrow end to a point, 1 gives equal ends, and values
				// above 1 up to 10 make that end wider than the base.
				if (value < 0 ||  value > 10) throw new ArgumentOutOfRangeException ("ShapePyramid.RadiusBottom", value, "Should be positive and less than 10");
				topRadiusFactor = value; }
		}

		public float RotationAngle {
			get{ return rotationAngle;}
			set{ rotationAngle = value;}
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections SpikeDirection {
			get{ return spikeDirection;}
			set{ spikeDirection = value;}
		}
		#endregion
		
		public Pyramid3D2 ( GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, RectangleF bounds)
		{
			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.bounds = bounds;
		}

		protected override void DrawContent(ProjectionRenderer device) {
			renderer = device;
			using (new ProjectionRenderer.StateScope (renderer) ) 
			{
				unitVertices = CreateUnitVertices();
				baseVertices = CreateBaseVertices();
				var planes = CreatePlanes();
				var side = CreateSide();
				var cap = CreateCap();

				var hasTransparency = fillStyle != null && fillStyle.HasTransparency;

				// Pass 0 handles faces turned away from the observer and is skipped unless the
				// fill is transparent and the projection is not orthogonal.
				for (int pass = 0; pass < 2; pass++) {
					if (pass != 0 || hasTransparency && device.Projection != ProjectionType.Orthogonal)
					{
						var facingObserver = pass > 0;

						for (int i = 0; i < planes.Length; i++)
						{
							var plane = planes[i];

							// Each frame is added only in the pass that matches its orientation,
							// so no face is added twice.
							if (facingObserver == device.IsPlaneOrientedToObserver(plane.Origin, plane.OX, plane.OY)) {
								
								// After this call a polyline point (x, y) maps to Origin + x*OX +
								// y*OY, which is the relation the frames from CreatePlanes are
								// built around.
								device.SetPlane(plane.Origin, plane.OX / CoordScale, plane.OY / CoordScale);
								if (i < FirstSidePlaneIdx)
								{
									// The bottom frame has a negated X axis, so mirroring the
									// points in X puts the bottom cap's corners at the same world
									// positions as the polygon's corners.
									cap.Points = i == TopPlaneIdx
									                         ? baseVertices
									                         : baseVertices.Select(p => new PointF( -p.X, p.Y)).ToArray();
									
									// Runs after Points is set. The same cap object serves both
									// caps, so its fill is reassigned here each time.
									ApplyCapFill(cap, i);
									device.AddItem(cap);
								}
								else
								{
									device.AddItem(side);
								}
							}
						}
					}
				}
			}
		}

		private PointF[] CreateUnitVertices ()
		{
			// Angles are in radians; with 4 vertices and rotation 0 the step is π/2, giving (1,0),
			// (0,1), (-1,0), (0,-1).
			var step = ( 2 * 3.1415926535898F ) / vertexCount;

			var vertices = new PointF [ vertexCount ];

			for ( int i = 0; i < vertexCount; i++ )
			{
				var angle = rotationAngle + step * i;

				vertices [ i ] = new PointF (
					( float ) Math.Cos(angle), 
					( float ) Math.Sin(angle)
					);
			}

			return vertices;

		}

		private PointF[] CreateBaseVertices () {
			// Copies the unit polygon into plane units. It reads unitVertices, so
			// CreateUnitVertices must run first.
			return unitVertices
				.Select(p => new PointF(p.X * CoordScale, p.Y * CoordScale))
				.ToArray();
		}

		/// <summary>
		/// A face frame: Origin is where polyline coordinate (0,0) lands, and OX and OY are the
		/// world vectors for one unit along x and y.
		/// </summary>
		private sealed class PlaneInfo
		{
			public readonly  Vector3d Origin;
			public readonly  Vector3d OX;
			public readonly  Vector3d OY;

			public PlaneInfo(Vector3d origin, Vector3d ox, Vector3d oy)
			{
				Origin = origin; OX = ox; OY = oy;
			}
		}

		private Polyline CreateCap () {
			// Starts from the full-size polygon; DrawContent replaces Points for each cap before
			// adding it.
			return new Polyline(baseVertices) { IsClosed = true, LineStyle = lineStyle, FillStyle = fillStyle };
		}

		private PlaneInfo[] CreatePlanes()
		{
			// Bottom centre of the bounds in world space: horizontally the middle of the bounds,
			// vertically its Y edge, shifted along world Z by offsetZ.
			var origin = renderer.PlaneOrigin + 
				renderer.PlaneAxisX * (
				bounds.X + 
				bounds.Width / 2) + 
				renderer.PlaneAxisY * bounds.Y +
				Vector3d.UnitZ * offsetZ;

			// Half the width, so unit polygon coordinates of ±1 reach the left and right edges of
			// the bounds; axisY spans the full height.
			var axisX = renderer.PlaneAxisX * bounds.Width / 2;
			var axisY = renderer.PlaneAxisY * (bounds.Height);
			
			// Taken from axisX ^ axisY, negated and rescaled to length depth * width / 2, so a
			// depth of 1 makes the base as deep as it is wide.
			Vector3d axisZ = -((axisX)^( axisY));
			axisZ *= depth * bounds.Width / 2 / axisZ.Length;

			// Left-handed worlds flip the depth axis.
			if (renderer.LeftHandWorld)
			{
				axisZ = -axisZ;
			}


			// Two caps plus one face per polygon edge, matching the index constants.
			var planes = new PlaneInfo [vertexCount + 2];
			

			if (this.SpikeDirection == SpikeDirections.Up)
			{
				// Up: the top cap sits at origin + axisY scaled by topRadiusFactor, and the bottom
				// cap is full size.
				planes[TopPlaneIdx]	= new PlaneInfo(
					origin + axisY,
					axisX * topRadiusFactor,
					axisZ * topRadiusFactor);


				planes[BottomPlaneIdx]	= new PlaneInfo(
					origin, -axisX, axisZ);


				for (int i = 0; i < vertexCount; i++)
				{
					// Midpoint of the unit polygon's edge from i to i+1; the modulo closes the
					// polygon from the last vertex back to the first.
					var middle = new PointF (
						(unitVertices[i].X + unitVertices[( i + 1 ) % vertexCount].X) / 2,
						(unitVertices[i].Y + unitVertices[( i + 1 ) % vertexCount].Y) / 2);

					var sideOrigin = origin
						+ axisX * middle.X
						+ axisZ * middle.Y;

					// Half of the edge vector, so side polyline x values of -1 and 1 land on the
					// edge's two corners.
					var sideX = axisX
						* (unitVertices[( i + 1 ) % vertexCount].X -
						unitVertices[i].X) / 2
						+ axisZ
							* (unitVertices[( i + 1 ) % vertexCount].Y -
							unitVertices[i].Y) / 2;

					// Runs from the base edge midpoint to the top edge midpoint. Tracing side
					// point (t, 1) gives origin + axisY + t*(axisX*v.X + axisZ*v.Y) for vertex v =
					// i+1, which is the scaled top corner.
					var sideY = axisY + axisX * middle.X * (topRadiusFactor - 1)
						+ axisZ * middle.Y * (topRadiusFactor - 1);

					planes[FirstSidePlaneIdx + i]	= new PlaneInfo(sideOrigin, sideX, sideY);
				}
			}
			else
			{
				// Down mirrors Up: the full-size polygon sits at the top and the bottom is scaled
				// by topRadiusFactor.
				planes[TopPlaneIdx]	= new PlaneInfo(
					origin
					+ axisY, 
					axisX,
					axisZ);


				planes[BottomPlaneIdx]	= new PlaneInfo(
					origin,
					-axisX * topRadiusFactor,
					axisZ * topRadiusFactor);

				for (int i = 0; i < vertexCount; i++)
				{
					var middle = new PointF (
						(unitVertices[i].X + unitVertices[( i + 1 ) % vertexCount].X) / 2,
						(unitVertices[i].Y + unitVertices[( i + 1 ) % vertexCount].Y) / 2);

					// Side faces start at the scaled bottom edge, and sideY stretches them out to
					// the full-size top edge.
					var sideOrigin = origin
						+ axisX * middle.X * topRadiusFactor
						+ axisZ * middle.Y * topRadiusFactor;

					var sideX = axisX
						* (unitVertices[( i + 1 ) % vertexCount].X - unitVertices[i].X) / 2
						+ axisZ
							* (unitVertices[( i + 1 ) % vertexCount].Y - unitVertices[i].Y) / 2;

					var sideY = axisY
						+ axisX * middle.X * (1 - topRadiusFactor)
						+ axisZ * middle.Y * (1 - topRadiusFactor);

					planes[FirstSidePlaneIdx + i]	= new PlaneInfo(sideOrigin, sideX, sideY);

				}
			}

			return planes;
		}
		
		private Polyline CreateSide() {
			Polyline side;

			// Face outline in the frame from CreatePlanes: y 0 is the base edge and y 1 the far
			// edge. Up uses half-widths 1 then topRadiusFactor, and Down uses them in reverse.
			if ( this.SpikeDirection == SpikeDirections.Up ) {
				side = new Polyline( 
					new PointF[ ] { 
						              	new PointF(-1f * CoordScale, 0), 
						              	new PointF((1f) * CoordScale, 0), 
						              	new PointF( topRadiusFactor * CoordScale, 1f * CoordScale), 
						              	new PointF(-topRadiusFactor * CoordScale, 1f * CoordScale)
						              }
					);
			}
			else {
				side = new Polyline( 
					new PointF[ ] { 
						              	new PointF(-topRadiusFactor * CoordScale, 0), 
						              	new PointF(topRadiusFactor * CoordScale, 0), 
						              	new PointF(1 * CoordScale, 1 * CoordScale), 
						              	new PointF(-1 * CoordScale, 1 * CoordScale)
						              }
					);
			}

			// One closed side polyline is reused for every side face, each added in its own frame.
			side.IsClosed = true;
			side.LineStyle = lineStyle;
			side.FillStyle = fillStyle;

			return side;
		}
		
		
		public override float GetVerticalPosition() {
			// Bottom edge of the bounds, in the plane's units.
			return bounds.Bottom;
		}

		private void ApplyCapFill(Polyline cap, int planeIndex) {
			// Only gradient fills are changed. With a vertical gradient the top cap gets a solid
			// Color and the bottom cap a solid Color2, while any other gradient keeps the full
			// fill; non-gradient fills keep the style set by CreateCap.
			if (  fillStyle.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient ) {
				if (planeIndex == TopPlaneIdx &&  fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical )	{
					cap.FillStyle = new Backdrop (
						fillStyle.Color,  fillStyle.Alpha);
				}	else					if (planeIndex == BottomPlaneIdx	&&  fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical )	{
					cap.FillStyle = new Backdrop (
						fillStyle.Color2,  fillStyle.Alpha);
				}	else					{
					cap.FillStyle = fillStyle;
				}

			}
		}


	}
	
}
