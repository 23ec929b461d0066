/*
 * Builds the pieces a chart draws in a pseudo-3D frame held by a GraphicsStateBase: extruded lines
 * with an optional bevel band, filled path strokes, polylines, spiked prism markers and
 * rectangles. Each shape overrides ProcessRender and reads the current origin and axis vectors
 * from the graphics state. For each face it asks CheckInsideVisible whether the face passes, and
 * faces that fail are painted in an earlier pass than faces that pass, so passing faces end up on
 * top. BeveledLine and SpikeMarker call SetVectors to move the state into each face's plane before
 * drawing 2D points there. BeveledLine puts the starting frame back in a finally block, and
 * SpikeMarker wraps its work in a RenderScope. SpikeMarker draws its faces as LinePath objects,
 * and RectanglePath is a LinePath whose four points come from a rectangle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Linq;

#region BeveledLine

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Summary description for BeveledLine.
	/// </summary>
	internal sealed class BeveledLine : StrokeBase
	{
		/// <summary>
		/// Width of the bevel band, exposed as BevelWidth; zero or less makes ProcessRender take
		/// the unbeveled branch.
		/// </summary>
		private float edgeLength;
		/// <summary>
		/// One edge of the band, rebuilt on each render from a copy of InnerPolygon; these are
		/// fields so the nested BevelSide can read them through its owner.
		/// </summary>
		private PointF[] lowerPoints;
		/// <summary>
		/// Opposite edge of the band, index-aligned with lowerPoints; it is null without a bevel,
		/// and BevelSide only reads it when beveled.
		/// </summary>
		private PointF[] upperPoints;

		#region Ctors

		/// <summary>
		/// The backdrop goes through BackdropFullTransparencyResolver, so a gradient reaches the
		/// base as a solid colour.
		/// </summary>
		public BeveledLine(GrapeCity.ActiveReports.Chart.Graphics.Line borderLine,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop, float thickness, float edgeLength, PointF[] normPolygon) :
			base(borderLine, BackdropFullTransparencyResolver(backdrop), thickness, normPolygon)
		{
			this.edgeLength = edgeLength;
		}

		#endregion Ctors

		public float BevelWidth
		{
			get { return edgeLength; }
			set { edgeLength = value; }
		}

		#region Overrides

		protected override void ProcessRender(GraphicsStateBase cg)
		{
			PointF[] innerPolygon = InnerPolygon;
			int sidesNum = innerPolygon.Length;
			bool hasBevel = BevelWidth > 0f;
			bool hasThickness = Thickness > 0f;

			// A copy is edited so that innerPolygon keeps the original vertices, which the Y
			// comparisons in the loop below still read.
			lowerPoints = innerPolygon.Clone() as PointF[];
			upperPoints = null;
			PointF[] frontPolygon = null;
			PointF[] backPolygon = null;

			if (hasBevel)
			{
				upperPoints = new PointF[sidesNum];
				// This branch reads innerPolygon[1], so a beveled line needs at least two points.
				Vector22 prevEdge = new Vector22(innerPolygon[1]) - new Vector22(innerPolygon[0]);
				if (prevEdge.X != 0f)
				{
					// The vertical spread is chosen so the band's width across the edge is
					// BevelWidth: for edge (3,4) and BevelWidth 2, offset = 0.5*2*5/3 ≈ 1.667, the
					// spread is 3.333, and 3.333*3/5 = 2. A negative X gives a negative offset,
					// which puts upper below lower.
					float offset = 0.5f * BevelWidth * prevEdge.Length / prevEdge.X;
					upperPoints[0] = (PointF)(new Vector22(innerPolygon[0]) + new Vector22(0f, offset));
					lowerPoints[0] = (PointF)(new Vector22(innerPolygon[0]) - new Vector22(0f, offset));
				}
				else
				{
					// A vertical first edge has X of zero and cannot use the formula above, so the
					// upper point moves BevelWidth to the left and the lower point stays on the
					// vertex.
					upperPoints[0] = (PointF)(new Vector22(innerPolygon[0]) + new Vector22(-BevelWidth, 0f));
				}

				// Interior vertices only; the first and last were placed above and the last is
				// placed after the loop, using the final edge left in prevEdge.
				for (int i = 1; i < sidesNum - 1; i++)
				{
					Vector22 nextEdge = new Vector22(innerPolygon[i + 1]) - new Vector22(innerPolygon[i]);
					Vector22 prevDir = !prevEdge;
					Vector22 nextDir = !nextEdge;
					Vector22 bisector = prevDir + nextDir;
					float cos = prevDir * nextDir;
					// Because 2*shift equals scale*bisector, its length is BevelWidth /
					// sqrt(0.5*(1+cos)) whatever the bisector's length: BevelWidth when cos is 1,
					// and about 1.414*BevelWidth when cos is 0.
					float scale = (float)(BevelWidth / (bisector.Length * Math.Sqrt(0.5 * (1f + cos))));
					Vector22 shift = (double)(0.5f * scale) * bisector;
					Vector22 point = new Vector22(innerPolygon[i]);
					// Exactly one of the two points stays on the vertex: when Y does not fall from
					// the previous vertex, upper keeps it and lower moves by -2*shift; when Y
					// falls, lower keeps it and upper moves by +2*shift.
					upperPoints[i] = (PointF)(innerPolygon[i].Y >= innerPolygon[i - 1].Y ? point : point + 2d * shift);
					lowerPoints[i] = (PointF)(innerPolygon[i].Y < innerPolygon[i - 1].Y ? point : point - 2d * shift);
					prevEdge = nextEdge;
				}

				// The last vertex mirrors the first, except that for a vertical edge the upper
				// point moves right instead of left.
				if (prevEdge.X != 0f)
				{
					float offset = 0.5f * BevelWidth * prevEdge.Length / prevEdge.X;
					upperPoints[sidesNum - 1] = (PointF)(new Vector22(innerPolygon[sidesNum - 1]) + new Vector22(0f, offset));
					lowerPoints[sidesNum - 1] = (PointF)(new Vector22(innerPolygon[sidesNum - 1]) - new Vector22(0f, offset));
				}
				else
				{
					upperPoints[sidesNum - 1] = (PointF)(new Vector22(innerPolygon[sidesNum - 1]) + new Vector22(BevelWidth, 0f));
				}

				// Lower points run forward and upper points backward to form one closed band
				// outline: for three points it is L0, L1, L2, U2, U1, U0.
				frontPolygon = new PointF[2 * sidesNum];
				lowerPoints.CopyTo(frontPolygon, 0);
				for (int i = 0; i < sidesNum; i++)
				{
					frontPolygon[sidesNum + i] = upperPoints[sidesNum - i - 1];
				}
				backPolygon = new PointF[2 * sidesNum];
				frontPolygon.CopyTo(backPolygon, 0);
				// X is negated because the back face is drawn with -unitVx as its X axis, so the
				// two negations cancel and the back outline lies straight behind the front one.
				for (int i = 0; i < backPolygon.Length; i++)
				{
					backPolygon[i].X = -backPolygon[i].X;
				}
			}
			else
			{
				// With no bevel, the front is the plain polyline and the back is its mirror, for
				// the same -unitVx reason.
				frontPolygon = lowerPoints;
				backPolygon = new PointF[sidesNum];
				for (int i = 0; i < backPolygon.Length; i++)
				{
					backPolygon[i].X = -frontPolygon[i].X;
					backPolygon[i].Y = frontPolygon[i].Y;
				}
			}

			// Sides are built only once lowerPoints is final, because each BevelSide takes its
			// midpoint from it in its constructor.
			var sides = new ArrayList();
			for (int i = 0; i < innerPolygon.Length - 1; i++)
			{
				sides.Add(new BevelSide(this, i));
			}
			// Sorting decides the order in which the sides are painted; see DistanceComparer.
			sides.Sort(new DistanceComparer(cg));

			Vector3 unitVx = cg.SecondVector;
			Vector3 unitVy = cg.ThirdVector;
			Vector3 coord = cg.CrossVector;
			Vector3 origin = cg.FirstVector;
			// The back face sits Thickness behind the front along the cross vector, which is the
			// same direction in which the side and cap quads extend.
			Vector3 backOrigin = origin - coord * Thickness;
			Vector3 startPoint = origin + unitVx * lowerPoints[0].X + unitVy * lowerPoints[0].Y;
			Vector3 endPoint = origin + unitVx * lowerPoints[sidesNum - 1].X + unitVy * lowerPoints[sidesNum - 1].Y;

			// Each face gets pass 1 when CheckInsideVisible is true and pass 0 otherwise, so
			// failing faces are painted first and passing faces over them.
			int startPass = cg.CheckInsideVisible(startPoint, coord, unitVy) ? 1 : 0;
			int endPass = cg.CheckInsideVisible(endPoint, -coord, unitVy) ? 1 : 0;
			int frontPass = cg.CheckInsideVisible(origin, unitVx, unitVy) ? 1 : 0;
			int backPass = cg.CheckInsideVisible(backOrigin, unitVy, unitVx) ? 1 : 0;
			// Sides always go in the first pass, beneath any face that lands in pass 1.
			int sidesPass = 0;

			try
			{
				if (hasBevel)
				{
					for (int pass = 0; pass < 2; pass++)
					{
						if (hasThickness)
						{
							if (pass == startPass)
							{
								// The cap spans the vertical gap between the band's first lower
								// and upper points and extends Thickness back along the cross
								// vector.
								float height = upperPoints[0].Y - lowerPoints[0].Y;
								PointF[] points = new PointF[]{
									new PointF(0f, 0f),
									new PointF(-Thickness, 0f),
									new PointF(-Thickness, height),
									new PointF(0f, height)
								};
								cg.SetVectors(startPoint, coord, unitVy);
								cg.DrawBackdropOutline(Backdrop, points);
								// Only the two edges running along the thickness are stroked here.
								cg.DrawRoundedLine(BorderLine, new PointF[] { points[0], points[1] }, false, true);
								cg.DrawRoundedLine(BorderLine, new PointF[] { points[2], points[3] }, false, true);
							}
							if (pass == backPass)
							{
								// The mirrored X axis matches the X-negated backPolygon.
								cg.SetVectors(backOrigin, -unitVx, unitVy);
								cg.DrawBackdropOutline(Backdrop, backPolygon);
								cg.DrawRoundedLine(BorderLine, backPolygon, true, true);
							}
							if (pass == endPass)
							{
								float height = upperPoints[sidesNum - 1].Y - lowerPoints[sidesNum - 1].Y;
								PointF[] points = new PointF[]{
									new PointF(0f, 0f),
									new PointF(Thickness, 0f),
									new PointF(Thickness, height),
									new PointF(0f, height)
								};
								cg.SetVectors(endPoint, -coord, unitVy);
								cg.DrawBackdropOutline(Backdrop, points);
								cg.DrawRoundedLine(BorderLine, new PointF[] { points[0], points[1] }, false, true);
								cg.DrawRoundedLine(BorderLine, new PointF[] { points[2], points[3] }, false, true);
							}
							if (pass == sidesPass)
							{
								// The hidden halves of every side are painted before any visible
								// half, so no hidden face of one side covers a visible face of
								// another.
								foreach (BevelSide side in sides)
								{
									cg.SetVectors(origin, unitVx, unitVy);
									side.DrawSide(cg, BevelSide.SideVisibility.Hide);
								}
								foreach (BevelSide side in sides)
								{
									cg.SetVectors(origin, unitVx, unitVy);
									side.DrawSide(cg, BevelSide.SideVisibility.Visible);
								}
							}
						}
						if (pass == frontPass)
						{
							cg.SetVectors(origin, unitVx, unitVy);
							cg.DrawBackdropOutline(Backdrop, frontPolygon);
							cg.DrawRoundedLine(BorderLine, frontPolygon, true, true);
						}
					}
					// Returning here skips the unbeveled loop below; the finally block still puts
					// the frame back.
					return;
				}

				// Without a bevel, nothing is filled: caps are single thickness strokes, the back
				// and front are open polylines, and each side draws both of its faces.
				for (int pass = 0; pass < 2; pass++)
				{
					if (hasThickness)
					{
						if (pass == startPass)
						{
							PointF[] points = new PointF[] { new PointF(0f, 0f), new PointF(-Thickness, 0f) };
							cg.SetVectors(startPoint, coord, unitVy);
							cg.DrawRoundedLine(BorderLine, points, false, true);
						}
						if (pass == backPass)
						{
							cg.SetVectors(backOrigin, -unitVx, unitVy);
							cg.DrawRoundedLine(BorderLine, backPolygon, false, true);
						}
						if (pass == endPass)
						{
							PointF[] points = new PointF[] { new PointF(0f, 0f), new PointF(Thickness, 0f) };
							cg.SetVectors(endPoint, -coord, unitVy);
							cg.DrawRoundedLine(BorderLine, points, false, true);
						}
					}
					if (pass == sidesPass)
					{
						foreach (BevelSide side in sides)
						{
							cg.SetVectors(origin, unitVx, unitVy);
							side.DrawSide(cg, BevelSide.SideVisibility.Both);
						}
					}
					if (pass == frontPass)
					{
						cg.SetVectors(origin, unitVx, unitVy);
						cg.DrawRoundedLine(BorderLine, frontPolygon, false, true);
					}
				}
			}
			finally
			{
				// Each face call leaves the state in its own plane, so the starting frame is put
				// back even when drawing throws.
				cg.SetVectors(origin, unitVx, unitVy);
			}
		}

		/// <summary>
		/// A gradient backdrop is replaced by a solid one in GraphicsColor1; any other backdrop,
		/// null included, is returned unchanged.
		/// </summary>
		private static GrapeCity.ActiveReports.Chart.Graphics.Backdrop BackdropFullTransparencyResolver(GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop)
		{
			var res = backdrop;
			// The loop body breaks on every path, so it runs exactly once.
			while (true)
			{
				if (backdrop != null && backdrop.GraphicsStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
				{
					res = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(backdrop.GraphicsColor1);
					break;
				}
				res = backdrop;
				break;
			}
			return res;
		}

		#endregion Overrides

		#region Sides3d

		/// <summary>
		/// One straight segment of the line and the faces that join the front edge to the back
		/// along it.
		/// </summary>
		private sealed class BevelSide
		{
			private BeveledLine owner;
			private int index;
			private PointF midPoint;
			private bool isBeveled;
			#region Props

			public PointF MidPoint
			{
				get { return midPoint; }
			}

			#endregion Props

			public BevelSide(BeveledLine owner, int index)
			{
				this.owner = owner;
				this.index = index;

				// The segment midpoint is used only as the sort key for DistanceComparer.
				midPoint = new PointF(
					(owner.lowerPoints[index].X +
					owner.lowerPoints[index + 1].X) / 2f,
					(owner.lowerPoints[index].Y +
					owner.lowerPoints[index + 1].Y) / 2f
					);
				isBeveled = owner.BevelWidth > 0f;
			}

			/// <summary>
			/// Reads the frame currently set on cg, so the caller sets the front frame before each
			/// call, since the call leaves cg in a face plane.
			/// </summary>
			public void DrawSide(GraphicsStateBase cg, SideVisibility sideVisibility)
			{
				Vector3 origin = cg.FirstVector;
				Vector3 unitVx = cg.SecondVector;
				Vector3 unitVy = cg.ThirdVector;

				Vector3 coord = cg.CrossVector;
				Vector3 origPoint = origin + unitVx * owner.lowerPoints[index].X + unitVy * owner.lowerPoints[index].Y;
				Vector3 sideV = unitVx * (owner.lowerPoints[index + 1].X - owner.lowerPoints[index].X) +
								unitVy * (owner.lowerPoints[index + 1].Y - owner.lowerPoints[index].Y);
				float normVal = sideV.Length;
				// Unit direction along the lower segment; normVal keeps the segment length for the
				// quad width.
				sideV /= normVal;

				Vector3 edge2 = sideV;
				Vector3 PVector = origPoint;
				float _normVal = normVal;
				// With a bevel, a second face runs along the upper edge; without one, both faces
				// lie on the lower segment with opposite orientation.
				if (isBeveled)
				{
					PVector = origin + unitVx * owner.upperPoints[index].X + unitVy * owner.upperPoints[index].Y;
					edge2 = unitVx * (owner.upperPoints[index + 1].X - owner.upperPoints[index].X) +
							unitVy * (owner.upperPoints[index + 1].Y - owner.upperPoints[index].Y);
					_normVal = edge2.Length;
					edge2 /= _normVal;
				}

				// Each face gets its pass index from its own plane, in the same way as the faces
				// in ProcessRender.
				int orig = cg.CheckInsideVisible(origPoint, sideV, coord) ? 1 : 0;
				int proj = cg.CheckInsideVisible(PVector, edge2, -coord) ? 1 : 0;
				for (int i = 0; i < 2; i++)
				{
					// Hide allows only step 0, where failing faces are drawn, and Visible allows
					// only step 1, where passing faces are drawn; Both allows both steps.
					if ((i == 0 && (sideVisibility & SideVisibility.Hide) != SideVisibility.Hide) ||
						(i == 1 && (sideVisibility & SideVisibility.Visible) != SideVisibility.Visible))
						continue;

					if (i == orig)
					{
						// A quad as long as the segment, extending Thickness back along the cross
						// vector toward the back face.
						PointF[] points = new PointF[]{
							new PointF(0, 0),
							new PointF(normVal, 0),
							new PointF(normVal, -owner.Thickness),
							new PointF(0, -owner.Thickness)
						};
						cg.SetVectors(origPoint, sideV, coord);
						cg.DrawBackdropOutline(owner.Backdrop, points);
					}
					if (i == proj)
					{
						// The same depth is reached from the upper edge, because the axis is
						// -coord and the height is positive.
						PointF[] points = new PointF[]{
							new PointF(0, 0),
							new PointF(_normVal, 0),
							new PointF(_normVal, owner.Thickness),
							new PointF(0, owner.Thickness)
						};
						cg.SetVectors(PVector, edge2, -coord);
						cg.DrawBackdropOutline(owner.Backdrop, points);
					}
				}
			}

			/// <summary>
			/// Bit flags: Both is Visible | Hide.
			/// </summary>
			internal enum SideVisibility
			{
				Visible = 1,
				Hide = 2,
				Both = 3,
			}
		}

		/// <summary>
		/// Orders sides by the absolute difference between the Y of the vector from
		/// GetTransformMatrix and each side's midpoint X, largest difference first.
		/// </summary>
		private class DistanceComparer : IComparer
		{
			private Vector3 vx;

			public DistanceComparer(GraphicsStateBase cg)
			{
				vx = cg.GetTransformMatrix();
			}

			public int Compare(object o1, object o2)
			{
				if (o1 == o2) return 0;

				var side1 = (BevelSide)o1;
				var side2 = (BevelSide)o2;

				double invertedCoordX1 = Math.Abs(vx.Y - side1.MidPoint.X);

				// For example, with vx.Y = 0, midpoint X of 5 for side1 and 1 for side2, the
				// result is sign(1 - 5) = -1, so side1 is painted first.
				return Math.Sign(Math.Abs(vx.Y - side2.MidPoint.X) - invertedCoordX1);
			}
		}

		#endregion Sides3d
	}
}
#endregion

#region PlainLine

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// An extruded stroke whose drawing is left entirely to DrawBackdropPathFill; its backdrop is
	/// not passed through the gradient resolver.
	/// </summary>
	internal sealed class PlainLine : StrokeBase
	{
		private float depth;

		public float Depth
		{
			get { return depth; }
			set { depth = value; }
		}

		public PlainLine(GrapeCity.ActiveReports.Chart.Graphics.Line borderLine,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop, float thickness, float depth, PointF[] normPolygon) :
			base(borderLine, backdrop, thickness, normPolygon)
		{
			this.depth = depth;
		}

		protected override void ProcessRender(GraphicsStateBase cg)
		{
			cg.DrawBackdropPathFill(BorderLine, Backdrop, Thickness, Depth, InnerPolygon);
		}
	}
}

#endregion

#region LinePath

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// A polyline or polygon in the current 2D frame, with an optional fill and an optional stroke.
	/// </summary>
	internal class LinePath : ShapeBase2
	{
		private GrapeCity.ActiveReports.Chart.Graphics.Line line;
		private GrapeCity.ActiveReports.Drawing.LineJoin lineJoin;
		private PointF[] points;
		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
		private bool closed;

		/// <summary>
		/// Leaves every field at its default, so nothing is drawn until Points and a line or a
		/// backdrop are set.
		/// </summary>
		public LinePath()
		{
		}

		/// <summary>
		/// Joins default to Round when none is given.
		/// </summary>
		public LinePath(GrapeCity.ActiveReports.Chart.Graphics.Line line, PointF[] points)
			: this(line, points, GrapeCity.ActiveReports.Drawing.LineJoin.Round)
		{
		}

		public LinePath(GrapeCity.ActiveReports.Chart.Graphics.Line line, PointF[] points, GrapeCity.ActiveReports.Drawing.LineJoin lineJoin)
		{
			this.line = line;
			this.points = points;
			this.lineJoin = lineJoin;
		}

		/// <summary>
		/// No line is set, so only a fill is drawn, and only when Backdrop is set and Closed is
		/// true.
		/// </summary>
		public LinePath(PointF[] points)
			: this(null, points)
		{
		}

		public LinePath(GrapeCity.ActiveReports.Chart.Graphics.Line line, PointF start, PointF end)
			: this(line, new PointF[] { start, end })
		{
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
		{
			get { return backdrop; }
			set { backdrop = value; }
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Line Line
		{
			get { return line; }
			set { line = value; }
		}

		public PointF[] Points
		{
			get { return points; }
			set { points = value; }
		}

		public virtual bool Closed
		{
			get { return closed; }
			set { closed = value; }
		}

		public GrapeCity.ActiveReports.Drawing.LineJoin LineJoin
		{
			get { return lineJoin; }
			set { lineJoin = value; }
		}

		protected override void ProcessRender(GraphicsStateBase cg)
		{
			// The fill is drawn first so the outline stays on top; open paths are never filled.
			if (backdrop != null && Closed)
				cg.DrawBackdropOutline(Backdrop, Points);

			if (line != null)
				cg.DrawLineWithJoin(Line, Points, Closed, LineJoin);
		}
	}
}

#endregion

#region SpikeMarker
namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Summary description for SpikeMarker.
	/// </summary>
	internal sealed class SpikeMarker : ShapeBase2
	{
		#region Private fields

		/// <summary>
		/// The planes array holds the top cap at index 0, the bottom cap at 1 and one side plane
		/// per spike from index 2 on.
		/// </summary>
		private const int TopPlaneIdx = 0;
		private const int BottomPlaneIdx = 1;
		private const int FirstSidePlaneIdx = 2;

		private RectangleF rect;

		private float arrowHeightCoef;
		private float arrowRotationAngle;

		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
		private GrapeCity.ActiveReports.Chart.Graphics.Line borderLine;

		private float offset;

		private GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections spikeDirection;

		/// <summary>
		/// Unit-circle vertices of the cross-section, rebuilt on each render.
		/// </summary>
		PointF[] normedPolygon;
		PointF[] normedInnerPolygon;

		/// <summary>
		/// Kept so that the helper methods can reach the graphics state passed to ProcessRender.
		/// </summary>
		GraphicsStateBase localCG;

		/// <summary>
		/// Because this is 1, every multiply or divide by it leaves the value unchanged.
		/// </summary>
		const float CoordScale = 1;

		#endregion

		#region Property set/get
		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
		{
			get { return this.backdrop; }
			set { this.backdrop = value; }
		}
		public GrapeCity.ActiveReports.Chart.Graphics.Line Line
		{
			get { return this.borderLine; }
			set { this.borderLine = value; }
		}
		public RectangleF Bounds
		{
			get { return this.rect; }
			set { this.rect = value; }
		}

		/// <summary>
		/// Scales the depth half-axis of the cross-section relative to half the width; see
		/// InitializePlanes.
		/// </summary>
		public float Scale
		{
			get { return this.depthCoef; }
			set { this.depthCoef = value; }
		}
		public float Offset
		{
			get { return this.offset; }
			set { this.offset = value; }
		}
		/// <summary>
		/// Fewer than three spikes throws, so the cross-section always encloses an area.
		/// </summary>
		public int SideCount
		{
			get { return this.spikesNum; }
			set
			{
				if (value < 3)
					throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(16444), value,
						ResourceStringTable.GetResourceString(20439));
				this.spikesNum = value;
			}
		}
		/// <summary>
		/// Ratio of the narrow cap's size to the wide cap's size, limited to 0 through 10; 0
		/// shrinks that cap to a point.
		/// </summary>
		public float SpikeLength
		{
			get { return this.arrowHeightCoef; }
			set
			{
				if (value > 10f || value < 0f)	// [0f .. 10f]
					throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(20470), value,
						ResourceStringTable.GetResourceString(20380));
				this.arrowHeightCoef = value;
			}
		}
		/// <summary>
		/// The angle of the first spike, in radians.
		/// </summary>
		public float StartAngle
		{
			get { return arrowRotationAngle; }
			set { arrowRotationAngle = value; }
		}
		public GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections Directions
		{
			get { return spikeDirection; }
			set { spikeDirection = value; }
		}

		#endregion

		#region Construction staff

		/// <summary>
		/// Defaults: a triangular cross-section with depth equal to half the width.
		/// </summary>
		private int spikesNum = 3;
		private float depthCoef = 1;
		public SpikeMarker(GrapeCity.ActiveReports.Chart.Graphics.Line borderLine, GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop, RectangleF rect)
		{
			this.borderLine = borderLine;
			this.backdrop = backdrop;
			this.rect = rect;
		}
		#endregion

		#region Overrides

		protected override void ProcessRender(GraphicsStateBase cg)
		{
			localCG = cg;

			using (new GraphicsStateBase.RenderScope(localCG)) // backups context state
			{
				normedPolygon = ArrowNormedPolygon();
				normedInnerPolygon = ArrowNormedInnerPolygon();

				SpikePlane[] planes = InitializePlanes();
				LinePath sideShape = InitializeSideShape();
				LinePath capShape = InitializeCapShape();

				bool hasTransparency = this.backdrop != null && this.backdrop.HasTransparency;
				for (int p = 0; p < 2; p++)
				{
					// The pass for failing faces runs only for a backdrop with transparency and a
					// nonzero projection; otherwise only passing faces are drawn.
					if (p == 0 && !(hasTransparency && (int)cg.Projection != 0)) continue;

					bool dir = p > 0;

					for( int s = 0; s < planes.Length; s++ )
					{
						SpikePlane plane = planes[ s ];
						if ( dir == localCG.CheckInsideVisible( plane.origin, plane.direction, plane.normal) )
						{
							localCG.SetVectors( plane.origin, plane.direction / CoordScale, plane.normal / CoordScale);
							if( s < FirstSidePlaneIdx )
							{
								// The bottom plane's X axis is -spikeDirVector, so the bottom cap
								// uses mirrored X to land on the same vertices as the top.
								capShape.Points = s == TopPlaneIdx ? normedInnerPolygon : normedInnerPolygon.Select( pt => new PointF( -pt.X, pt.Y ) ).ToArray();
								PaintTop( capShape, s );
								cg.DrawObject( capShape );
							}
							else
								cg.DrawObject( sideShape );
						}
					}
				}
			}
		}

		private SpikePlane[] InitializePlanes()
		{
			// Base centre: horizontally in the middle of Bounds at its Y, moved by Offset along
			// the Z axis.
			Vector3 pOrigin = localCG.FirstVector + localCG.SecondVector * (rect.X + rect.Width / 2f) + localCG.ThirdVector * rect.Y + Vector3.OrtZ * offset;

			Vector3 spikeDirVector = localCG.SecondVector * rect.Width / 2f;
			Vector3 arrowVector = localCG.ThirdVector * rect.Height;
			{
				Vector3 normedArrowVector = -(spikeDirVector ^ arrowVector);
				// Rescaled to length depthCoef*Width/2: with Width 20 and Scale 0.5 it has length
				// 5 against the 10 of spikeDirVector, so the cross-section becomes an ellipse.
				normedArrowVector *= depthCoef * rect.Width / 2f / normedArrowVector.Length;

				// Flipped for a reversed state so the depth axis faces the other way.
				if (localCG.IsReversed)
					normedArrowVector = -normedArrowVector;

				SpikePlane[] planes = new SpikePlane[spikesNum + 2];

				if (spikeDirection == GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections.Up)
				{
					// Up: the top cap is scaled by SpikeLength and the bottom cap is not.
					planes[TopPlaneIdx] = new SpikePlane(pOrigin + arrowVector, spikeDirVector * arrowHeightCoef, normedArrowVector * arrowHeightCoef);
					planes[BottomPlaneIdx] = new SpikePlane(pOrigin, -spikeDirVector, normedArrowVector);

					for (int i = 0; i < spikesNum; i++)
					{
						PointF mid = new PointF((normedPolygon[i].X + normedPolygon[(i + 1) % spikesNum].X) / 2f, (normedPolygon[i].Y + normedPolygon[(i + 1) % spikesNum].Y) / 2f);

						Vector3 origin = pOrigin + spikeDirVector * mid.X + normedArrowVector * mid.Y;
						Vector3 direction = spikeDirVector * (normedPolygon[(i + 1) % spikesNum].X - normedPolygon[i].X) / 2f + normedArrowVector * (normedPolygon[(i + 1) % spikesNum].Y - normedPolygon[i].Y) / 2f;
						// The normal runs from the base-edge midpoint to the matching top-edge
						// midpoint: arrowVector plus the midpoint mapped and scaled by
						// (SpikeLength - 1).
						Vector3 normal = arrowVector + spikeDirVector * mid.X * (arrowHeightCoef - 1f) + normedArrowVector * mid.Y * (arrowHeightCoef - 1f);

						planes[FirstSidePlaneIdx + i] = new SpikePlane(origin, direction, normal);
					}
				}
				else
				{
					// Any direction other than Up scales the bottom cap instead and takes each
					// side origin from the scaled bottom ring.
					planes[TopPlaneIdx] = new SpikePlane(pOrigin + arrowVector, spikeDirVector, normedArrowVector);
					planes[BottomPlaneIdx] = new SpikePlane(pOrigin, -spikeDirVector * arrowHeightCoef, normedArrowVector * arrowHeightCoef);

					for (int i = 0; i < spikesNum; i++)
					{
						PointF mid = new PointF((normedPolygon[i].X + normedPolygon[(i + 1) % spikesNum].X) / 2f, (normedPolygon[i].Y + normedPolygon[(i + 1) % spikesNum].Y) / 2f);

						Vector3 origin = pOrigin + spikeDirVector * mid.X * arrowHeightCoef + normedArrowVector * mid.Y * arrowHeightCoef;
						Vector3 direction = spikeDirVector * (normedPolygon[(i + 1) % spikesNum].X - normedPolygon[i].X) / 2f + normedArrowVector * (normedPolygon[(i + 1) % spikesNum].Y - normedPolygon[i].Y) / 2f;
						Vector3 normal = arrowVector + spikeDirVector * mid.X * (1f - arrowHeightCoef) + normedArrowVector * mid.Y * (1f - arrowHeightCoef);

						planes[FirstSidePlaneIdx + i] = new SpikePlane(origin, direction, normal);
					}
				}

				return planes;
			}
		}

		/// <summary>
		/// Creates the trapezoid drawn on each side plane of the marker
		/// </summary>
		private LinePath InitializeSideShape()
		{
			LinePath p3d = null;
			switch (this.spikeDirection)
			{
				case GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections.Up:
					// In a side frame, y=0 is the base edge and spans ±1 half edge, and y=1 spans
					// ±SpikeLength, matching the plane vectors for Up.
					p3d = new LinePath(new PointF[] { new PointF(-1, 0), new PointF(1, 0), new PointF(arrowHeightCoef * CoordScale, 1), new PointF(-arrowHeightCoef * CoordScale, 1) });
					break;
				default:
					p3d = new LinePath(new PointF[] { new PointF(-arrowHeightCoef * CoordScale, 0), new PointF(arrowHeightCoef * CoordScale, 0), new PointF(1, 1), new PointF(-1, 1) });
					break;
			}
			p3d.Closed = true;
			p3d.Line = borderLine;
			p3d.Backdrop = backdrop;

			return p3d;
		}

		/// <summary>
		/// Creates the polygon drawn on the cap planes of the marker
		/// </summary>
		private LinePath InitializeCapShape()
		{
			// One shared shape is used for both caps; ProcessRender swaps its Points and PaintTop
			// swaps its Backdrop before each draw.
			return new LinePath(normedInnerPolygon){ Closed = true, Line = borderLine, Backdrop = backdrop };
		}

		public override float GetBottom()
		{
			return rect.Bottom;
		}

		/// <summary>
		/// Paints cap planes with the colours of a vertical gradient
		/// </summary>
		private void PaintTop(LinePath p3d, int planeIdx)
		{
			if (backdrop == null)
				return;

			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle st = backdrop.Style;
			// Only style value 2 changes the cap backdrop; for any other style the shape keeps the
			// backdrop set in InitializeCapShape.
			if ((int)st != 2)
				return;

			if (planeIdx == TopPlaneIdx && backdrop.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical)
			{
				p3d.Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(backdrop.Color, backdrop.Alpha);
				return;
			}
			if (planeIdx == BottomPlaneIdx && backdrop.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical)
			{
				p3d.Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(backdrop.Color2, backdrop.Alpha);
				return;
			}
			// Resetting is needed because the shared cap shape may still hold a solid colour from
			// an earlier cap.
			p3d.Backdrop = backdrop;
		}

		/// <summary>
		/// Computes array of arrow points
		/// </summary>
		private PointF[] ArrowNormedPolygon()
		{
			const float TWOPI = (float)(Math.PI * 2);

			// Evenly spaced unit-circle points starting at StartAngle; four sides with angle 0
			// give about (1,0), (0,1), (-1,0) and (0,-1).
			float arrowStep = TWOPI / (float)spikesNum;
			var normedPolygon = new PointF[spikesNum];

			for (int i = 0; i < spikesNum; i++)
			{
				float stepAngle = (float)(arrowRotationAngle + (arrowStep * i));
				normedPolygon[i] = new PointF(
					(float)Math.Cos(stepAngle) * CoordScale,
					(float)Math.Sin(stepAngle) * CoordScale);
			}
			return normedPolygon;
		}

		/// <summary>
		/// Computes array of arrow internal points
		/// </summary>
		private PointF[] ArrowNormedInnerPolygon()
		{
			// A separate array holding the same values, since CoordScale is 1.
			return normedPolygon.Select(pt => new PointF(pt.X * CoordScale, pt.Y * CoordScale)).ToArray();
		}

		#endregion

		/// <summary>
		/// A face frame: origin, X axis and Y axis, passed to CheckInsideVisible and SetVectors.
		/// </summary>
		private sealed class SpikePlane
		{
			public readonly Vector3 origin;
			public readonly Vector3 direction;
			public readonly Vector3 normal;

			public SpikePlane(Vector3 origin, Vector3 direction, Vector3 normal)
			{
				this.origin = origin;
				this.direction = direction;
				this.normal = normal;
			}
		}
	}
}
#endregion

#region RectanglePath
namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Summary description for RectanglePath.
	/// </summary>
	internal sealed class RectanglePath : LinePath
	{
		/// <summary>
		/// Points[0], which the Bounds setter makes the lower-left corner.
		/// </summary>
		public PointF FirstPoint
		{
			get { return Points[0]; }
			set { Points[0] = value; }
		}

		public RectangleF Bounds
		{
			set
			{
				// Bounds (0,0,10,5) gives Points[0] = (0,5), [1] = (0,0), [2] = (10,0) and [3] =
				// (10,5).
				Points[1] = new PointF(value.X, value.Y);
				Points[2] = new PointF(value.X + value.Width, value.Y);
				Points[3] = new PointF(value.X + value.Width, value.Y + value.Height);
				Points[0] = new PointF(value.X, value.Y + value.Height);
			}
		}

		private RectanglePath()
			: base(new PointF[4])
		{
		}

		/// <summary>
		/// Always reports true; setting false throws and setting true does nothing.
		/// </summary>
		public override bool Closed
		{
			get { return true; }
			set { if (value == false) throw new ArgumentException(ResourceStringTable.GetResourceString(20400), ResourceStringTable.GetResourceString(20319)); }
		}

		/// <summary>
		/// The Y of Points[0], which is Bounds.Y + Bounds.Height after Bounds is set.
		/// </summary>
		public override float GetBottom()
		{
			return Points[0].Y;
		}

		public RectanglePath(GrapeCity.ActiveReports.Chart.Graphics.Line borderLine, GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop, float x, float z, float width, float depth) : this(borderLine, backdrop, new RectangleF(x, z, width, depth))
		{
		}

		public RectanglePath(GrapeCity.ActiveReports.Chart.Graphics.Line borderLine, GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop, RectangleF bounds)
			: this()
		{
			Line = borderLine;
			Backdrop = backdrop;
			Bounds = bounds;
		}

		protected override void ProcessRender(GraphicsStateBase cg)
		{
			// A rectangle with two equal corners, such as one with zero width or height, is not
			// drawn at all.
			var temp = new HashSet<PointF>();
			foreach (PointF p in Points)
			{
				if (!temp.Contains(p))
					temp.Add(p);
				else
					return;
			}

			// Hands the drawing to base.Render.
			base.Render(cg);
		}
	}
}
#endregion
