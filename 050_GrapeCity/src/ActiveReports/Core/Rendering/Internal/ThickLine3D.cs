/*
 * Draws a polyline as a solid 3D band. In the current plane, Thickness widens the line into a
 * lower and an upper edge, and Width extrudes the band behind the plane. Render computes the two
 * edges, builds the front outline and a mirrored back copy, and makes one WallSegment per line
 * segment for the side walls. It paints in two passes, parts facing away from the observer first
 * and facing parts second, with walls sorted far to near. A Thickness of zero or less draws
 * outlines and walls only.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ThickLine3D : PolylineBase
	{
		public float Thickness
		{
			get
			{
				return this.thickness;
			}
			set
			{
				this.thickness = value;
			}
		}

		/// <summary>
		/// ToSolidFill turns a gradient fill into a solid one in its Color before it is stored, so
		/// every face, cap and wall shares one solid fill.
		/// </summary>
		public ThickLine3D(Pen2 lineStyle, ChartBackdrop fillStyle, float width, float thickness, System.Drawing.PointF[] pointData) : base(lineStyle, ThickLine3D.ToSolidFill(fillStyle), width, pointData)
		{
			this.thickness = thickness;
		}

		protected override void Render(Graphics3DBase graphics)
		{
			// Expects at least two points: pointData[1] is read whenever Thickness is positive,
			// and count - 1 indexes the end point.
			System.Drawing.PointF[] pointData = base.PointData;
			int count = pointData.Length;
			bool hasThickness = this.Thickness > 0f;
			bool hasWidth = this.Width > 0f;
			// The lower edge starts as a copy so the offsets below never change the caller's
			// PointData. Both edges are kept in fields because WallSegment reads them.
			this.lowerEdge = (pointData.Clone() as System.Drawing.PointF[]);
			this.upperEdge = null;
			System.Drawing.PointF[] frontOutline;
			System.Drawing.PointF[] backOutline;
			System.Collections.ArrayList segments;
			if (hasThickness)
			{
				this.upperEdge = new System.Drawing.PointF[count];
				// At the first point, the edges are offset vertically by half Thickness times
				// length over X, so their distance measured across the segment equals Thickness. A
				// direction of (3,4) with Thickness 6 gives 0.5*6*5/3 = 5, a vertical gap of 10,
				// and 10*3/5 = 6 across.
				PointVector direction = new PointVector(pointData[1]) - new PointVector(pointData[0]);
				if (direction.X != 0f)
				{
					float startOffset = 0.5f * this.Thickness * direction.Length / direction.X;
					this.upperEdge[0] = (System.Drawing.PointF)(new PointVector(pointData[0]) + new PointVector(0f, startOffset));
					this.lowerEdge[0] = (System.Drawing.PointF)(new PointVector(pointData[0]) - new PointVector(0f, startOffset));
				}
				else
				{
					// For a first segment with zero X, the vertical offset would divide by zero;
					// instead the upper edge moves Thickness to the left and the lower edge stays
					// on the point.
					this.upperEdge[0] = (System.Drawing.PointF)(new PointVector(pointData[0]) + new PointVector(-this.Thickness, 0f));
				}
				// Interior points are shifted along bisector, the sum of the ! vectors of the two
				// adjacent segments. Because bisector.Length cancels, the shift length is
				// 0.5*Thickness/sqrt(0.5*(1+cosine)): 0.5*Thickness when cosine is 1, and about
				// 0.707*Thickness when cosine is 0.
				for (int i = 1; i < count - 1; i++)
				{
					PointVector nextDirection = new PointVector(pointData[i + 1]) - new PointVector(pointData[i]);
					PointVector unit = !direction;
					PointVector nextUnit = !nextDirection;
					PointVector bisector = unit + nextUnit;
					float cosine = unit * nextUnit;
					float scale = (float)((double)this.Thickness / (bisector.Length * Math.Sqrt(0.5 * (double)(1f + cosine))));
					PointVector shift = (double)(0.5f * scale) * bisector;
					this.upperEdge[i] = (System.Drawing.PointF)(new PointVector(pointData[i]) + shift);
					this.lowerEdge[i] = (System.Drawing.PointF)(new PointVector(pointData[i]) - shift);
					// Moves on to the next segment, so after the loop direction holds the last
					// segment, which the end point uses.
					direction = nextDirection;
				}
				// The end point repeats the start-point rule with the last segment.
				if (direction.X != 0f)
				{
					float endOffset = 0.5f * this.Thickness * direction.Length / direction.X;
					this.upperEdge[count - 1] = (System.Drawing.PointF)(new PointVector(pointData[count - 1]) + new PointVector(0f, endOffset));
					this.lowerEdge[count - 1] = (System.Drawing.PointF)(new PointVector(pointData[count - 1]) - new PointVector(0f, endOffset));
				}
				else
				{
					this.upperEdge[count - 1] = (System.Drawing.PointF)(new PointVector(pointData[count - 1]) + new PointVector(this.Thickness, 0f));
				}
				// The front outline is the lower edge forward, then the upper edge backward,
				// forming a closed ring of 2*count points; for three points this is lower0,
				// lower1, lower2, upper2, upper1, upper0.
				frontOutline = new System.Drawing.PointF[2 * count];
				this.lowerEdge.CopyTo(frontOutline, 0);
				for (int j = 0; j < count; j++)
				{
					frontOutline[count + j] = this.upperEdge[count - j - 1];
				}
				backOutline = new System.Drawing.PointF[2 * count];
				frontOutline.CopyTo(backOutline, 0);
				// The back face is drawn with -axisX as its X axis, so negating X places each
				// mirrored point exactly behind its front counterpart.
				for (int k = 0; k < backOutline.Length; k++)
				{
					backOutline[k].X = -backOutline[k].X;
				}
			}
			else
			{
				// Without thickness, the outline is just the line itself, mirrored the same way
				// for the back.
				frontOutline = this.lowerEdge;
				backOutline = new System.Drawing.PointF[count];
				for (int l = 0; l < backOutline.Length; l++)
				{
					backOutline[l].X = -frontOutline[l].X;
					backOutline[l].Y = frontOutline[l].Y;
				}
			}
			// Segments must be made after the edges are computed, because WallSegment reads
			// lowerEdge and upperEdge.
			segments = new System.Collections.ArrayList();
			for (int m = 0; m < pointData.Length - 1; m++)
			{
				segments.Add(new ThickLine3D.WallSegment(this, m));
			}
			// DepthComparer orders segments by the X distance of their midpoints from the
			// observer, farthest first, so nearer walls are painted later.
			segments.Sort(new ThickLine3D.DepthComparer(graphics));
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisX = graphics.PlaneAxisX;
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisY = graphics.PlaneAxisY;
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d normal = graphics.PlaneNormal;
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d origin = graphics.PlaneOrigin;
			// The back face lies Width behind the front plane, along the negated normal.
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d backOrigin = origin - normal * this.Width;
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d startOrigin = origin + axisX * this.lowerEdge[0].X + axisY * this.lowerEdge[0].Y;
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d endOrigin = origin + axisX * this.lowerEdge[count - 1].X + axisY * this.lowerEdge[count - 1].Y;
			// Each face turned toward the observer is drawn in pass 1 and the others in pass 0;
			// walls always use pass 0. Within a pass, the order is start cap, back, end cap,
			// walls, front.
			int startCapPass = graphics.IsPlaneOrientedToObserver(startOrigin, normal, axisY) ? 1 : 0;
			int endCapPass = graphics.IsPlaneOrientedToObserver(endOrigin, -normal, axisY) ? 1 : 0;
			int frontPass = graphics.IsPlaneOrientedToObserver(origin, axisX, axisY) ? 1 : 0;
			int backPass = graphics.IsPlaneOrientedToObserver(backOrigin, axisY, axisX) ? 1 : 0;
			int wallPass = 0;
			// Every branch moves the device plane, so the finally block puts the front plane back.
			try
			{
				if (hasThickness)
				{
					for (int pass = 0; pass < 2; pass++)
					{
						// With Width zero or less there are no caps, back or walls, only the front
						// face.
						if (hasWidth)
						{
							if (pass == startCapPass)
							{
								// Cap height is the vertical gap between the two edges at that
								// end, for example 10 in the (3,4) case above. Only cap edges 0–1
								// and 2–3, which run from front to back, are stroked; the other
								// two lie on the front and back outlines.
								float startHeight = this.upperEdge[0].Y - this.lowerEdge[0].Y;
								System.Drawing.PointF[] startCap = new System.Drawing.PointF[]
								{
									new System.Drawing.PointF(0f, 0f),
									new System.Drawing.PointF(-this.Width, 0f),
									new System.Drawing.PointF(-this.Width, startHeight),
									new System.Drawing.PointF(0f, startHeight)
								};
								graphics.SetPlane(startOrigin, normal, axisY);
								graphics.FillPolygon(this.FillStyle, startCap);
								graphics.DrawPolygon(this.LineStyle, new System.Drawing.PointF[]
								{
									startCap[0],
									startCap[1]
								}, false, true);
								graphics.DrawPolygon(this.LineStyle, new System.Drawing.PointF[]
								{
									startCap[2],
									startCap[3]
								}, false, true);
							}
							if (pass == backPass)
							{
								graphics.SetPlane(backOrigin, -axisX, axisY);
								graphics.FillPolygon(this.FillStyle, backOutline);
								graphics.DrawPolygon(this.LineStyle, backOutline, true, true);
							}
							if (pass == endCapPass)
							{
								float endHeight = this.upperEdge[count - 1].Y - this.lowerEdge[count - 1].Y;
								System.Drawing.PointF[] endCap = new System.Drawing.PointF[]
								{
									new System.Drawing.PointF(0f, 0f),
									new System.Drawing.PointF(this.Width, 0f),
									new System.Drawing.PointF(this.Width, endHeight),
									new System.Drawing.PointF(0f, endHeight)
								};
								// The end cap uses -normal as its X axis with a positive Width, so
								// it reaches toward the back just like the start cap.
								graphics.SetPlane(endOrigin, -normal, axisY);
								graphics.FillPolygon(this.FillStyle, endCap);
								graphics.DrawPolygon(this.LineStyle, new System.Drawing.PointF[]
								{
									endCap[0],
									endCap[1]
								}, false, true);
								graphics.DrawPolygon(this.LineStyle, new System.Drawing.PointF[]
								{
									endCap[2],
									endCap[3]
								}, false, true);
							}
							// All hidden wall sides are drawn before any visible side, so no
							// hidden side covers a visible one. SetPlane is reset before each Draw
							// because Draw reads the current plane as the front plane and leaves
							// its own plane set.
							if (pass == wallPass)
							{
								foreach (ThickLine3D.WallSegment hiddenSegment in segments)
								{
									graphics.SetPlane(origin, axisX, axisY);
									hiddenSegment.Draw(graphics, ThickLine3D.WallSegment.SideVisibility.Hide);
								}
								foreach (ThickLine3D.WallSegment visibleSegment in segments)
								{
									graphics.SetPlane(origin, axisX, axisY);
									visibleSegment.Draw(graphics, ThickLine3D.WallSegment.SideVisibility.Visible);
								}
							}
						}
						// The front face is filled and outlined as a closed ring.
						if (pass == frontPass)
						{
							graphics.SetPlane(origin, axisX, axisY);
							graphics.FillPolygon(this.FillStyle, frontOutline);
							graphics.DrawPolygon(this.LineStyle, frontOutline, true, true);
						}
					}
					return;
				}
				// Zero thickness: the front, back and caps are strokes only and the front and back
				// lines stay open; the walls are the only filled parts.
				for (int pass = 0; pass < 2; pass++)
				{
					if (hasWidth)
					{
						if (pass == startCapPass)
						{
							System.Drawing.PointF[] startEdge = new System.Drawing.PointF[]
							{
								new System.Drawing.PointF(0f, 0f),
								new System.Drawing.PointF(-this.Width, 0f)
							};
							graphics.SetPlane(startOrigin, normal, axisY);
							graphics.DrawPolygon(this.LineStyle, startEdge, false, true);
						}
						if (pass == backPass)
						{
							graphics.SetPlane(backOrigin, -axisX, axisY);
							graphics.DrawPolygon(this.LineStyle, backOutline, false, true);
						}
						if (pass == endCapPass)
						{
							System.Drawing.PointF[] endEdge = new System.Drawing.PointF[]
							{
								new System.Drawing.PointF(0f, 0f),
								new System.Drawing.PointF(this.Width, 0f)
							};
							graphics.SetPlane(endOrigin, -normal, axisY);
							graphics.DrawPolygon(this.LineStyle, endEdge, false, true);
						}
					}
					if (pass == wallPass)
					{
						foreach (ThickLine3D.WallSegment segment in segments)
						{
							graphics.SetPlane(origin, axisX, axisY);
							// Both makes each segment draw its two sides in its own pass order.
							segment.Draw(graphics, ThickLine3D.WallSegment.SideVisibility.Both);
						}
					}
					if (pass == frontPass)
					{
						graphics.SetPlane(origin, axisX, axisY);
						graphics.DrawPolygon(this.LineStyle, frontOutline, false, true);
					}
				}
			}
			finally
			{
				graphics.SetPlane(origin, axisX, axisY);
			}
		}

		/// <summary>
		/// Replaces a gradient with a solid fill of its Color; null and non-gradient fills pass
		/// through unchanged. The test uses ResolvedBackdropStyle, not Style.
		/// </summary>
		private static ChartBackdrop ToSolidFill(ChartBackdrop fillStyle)
		{
			ChartBackdrop result;
			if (fillStyle != null && fillStyle.ResolvedBackdropStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
			{
				result = new ChartBackdrop(fillStyle.Color);
			}
			else
			{
				result = fillStyle;
			}
			return result;
		}

		private float thickness;

		private System.Drawing.PointF[] lowerEdge;

		private System.Drawing.PointF[] upperEdge;

		/// <summary>
		/// One side wall between points startIndex and startIndex + 1, reaching from the front
		/// plane back by the line's Width. It reads its owner's lowerEdge and upperEdge, so it is
		/// valid only for the Render call that created it.
		/// </summary>
		private sealed class WallSegment
		{
			public System.Drawing.PointF Center
			{
				get
				{
					return this.center;
				}
			}

			public WallSegment(ThickLine3D line3d, int startIndex)
			{
				this.line = line3d;
				this.startIndex = startIndex;
				// Midpoint of the lower edge piece, the only value DepthComparer sorts by.
				this.center = new System.Drawing.PointF((this.line.lowerEdge[startIndex].X + this.line.lowerEdge[startIndex + 1].X) / 2f, (this.line.lowerEdge[startIndex].Y + this.line.lowerEdge[startIndex + 1].Y) / 2f);
				this.hasThickness = (this.line.Thickness > 0f);
			}

			/// <summary>
			/// Expects the device plane to be the front plane. The lower wall lies in the plane of
			/// the lower edge direction and the normal, reaching -Width along the normal; the upper
			/// wall uses the upper edge direction and -normal, reaching +Width, so both extend
			/// toward the back. Each wall goes in pass 1 if it faces the observer, else pass 0.
			/// </summary>
			public void Draw(Graphics3DBase device, ThickLine3D.WallSegment.SideVisibility visibility)
			{
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d origin = device.PlaneOrigin;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisX = device.PlaneAxisX;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisY = device.PlaneAxisY;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d normal = device.PlaneNormal;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d lowerStart = origin + axisX * this.line.lowerEdge[this.startIndex].X + axisY * this.line.lowerEdge[this.startIndex].Y;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d lowerDirection = axisX * (this.line.lowerEdge[this.startIndex + 1].X - this.line.lowerEdge[this.startIndex].X) + axisY * (this.line.lowerEdge[this.startIndex + 1].Y - this.line.lowerEdge[this.startIndex].Y);
				float lowerLength = lowerDirection.Length;
				// Normalised so the plane's X axis runs one unit per unit and lowerLength is the
				// wall's length.
				lowerDirection /= lowerLength;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d upperDirection = lowerDirection;
				// Without thickness, the upper wall lies on the lower one with the opposite
				// normal, so the two are the two sides of one sheet.
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d upperStart = lowerStart;
				float upperLength = lowerLength;
				if (this.hasThickness)
				{
					upperStart = origin + axisX * this.line.upperEdge[this.startIndex].X + axisY * this.line.upperEdge[this.startIndex].Y;
					upperDirection = axisX * (this.line.upperEdge[this.startIndex + 1].X - this.line.upperEdge[this.startIndex].X) + axisY * (this.line.upperEdge[this.startIndex + 1].Y - this.line.upperEdge[this.startIndex].Y);
					upperLength = upperDirection.Length;
					upperDirection /= upperLength;
				}
				int lowerPass = device.IsPlaneOrientedToObserver(lowerStart, lowerDirection, normal) ? 1 : 0;
				int upperPass = device.IsPlaneOrientedToObserver(upperStart, upperDirection, -normal) ? 1 : 0;
				for (int pass = 0; pass < 2; pass++)
				{
					// Pass 0 (walls facing away) runs only when visibility has the Hide bit, and
					// pass 1 (facing walls) only when it has the Visible bit; Both is 3 and has
					// both bits.
					if ((pass != 0 || (visibility & ThickLine3D.WallSegment.SideVisibility.Hide) == ThickLine3D.WallSegment.SideVisibility.Hide) && (pass != 1 || (visibility & ThickLine3D.WallSegment.SideVisibility.Visible) == ThickLine3D.WallSegment.SideVisibility.Visible))
					{
						if (pass == lowerPass)
						{
							System.Drawing.PointF[] lowerWall = new System.Drawing.PointF[]
							{
								new System.Drawing.PointF(0f, 0f),
								new System.Drawing.PointF(lowerLength, 0f),
								new System.Drawing.PointF(lowerLength, -this.line.Width),
								new System.Drawing.PointF(0f, -this.line.Width)
							};
							device.SetPlane(lowerStart, lowerDirection, normal);
							device.FillPolygon(this.line.FillStyle, lowerWall);
						}
						if (pass == upperPass)
						{
							System.Drawing.PointF[] upperWall = new System.Drawing.PointF[]
							{
								new System.Drawing.PointF(0f, 0f),
								new System.Drawing.PointF(upperLength, 0f),
								new System.Drawing.PointF(upperLength, this.line.Width),
								new System.Drawing.PointF(0f, this.line.Width)
							};
							device.SetPlane(upperStart, upperDirection, -normal);
							device.FillPolygon(this.line.FillStyle, upperWall);
						}
					}
				}
			}

			private System.Drawing.PointF center;

			private ThickLine3D line;

			private int startIndex;

			private bool hasThickness;

			/// <summary>
			/// Flag values: Visible 1, Hide 2, and Both 3, which is Visible | Hide.
			/// </summary>
			internal enum SideVisibility
			{
				Visible = 1,
				Hide,
				Both
			}
		}

		/// <summary>
		/// Compares only the X coordinates of the segment midpoints against the observer point
		/// taken when the comparer is made.
		/// </summary>
		private class DepthComparer : System.Collections.IComparer
		{
			public DepthComparer(Graphics3DBase device)
			{
				this.observer = device.GetObserverPoint();
			}

			public int Compare(object x, object y)
			{
				int result;
				// The same reference compares equal without reading the centres.
				if (x == y)
				{
					result = 0;
				}
				else
				{
					ThickLine3D.WallSegment first = (ThickLine3D.WallSegment)x;
					ThickLine3D.WallSegment second = (ThickLine3D.WallSegment)y;
					double firstDistance = (double)Math.Abs(this.observer.X - first.Center.X);
					// Positive when second is farther from the observer, so first sorts after it.
					// With observer X 0 and centres 2 and 5, comparing 2 to 5 gives +1, so the
					// centre at 5 comes first.
					result = Math.Sign(Math.Abs(this.observer.X - second.Center.X) - firstDistance);
				}
				return result;
			}

			private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d observer;
		}
	}
}
