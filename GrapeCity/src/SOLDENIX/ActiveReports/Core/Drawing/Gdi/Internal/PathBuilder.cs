/*
 * Builds a GDI+ GraphicsPath through the IPath interface. It tracks a current point that each
 * line, Bézier and arc starts from and then moves to the segment's end. BeginFigure starts a new
 * figure at a point, and EndFigure optionally closes it. Close and Dispose set IsClosed, after
 * which every drawing call returns without effect; Dispose also releases the GraphicsPath, so
 * GetBounds then returns an empty rectangle. Elliptical arcs given by endpoints become cubic
 * Béziers of at most 60 degrees each, and quadratic Béziers are raised to cubic ones.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using GdiFigureEnd = GrapeCity.Documents.Drawing.FigureEnd;
using GdiFillMode = GrapeCity.Documents.Drawing.FillMode;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal
{
    internal sealed class PathBuilder : IPath, IDisposable
    {
        /// <summary>
        /// Starting point of the next segment. It is (0,0) until BeginFigure or an add call sets
        /// it, and Close resets it to empty.
        /// </summary>
        private PointF _currentPoint;
        private GraphicsPath _path;

        public GraphicsPath Path
        {
            get { return _path; }
            private set { _path = value; }
        }

        public PathBuilder()
        {
            Path = new GraphicsPath();
        }

        /// <summary>
        /// Repeat calls return early because Path is null after the first. Suppressing finalization
        /// is needed since the finalizer's only job, disposing the path, is already done.
        /// </summary>
        public void Dispose()
        {
            if (Path == null)
                return;
            IsClosed = true;
            FigureStarted = false;
            FigureHasSegments = false;
            Path.Dispose();
            Path = null;
            GC.SuppressFinalize(this);
        }

        public void SetFillMode(GdiFillMode fillMode)
        {
            if (IsClosed)
                return;
            Path.FillMode = fillMode == GdiFillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate;
        }

        /// <summary>
        /// StartFigure keeps the next segment from being joined to the previous figure.
        /// </summary>
        public void BeginFigure(PointF point)
        {
            if (IsClosed)
                return;
            Path.StartFigure();
            _currentPoint = new PointF(point.X, point.Y);
            FigureStarted = true;
            FigureHasSegments = false;
        }

        public void EndFigure(GdiFigureEnd figureEnd)
        {
            if (IsClosed)
                return;
            // An open figure end only resets the flags; nothing is added to the path.
            if (figureEnd == GdiFigureEnd.Closed)
                Path.CloseFigure();
            FigureStarted = false;
            FigureHasSegments = false;
        }

        public void CancelFigure()
        {
            // Once IsClosed is set this returns quietly; otherwise it always throws
            // NotSupportedException.
            if (IsClosed)
                return;
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike Dispose, Close keeps the GraphicsPath, so Path and GetBounds still work
        /// afterwards.
        /// </summary>
        public void Close()
        {
            _currentPoint = PointF.Empty;
            IsClosed = true;
            FigureStarted = false;
            FigureHasSegments = false;
        }

        public RectangleF GetBounds()
        {
            if (Path == null)
                return RectangleF.Empty;
            RectangleF bounds = Path.GetBounds();
            return new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        public RectangleF GetBounds(Matrix3x2 m)
        {
            if (Path == null)
                return RectangleF.Empty;
            // The GDI Matrix takes the six affine elements in the same order as Matrix3x2 and is
            // disposed after use; the path itself is not transformed.
            using (Matrix matrix = new Matrix(m.M11, m.M12, m.M21, m.M22, m.M31, m.M32))
            {
                RectangleF bounds = Path.GetBounds(matrix);
                return new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        public void AddArc(ArcSegment arcSegment)
        {
            if (IsClosed)
                return;
            float startX = _currentPoint.X;
            float startY = _currentPoint.Y;
            float endX = arcSegment.Point.X;
            float endY = arcSegment.Point.Y;
            // A start and end within 0.0001 of each other draw nothing, and a near-zero radius
            // turns the arc into a straight line.
            if (Math.Abs(startX - endX) < 0.0001f && Math.Abs(startY - endY) < 0.0001f)
                return;
            float radiusX = Math.Abs(arcSegment.Size.Width);
            float radiusY = Math.Abs(arcSegment.Size.Height);
            if (radiusX < 0.0001f || radiusY < 0.0001f)
            {
                AddLine(arcSegment.Point);
                return;
            }
            // Endpoint-to-center conversion: half the chord is rotated by minus the arc rotation,
            // converted from degrees to radians, into the ellipse's own axes.
            float halfDx = (startX - endX) / 2f;
            float halfDy = (startY - endY) / 2f;
            float rotation = arcSegment.RotationAngle * 3.1415927f / 180f;
            float sin = (float)Math.Sin(rotation);
            float cos = (float)Math.Cos(rotation);
            float localX = halfDx * cos + halfDy * sin;
            float localY = halfDy * cos - halfDx * sin;
            float localXSquared = localX * localX;
            float localYSquared = localY * localY;
            float radiusXSquared = radiusX * radiusX;
            float radiusYSquared = radiusY * radiusY;
            // A value above 1 means the radii are too small to span the chord. They are then
            // scaled up by its square root, which puts the center at the chord midpoint.
            float radiiCheck = localXSquared / radiusXSquared + localYSquared / radiusYSquared;
            bool largeArc = arcSegment.ArcSize == ArcSize.Large;
            bool clockwise = arcSegment.SweepDirection == SweepDirection.Clockwise;
            float localCenterX;
            float localCenterY;
            if (radiiCheck > 1f)
            {
                radiiCheck = (float)Math.Sqrt(radiiCheck);
                radiusX *= radiiCheck;
                radiusY *= radiiCheck;
                localCenterX = 0f;
                localCenterY = 0f;
            }
            else
            {
                float denominator = localXSquared * radiusYSquared + localYSquared * radiusXSquared;
                // Distance of the center from the midpoint along the perpendicular. The sign flips
                // when the large-arc and clockwise flags agree, which selects one of the two
                // candidate ellipses.
                float coefficient = (float)Math.Sqrt((radiusXSquared * radiusYSquared - denominator) / denominator);
                if (largeArc == clockwise)
                    coefficient = -coefficient;
                localCenterX = coefficient * radiusX * localY / radiusY;
                localCenterY = -coefficient * radiusY * localX / radiusX;
            }
            float centerX = (startX + endX) / 2f + localCenterX * cos - localCenterY * sin;
            float centerY = (startY + endY) / 2f + localCenterX * sin + localCenterY * cos;
            // Angles are taken on the unit circle after dividing by the radii. The end point is
            // the start point mirrored through the midpoint, hence the negated local coordinates.
            float angle = (float)Math.Atan2((localY - localCenterY) / radiusY, (localX - localCenterX) / radiusX);
            float endAngle = (float)Math.Atan2((-localY - localCenterY) / radiusY, (-localX - localCenterX) / radiusX);
            float sweep = endAngle - angle;
            // Adding or subtracting a full turn forces clockwise sweeps positive and
            // counter-clockwise ones negative.
            if (clockwise)
            {
                if (sweep < 0f)
                    sweep += 6.2831855f;
            }
            else if (sweep > 0f)
                sweep -= 6.2831855f;
            // Ceiling of the sweep divided by 60 degrees, with 0.9999 doing the round-up. A half
            // turn gives 3 segments; a quarter turn gives 1.5 plus 0.9999, so 2. A sweep too small
            // to round up to 1 is drawn as a line.
            int segmentCount = (int)(Math.Abs(sweep * 3f / 3.1415927f) + 0.9999f);
            if (segmentCount == 0)
            {
                AddLine(arcSegment.Point);
                return;
            }
            int lastSegment = segmentCount - 1;
            float step = sweep / segmentCount;
            // Control-point distance factor for a cubic Bézier approximating an arc of the given
            // angle: 4/3 times the tangent of a quarter of the angle.
            float handle = (float)Math.Tan(step * 0.25f) * 4f / 3f;
            float previousSin = (float)Math.Sin(angle);
            float previousCos = (float)Math.Cos(angle);
            for (int index = 0; index < segmentCount; ++index)
            {
                if (index < lastSegment)
                {
                    angle += step;
                    sweep -= step;
                }
                else
                {
                    // The final segment snaps to the exact end angle and end point so rounding
                    // drift leaves no gap. It recomputes the handle if the remaining sweep differs
                    // from the step.
                    angle = endAngle;
                    if (sweep != step)
                        handle = (float)Math.Tan(sweep * 0.25f) * 4f / 3f;
                }
                float angleSin = (float)Math.Sin(angle);
                float angleCos = (float)Math.Cos(angle);
                float pointX;
                float pointY;
                if (index < lastSegment)
                {
                    pointX = cos * radiusX * angleCos - sin * radiusY * angleSin + centerX;
                    pointY = sin * radiusX * angleCos + cos * radiusY * angleSin + centerY;
                }
                else
                {
                    pointX = endX;
                    pointY = endY;
                }
                // The control points lie along the ellipse's tangent, the derivative of the
                // rotated ellipse, at the previous and current angles, scaled by the handle. The
                // second one points backwards from the segment's end.
                float control1X = (-cos * radiusX * previousSin - sin * radiusY * previousCos) * handle;
                float control1Y = (-sin * radiusX * previousSin + cos * radiusY * previousCos) * handle;
                float control2X = (cos * radiusX * angleSin + sin * radiusY * angleCos) * handle;
                float control2Y = (sin * radiusX * angleSin - cos * radiusY * angleCos) * handle;
                AddBezier(new PointF(startX + control1X, startY + control1Y), new PointF(pointX + control2X, pointY + control2Y), new PointF(pointX, pointY));
                previousSin = angleSin;
                previousCos = angleCos;
                startX = pointX;
                startY = pointY;
            }
        }

        public void AddLine(PointF pointTo)
        {
            if (IsClosed)
                return;
            FigureHasSegments = true;
            // Arguments are evaluated left to right, so the line starts at the old current point
            // before the assignment moves it to pointTo.
            Path.AddLine(_currentPoint, _currentPoint = pointTo);
        }

        public void AddBezier(PointF p1, PointF p2, PointF endPoint)
        {
            if (IsClosed)
                return;
            FigureHasSegments = true;
            Path.AddBezier(_currentPoint, p1, p2, _currentPoint = endPoint);
        }

        public void AddQuadraticBezier(PointF p1, PointF endPoint)
        {
            if (IsClosed)
                return;
            FigureHasSegments = true;
            // Degree elevation: each cubic control point sits two thirds of the way from an end
            // point toward the quadratic control point. For example, start (0,0), control (3,3)
            // and end (6,0) give (2,2) and (4,2).
            PointF pt1 = new PointF((float)((p1.X - _currentPoint.X) * 2.0 / 3.0 + _currentPoint.X), (float)((p1.Y - _currentPoint.Y) * 2.0 / 3.0 + _currentPoint.Y));
            PointF pt2 = new PointF((float)(endPoint.X + 0.666666686534882 * (p1.X - endPoint.X)), (float)(endPoint.Y + 0.666666686534882 * (p1.Y - endPoint.Y)));
            Path.AddBezier(_currentPoint, pt1, pt2, endPoint);
            _currentPoint = endPoint;
        }

        /// <summary>
        /// Once true, it stays true for the life of the instance.
        /// </summary>
        public bool IsClosed
        {
            get { return _closed; }
            private set { _closed = value; }
        }

        public bool FigureStarted
        {
            get { return _figureStarted; }
            private set { _figureStarted = value; }
        }

        /// <summary>
        /// Set by any line or Bézier, including those AddArc emits. Cleared by BeginFigure,
        /// EndFigure, Close and Dispose.
        /// </summary>
        public bool FigureHasSegments
        {
            get { return _figureHasSegments; }
            private set { _figureHasSegments = value; }
        }

        /// <summary>
        /// Reads Path, so an already disposed builder, whose Path is null, releases nothing here.
        /// </summary>
        ~PathBuilder()
        {
            GraphicsPath path = Path;
            if (path == null)
                return;
            path.Dispose();
        }

        private bool _closed;
        private bool _figureStarted;
        private bool _figureHasSegments;
    }
}
