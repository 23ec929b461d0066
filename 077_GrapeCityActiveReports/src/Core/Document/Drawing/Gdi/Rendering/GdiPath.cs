/*
 * Adapts the IPath drawing interface to a GDI+ GraphicsPath. A current point is kept because each
 * segment call supplies only its end. Callers begin a figure, add lines, Béziers or arcs that each
 * advance the current point, and then end the figure, optionally closing it. Close or Dispose sets
 * IsClosed, after which every editing call returns without effect. Elliptical arcs are converted
 * from endpoint form to center form and emitted as cubic Béziers of at most 60° each.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering
{
	/// <summary>
	/// Represents a vector-drawn path.
	/// </summary>
	internal class GdiPath : IPath
	{
		/// <summary>
		/// The current point of the path.
		/// </summary>
		private PointF currentPoint;

		/// <summary>
		/// The path is null after Dispose, which is why both GetBounds overloads check for null.
		/// </summary>
		public GraphicsPath Path { get; private set; }

		public GdiPath() {
			Path = new GraphicsPath();
		}

		public void Dispose() {
			if (Path == null)
				return;

			// Marking the path closed makes later editing calls return early instead of touching
			// the released path.
			IsClosed = true;
			FigureStarted = false;
			FigureHasSegments = false;

			Path.Dispose(); Path = null;

			GC.SuppressFinalize(this);
		}

		public void SetFillMode(GrapeCity.Documents.Drawing.FillMode fillMode) {
			if (IsClosed)
				return;

			Path.FillMode = fillMode == GrapeCity.Documents.Drawing.FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate;
		}

		public void BeginFigure(PointF point) {
			if (IsClosed)
				return;

			// A figure has no segments yet when it begins; the start point is only remembered
			// until the first Add call.
			Path.StartFigure();

			currentPoint = new PointF(point.X, point.Y);

			FigureStarted = true;
			FigureHasSegments = false;
		}

		public void EndFigure(FigureEnd figureEnd) {
			if (IsClosed)
				return;

			// Only FigureEnd.Closed joins the last point back to the start; any other end leaves
			// the figure open.
			if (figureEnd == FigureEnd.Closed)
				Path.CloseFigure();

			FigureStarted = false;
			FigureHasSegments = false;
		}

		public void CancelFigure() {
			if (IsClosed)
				return;

			// Cancelling a figure is not supported and throws, unless the path is already closed.
			throw new NotSupportedException();
		}

		public void Close() {
			// Close, unlike Dispose, keeps the GraphicsPath, so GetBounds still works afterwards.
			currentPoint = PointF.Empty;

			IsClosed = true;
			FigureStarted = false;
			FigureHasSegments = false;
		}

		public RectangleF GetBounds() {
			if (Path == null)
				return RectangleF.Empty;

			var rect = Path.GetBounds();
			return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
		}

		public RectangleF GetBounds(System.Numerics.Matrix3x2 m) {
			if (Path == null)
				return RectangleF.Empty;

			// The Matrix3x2 fields map in order onto the GDI+ matrix elements m11, m12, m21, m22,
			// dx, dy.
			using (var matrix = new System.Drawing.Drawing2D.Matrix(m.M11, m.M12, m.M21, m.M22, m.M31, m.M32)) {
				var rect = Path.GetBounds(matrix);
				return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
			}
		}

		public void AddArc(ArcSegment arcSegment) {
			if (IsClosed)
				return;

			float x1 = currentPoint.X;
			float y1 = currentPoint.Y;

			float x2 = arcSegment.Point.X;
			float y2 = arcSegment.Point.Y;

			// An arc whose end equals the current point draws nothing and leaves the current point
			// unchanged.
			if (Math.Abs(x1 - x2) < 0.0001f
				&& Math.Abs(y1 - y2) < 0.0001f) { // No change. No drawing needed, as it will be an artifact.
				return;
			}

			float radiusX = Math.Abs(arcSegment.Size.Width);
			float radiusY = Math.Abs(arcSegment.Size.Height);

			// A near-zero radius makes the arc a straight line to its end point.
			if (radiusX < 0.0001f || radiusY < 0.0001f) {
				AddLine(arcSegment.Point);
				return;
			}

			// Half the chord from end to start, rotated by -phi into the ellipse's own axes.
			float x1_ = (x1 - x2) / 2;
			float y1_ = (y1 - y2) / 2;
			float phi = arcSegment.RotationAngle * (float)Math.PI / 180f;
			float sinPhi = (float)Math.Sin(phi);
			float cosPhi = (float)Math.Cos(phi);
			float x1_rot = x1_ * cosPhi + y1_ * sinPhi;
			float y1_rot = y1_ * cosPhi - x1_ * sinPhi;
			float px = x1_rot * x1_rot;
			float py = y1_rot * y1_rot;
			float prx = radiusX * radiusX;
			float pry = radiusY * radiusY;
			float d = px / prx + py / pry;
			bool largeArc = arcSegment.ArcSize == ArcSize.Large;
			bool sweep = arcSegment.SweepDirection == SweepDirection.Clockwise;
			float cxp, cyp, cx, cy, a1, a2, angleSpan, da, t, sin1, cos1;
			int remainingSegments, lastSegmentIndex;

			// When d > 1 the radii are too small to span the chord, so both are scaled by √d and
			// the center sits at the chord midpoint. For example, going from (0,0) to (4,0) with
			// radii 1 gives d = 4, so the radii become 2.
			if (d > 1) {
				d = (float)Math.Sqrt(d);
				radiusX *= d;
				radiusY *= d;
				cxp = 0;
				cyp = 0;
			} else {
				// Of the two possible centers, the negative root is chosen when the large-arc flag
				// equals the sweep flag.
				var sign = largeArc == sweep ? -1 : 1;
				d = (prx * pry - prx * py - pry * px) / (prx * py + pry * px);
				d = sign * (float)Math.Sqrt(d);
				cxp = d * radiusX * y1_rot / radiusY;
				cyp = d * -radiusY * x1_rot / radiusX;
			}

			cx = (x1 + x2) / 2 + cxp * cosPhi - cyp * sinPhi;
			cy = (y1 + y2) / 2 + cxp * sinPhi + cyp * cosPhi;
			a1 = (float)Math.Atan2((y1_rot - cyp) / radiusY, (x1_rot - cxp) / radiusX);
			a2 = (float)Math.Atan2((-y1_rot - cyp) / radiusY, (-x1_rot - cxp) / radiusX);
			angleSpan = a2 - a1;

			// The span is made positive for clockwise sweeps and negative otherwise, wrapping by
			// 2π if needed.
			if (sweep) {
				if (angleSpan < 0) {
					angleSpan += 2 * (float)Math.PI;
				}
			} else {
				if (angleSpan > 0) {
					angleSpan -= 2 * (float)Math.PI;
				}
			}

			// This is a near-ceiling of |span| / 60°, so a span of π gives 3 Béziers. A span near
			// zero gives 0, and the arc falls back to a line.
			remainingSegments = (int)(Math.Abs(angleSpan * 3 / (float)Math.PI) + 0.9999f);

			if (remainingSegments == 0) {
				AddLine(arcSegment.Point);
				return;
			}
			else {
				lastSegmentIndex = remainingSegments - 1;
			}

			da = angleSpan / remainingSegments;
			// The handle length factor 4/3·tan(da/4) makes each cubic approximate its elliptical
			// sub-arc.
			t = (float)Math.Tan(da * 0.25) * 4 / 3;
			sin1 = (float)Math.Sin(a1);
			cos1 = (float)Math.Cos(a1);

			for (int i = 0; i < remainingSegments; i++) {
				// Intermediate segments step by da. The last one snaps to a2 and recomputes t if
				// rounding has left a different remaining span.
				if (i < lastSegmentIndex) {
					a1 += da;
					angleSpan -= da;
				}
				else {
					a1 = a2;

					if (angleSpan != da)
						t = (float)Math.Tan(angleSpan * 0.25) * 4 / 3;
				}

				float sin2 = (float)Math.Sin(a1);
				float cos2 = (float)Math.Cos(a1);

				float x2_, y2_;
				if (i < lastSegmentIndex) {
					x2_ = cosPhi * radiusX * cos2 - sinPhi * radiusY * sin2 + cx;
					y2_ = sinPhi * radiusX * cos2 + cosPhi * radiusY * sin2 + cy;
				} else {
					// The last segment ends exactly at the requested point, so float drift cannot
					// leave a gap.
					x2_ = x2;
					y2_ = y2;
				}

				// Control points for the current bezier
				float xp1 = (-cosPhi * radiusX * sin1 - sinPhi * radiusY * cos1) * t;
				// The handles are the ellipse tangents at the segment's start and end angles,
				// scaled by t. The first handle is added to the start point and the second to the
				// end point.
				float yp1 = (-sinPhi * radiusX * sin1 + cosPhi * radiusY * cos1) * t;
				float xp2 = (cosPhi * radiusX * sin2 + sinPhi * radiusY * cos2) * t;
				float yp2 = (sinPhi * radiusX * sin2 - cosPhi * radiusY * cos2) * t;

				AddBezier(new PointF(x1 + xp1, y1 + yp1),
					new PointF(x2_ + xp2, y2_ + yp2),
					new PointF(x2_, y2_));

				// The end angle's sine and cosine become the next segment's start values.
				sin1 = sin2;
				cos1 = cos2;

				// Prepare for the next bezier
				x1 = x2_;
				y1 = y2_;
			}
		}

		public void AddLine(PointF pointTo) {
			if (IsClosed)
				return;

			FigureHasSegments = true;

			// Arguments are evaluated left to right, so the old current point is the start and the
			// assignment moves it to pointTo.
			Path.AddLine(currentPoint, currentPoint = pointTo);
		}

		public void AddBezier(PointF p1, PointF p2, PointF endPoint) {
			if (IsClosed)
				return;

			FigureHasSegments = true;

			Path.AddBezier(currentPoint, p1, p2, currentPoint = endPoint);
		}

		public void AddQuadraticBezier(PointF p1, PointF endPoint) {
			if (IsClosed)
				return;

			FigureHasSegments = true;

			// Degree elevation puts the cubic controls two-thirds of the way from each end toward
			// p1. For example, start (0,0), p1 (3,3) and end (6,0) give c1 (2,2) and c2 (4,2).
			var c1 = new PointF(
				(p1.X - currentPoint.X) * (2f / 3) + currentPoint.X,
				(p1.Y - currentPoint.Y) * (2f / 3) + currentPoint.Y);

			var c2 = new PointF(
				(endPoint.X +
					2f / 3 * (p1.X - endPoint.X)),
				endPoint.Y +
					2f / 3 * (p1.Y - endPoint.Y));

			Path.AddBezier(currentPoint, c1, c2, endPoint);

			currentPoint = endPoint;
		}

		/// <summary>
		/// Indicates if the path is closed.
		/// </summary>
		public bool IsClosed { get; private set; }

		public bool FigureStarted { get; private set; }

		public bool FigureHasSegments { get; private set; }

		~GdiPath()
		{
			// If Dispose was never called, the finalizer still releases the GraphicsPath.
			Path?.Dispose();
		}
	}
}
