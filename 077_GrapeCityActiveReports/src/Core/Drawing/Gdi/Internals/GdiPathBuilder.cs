/*
 * Adapts the IPath drawing interface onto a GDI+ GraphicsPath by appending each segment from a
 * tracked current point. Callers open a figure with BeginFigure, add lines, cubic or quadratic
 * Béziers and elliptical arcs, and finish it with EndFigure. Arcs are split into cubic Bézier
 * pieces and quadratics are raised to cubics, so the GraphicsPath only receives lines and cubics.
 * Close and Dispose both set IsClosed, after which every building call returns without effect.
 * Dispose also releases the GraphicsPath, so GetBounds then returns an empty rectangle, and a
 * finalizer releases the path if Dispose is never called.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internals
{
	internal sealed class GdiPathBuilder : IPath, IDisposable
	{
		/// <summary>
		/// Current point: the end of the last segment, or the figure's start after BeginFigure;
		/// every Add method draws from here and then moves it to the segment's end.
		/// </summary>
		private PointF startPoint;

		public GraphicsPath Path { get; private set; }

		public GdiPathBuilder()
		{
			Path = new GraphicsPath();
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Once Path is null, repeat calls return here, so the release runs only once.
			if (Path == null) return;
			IsClosed = true;
			FigureStarted = false;
			FigureHasSegments = false;
			Path.Dispose();
			Path = null;
			GC.SuppressFinalize(this);
		}

		/// <inheritdoc />
		public void SetFillMode(GrapeCity.Documents.Drawing.FillMode fillMode)
		{
			if (IsClosed) return;
			// Winding maps to GDI+ Winding; every other value falls back to Alternate.
			Path.FillMode = fillMode switch
			{
				GrapeCity.Documents.Drawing.FillMode.Winding => System.Drawing.Drawing2D.FillMode.Winding,
				_ => System.Drawing.Drawing2D.FillMode.Alternate
			};
		}

		/// <inheritdoc />
		public void BeginFigure(PointF point)
		{
			if (IsClosed) return;
			// StartFigure keeps the new figure from joining the previous one; the figure gets no
			// point of its own until its first segment, which starts from startPoint.
			Path.StartFigure();
			startPoint = new PointF(point.X, point.Y);
			FigureStarted = true;
			FigureHasSegments = false;
		}

		/// <inheritdoc />
		public void EndFigure(FigureEnd figureEnd)
		{
			if (IsClosed) return;
			// Only a Closed end adds the closing line back to the figure's first point; an open
			// end leaves the figure as it is and just resets the flags.
			if (figureEnd == FigureEnd.Closed)
			{
				Path.CloseFigure();
			}

			FigureStarted = false;
			FigureHasSegments = false;
		}

		public void CancelFigure()
		{
			if (IsClosed) return;
			// Any call on a builder that is not closed throws NotSupportedException; a closed
			// builder ignores it.
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public void Close()
		{
			// Close keeps the GraphicsPath alive, so Path and GetBounds still work afterwards;
			// only further building is blocked. The current point resets to (0,0).
			startPoint = PointF.Empty;
			IsClosed = true;
			FigureStarted = false;
			FigureHasSegments = false;
		}

		/// <inheritdoc />
		public RectangleF GetBounds()
		{
			if (Path == null) return RectangleF.Empty;
			var r = Path.GetBounds();
			return new RectangleF(r.X, r.Y, r.Width, r.Height);
		}

		/// <inheritdoc />
		public RectangleF GetBounds(Matrix3x2 m)
		{
			if (Path == null) return RectangleF.Empty;
			// Matrix3x2 elements map in order to the GDI+ matrix, with M31 and M32 as the
			// translation; the temporary Matrix is disposed when the method returns.
			using var matrix = new Matrix(m.M11, m.M12, m.M21, m.M22, m.M31, m.M32);
			var r = Path.GetBounds(matrix);
			return new RectangleF(r.X, r.Y, r.Width, r.Height);
		}

		/// <inheritdoc />
		public void AddArc(ArcSegment arcSegment)
		{
			// Converts an endpoint-defined elliptical arc (from startPoint to arcSegment.Point,
			// with radii, rotation in degrees, and large/small and sweep flags) into its centre
			// form, then into cubic Béziers spanning at most 60 degrees each.
			if (IsClosed) return;

			var x1 = startPoint.X;
			var y1 = startPoint.Y;
			var x2 = arcSegment.Point.X;
			var y2 = arcSegment.Point.Y;
			if (Math.Abs(x1 - x2) < 0.0001f && Math.Abs(y1 - y2) < 0.0001f)
			{
				return;
			}

			var xr = Math.Abs(arcSegment.Size.Width);
			var yr = Math.Abs(arcSegment.Size.Height);
			// A radius under 0.0001 makes the ellipse degenerate, so the arc becomes a straight
			// line to the endpoint.
			if (xr < 0.0001f || yr < 0.0001f)
			{
				AddLine(arcSegment.Point);
				return;
			}

			// Half of the start-minus-end vector, rotated by -RotationAngle into the ellipse's own
			// axes, gives (x1p, y1p).
			var cosphi = (x1 - x2) / 2f;
			var sinphi = (y1 - y2) / 2f;
			var fa = arcSegment.RotationAngle * (float)Math.PI / 180f;
			var sinfa = (float)Math.Sin(fa);
			var cosfa = (float)Math.Cos(fa);
			var x1p = cosphi * cosfa + sinphi * sinfa;
			var y1p = sinphi * cosfa - cosphi * sinfa;

			var x1p2 = x1p * x1p;
			var y1p2 = y1p * y1p;
			var xr2 = xr * xr;
			var yr2 = yr * yr;

			var k1 = x1p2 / xr2 + y1p2 / yr2;
			var largeArc = arcSegment.ArcSize == ArcSize.Large;
			var clockwise = arcSegment.SweepDirection == SweepDirection.Clockwise;

			float cxp, cyp;
			// A k1 above 1 means the radii are too small to span both endpoints. Both radii are
			// then scaled up by sqrt(k1) and the centre falls on the chord midpoint. Example:
			// radii 1 with endpoints (0,0) and (4,0) give x1p -2, k1 4, and radii 2.
			if (k1 > 1)
			{
				k1 = (float)Math.Sqrt(k1);
				xr *= k1;
				yr *= k1;
				cxp = 0;
				cyp = 0;
			}
			else
			{
				var k2 = x1p2 * yr2 + y1p2 * xr2;
				k2 = (float)Math.Sqrt((xr2 * yr2 - k2) / k2);
				// Of the two possible centres, this sign selects the one that gives the requested
				// large or small arc in the requested direction.
				if (largeArc == clockwise) k2 = -k2;
				cxp = k2 * xr * y1p / yr;
				cyp = -k2 * yr * x1p / xr;
			}

			// Rotating the centre offset back and adding the chord midpoint gives the centre in
			// path coordinates.
			var cx = (x1 + x2) / 2f + cxp * cosfa - cyp * sinfa;
			var cy = (y1 + y2) / 2f + cxp * sinfa + cyp * cosfa;

			var a1 = (float)Math.Atan2((y1p - cyp) / yr, (x1p - cxp) / xr);
			var a2 = (float)Math.Atan2((-y1p - cyp) / yr, (-x1p - cxp) / xr);
			var da = a2 - a1;
			// The sweep is forced positive for clockwise arcs and negative otherwise, by adding or
			// removing a full turn.
			if (clockwise)
			{
				if (da < 0) da += 2 * (float)Math.PI;
			}
			else
			{
				if (da > 0) da -= 2 * (float)Math.PI;
			}

			// One piece is made for each started 60 degrees of sweep. A half turn (da = pi) gives
			// 3.0 + 0.9999, which truncates to 3 pieces; a quarter turn gives 2.
			var n = (int)(Math.Abs(da * 3.0 / Math.PI) + 0.9999);
			if (n == 0)
			{
				AddLine(arcSegment.Point);
				return;
			}

			var n1 = n - 1;
			var db = da / n;
			// Cubic control-arm factor for a piece spanning db is 4/3 * tan(db/4). Its sign
			// follows the sweep, and it scales the ellipse tangents below.
			var tany2 = (float)Math.Tan(db * 0.25) * 4 / 3;

			var s1y = (float)Math.Sin(a1);
			var c1y = (float)Math.Cos(a1);
			for (var i = 0; i < n; i++)
			{
				float x3p;
				float y3p;
				if (i < n1)
				{
					a1 += db;
					da -= db;
				}
				else
				{
					// The last piece ends exactly at a2 and, below, at the requested endpoint, so
					// rounding from the repeated steps does not shift the end. Its factor is
					// recomputed when the remaining sweep differs from db.
					a1 = a2;
					if (da != db) tany2 = (float)Math.Tan(da * 0.25) * 4 / 3;
				}
				var s2y = (float)Math.Sin(a1);
				var c2y = (float)Math.Cos(a1);

				if (i < n1)
				{
					x3p = xr * cosfa * c2y - yr * sinfa * s2y;
					y3p = xr * sinfa * c2y + yr * cosfa * s2y;
				}
				else
				{
					x3p = x2 - cx;
					y3p = y2 - cy;
				}

				// sq1 is the ellipse's derivative at the piece's start, and sq2 is the negated
				// derivative at its end, so both control points lie along the tangents pointing
				// into the piece.
				var sq1x = -xr * cosfa * s1y - yr * sinfa * c1y;
				var sq1y = -xr * sinfa * s1y + yr * cosfa * c1y;

				var sq2x = xr * cosfa * s2y + yr * sinfa * c2y;
				var sq2y = xr * sinfa * s2y - yr * cosfa * c2y;

				AddBezier(
					new PointF(x1 + sq1x * tany2, y1 + sq1y * tany2),
					new PointF(cx + x3p + sq2x * tany2, cy + y3p + sq2y * tany2),
					new PointF(cx + x3p, cy + y3p));

				// The end of this piece becomes the next piece's start angle and start point.
				s1y = s2y;
				c1y = c2y;
				x1 = cx + x3p;
				y1 = cy + y3p;
			}
		}

		/// <inheritdoc/>
		public void AddLine(PointF pointTo)
		{
			if (IsClosed) return;
			FigureHasSegments = true;
			// Arguments are evaluated left to right, so the line runs from the old current point,
			// and only then does startPoint become pointTo.
			Path.AddLine(startPoint, startPoint = pointTo);
		}

		/// <inheritdoc/>
		public void AddBezier(PointF p1, PointF p2, PointF endPoint)
		{
			if (IsClosed) return;
			FigureHasSegments = true;
			// As in AddLine, the old current point starts the Bézier and endPoint becomes the new
			// current point.
			Path.AddBezier(startPoint, p1, p2, startPoint = endPoint);
		}

		/// <inheritdoc />
		public void AddQuadraticBezier(PointF p1, PointF endPoint)
		{
			if (IsClosed) return;
			FigureHasSegments = true;
			// Degree elevation: each cubic control point lies two thirds of the way from an
			// endpoint toward p1. Example: start (0,0), p1 (3,3) and end (6,0) give (2,2) and
			// (4,2).
			var pa = new PointF(
				(p1.X - startPoint.X) * 2 / 3f + startPoint.X,
				(p1.Y - startPoint.Y) * 2 / 3f + startPoint.Y);
			var pb = new PointF(
				endPoint.X + 2 / 3f * (p1.X - endPoint.X),
				endPoint.Y + 2 / 3f * (p1.Y - endPoint.Y));
			Path.AddBezier(startPoint, pa, pb, endPoint);
			startPoint = endPoint;
		}

		public bool IsClosed { get; private set; }

		public bool FigureStarted { get; private set; }

		public bool FigureHasSegments { get; private set; }

		/// <summary>
		/// Runs only if Dispose was not called; it releases the GDI+ path.
		/// </summary>
		~GdiPathBuilder()
		{
			Path?.Dispose();
		}
	}
}
