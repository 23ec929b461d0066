/*
 * Draws a polyline as a ribbon with a vertical Thickness in its plane and a Width of extrusion
 * behind it. DrawContent offsets the points into lower and upper edges, joins them into front and
 * back outlines, and builds one LineSide wall per segment, sorted farthest first. It then draws
 * the start cap, back, end cap, walls and front in two passes. Parts turned away from the observer
 * go in pass 0 and parts facing it in pass 1, so near faces paint over far ones. With no thickness
 * only lines are drawn, and at the end the renderer is always set back to the front plane.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Shapes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	// line 3d
	internal sealed class ThickLine3D : AreaItem
	{
		# region constructors and properties
	
		/// <summary>
		/// Vertical height of the ribbon in plane units; 0 or less draws a thin line.
		/// </summary>
		private float thickness;
		/// <summary>
		/// Filled in by DrawContent and read by LineSide, so walls must be built after the edges.
		/// </summary>
		private PointF[] lowerEdge;
		private PointF[] upperEdge;

	
		public float Thickness {
			get {return thickness;}
			set {thickness = value;}
		}
	
		public ThickLine3D(GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle, float width, float thickness, PointF[] pointData) :
		base(
			lineStyle, 
			ToSolidBackdrop(fillStyle), 
			width, 
			pointData
		)
		{
			this.thickness = thickness;
		}

		# endregion

		protected override void DrawContent(ProjectionRenderer renderer) {
			var points = PointData;
			int count = points.Length;
			var hasThickness = Thickness > 0;
			var hasWidth = Width > 0;

			// A copy, so offsetting the lower edge leaves PointData unchanged; with thickness at
			// least two points are needed.
			lowerEdge = points.Clone() as PointF[];
			upperEdge = null;
			PointF[] frontOutline = null;
			PointF[] backOutline = null;

			if (hasThickness) {
				upperEdge = new PointF[count];

				var prevSegment = new Point2d2(points[1]) - new Point2d2(points[0]);
				if (prevSegment.X != 0) {
					// Vertical half-offset that keeps the perpendicular thickness at Thickness.
					// For a segment (3, 4), length 5 and Thickness 6 give an offset of 5, and a
					// vertical gap of 10 across that slope is 10*3/5 = 6 wide.
					float offset = 0.5f * Thickness * prevSegment.Length / prevSegment.X;

					upperEdge[0] = (PointF)(new Point2d2(points[0]) + new Point2d2(0, offset));
					lowerEdge[0] = (PointF)(new Point2d2(points[0]) - new Point2d2(0, offset));
				}
				// offsetting for vertical initial line segment
				else {
					// A vertical first segment cannot be offset vertically, so the upper edge
					// moves left by Thickness and the lower edge stays on the point.
					upperEdge[0] = (PointF)(new Point2d2(points[0]) + new Point2d2(-Thickness, 0));
				}

				for (int i = 1; i < count - 1; i++) {
					var nextSegment = new Point2d2(points[i + 1]) - new Point2d2(points[i]);

					// The directions come from the ! operator on the segment vectors; their sum
					// gives the bisector and their product gives cosAngle.
					var prevDir = !prevSegment;
					var nextDir = !nextSegment;
					// inner angle bisector of angle built by line segments [i-1,i, i, i+1]
					var bisector = prevDir + nextDir;

					var cosAngle = prevDir * nextDir;
					// Computes scale as Thickness / (|bisector| * sqrt((1 + cosAngle) / 2)). The
					// offset applied at the joint is scale times the bisector.
					float scale = (float) (Thickness /
						(bisector.Length * Math.Sqrt(0.5 * (1 + cosAngle))));
					var shift = 0.5f * scale * bisector;

					var vertex = new Point2d2(points[i]);

					// One edge always passes through the original point. A rising or level point
					// keeps the upper edge on it and moves the lower edge by -2*shift, while a
					// falling point keeps the lower edge and moves the upper edge by +2*shift.
					upperEdge[i] =
						points[i].Y >= points[i - 1].Y ? (PointF) vertex :
						(PointF)(vertex + 2 * shift);
					lowerEdge[i] =
						points[i].Y < points[i - 1].Y ? (PointF) vertex :
						(PointF)(vertex - 2 * shift);


					// Carries the segment forward, so each interior point sees the segments on
					// both of its sides.
					prevSegment = nextSegment;
				}

				// The last point uses the same vertical offset rule as the first, taken from the
				// final segment.
				if (prevSegment.X != 0) {
					float offset = 0.5f * Thickness * prevSegment.Length / prevSegment.X;

					upperEdge[count - 1] = (PointF)(new Point2d2(points[count - 1]) + new Point2d2(0, offset));
					lowerEdge[count - 1] = (PointF)(new Point2d2(points[count - 1]) - new Point2d2(0, offset));
				}
				else {
					// A vertical last segment moves the upper edge right by Thickness.
					upperEdge[count - 1] =
						(PointF)(new Point2d2(points[count - 1]) +
						new Point2d2(Thickness, 0));
				}

				// The lower edge runs forward and then the upper edge backward, forming a closed
				// loop; for three points that is L0, L1, L2, U2, U1, U0.
				frontOutline = new PointF[2 * count];
				lowerEdge.CopyTo(frontOutline, 0);
				for (int i = 0; i < count; i++) {
					frontOutline[count + i] =
						upperEdge[count - i - 1];
				}

				backOutline = new PointF[2 * count];
				frontOutline.CopyTo(backOutline, 0);
				// The back plane uses -axisX, so negating X puts each back point one Width behind
				// its front point instead of mirroring it.
				for (int i = 0; i < backOutline.Length; i++) {
						backOutline[i].X =
							-backOutline[i].X;
				}
			}
			else {
				// Without thickness the outline is just the lower edge, drawn open.
				frontOutline = lowerEdge;
				backOutline = new PointF[count];
				for (int i = 0; i < backOutline.Length; i++) {
					backOutline[i].X =
						-frontOutline[i].X;
					backOutline[i].Y =
						frontOutline[i].Y;
				}
			}


			// step 1   creates list of wall segments and gets coordinates for visibility test

			ArrayList sides = new ArrayList();

			for (int i = 0; i < points.Length - 1; i++) {
					// One wall per segment; LineSide reads lowerEdge, which is final by now.
					sides.Add(new LineSide(this, i));
			}
			// DistanceComparer puts sides farther from the observer in X first, so walls are drawn
			// from far to near.
			sides.Sort(new DistanceComparer(renderer));

			var axisX = renderer.PlaneAxisX;
			var axisY = renderer.PlaneAxisY;
			var normal = renderer.PlaneNormal;
			var origin = renderer.PlaneOrigin;

			// The back plane sits Width along -normal from the front plane.
			var backOrigin = origin - normal * Width;

			// World position of the first lower-edge point, where the start cap is attached.
			var startOrigin = origin +
				axisX * lowerEdge [0].X +
				axisY * lowerEdge [0].Y;

			var endOrigin = origin +
				axisX * lowerEdge [count - 1].X +
				axisY * lowerEdge [count - 1].Y;

			// Each flag is 1 when the face is turned toward the observer, which places it in pass
			// 1 after the hidden faces of pass 0.
			var startCapPass = renderer.IsPlaneOrientedToObserver(startOrigin, normal, axisY)
				? 1
				: 0;
			var endCapPass = renderer.IsPlaneOrientedToObserver(endOrigin, -normal, axisY)
				? 1
				: 0;
			var frontPass = renderer.IsPlaneOrientedToObserver(origin, axisX, axisY) ? 1 : 0;
			var backPass = renderer.IsPlaneOrientedToObserver(backOrigin, axisY, axisX) ? 1 : 0;
			// Walls are always drawn in pass 0; LineSide.Draw itself splits their faces into
			// hidden and visible ones.
			var sidesPass = 0;


			try {
				if (hasThickness) {
					for (int pass = 0; pass < 2; pass++) {
						// wall planes

						if (hasWidth) {
							if (pass == startCapPass) {
								// The cap spans the band's height at the first point and runs
								// Width back along -normal, reaching the back plane.
								var capHeight = upperEdge[0].Y - lowerEdge[0].Y;
								var startCap =
									new PointF[] {
										new PointF(0, 0),
										new PointF(-Width, 0),
										new PointF(-Width, capHeight),
										new PointF(0, capHeight)
									};

								renderer.SetPlane(startOrigin, normal, axisY);
								renderer.FillPolygon(FillStyle, startCap);

								// Only the cap's lower and upper edges are stroked, because its
								// vertical edges lie on the front and back outlines.
								renderer.DrawPolylineRounded(LineStyle, new PointF[] { startCap[0], startCap[1] }, false, true);
								renderer.DrawPolylineRounded(LineStyle, new PointF[] { startCap[2], startCap[3] }, false, true);
							}

							if (pass == backPass) {
								renderer.SetPlane(backOrigin, -axisX, axisY);

								renderer.FillPolygon(FillStyle, backOutline);
								renderer.DrawPolylineRounded(LineStyle, backOutline, true, true );
							}

							if (pass == endCapPass) {
								var capHeight = upperEdge[count - 1].Y - lowerEdge[count - 1].Y;
								// Built like the start cap; +Width along -normal also reaches the
								// back plane.
								var endCap =
									new PointF[] {
										new PointF(0, 0),
										new PointF(Width, 0),
										new PointF(Width, capHeight),
										new PointF(0, capHeight)
									};

								renderer.SetPlane(endOrigin, -normal, axisY);

								renderer.FillPolygon(FillStyle, endCap);
								renderer.DrawPolylineRounded(LineStyle, new PointF[] { endCap[0], endCap[1] }, false, true);
								renderer.DrawPolylineRounded(LineStyle, new PointF[] { endCap[2], endCap[3] }, false, true);
							}

							if (pass == sidesPass) {
								// Hidden faces of every wall go first, then the visible ones, so a
								// hidden face of a nearer segment never covers a visible face. The
								// plane is reset before each Draw because Draw reads the current
								// plane as the front frame and leaves it on its last wall.
								foreach (LineSide side in sides) {
									renderer.SetPlane(origin, axisX, axisY);

									side.Draw(renderer, LineSide.SideVisibility.Hide);
								}
								foreach (LineSide side in sides) {
									renderer.SetPlane(origin, axisX, axisY);

									side.Draw(renderer, LineSide.SideVisibility.Visible);
								}
							}

						}
						if (pass == frontPass) {
							renderer.SetPlane(origin, axisX, axisY);

							renderer.FillPolygon(FillStyle, frontOutline);
							renderer.DrawPolylineRounded(LineStyle, frontOutline, true, true );
						}
					}
				}
				else {
					// 2d line 
					for (int pass = 0; pass < 2; pass++) {
						// wall planes

						if (hasWidth) {
							if (pass == startCapPass) {
								// Without thickness each cap is a single depth line joining the
								// front line to the back line.
								var startCap = new PointF[] {
									new PointF(0, 0),
									new PointF(-Width, 0)
								};
								renderer.SetPlane(startOrigin, normal, axisY);
								renderer.DrawPolylineRounded(LineStyle, startCap, false, true);

							}

							if (pass == backPass) {

								renderer.SetPlane(backOrigin, -axisX, axisY);

								renderer.DrawPolylineRounded(LineStyle, backOutline, false, true);
							}

							if (pass == endCapPass) {
								var endCap = new PointF[] {
									new PointF(0, 0),
									new PointF(Width, 0)
								};
								renderer.SetPlane(endOrigin, -normal, axisY);
								renderer.DrawPolylineRounded(LineStyle, endCap, false, true);

							}
						}
						if (pass == sidesPass) {
							foreach (LineSide side in sides) {
								renderer.SetPlane(origin, axisX, axisY);

								// Both draws the hidden and the visible faces of each wall in one
								// call.
								side.Draw(renderer, LineSide.SideVisibility.Both);
							}

						}

						if (pass == frontPass) {
								renderer.SetPlane(origin, axisX, axisY);
							{
								renderer.DrawPolylineRounded(LineStyle, frontOutline, false, true);
							}
						}

					}
				}
			}
			finally {
				// Restores the front plane even when drawing throws, since the caps, back and
				// walls each moved it.
				renderer.SetPlane(origin, axisX, axisY);
			}


		}

		private static Backdrop ToSolidBackdrop(Backdrop b) {
			Backdrop result;
			// A gradient becomes a solid fill in GraphicsColor1; null and non-gradient backdrops
			// are returned unchanged.
			if (b != null && b.GraphicsBackdropStyle == BackdropStyle.Gradient) {
				// backdrop setter for solution with gradient color -- create brush on 1st color
				result = new Backdrop(b.GraphicsColor1);
			} else {
				result = b;
			}
			return result;
		}

		/// <summary>
		/// One wall of the ribbon between points startIndex and startIndex + 1, with lower and
		/// upper faces that run Width back from the two edges.
		/// </summary>
		private sealed class LineSide
		{
			private ThickLine3D line;
			private int startIndex;
			private PointF center;
			private bool hasThickness;

			public PointF Center {
				get {return center;}
			}

			public LineSide(ThickLine3D line3d, int startIndex)
			{
				line = line3d;
				this.startIndex = startIndex;
				// Midpoint of the segment's lower edge, used only as the sort key.
				center = new PointF((line.lowerEdge[startIndex].X + line.lowerEdge[startIndex + 1].X) / 2,
					(line.lowerEdge[startIndex].Y + line.lowerEdge[startIndex + 1].Y) / 2);
				hasThickness = line.Thickness > 0;
			}

			public void Draw(ProjectionRenderer device, LineSide.SideVisibility visibility) {
				// The frame is read from the renderer's current plane, so the caller must set the
				// front plane before each call.
				Vector3d origin = device.PlaneOrigin;
				Vector3d axisX = device.PlaneAxisX;
				Vector3d axisY = device.PlaneAxisY;
				Vector3d normal = device.PlaneNormal;

				// Lower face frame: it starts at the lower-edge point and runs along the segment,
				// and lowerDir is scaled to unit length so wall x values are world lengths.
				Vector3d lowerOrigin = origin + axisX * line.lowerEdge[startIndex].X +
					axisY * line.lowerEdge[startIndex].Y;
				var lowerDir = axisX * (line.lowerEdge[startIndex + 1].X - line.lowerEdge[startIndex].X) +
					axisY * (line.lowerEdge[startIndex + 1].Y - line.lowerEdge[startIndex].Y);
				var lowerLength = lowerDir.Length;
				lowerDir /= lowerLength;

				// Without thickness the upper face shares the lower face's line.
				var upperDir = lowerDir;
				var upperOrigin = lowerOrigin;
				var upperLength = lowerLength;


				if (hasThickness) {
					upperOrigin = origin + axisX * line.upperEdge[startIndex].X +
						axisY * line.upperEdge[startIndex].Y;
					upperDir = axisX *
						(line.upperEdge[startIndex + 1].X -
						 line.upperEdge[startIndex].X) +
						axisY *
						(line.upperEdge[startIndex + 1].Y -
						 line.upperEdge[startIndex].Y);
					upperLength = upperDir.Length;
					upperDir /= upperLength;
				}

				// The two faces use opposite second axes, normal and -normal, so their orientation
				// tests give opposite results for the same observer.
				var lowerPass = device.IsPlaneOrientedToObserver(lowerOrigin, lowerDir, normal)
					? 1
					: 0;
				var upperPass = device.IsPlaneOrientedToObserver(upperOrigin, upperDir, -normal)
					? 1
					: 0;


				for (int pass = 0; pass < 2; pass++) {
					// Pass 0 draws faces turned away and needs the Hide flag, and pass 1 draws
					// faces turned toward the observer and needs Visible.
					if ((pass == 0 && (visibility & LineSide.SideVisibility.Hide) != LineSide.SideVisibility.Hide) ||
						(pass == 1 && (visibility & LineSide.SideVisibility.Visible) != LineSide.SideVisibility.Visible)) {
						continue;
					}

					if (pass == lowerPass) {
						// The y value -Width along normal and the y value +Width along -normal
						// both reach toward the back plane.
						var lowerWall = new PointF[] {
							new PointF(0, 0),
							new PointF(lowerLength, 0),
							new PointF(lowerLength, -line.Width),
							new PointF(0, -line.Width)
						};

						device.SetPlane(lowerOrigin, lowerDir, normal);
						device.FillPolygon(line.FillStyle, lowerWall);

					}

					// 3d backside

					if (pass == upperPass) {
						var upperWall = new PointF[] {
							new PointF(0, 0),
							new PointF(upperLength, 0),
							new PointF(upperLength, line.Width),
							new PointF(0, line.Width)
						};

						device.SetPlane(upperOrigin, upperDir, -normal);
						device.FillPolygon(line.FillStyle, upperWall);
					}

				}
			}

			internal enum SideVisibility
			{
				/// <summary>
				/// Bit flags tested with &amp;; Both is Visible | Hide.
				/// </summary>
				Visible = 1, 
				Hide = 2, 
				Both = 3
			}
		}
		
		private class DistanceComparer : IComparer
		{
			private Vector3d observer;

			public DistanceComparer (ProjectionRenderer device)
			{
				observer = device.GetObserverPoint();
			}

			/// <summary>
			/// The same reference gives 0. Otherwise the result is positive when a is nearer than b
			/// to the observer in X, which sorts farther sides first.
			/// </summary>
			public int Compare(object x, object y) {
				if (x == y) return 0;

				LineSide a = (LineSide)x;
				LineSide b = (LineSide)y;

				var distanceA = Math.Abs(observer.X - a.Center.X);

				return Math.Sign(Math.Abs(observer.X - b.Center.X) - distanceA);
			}
		}
	}
}
