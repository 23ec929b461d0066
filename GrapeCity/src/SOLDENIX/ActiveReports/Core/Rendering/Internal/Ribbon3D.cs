/*
 * Draws a 3D ribbon: the polyline in PointData, optionally widened in the plane to Thickness, is
 * extruded backwards by Width along the plane normal. RenderContent first builds lower and upper
 * edges, joins them into a front outline and a mirrored back outline, then makes one RibbonSegment
 * per polyline segment and sorts them with DepthComparer. Drawing runs in two passes with parts
 * turned away from the observer first. End caps, back face, segment sides and front face are each
 * placed by moving the viewport's plane, which is restored at the end.
 */
using System;
using System.Drawing;
using System.Collections;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Ribbon3D : RibbonBase
	{
		/// <summary>
		/// Rebuilt on each render and read by RibbonSegment through its owner, so segments must be
		/// created after the edges. Without Thickness upperEdge stays null and lowerEdge is a copy
		/// of the points.
		/// </summary>
		private PointF[] lowerEdge;

		/// <summary>
		/// Stores the line thickness.
		/// </summary>
		private float thickness;
		private PointF[] upperEdge;

		public float Thickness
		{
			get
			{
				return thickness;
			}
			set
			{
				thickness = value;
			}
		}

		/// <summary>
		/// The fill goes through SolidFill, so a gradient becomes its primary color.
		/// </summary>
		public Ribbon3D(Pen2 line, BackdropFill fill, float width, float lineThickness, PointF[] points)
			: base(line, SolidFill(fill), width, points)
		{
			thickness = lineThickness;
		}

		/// <summary>
		/// Main painting function
		/// </summary>
		/// <param name="viewport">graphics engine to use</param>
		protected override void RenderContent(Viewport3D viewport)
		{
			PointF[] points = PointData;
			int count = points.Length;
			// Thick rendering reads points[1], so it needs at least two points.
			bool isThick = Thickness > 0;
			bool hasWidth = Width > 0;

			lowerEdge = points.Clone() as PointF[];
			upperEdge = null;

			if (isThick)
			{
				upperEdge = new PointF[count];

				// End points move vertically by an amount that gives a perpendicular
				// half-thickness of Thickness/2: a first segment (3,4) with length 5 and Thickness
				// 2 gives 0.5*2*5/3 = 1.67 up and down. A vertical first segment moves only the
				// upper point, Thickness to the left.
				PointVector direction = new PointVector(points[1]) - new PointVector(points[0]);

				if (direction.X != 0)
				{
					float startOffset = 0.5f * Thickness * direction.Length / direction.X;

					upperEdge[0] = new PointVector(points[0]) + new PointVector(0, startOffset);
					lowerEdge[0] = new PointVector(points[0]) - new PointVector(0, startOffset);
				}
				else
				{
					upperEdge[0] = new PointVector(points[0]) + new PointVector(-Thickness, 0);
				}

				// Interior points move both ways along the sum of the two ! vectors, scaled to a
				// length of 0.5*Thickness/sqrt(0.5*(1+cosine)): 0.5*Thickness when cosine is 1,
				// about 0.71*Thickness when it is 0. Each step passes its next direction on as the
				// following step's previous one.
				for (int i = 1; i < count - 1; i++)
				{
					PointVector nextDirection = new PointVector(points[i + 1]) - new PointVector(points[i]);
					PointVector prev = !direction;
					PointVector next = !nextDirection;
					PointVector bisector = prev + next;
					float cosine = prev * next;
					float scale = (float)(Thickness / (bisector.Length * Math.Sqrt(0.5 * (1 + cosine))));
					PointVector offset = 0.5f * scale * bisector;

					upperEdge[i] = new PointVector(points[i]) + offset;

					lowerEdge[i] = new PointVector(points[i]) - offset;
					direction = nextDirection;
				}

				if (direction.X != 0)
				{
					float endOffset = 0.5f * Thickness * direction.Length / direction.X;

					upperEdge[count - 1] = new PointVector(points[count - 1]) + new PointVector(0, endOffset);
					lowerEdge[count - 1] = new PointVector(points[count - 1]) - new PointVector(0, endOffset);
				}
				else
				{
					upperEdge[count - 1] = new PointVector(points[count - 1]) + new PointVector(Thickness, 0);
				}
			}

			PointF[] outline;

			// The band runs along the lower edge and back along the reversed upper edge; with
			// three points it is L0 L1 L2 U2 U1 U0.
			if (isThick)
			{
				outline = new PointF[2 * count];
				lowerEdge.CopyTo(outline, 0);

				for (int i = 0; i < count; i++)
				{
					outline[count + i] = upperEdge[count - i - 1];
				}
			}
			else
			{
				outline = lowerEdge;
			}

			PointF[] backOutline;

			// The back plane below uses -axisX as its X axis, so negating X puts each back point
			// directly behind its front point, Width deeper.
			if (isThick)
			{
				backOutline = new PointF[2 * count];
				outline.CopyTo(backOutline, 0);

				for (int i = 0; i < backOutline.Length; i++)
				{
					backOutline[i].X = -backOutline[i].X;
				}
			}
			else
			{
				backOutline = new PointF[count];

				for (int i = 0; i < backOutline.Length; i++)
				{
					backOutline[i].X = -outline[i].X;
					backOutline[i].Y = outline[i].Y;
				}
			}

			// DepthComparer orders segments by falling X distance from the observer, so the
			// farthest is drawn first.
			ArrayList segments = new ArrayList();

			for (int i = 0; i < points.Length - 1; i++)
			{
				segments.Add(new RibbonSegment(this, i));
			}

			IComparer comparer = new DepthComparer(viewport);
			segments.Sort(comparer);

			Vector3d axisX = viewport.PlaneAxisX;
			Vector3d axisY = viewport.PlaneAxisY;
			Vector3d normal = viewport.PlaneNormal;
			Vector3d origin = viewport.PlaneOrigin;
			Vector3d back = origin - normal * Width;
			Vector3d start = origin + axisX * lowerEdge[0].X + axisY * lowerEdge[0].Y;
			Vector3d end = origin + axisX * lowerEdge[count - 1].X + axisY * lowerEdge[count - 1].Y;

			// Each part is drawn in pass 1 when it faces the observer and in pass 0 otherwise.
			// Segment sides always run in pass 0, so facing caps, back and front are painted over
			// them.
			int startPass = viewport.IsPlaneOrientedToObserver(start, normal, axisY) ? 1 : 0;
			int endPass = viewport.IsPlaneOrientedToObserver(end, -normal, axisY) ? 1 : 0;
			int frontPass = viewport.IsPlaneOrientedToObserver(origin, axisX, axisY) ? 1 : 0;
			int backPass = viewport.IsPlaneOrientedToObserver(back, axisY, axisX) ? 1 : 0;
			int sidePass = 0;

			try
			{
				if (isThick)
				{
					for (int pass = 0; pass < 2; pass++)
					{
						// With zero Width the caps, back and sides are skipped, and only the front
						// band is drawn.
						if (hasWidth)
						{
							if (pass == startPass)
							{
								float startHeight = upperEdge[0].Y - lowerEdge[0].Y;

								PointF[] startCap = new PointF[]
								{
									new PointF(0, 0), new PointF(-Width, 0), new PointF(-Width, startHeight), new PointF(0, startHeight)
								};

								viewport.SetPlane(start, normal, axisY);
								viewport.FillPolygonBackdrop(FillStyle, startCap);
								// Only a cap's top and bottom edges are stroked; its vertical
								// edges lie on the closing edges of the front and back outlines,
								// which are stroked with them.
								viewport.DrawPolygonTranslated(LineStyle, new PointF[] { startCap[0], startCap[1] }, false, true);
								viewport.DrawPolygonTranslated(LineStyle, new PointF[] { startCap[2], startCap[3] }, false, true);
							}

							if (pass == backPass)
							{
								viewport.SetPlane(back, -axisX, axisY);
								viewport.FillPolygonBackdrop(FillStyle, backOutline);
								viewport.DrawPolygonTranslated(LineStyle, backOutline, true, true);
							}

							if (pass == endPass)
							{
								float endHeight = upperEdge[count - 1].Y - lowerEdge[count - 1].Y;

								PointF[] endCap = new PointF[]
								{
									new PointF(0, 0), new PointF(Width, 0), new PointF(Width, endHeight), new PointF(0, endHeight)
								};

								viewport.SetPlane(end, -normal, axisY);
								viewport.FillPolygonBackdrop(FillStyle, endCap);
								viewport.DrawPolygonTranslated(LineStyle, new PointF[] { endCap[0], endCap[1] }, false, true);
								viewport.DrawPolygonTranslated(LineStyle, new PointF[] { endCap[2], endCap[3] }, false, true);
							}


							if (pass == sidePass)
							{
								// Hidden side faces of all segments go first and facing ones
								// second, so no hidden face covers a facing face of another
								// segment. The plane is reset before each call because Draw reads
								// it and leaves it changed.
								foreach (RibbonSegment segment in segments)
								{
									viewport.SetPlane(origin, axisX, axisY);
									segment.Draw(viewport, RibbonSegment.SideVisibility.Hide);
								}

								foreach (RibbonSegment segment in segments)
								{
									viewport.SetPlane(origin, axisX, axisY);
									segment.Draw(viewport, RibbonSegment.SideVisibility.Visible);
								}
							}
						}

						if (pass == frontPass)
						{
							viewport.SetPlane(origin, axisX, axisY);
							viewport.FillPolygonBackdrop(FillStyle, outline);
							viewport.DrawPolygonTranslated(LineStyle, outline, true, true);
						}
					}
				}
				else
				{
					// Without Thickness the ribbon is one sheet: caps, back and front are open
					// lines with no fill, and each segment draws its sides in both passes.
					for (int pass = 0; pass < 2; pass++)
					{
						if (hasWidth)
						{
							if (pass == startPass)
							{
								PointF[] startLine = new PointF[] { new PointF(0, 0), new PointF(-Width, 0) };

								viewport.SetPlane(start, normal, axisY);
								viewport.DrawPolygonTranslated(LineStyle, startLine, false, true);
							}

							if (pass == backPass)
							{
								viewport.SetPlane(back, -axisX, axisY);
								viewport.DrawPolygonTranslated(LineStyle, backOutline, false, true);
							}

							if (pass == endPass)
							{
								PointF[] endLine = new PointF[] { new PointF(0, 0), new PointF(Width, 0) };

								viewport.SetPlane(end, -normal, axisY);
								viewport.DrawPolygonTranslated(LineStyle, endLine, false, true);
							}
						}


						if (pass == sidePass)
						{
							foreach (RibbonSegment segment in segments)
							{
								viewport.SetPlane(origin, axisX, axisY);
								segment.Draw(viewport, RibbonSegment.SideVisibility.Both);
							}
						}

						if (pass == frontPass)
						{
							viewport.SetPlane(origin, axisX, axisY);
							viewport.DrawPolygonTranslated(LineStyle, outline, false, true);
						}
					}
				}
			}
			finally
			{
				// Leaves the plane at the ribbon's front even if drawing throws.
				viewport.SetPlane(origin, axisX, axisY);
			}
		}

		/// <summary>
		/// Null and non-gradient fills are kept as they are; a gradient becomes a solid fill of its
		/// first Color.
		/// </summary>
		private static BackdropFill SolidFill(BackdropFill fill)
		{
			if (fill != null && fill.ResolvedStyle == BackdropStyle.Gradient)
			{
				return new BackdropFill(fill.Color);
			}

			return fill;

		}
		/// <summary>
		/// Side faces between two consecutive points, drawn from the owner's edge arrays; Center,
		/// the midpoint of the lower edge, is DepthComparer's sort key.
		/// </summary>
		private sealed class RibbonSegment
		{
			/// <summary>
			/// Flags: Visible allows pass 1, Hide allows pass 0, and Both (1|2) allows both.
			/// </summary>
			internal enum SideVisibility
			{
				Visible = 1,
				Hide = 2,
				Both = 3
			}
			private Ribbon3D owner;

			private int index;
			private PointF center;
			private bool isThick;
			public PointF Center
			{
				get
				{
					return center;
				}
			}

			public RibbonSegment(Ribbon3D ribbon, int segmentIndex)
			{
				owner = ribbon;
				index = segmentIndex;
				center = new PointF((owner.lowerEdge[segmentIndex].X + owner.lowerEdge[segmentIndex + 1].X) / 2, (owner.lowerEdge[segmentIndex].Y + owner.lowerEdge[segmentIndex + 1].Y) / 2);
				isThick = owner.Thickness > 0;
			}

			public void Draw(Viewport3D viewport, SideVisibility visibility)
			{
				Vector3d origin = viewport.PlaneOrigin;
				Vector3d axisX = viewport.PlaneAxisX;
				Vector3d axisY = viewport.PlaneAxisY;
				Vector3d normal = viewport.PlaneNormal;
				// Dividing each edge direction by its length gives the face planes unit X axes, so
				// face extents below are plain lengths.
				Vector3d lowerStart = origin + axisX * owner.lowerEdge[index].X + axisY * owner.lowerEdge[index].Y;
				Vector3d lowerDirection = axisX * (owner.lowerEdge[index + 1].X - owner.lowerEdge[index].X) + axisY * (owner.lowerEdge[index + 1].Y - owner.lowerEdge[index].Y);
				float lowerLength = lowerDirection.Length;
				lowerDirection /= lowerLength;
				Vector3d upperDirection = lowerDirection;
				Vector3d upperStart = lowerStart;
				float upperLength = lowerLength;

				if (isThick)
				{
					upperStart = origin + axisX * owner.upperEdge[index].X + axisY * owner.upperEdge[index].Y;
					upperDirection = axisX * (owner.upperEdge[index + 1].X - owner.upperEdge[index].X) + axisY * (owner.upperEdge[index + 1].Y - owner.upperEdge[index].Y);
					upperLength = upperDirection.Length;
					upperDirection /= upperLength;
				}

				// The lower face spans along normal to -Width and the upper along -normal to
				// +Width. When there is no thickness they cover the same strip facing opposite
				// ways, and each face is drawn only in the pass matching its orientation.
				int lowerPass = viewport.IsPlaneOrientedToObserver(lowerStart, lowerDirection, normal) ? 1 : 0;
				int upperPass = viewport.IsPlaneOrientedToObserver(upperStart, upperDirection, -normal) ? 1 : 0;

				for (int pass = 0; pass < 2; pass++)
				{
					if (pass != 0 || (visibility & SideVisibility.Hide) == SideVisibility.Hide)
					{
						if (pass != 1 || (visibility & SideVisibility.Visible) == SideVisibility.Visible)
						{
							if (pass == lowerPass)
							{
								PointF[] lowerFace = new PointF[]
								{
									new PointF(0, 0), new PointF(lowerLength, 0), new PointF(lowerLength, -owner.Width), new PointF(0, -owner.Width)
								};

								viewport.SetPlane(lowerStart, lowerDirection, normal);
								viewport.FillPolygonBackdrop(owner.FillStyle, lowerFace);
							}

							if (pass == upperPass)
							{
								PointF[] upperFace = new PointF[] 
						{ 
						new PointF(0, 0), 
						new PointF(upperLength, 0), 
						new PointF(upperLength, owner.Width), 
						new PointF (0, owner.Width) 
						};

								viewport.SetPlane(upperStart, upperDirection, -normal);
								viewport.FillPolygonBackdrop(owner.FillStyle, upperFace);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Sorts by descending |observer.X - Center.X|: the farther segment compares as smaller,
		/// and equal distances give 0.
		/// </summary>
		private class DepthComparer : IComparer
		{
			private Vector3d observer;

			public DepthComparer(Viewport3D viewport)
			{
				observer = viewport.GetObserverPoint();
			}

			public int Compare(object a, object b)
			{
				if (a == b)
				{
					return 0;
				}

				RibbonSegment first = (RibbonSegment)a;
				RibbonSegment second = (RibbonSegment)b;
				double firstDistance = Math.Abs(observer.X - first.Center.X);

				return Math.Sign(Math.Abs(observer.X - second.Center.X) - firstDistance);
			}
		}
	}
}
