/*
 * Holds a vector path as a flat list of segments: MoveTo starts a figure, LineTo and BezierTo
 * extend it from the current point, and FigureEnd ends it, open or closed. Segments live either in
 * a read-only list received at construction or in a private writable list, and mutators call
 * PrepareToWrite or build a fresh list before changing anything, so a received list is copied on
 * first write. Shape methods (lines, polygons, arcs, ellipses, cardinal curves, other paths)
 * append segments and clear the cached bounds, which GetBounds recomputes lazily from line ends
 * and Bezier extrema. Flatten, Widen, Reverse, Transform and Translate rebuild the list, IsVisible
 * runs an even-odd ray test over closed figures, and ToString writes SVG path data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Vector path made of line and Bezier curve segments.
	/// </summary>
	public sealed class PathEx : ICloneable
    {
        /// <summary>
        /// Tolerance for near-equal coordinates in the bounds and intersection tests; a bounding
        /// box thinner than this on either axis is reported as empty.
        /// </summary>
        private const float Epsilon = 0.01f;

		/// <summary>
		/// Specifies the type of path segment.
		/// </summary>
		public enum SegmentType
		{
			/// <summary>
			/// Start of a new figure.
			/// </summary>
			MoveTo,

			/// <summary>
			/// A line.
			/// </summary>
			LineTo,

			/// <summary>
			/// A Bezier curve.
			/// </summary>
			BezierTo,

			/// <summary>
			/// End of path figure.
			/// </summary>
			FigureEnd
		}

        /// <summary>
        /// One path instruction. Point1 holds the target of MoveTo and LineTo and the first control
        /// point of BezierTo; Point2 and Point3 are the second control point and the end of
        /// BezierTo; Closed only means something on FigureEnd. The factories below set just the
        /// fields their type uses and leave the others at their defaults.
        /// </summary>
        public struct Segment
        {
            public Vector2 Point1;
            public Vector2 Point2;
            public Vector2 Point3;
            public bool Closed;

            public SegmentType Type;

            public static Segment MoveTo(Vector2 point) =>
                new Segment { Type = SegmentType.MoveTo, Point1 = point };

            public static Segment LineTo(Vector2 point) =>
                new Segment { Type = SegmentType.LineTo, Point1 = point };

            public static Segment BezierTo(Vector2 p1, Vector2 p2, Vector2 endPoint) =>
                new Segment { Type = SegmentType.BezierTo, Point1 = p1, Point2 = p2, Point3 = endPoint };

            public static Segment FigureEnd(bool closed) =>
                new Segment { Type = SegmentType.FigureEnd, Closed = closed };

            public override string ToString()
            {
                switch (Type)
                {
                    case SegmentType.MoveTo:
                        return $"MoveTo({Point1})";
                    case SegmentType.LineTo:
                        return $"LineTo({Point1})";
                    case SegmentType.BezierTo:
                        return $"BezierTo({Point1},{Point2},{Point3})";
                    case SegmentType.FigureEnd:
                        return $"FigureEnd({Closed})";
                    default:
                        return base.ToString();
                }
            }

            /// <summary>
            /// Point the segment leaves the pen at: Point3 for a Bezier, Point1 otherwise. Reverse
            /// uses it to find where each reversed piece must end.
            /// </summary>
            internal Vector2 LastPoint => Type != SegmentType.BezierTo ? Point1 : Point3;
        }

        /// <summary>
        /// Read-only view of the segments: either the list handed to the constructor, kept without
        /// copying, or a cached AsReadOnly wrapper over _pathSegments created by Segments.
        /// PrepareToWrite sets it to null before any write.
        /// </summary>
        private IReadOnlyList<Segment> _pathReadOnlySegments;
        /// <summary>
        /// Writable segment list; it stays null while the path still uses a list received through
        /// the constructor.
        /// </summary>
        private List<Segment> _pathSegments;
        /// <summary>
        /// Cached result of GetBounds; methods that add or move points set it to null so the next
        /// GetBounds call recomputes it.
        /// </summary>
        private RectangleF? _bounds;

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="PathEx"/> class.
        /// </summary>
        public PathEx()
        {
            // Starts with an empty writable list; _pathReadOnlySegments stays null until Segments
            // is read.
            _pathSegments = new List<Segment>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathEx"/> class.
        /// </summary>
        public PathEx(IEnumerable<Segment> gpath, FillModeEx fillMode)
        {
            // A read-only list, which includes List<Segment>, is kept by reference and only copied
            // on the first write; any other sequence is enumerated once into a new writable list.
            if(gpath is IReadOnlyList<Segment> readonlyCollection)
            {
                _pathReadOnlySegments = readonlyCollection;
            }
            else
            {
                _pathSegments = new List<Segment>(gpath);
            }
            FillMode = fillMode;
        }

        /// <summary>
        /// Copy-on-write step run before writes. When only the read-only list exists it is copied
        /// into a new writable list; in every case the read-only reference is dropped, so the next
        /// Segments read builds a fresh view and a list received from outside is not written to.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void PrepareToWrite()
        {
            if(_pathSegments == null)
            {
                _pathSegments = new List<Segment>(_pathReadOnlySegments);
            }
            _pathReadOnlySegments = null;
        }
        #endregion

        #region PathBase
        /// <summary>
        /// Explicit ICloneable member that returns the typed Clone result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region Interface
        /// <summary>
        /// Array of internal path segments. Internal use only.
        /// </summary>
        internal List<Segment> SegmentsInternal
        {
            // Forces a writable list and hands it out directly, so changes made through the
            // returned list change this path.
            get
            {
                PrepareToWrite();
                return _pathSegments;
            }
        }

		/// <summary>
		/// Gets a collection of path segments.
		/// </summary>
		public IReadOnlyCollection<Segment> Segments => _pathReadOnlySegments ?? (_pathReadOnlySegments = _pathSegments.AsReadOnly());

        /// <summary>
        /// Gets path points as an array. Useful for drawing graphics.
        /// </summary>
        public Vector2[] PathPoints
        {
            // Collects every stored point in order: one for MoveTo and LineTo, three for BezierTo
            // (both control points and the end), none for FigureEnd. A path from AddRectangle
            // gives four points; an ellipse gives 1 + 4 × 3 = 13.
            get
            {
                var result = new List<Vector2>();
                foreach (var segment in Segments)
                {
                    switch (segment.Type)
                    {
                        case SegmentType.MoveTo:
                        case SegmentType.LineTo:
                            result.Add(segment.Point1);
                            break;
                        case SegmentType.BezierTo:
                            result.Add(segment.Point1);
                            result.Add(segment.Point2);
							result.Add(segment.Point3);
                            break;
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Appends a Bezier curve to the current figure.
        /// </summary>
        /// <param name="points">The coordinates of curve points.</param>
        /// <param name="tension">The tension of the curve.</param>
        public void AddCurve(Vector2[] points, float tension)
        {
            // A curve needs at least two points; fewer adds nothing.
            if (points.Length <= 1)
                return;
            // Tension is clamped to the range 0 to 1. At 0 every tangent is zero, so each piece is
            // a straight Bezier whose control points sit on its own ends.
            if (tension > 1f)
				tension = 1f;
            if (tension < 0f)
				tension = 0f;

            // Tangents come from neighbouring points and are turned into control points by
            // AppendOpenCurve, which always starts a new figure with a MoveTo.
            var tangents = GetOpenCurveTangents(points, tension);
            AppendOpenCurve(points, tangents);
            _bounds = null;
        }

        /// <summary>
        /// Appends a closed polygon to the current figure.
        /// </summary>
        public void AddPolygon(Vector2[] pointData)
        {
            // Fewer than three points enclose no area, so nothing is added.
            if (pointData.Length <= 2)
                return;
            PrepareToWrite();
			// The polygon always starts its own figure with a MoveTo and ends with a closed
			// FigureEnd, whatever figure was open before.
			_pathSegments.Add(Segment.MoveTo(pointData[0]));
            for (var i = 1; i < pointData.Length; i++)
            {
				_pathSegments.Add(Segment.LineTo(pointData[i]));
            }
			_pathSegments.Add(Segment.FigureEnd(true));
            _bounds = null;
        }

        #region AddShape
        /// <summary>
        /// Appends an ellipse to the current figure.
        /// </summary>
        public void AddEllipse(float x, float y, float width, float height)
        {
            // Delegates to the private overload with a closed figure end.
            AddEllipse(x, y, width, height, true);
            _bounds = null;
        }

        /// <summary>
        /// Appends Bezier curves to a current figure.
        /// </summary>
        /// <param name="points">An array of points that specified the start point, the end point and two curve control points of each Bezier curve.</param>
        public void AddBeziers(params Vector2[] points)
        {
            // The first point is the start and each curve then takes three points (two controls
            // and an end), so the count must be 1 + 3n: seven points give two curves, six points
            // throw.
            if (points.Length % 3 != 1)
                throw new ArgumentException("points");
            PrepareToWrite();
			// On an empty path or after a figure end the start point opens a new figure; otherwise
			// a line joins the current end to it.
			if (_pathSegments.Count == 0 || _pathSegments[_pathSegments.Count - 1].Type == SegmentType.FigureEnd)
				_pathSegments.Add(Segment.MoveTo(points[0]));
			else
				_pathSegments.Add(Segment.LineTo(points[0]));
            for (var i = 1; i < points.Length; i += 3)
            {
				_pathSegments.Add(Segment.BezierTo(points[i], points[i + 1], points[i + 2]));
            }
            _bounds = null;
        }
        #endregion

        #region AddPath
        /// <summary>
        /// Appends the specified PathEx object to this PathEx object.
        /// </summary>
        /// <param name="graphicsPath">The PathEx object to add.</param>
        public void AddPath(PathEx graphicsPath)
        {
            PrepareToWrite();
            // Appends the other path's segments as they are, figure ends included, reading
            // whichever list it currently holds.
            _pathSegments.AddRange(graphicsPath._pathSegments ?? graphicsPath._pathReadOnlySegments);
            _bounds = null;
        }

        /// <summary>
        /// Appends the specified PathEx object or its part to this PathEx object
        /// and connects the joined parts.
        /// </summary>
        /// <param name="graphicsPath">The PathEx object to add.</param>
        /// <param name="connected">Determines whether to connect the first
        /// figure of the <paramref name="graphicsPath"/> to the last figure of
        /// the <see cref="PathEx"/> object by using a line segment.</param>
        /// <remarks>If the <paramref name="graphicsPath"/> is empty, the
        /// method has no effect.</remarks>
        public void AddPath(PathEx graphicsPath, bool connected)
        {
            // Without connection the segments are copied as they are.
            if (!connected)
            {
                AddPath(graphicsPath);
                return;
            }

            var segments = graphicsPath.Segments;
            if (segments.Count == 0)
                return;

            PrepareToWrite();

            // A trailing figure end, open or closed, is removed so the added segments continue the
            // current figure instead of starting a new one.
            if (_pathSegments.Count > 0 && _pathSegments.Last().Type == SegmentType.FigureEnd)
				_pathSegments.RemoveAt(_pathSegments.Count - 1);

			// The first added segment decides how the join is made; a MoveTo is kept only when
			// this path is empty.
			var nextsegment = segments.First();
            if (nextsegment.Type == SegmentType.MoveTo && _pathSegments.Count == 0)
            {
				_pathSegments.Add(nextsegment);
            }
            else if (nextsegment.Type == SegmentType.MoveTo)
            {
                var lastsegment2 = _pathSegments.Last();
                // A MoveTo onto a point that differs from the last segment's Point1 becomes a
                // LineTo bridging the gap; when the two coincide within float.Epsilon the MoveTo
                // is dropped and the rest follows directly.
                if (Math.Abs(lastsegment2.Point1.X - nextsegment.Point1.X) > float.Epsilon ||
                    Math.Abs(lastsegment2.Point1.Y - nextsegment.Point1.Y) > float.Epsilon)
                {
                    nextsegment = Segment.LineTo(nextsegment.Point1);
                    _pathSegments.Add(nextsegment);
                }
            }
            else
            {
                // A first segment that is not a MoveTo is appended as is, extending the current
                // figure.
                _pathSegments.Add(nextsegment);
            }

			// Everything after the first segment, including later figure ends, is copied
			// unchanged.
			_pathSegments.AddRange(segments.Skip(1));
			_bounds = null;
        }

        /// <summary>
        /// Appends an arc to the current figure.
        /// </summary>
        public void AddArc(RectangleF rect, float startAngle, float sweepAngle)
        {
            // A sweep of a full turn or more, in either direction, becomes a whole ellipse in a
            // new figure with an open end, because AddArcImpl only builds pieces for sweeps below
            // 360 degrees.
            if (Math.Abs(sweepAngle) >= 360)
            {
                AddEllipse(rect.X, rect.Y, rect.Width, rect.Height, false);
                _bounds = null;
                return;
            }
            // Smaller sweeps are split into Bezier pieces of at most 90 degrees.
            AddArcImpl(rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle);
            _bounds = null;
        }

        /// <summary>
        /// Appends an arc to the current figure.
        /// </summary>
        public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            // Same rule as the RectangleF overload: 360 degrees or more in either direction draws
            // the full ellipse.
            if (Math.Abs(sweepAngle) >= 360)
            {
                AddEllipse(x, y, width, height, false);
                _bounds = null;
                return;
            }
            AddArcImpl(x, y, width, height, startAngle, sweepAngle);
            _bounds = null;
        }

        /// <summary>
        /// Appends a line segment to the current figure.
        /// </summary>
        public void AddLine(Vector2 point1, Vector2 point2)
        {
            PrepareToWrite();
			// On an empty path or after a figure end the line starts a new figure at point1.
			if (_pathSegments.Count == 0 || _pathSegments.Last().Type == SegmentType.FigureEnd)
				_pathSegments.Add(Segment.MoveTo(point1));
            else
            {
				var lastSegment = _pathSegments.Last();
                // Otherwise point1 is joined with a LineTo only when it differs from the current
                // end point; after LineTo(5,5), a call AddLine((5,5),(9,9)) adds just LineTo(9,9).
                if ((lastSegment.Type == SegmentType.LineTo || lastSegment.Type == SegmentType.MoveTo) && lastSegment.Point1 != point1 ||
                    (lastSegment.Type == SegmentType.BezierTo && lastSegment.Point3 != point1))
                {
					_pathSegments.Add(Segment.LineTo(point1));
                }
            }
			_pathSegments.Add(Segment.LineTo(point2));
			_bounds = null;
        }

        /// <summary>
        /// Appends a polyline to the current figure.
        /// </summary>
        public void AddLines(params Vector2[] linePoints)
        {
            // An empty array changes nothing; the first point opens a new figure or is joined to
            // the current one by a line, and each later point adds a LineTo.
            if (linePoints.Length == 0)
                return;
			PrepareToWrite();
			_pathSegments.Add((_pathSegments.Count == 0 || _pathSegments.Last().Type == SegmentType.FigureEnd)
				? Segment.MoveTo(linePoints[0])
				: Segment.LineTo(linePoints[0]));
            for (var i = 1; i < linePoints.Length; i++)
            {
				_pathSegments.Add(Segment.LineTo(linePoints[i]));
            }
            _bounds = null;
        }

        /// <summary>
        /// Appends a rectangle to the current figure.
        /// </summary>
        public void AddRectangle(RectangleF rectangle)
        {
            // Corners go Left-Top, Right-Top, Right-Bottom, Left-Bottom, which is clockwise when y
            // grows downward; the rectangle always starts its own figure and is closed.
            PrepareToWrite();
			_pathSegments.Add(Segment.MoveTo(new Vector2(rectangle.Left, rectangle.Top)));
			_pathSegments.Add(Segment.LineTo(new Vector2(rectangle.Right, rectangle.Top)));
			_pathSegments.Add(Segment.LineTo(new Vector2(rectangle.Right, rectangle.Bottom)));
			_pathSegments.Add(Segment.LineTo(new Vector2(rectangle.Left, rectangle.Bottom)));
			_pathSegments.Add(Segment.FigureEnd(true));
            _bounds = null;
        }
        #endregion
        /// <summary>
        /// Closes all open figures.
        /// </summary>
        public void CloseAllFigures()
        {
            PrepareToWrite();
            // Each existing figure end is rewritten with Closed set and its other fields kept,
            // since Segment is a struct stored by value in the list.
            for (var i = 0; i < _pathSegments.Count; i++)
            {
                var segment = _pathSegments[i];
                if (segment.Type != SegmentType.FigureEnd)
                    continue;
                if (!segment.Closed)
                    _pathSegments[i] = new Segment
                    {
                        Closed = true,
						Point1 = segment.Point1,
						Point2 = segment.Point2,
						Point3 = segment.Point3,
                        Type = segment.Type
                    };
            }
            // A trailing figure without an end gets a closed one; an empty path is left empty.
            if (_pathSegments.Count > 0 && _pathSegments.Last().Type != SegmentType.FigureEnd)
				_pathSegments.Add(Segment.FigureEnd(true));
        }

        /// <summary>
        /// Closes the open figure.
        /// </summary>
        public void CloseFigure()
        {
            PrepareToWrite();
            // On an empty path nothing happens. A trailing figure end is replaced by a closed one,
            // otherwise a closed end is appended, so calling this twice still leaves a single end.
            if (_pathSegments.Count > 0)
            {
                if (_pathSegments[_pathSegments.Count - 1].Type == SegmentType.FigureEnd)
					_pathSegments[_pathSegments.Count - 1] = Segment.FigureEnd(true);
                else
					_pathSegments.Add(Segment.FigureEnd(true));
            }
        }

        /// <summary>
        /// Appends a line segment from previous position to point.
        /// </summary>
        /// <param name="point">The last point of added line.</param>
        public void AddLineTo(Vector2 point)
        {
            PrepareToWrite();
			// Only a FigureEnd can carry Closed, so the line is skipped on an empty path or right
			// after a closed figure end; after an open end or any drawing segment the LineTo is
			// added.
			if (_pathSegments.Count == 0 || _pathSegments.Last().Closed)
				return;
			_pathSegments.Add(Segment.LineTo(point));
            _bounds = null;
        }

        /// <summary>
        /// Creates an exact copy of this PathEx.
        /// </summary>
        /// <returns>The PathEx this method creates.</returns>
        public PathEx Clone()
        {
            // Passes a copy of the segments, so later writes to either side stay apart. The cached
            // bounds are copied along.
            return new PathEx(Segments.ToList(), FillMode) { _bounds = _bounds };
        }

		/// <summary>
		/// Gets or sets the fill mode.
		/// </summary>
		public FillModeEx FillMode { get; set; }

        /// <summary>
        /// Gets a value that indicates if this path is empty.
        /// </summary>
        public bool IsEmpty
        {
            // Checks whichever list is live; the writable list wins when both exist.
            get
            {
                if (_pathSegments == null && _pathReadOnlySegments != null)
                    return _pathReadOnlySegments.Count == 0;
                if (_pathSegments != null)
                    return _pathSegments.Count == 0;
                return false;
            }
        }

        /// <summary>
        /// Applies the specified <paramref name="matrix">transform matrix</paramref> to the path.
        /// </summary>
        public void Transform(Matrix3x2 matrix)
        {
            // Builds a new writable list from the current one, so a received read-only list is
            // left as it was. Each point goes through Vector2.Transform, which applies the affine
            // matrix including its translation part.
            _pathSegments = (_pathSegments ?? _pathReadOnlySegments).Select(a =>
            {
                switch (a.Type)
                {
                    case SegmentType.BezierTo:
                        return new Segment
                        {
                            Type = SegmentType.BezierTo,
                            Closed = a.Closed,
                            Point1 = Vector2.Transform(a.Point1, matrix),
                            Point2 = Vector2.Transform(a.Point2, matrix),
                            Point3 = Vector2.Transform(a.Point3, matrix)
                        };
                    // Figure ends carry no points and pass through unchanged.
                    case SegmentType.FigureEnd:
                        return a;
                    default:
						return new Segment
                        {
							Type = a.Type,
							Closed = a.Closed,
							Point1 = Vector2.Transform(a.Point1, matrix)
                        };
                }
            }).ToList();
            // The read-only reference must be dropped, otherwise Segments would keep returning the
            // list or view from before the transform.
            _pathReadOnlySegments = null;
            _bounds = null;
        }

        public void Translate(float x, float y)
        {
            // Same rebuild as Transform but adds the offset directly; a LineTo at (3,4) translated
            // by (10,-2) becomes (13,2).
            _pathSegments = (_pathSegments ?? _pathReadOnlySegments).Select(a =>
            {
                switch (a.Type)
                {
                    case SegmentType.BezierTo:
                        return new Segment
                        {
                            Type = SegmentType.BezierTo,
                            Closed = a.Closed,
                            Point1 = new Vector2(a.Point1.X + x, a.Point1.Y + y),
                            Point2 = new Vector2(a.Point2.X + x, a.Point2.Y + y),
                            Point3 = new Vector2(a.Point3.X + x, a.Point3.Y + y)
                        };
                    case SegmentType.FigureEnd:
                        return a;
                    default:
                        return new Segment
                        {
                            Type = a.Type,
                            Closed = a.Closed,
                            Point1 = new Vector2(a.Point1.X + x, a.Point1.Y + y)
                        };
                }
            }).ToList();
            _pathReadOnlySegments = null;
            _bounds = null;
        }

        /// <summary>
        /// Starts a new figure without closing the current figure. All subsequent points added to the path
        /// are added to this new figure.
        /// </summary>
        public void StartFigure()
        {
            // Appends an open figure end so the next shape begins with a MoveTo; on an empty path
            // or right after a figure end nothing is added.
            PrepareToWrite();
            _bounds = null;
            if (_pathSegments.Count == 0)
                return;
            if (_pathSegments[_pathSegments.Count - 1].Type != SegmentType.FigureEnd)
                _pathSegments.Add(Segment.FigureEnd(false));
        }

        /// <summary>
        /// Reverses the order of points in the PathEx object.
        /// </summary>
        public void Reverse()
        {
            // The path is reversed as one sequence: figures come out in reverse order and each
            // figure runs backwards.
            if (IsEmpty)
                return;
            PrepareToWrite();
            var segments = _pathSegments;
            var closed = false;
            // A trailing figure end is taken off first and its Closed flag remembered, because in
            // reversed order it belongs to the figure that becomes first.
            if (_pathSegments.Last().Type == SegmentType.FigureEnd)
            {
                closed = _pathSegments.Last().Closed;
                _pathSegments.RemoveAt(_pathSegments.Count - 1);
            }
            // Reverses the old list in place; segments keeps referring to it after _pathSegments
            // is replaced by the new list below.
            segments.Reverse();
            _pathSegments = new List<Segment>();
            var prevSegment = segments.First();
            // The new first point is where the old path ended.
            _pathSegments.Add(Segment.MoveTo(prevSegment.LastPoint));
            foreach (var segment in segments.Skip(1))
            {
                // An inner figure end closes the figure just rebuilt with the flag saved from the
                // figure that followed it, then its own flag is saved for the next rebuilt figure.
                // prevSegment is left unchanged, so the next point comes out as a MoveTo and opens
                // a new figure.
                if (segment.Type == SegmentType.FigureEnd)
                {
                    _pathSegments.Add(Segment.FigureEnd(closed));
                    closed = segment.Closed;
                    continue;
                }
                // A forward segment runs from the previous end to its own end, so reversed it runs
                // from its own end to the previous end and keeps its type, read here from
                // prevSegment. A Bezier swaps its control points: M A, L B, C(c1, c2, D) becomes M
                // D, C(c2, c1, B), L A.
                _pathSegments.Add(prevSegment.Type == SegmentType.BezierTo ? Segment.BezierTo(prevSegment.Point2, prevSegment.Point1, segment.LastPoint)
                    : (prevSegment.Type == SegmentType.LineTo ? Segment.LineTo(segment.LastPoint) : Segment.MoveTo(segment.LastPoint)));
                prevSegment = segment;
            }
            // Only a closed first figure of the original gets a closing end; an open one is left
            // without a figure end.
            if (closed)
				_pathSegments.Add(Segment.FigureEnd(true));
            _bounds = null;
        }

        /// <summary>
        /// Replaces each curve segment with a series of connected lines.
        /// </summary>
        public void Flatten(float flatness)
        {
            // The old view is captured before the list is replaced; when it wraps the writable
            // list it keeps that old list alive while the new one is filled.
            var oldSegments = Segments;
            _pathSegments = new List<Segment>();
            _pathReadOnlySegments = null;
            // Current pen position; it is null at the start and after each figure end, and a
            // Bezier with no known start point is dropped.
            Vector2? lastStartPoint = null;
			foreach (var segment in oldSegments)
            {
                switch (segment.Type)
                {
                    case SegmentType.MoveTo:
                    case SegmentType.LineTo:
                        _pathSegments.Add(segment);
                        lastStartPoint = segment.Point1;
                        break;
                    case SegmentType.BezierTo:
                        if (lastStartPoint != null)
                        {
                            // RecursiveBezierFlatten only writes curve midpoints, so the end point
                            // is added explicitly afterwards.
                            RecursiveBezierFlatten(lastStartPoint.Value, segment.Point1, segment.Point2, segment.Point3,
                                flatness, a => { _pathSegments.Add(Segment.LineTo(a)); });
                            _pathSegments.Add(Segment.LineTo(segment.Point3));
                            lastStartPoint = segment.Point3;
                        }
                        break;
                    case SegmentType.FigureEnd:
                        lastStartPoint = null;
                        _pathSegments.Add(segment);
                        break;
                }
            }
        }

        /// <summary>
        /// Same walk as the flatness overload, but each Bezier is sampled at segmentsCount − 1
        /// evenly spaced parameters; the last sample is the curve end, so no extra LineTo follows.
        /// A count of 9 gives t = 1/8, 2/8, … 1.
        /// </summary>
        public void Flatten(int segmentsCount)
        {
            var oldSegments = Segments;
            _pathSegments = new List<Segment>();
            _pathReadOnlySegments = null;
            Vector2? lastStartPoint = null;
			foreach (var segment in oldSegments)
            {
                switch (segment.Type)
                {
                    case SegmentType.MoveTo:
                    case SegmentType.LineTo:
                        _pathSegments.Add(segment);
                        lastStartPoint = segment.Point1;
                        break;
                    case SegmentType.BezierTo:
                        if (lastStartPoint != null)
                        {
                            BezierFlatten(lastStartPoint.Value, segment.Point1, segment.Point2, segment.Point3,
                                segmentsCount, a => { _pathSegments.Add(Segment.LineTo(a)); });
                            lastStartPoint = segment.Point3;
                        }
                        break;
                    case SegmentType.FigureEnd:
                        lastStartPoint = null;
                        _pathSegments.Add(segment);
                        break;
                }
            }
        }

        /// <summary>
        /// Turns each figure into an outline of the given width. The width also serves as the
        /// flatness for Flatten; the flattened segments are then split at figure ends, each part is
        /// outlined by PartWidden into this path, and each outline is closed.
        /// </summary>
        public void Widen(float width)
        {
            Flatten(width);
            // The flattened list is kept aside and this path restarts empty, since PartWidden
            // writes its output through AddLines, AddLineTo and _pathSegments.
            var segments = _pathSegments;
            _pathSegments = new List<Segment>();
            var part = new List<Segment>(segments.Count);
            for (var i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                if (segment.Type != SegmentType.FigureEnd)
                {
                    part.Add(segment);
                    continue;
                }
                PartWidden(part, width);
                part.Clear();
                CloseFigure();
            }
            // A last figure that has no figure end is outlined too.
            if (part.Count > 0)
                PartWidden(part, width);
            CloseFigure();
        }

        /// <summary>
        /// Draws source line with specifiec width.
        /// </summary>
        private void PartWidden(IList<Segment> a, float b)
        {
            // Outlines one flattened figure of width b: its own segments are walked forward, then
            // a reversed copy minus its MoveTo walks back, and each line is shifted b/2 sideways
            // by MoveLineOrthogonal. The side flips with the direction, so the two passes trace
            // both edges of the stroke.
            var a1 = new PathEx(a, FillMode);
            a1.Reverse();
            Segment? startPoint = null;
            Tuple<Vector2, Vector2> lastLine = null;
            // Stays true while every line has zero length; such a figure is a single point and
            // later becomes a square.
            var closedPath = true;
            foreach (var segment in a.Concat(a1.Segments.Skip(1)))
            {
                switch (segment.Type)
                {
                    case SegmentType.MoveTo:
                        startPoint = segment;
                        break;
                    case SegmentType.LineTo:
                        if (startPoint == null)
                            throw new InvalidOperationException("Line start point is undefined.");
						var start = startPoint.Value.Point1;
						var end = segment.Point1;
						// A zero-length line only moves the start point forward and produces no
						// shifted line.
						if (start != end)
							closedPath = false;
						else
						{
							startPoint = segment;
							break;
						}
                        var line = MoveLineOrthogonal(start, end, b / 2f);
                        // The first line opens the outline at its shifted start; each later line
                        // joins the previous shifted line at their intersection, giving mitred
                        // corners. At the turn-back point the two shifted lines are parallel, so
                        // GetIntersection returns the old end and the new start, which draws the
                        // end cap.
                        if (startPoint.Value.Type == SegmentType.MoveTo)
                        {
							_pathSegments.Add(Segment.MoveTo(line.Item1));
                        }
                        else if (lastLine != null)
                        {
							var intersection = GetIntersection(lastLine.Item1, lastLine.Item2, line.Item1, line.Item2);
							AddLines(intersection);
                        }
                        lastLine = line;
                        startPoint = segment;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Type");
                }
            }
            // The outline ends at the shifted end of the last line, which after the return pass
            // lies beside the figure's start.
            if (lastLine != null)
            {
                AddLineTo(lastLine.Item2);
            }
			// A figure that never moved becomes a square of side b centred on its point; for b = 4
			// at (10,10) the corners are (8,8), (8,12), (12,12) and (12,8).
			if (closedPath && startPoint != null)
			{
				var end = startPoint.Value.Point1;
				AddLines(new[]
				{
					new Vector2(end.X - b / 2f, end.Y - b / 2f),
					new Vector2(end.X - b / 2f, end.Y + b / 2f),
					new Vector2(end.X + b / 2f, end.Y + b / 2f),
					new Vector2(end.X + b / 2f, end.Y - b / 2f)
				});
			}
        }

		/// <param name="a">Точка сегмента начала линии</param>
		/// <param name="b">Точка сегмента конца линии</param>
		/// <param name="c">Ширина линии</param>
		private static Tuple<Vector2, Vector2> MoveLineOrthogonal(Vector2 a, Vector2 b, float c)
        {
            // Shifts both ends by one vector of length c perpendicular to a→b. The angle is taken
            // with x and y swapped, so (c·cos, −c·sin) is the direction turned a quarter turn:
            // from (0,0) to (10,0) with c = 2 the angle is π/2 and the offset (0,−2); from (10,0)
            // back to (0,0) it is (0,2), the other side.
            var angle = Math.Atan2(b.X - a.X, b.Y - a.Y);
            var cosPhi = c * Math.Cos(angle);
			var sinPhi = -c * Math.Sin(angle);
			var offset = new Vector2((float)cosPhi, (float)sinPhi);
			return new Tuple<Vector2, Vector2>(a + offset, b + offset);
        }

        /// <remarks>Метод ищет ближайшую точку пересечения</remarks>
        private static Vector2[] GetIntersection(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
			// Lines a–b and c–d are treated as infinite. If their ends meet within Epsilon, that
			// shared end is the join and nothing is solved.
			if (Math.Abs(a.X - c.X) < Epsilon && Math.Abs(a.Y - c.Y) < Epsilon ||
				Math.Abs(a.X - d.X) < Epsilon && Math.Abs(a.Y - d.Y) < Epsilon)
				return new[] { a };
            if (Math.Abs(b.X - c.X) < Epsilon && Math.Abs(b.Y - c.Y) < Epsilon ||
                Math.Abs(b.X - d.X) < Epsilon && Math.Abs(b.Y - d.Y) < Epsilon)
                return new[] { b };
            // Two vertical lines cannot be written as y = kx + b: distinct ones return b and c so
            // the join becomes a step, a single line returns just b.
            var areVertL1 = Math.Abs(a.X - b.X) < Epsilon;
            var areVertL2 = Math.Abs(c.X - d.X) < Epsilon;
            if (areVertL1 && areVertL2)
            {
                if (Math.Abs(a.X - c.X) > Epsilon)
                {
					return new[] { b, c };
                }
                return new[] { b };
            }
            // Each non-vertical line is written as y = k·x + b; a vertical one keeps k = 0 and is
            // handled by putting its x into the other line's equation.
            var k1 = 0f;
            var b1 = 0f;
            var k2 = 0f;
            var b2 = 0f;
            if (!areVertL1)
            {
                k1 = (a.Y - b.Y) / (a.X - b.X);
                b1 = a.Y - k1 * a.X;
            }
            if (!areVertL2)
            {
                k2 = (c.Y - d.Y) / (c.X - d.X);
                b2 = c.Y - k2 * c.X;
            }
            if (areVertL1)
            {
                return new[] { new Vector2(a.X, k2 * a.X + b2) };
            }
            if (areVertL2)
            {
                return new[] { new Vector2(c.X, k1 * c.X + b1) };
            }
            // Parallel distinct lines give both b and c, the same line gives b alone; otherwise
            // the crossing is x = (b2 − b1)/(k1 − k2). For y = x and y = −x + 4 that is x = 2, y =
            // 2.
            if (Math.Abs(k1 - k2) < Epsilon && Math.Abs(b1 - b2) > Epsilon)
            {
				return new[] { b, c };
            }
            if (Math.Abs(k1 - k2) < Epsilon)
            {
				return new[] { b };
            }
            var x = -(b1 - b2) / (k1 - k2);
            var y = k1 * x + b1;
			return new[] { new Vector2(x, y) };
        }

        #region IsBoundsContain

        /// <summary>
        /// Gets the bounding box of this <see cref="PathEx"/>.
        /// </summary>
        public RectangleF GetBounds()
        {
            // When neither list holds two or more segments no line or curve can exist, so empty
            // bounds are returned without touching the cache.
            if ((_pathSegments == null || _pathSegments.Count < 2) && (_pathReadOnlySegments == null || _pathReadOnlySegments.Count < 2))
                return RectangleF.Empty;

            // The cached box is reused until a mutator clears _bounds.
            if (_bounds != null)
                return _bounds.Value;

            // Each LineTo adds the box of its two end points and each Bezier its exact box from
            // GetBezierBounds; a MoveTo only sets the pen, so a lone MoveTo point does not widen
            // the box.
            float? left = null, right = null, top = null, bottom = null;
            Vector2? lastPoint = null;
            foreach (var path in Segments)
            {
                switch (path.Type)
                {
                    case SegmentType.MoveTo:
                        lastPoint = path.Point1;
                        break;
                    case SegmentType.LineTo:
                        if (lastPoint == null)
                            break;
                        var point = path.Point1;
                        var leftP = Math.Min(lastPoint.Value.X, point.X);
                        var topP = Math.Min(lastPoint.Value.Y, point.Y);
                        var rightP = Math.Max(lastPoint.Value.X, point.X);
                        var bottomP = Math.Max(lastPoint.Value.Y, point.Y);
                        left = left == null ? leftP : Math.Min(left.Value, leftP);
                        right = right == null ? rightP : Math.Max(right.Value, rightP);
                        top = top == null ? topP : Math.Min(top.Value, topP);
                        bottom = bottom == null ? bottomP : Math.Max(bottom.Value, bottomP);
                        lastPoint = point;
                        break;
                    case SegmentType.BezierTo:
                        if (lastPoint == null)
                            break;
                        var bounds = GetBezierBounds(lastPoint.Value,
                            path.Point1, path.Point2, path.Point3);
                        left = left == null ? bounds.X : Math.Min(left.Value, bounds.X);
                        right = right == null ? bounds.Right : Math.Max(right.Value, bounds.Right);
                        top = top == null ? bounds.Y : Math.Min(top.Value, bounds.Y);
                        bottom = bottom == null ? bounds.Bottom : Math.Max(bottom.Value, bounds.Bottom);
                        lastPoint = path.Point3;
                        break;
                    case SegmentType.FigureEnd:
                        // A figure end drops the pen, so drawing segments before the next MoveTo
                        // are skipped.
                        lastPoint = null;
                        break;
                }
            }
            // A box thinner than Epsilon on either axis is stored as empty; a single line from
            // (0,0) to (10,0) therefore has empty bounds.
            if (!left.HasValue || !right.HasValue || !top.HasValue || !bottom.HasValue ||
                Math.Abs(left.Value - right.Value) < Epsilon || Math.Abs(top.Value - bottom.Value) < Epsilon)
            {
                _bounds = RectangleF.Empty;
            }
            else
            {
                _bounds = RectangleF.FromLTRB(left.Value, top.Value, right.Value, bottom.Value);
            }
            return _bounds.Value;
        }

        /// <summary>
        /// Point-in-path test by even-odd ray casting. Points outside the bounding box fail at
        /// once, and RectangleF.Contains excludes the right and bottom edges; otherwise a
        /// horizontal segment from the point to 10 units past the right edge is tested against each
        /// edge of each figure.
        /// </summary>
        public bool IsVisible(Vector2 point)
        {
            var bounds = GetBounds();
            if (!bounds.Contains(point.X, point.Y))
                return false;
            var outerPoint = new Vector2(bounds.Right + 10, point.Y);
            Vector2? lastPoint = null;
            Vector2? startPoint = null;
            var intersectionCount = 0;
            foreach (var path in Segments)
            {
                switch (path.Type)
                {
                    case SegmentType.MoveTo:
                        lastPoint = path.Point1;
                        startPoint = lastPoint;
                        break;
                    case SegmentType.LineTo:
                        if (lastPoint == null)
                            break;
                        if (Intersect(outerPoint, point, lastPoint.Value, path.Point1))
                            intersectionCount++;
                        lastPoint = path.Point1;
                        break;
                    case SegmentType.BezierTo:
                        if (lastPoint == null)
                            break;
						var lp = lastPoint;
						// Curves are approximated by BezierFlatten with 9 samples, which gives 8
						// chords from the current point to the curve end.
						BezierFlatten(lastPoint.Value, path.Point1, path.Point2, path.Point3, 9,
							a =>
							{
								if (Intersect(outerPoint, point, lp.Value, a))
									intersectionCount++;
								lp = a;
							});
						lastPoint = path.Point3;
						break;
                    case SegmentType.FigureEnd:
                        // Only closed figures count. The implied closing edge from the last point
                        // back to the start is tested too, and an odd number of crossings within
                        // any one closed figure makes the point visible.
                        if (path.Closed)
                        {
							if (startPoint != null && lastPoint != null && lastPoint.Value != startPoint.Value)
							{
								if (Intersect(outerPoint, point, lastPoint.Value, startPoint.Value))
									intersectionCount++;
							}
                            if (path.Closed && (intersectionCount % 2) == 1)
                                return true;
                        }
                        // Counts reset at each figure end and do not carry between figures, so an
                        // open figure or a trailing figure with no end never reports a hit.
                        intersectionCount = 0;
                        lastPoint = null;
						break;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests whether segments a–b and c–d cross, computing in double. Two vertical segments on
        /// the same x, or two horizontal ones on the same y, count as crossing even without
        /// overlap; parallel axis-aligned ones on different lines do not.
        /// </summary>
        private static bool Intersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            double a1X = a.X;
            double a1Y = a.Y;
            double a2X = b.X;
            double a2Y = b.Y;
            double b1X = c.X;
            double b1Y = c.Y;
            double b2X = d.X;
            double b2Y = d.Y;
            if (a1X == a2X && b1X == b2X && a1X == b1X)
                return true;
            if (a1Y == a2Y && b1Y == b2Y && a1Y == b1Y)
                return true;
            if (a1X == a2X && b1X == b2X)
                return false;
            if (a1Y == a2Y && b1Y == b2Y)
                return false;
            double x, y;
            // A vertical segment is substituted into the other line's equation; otherwise both
            // slopes are used and the solution is checked against both equations.
            if (Math.Abs(a1X - a2X) < Epsilon)
            {
                var k2 = (b2Y - b1Y) / (b2X - b1X);
                var b2 = -k2 * b1X + b1Y;
                x = a1X;
                y = k2 * a1X + b2;
            }
            else if (Math.Abs(b1X - b2X) < Epsilon)
            {
                var k1 = (a2Y - a1Y) / (a2X - a1X);
                var b1 = -k1 * a1X + a1Y;
                x = b1X;
                y = k1 * b1X + b1;
            }
            else
            {
                var k1 = (a2Y - a1Y) / (a2X - a1X);
                var b1 = -k1 * a1X + a1Y;
                var k2 = (b2Y - b1Y) / (b2X - b1X);
                var b2 = -k2 * b1X + b1Y;
                x = (b1 - b2) / (k2 - k1);
                y = k2 * x + b2;
                if (Math.Abs(-k1 * x + y - b1) > Epsilon || Math.Abs(-k2 * x + y - b2) > Epsilon)
                    return false;
            }

            // A crossing at c, the start of the tested edge, is not counted, so a vertex shared by
            // two consecutive edges is counted once, as the end of the earlier edge.
            if (Math.Abs(x - c.X) < Epsilon && Math.Abs(y - c.Y) < Epsilon)
                return false;
            // The crossing must lie within both segments' boxes, each widened by Epsilon.
            var xMin1 = Math.Min(a.X, b.X);
            var xMax1 = Math.Max(a.X, b.X);
            var yMin1 = Math.Min(a.Y, b.Y);
            var yMax1 = Math.Max(a.Y, b.Y);
            var xMin2 = Math.Min(c.X, d.X);
            var xMax2 = Math.Max(c.X, d.X);
            var yMin2 = Math.Min(c.Y, d.Y);
            var yMax2 = Math.Max(c.Y, d.Y);
            return x >= xMin1 - Epsilon && x <= xMax1 + Epsilon && x >= xMin2 - Epsilon && x <= xMax2 + Epsilon &&
                y >= yMin1 - Epsilon && y <= yMax1 + Epsilon && y >= yMin2 - Epsilon && y <= yMax2 + Epsilon;
        }

        /// <summary>
        /// Evaluates the cubic Bernstein form at r = t/(splitCount − 1) for t = 1 … splitCount − 1
        /// and passes each point on; the start point is never written and the last point is the
        /// curve end. With splitCount 2 only the end is written, with 1 or less nothing.
        /// </summary>
        private static void BezierFlatten(Vector2 sourcePoint,
            Vector2 controlPoint1, Vector2 controlPoint2, Vector2 endPoint, int splitCount, Action<Vector2> writePoint)
        {
            for (var t = 1; t < splitCount; t++)
            {
                var r = (float)t / (splitCount - 1);
                var f = 1 - r;
                var rr = r * r;
                var ff = f * f;
                var fff = ff * f;
                var rrr = rr * r;
                var r1 = new Vector2(sourcePoint.X * fff, sourcePoint.Y * fff);
                r1 = new Vector2(r1.X + 3 * ff * r * controlPoint1.X, r1.Y + 3 * ff * r * controlPoint1.Y);
                r1 = new Vector2(r1.X + 3 * f * rr * controlPoint2.X, r1.Y + 3 * f * rr * controlPoint2.Y);
                var p = new Vector2(r1.X + rrr * endPoint.X, r1.Y + rrr * endPoint.Y);
                writePoint(p);
            }
        }

        /// <summary>
        /// Splits the curve at its middle by de Casteljau: points 1 to 3 are midpoints of the
        /// control polygon, 4 and 5 midpoints of those, and 6 is the curve point at t = 0.5. d1 and
        /// d2 are the control points' distances from the chord p1–p2, each times the chord length,
        /// so the test bounds the square of their summed distance by flatness.
        /// </summary>
        private static void RecursiveBezierFlatten(Vector2 p1,
            Vector2 a, Vector2 b, Vector2 p2, float flatness, Action<Vector2> writePoint)
        {
            var x1 = (p1.X + a.X) / 2;
            var y1 = (p1.Y + a.Y) / 2;
            var x2 = (a.X + b.X) / 2;
            var y2 = (a.Y + b.Y) / 2;
            var x3 = (b.X + p2.X) / 2;
            var y3 = (b.Y + p2.Y) / 2;
            var x4 = (x1 + x2) / 2;
            var y4 = (y1 + y2) / 2;
            var x5 = (x2 + x3) / 2;
            var y5 = (y2 + y3) / 2;
            var x6 = (x4 + x5) / 2;
            var y6 = (y4 + y5) / 2;
            var dx = p2.X - p1.X;
            var dy = p2.Y - p1.Y;
            double d1 = Math.Abs((a.X - p2.X) * dy - (a.Y - p2.Y) * dx);
            double d2 = Math.Abs((b.X - p2.X) * dy - (b.Y - p2.Y) * dx);

            // Comparing squared values avoids a square root. A chord of zero length makes the
            // right side zero, so a curve whose points all coincide is taken as flat here.
            if ((d1 + d2) * (d1 + d2) < flatness * (dx * dx + dy * dy) || (p1 == a && a == b && b == p2))
            {
                // A flat piece writes only its midpoint; the caller adds the final end point.
                writePoint(new Vector2(x6, y6));
                return;
            }
            // Otherwise the left half is flattened before the right half, so the points arrive in
            // order along the curve.
            RecursiveBezierFlatten(p1, new Vector2(x1, y1), new Vector2(x4, y4), new Vector2(x6, y6), flatness, writePoint);
            RecursiveBezierFlatten(new Vector2(x6, y6), new Vector2(x5, y5), new Vector2(x3, y3), p2, flatness, writePoint);
        }
        #endregion

        #region Add Curve
        /// <summary>
        /// Cardinal spline tangents: each tangent is tension/3 times the difference of its
        /// neighbours, and an end point stands in for its missing neighbour. For (0,0), (10,0),
        /// (20,10) at tension 0.5 the scale is 1/6 and the tangents are (1.67,0), (3.33,1.67) and
        /// (1.67,1.67). Two points keep zero tangents, giving a straight segment.
        /// </summary>
        private static Vector2[] GetOpenCurveTangents(Vector2[] points, float tension)
        {
            var scale = tension / 3.0f;
            var count = points.Length;
            var tangents = new Vector2[count];

            if (count <= 2)
                return tangents;
            for (var i = 0; i < count; ++i)
            {
                var nextIndex = i + 1;
                var previousIndex = i - 1;
                if (nextIndex >= count)
                    nextIndex = count - 1;
                if (previousIndex < 0)
                    previousIndex = 0;

                tangents[i].X += scale * (points[nextIndex].X - points[previousIndex].X);
                tangents[i].Y += scale * (points[nextIndex].Y - points[previousIndex].Y);
            }
            return tangents;
        }

        /// <summary>
        /// Each span from point i to i + 1 becomes one Bezier with control points p[i] + t[i] and
        /// p[i+1] − t[i+1]; n points give n − 1 curves after a MoveTo to the first point.
        /// </summary>
        private void AppendOpenCurve(Vector2[] points, Vector2[] tangents)
        {
            PrepareToWrite();
			_pathSegments.Add(Segment.MoveTo(points[0]));
            var lengthMinus1 = points.Length - 1;
            for (var i = 0; i < lengthMinus1; ++i)
            {
                var index = i + 1;
                var p1x = points[i].X + tangents[i].X;
                var p1y = points[i].Y + tangents[i].Y;
                var p2x = points[index].X - tangents[index].X;
                var p2y = points[index].Y - tangents[index].Y;
                var p = points[index];
				_pathSegments.Add(Segment.BezierTo(new Vector2(p1x, p1y), new Vector2(p2x, p2y), p));
            }
        }
        #endregion

        #region Add Arc
        /// <summary>
        /// Splits the sweep into at most four pieces of 90 degrees in the sweep's direction, with
        /// the remainder as the last piece: start 0 and sweep 200 give 0→90, 90→180, 180→200; sweep
        /// −120 gives 0→−90, −90→−120. Four passes suffice because the callers handle sweeps of 360
        /// or more.
        /// </summary>
        private void AddArcImpl(float x, float y, float width, float height,
            float startAngle, float sweepAngle)
        {
            var endAngle = startAngle + sweepAngle;
            // Signed step of a full piece: −90 when the sweep is negative, 90 otherwise.
            var clockwise = endAngle < startAngle ? -90 : 90;
            var iAngle = 0f;
            var total = false;
            for (var i = 0; i < 4; ++i)
            {
                var angle = startAngle + iAngle;
                if (total)
                    break;
                var subAngleSize = endAngle - angle;
                if (Math.Abs(subAngleSize) > 90)
                {
                    subAngleSize = clockwise;
                }
                else //else sweep is less than 90 degrees
                {
                    // A remainder within 0.0001 of zero ends the loop, so an exact multiple of 90
                    // adds no empty piece.
                    if (subAngleSize >= -0.0001f && subAngleSize <= 0.0001f)
                        break;
                    total = true;
                }
                // Only the first piece starts or joins the figure.
                AppendArc(i == 0, x, y, width, height, angle, angle + subAngleSize);
                iAngle += subAngleSize;
            }
        }

        private void AppendArc(bool starting,
            float x, float y, float width, float height,
            float start, float end)
        {
            // Builds one Bezier for an elliptic arc of at most 90 degrees inside the given box.
            var rx = width / 2f;
            var ry = height / 2f;
            var cx = x + rx;
            var cy = y + ry;
            var startRadians = start * Math.PI / 180.0;
            var endRadians = end * Math.PI / 180.0;
            // Angles are measured on the drawn ellipse, so they are turned into its parametric
            // angle with atan2(rx·sin, ry·cos); on a circle they stay the same.
            startRadians = Math.Atan2(rx * Math.Sin(startRadians), ry * Math.Cos(startRadians));
            endRadians = Math.Atan2(rx * Math.Sin(endRadians), ry * Math.Cos(endRadians));
            // atan2 returns values in (−π, π], so a piece crossing π is unwrapped: start 170 and
            // end 260 degrees on a circle come back as 170 and −100, and moving start down by 2π
            // gives −190 to −100, a 90 degree arc.
            if (Math.Abs(endRadians - startRadians) > Math.PI)
            {
                if (endRadians > startRadians)
                    endRadians -= 2 * Math.PI;
                else
                    startRadians -= 2 * Math.PI;
            }
            var arcLength = endRadians - startRadians;
            // Control distance along the tangent, equal to 4/3·tan(θ/4); for θ = 90 degrees it is
            // about 0.5523, the constant AddEllipse uses.
            var bezierArcLength = 4.0 / 3 * (1 - Math.Cos(arcLength / 2)) / Math.Sin(arcLength / 2);
            var sr = Math.Sin(startRadians);
            var er = Math.Sin(endRadians);
            var cs = Math.Cos(startRadians);
            var ce = Math.Cos(endRadians);
            var b1 = cx + rx * cs;
            var b2 = cy + ry * sr;
            PrepareToWrite();
            if (starting)
            {
				// Only the first piece starts the arc. It joins the open figure with a line, or
				// begins a new figure when the path is empty or its last segment is a figure end.
				_pathSegments.Add((_pathSegments.Count > 0 &&
					_pathSegments.Last().Type != SegmentType.FigureEnd)
					? Segment.LineTo(new Vector2((float)b1, (float)b2))
					: Segment.MoveTo(new Vector2((float)b1, (float)b2)));
            }

            // The control points lie on the end tangents: c leaves the start along the derivative
            // (−rx·sin, ry·cos) scaled by that distance, d approaches the end from the opposite
            // direction, and e is the end point.
            var c1 = cx + rx * (cs - bezierArcLength * sr);
            var c2 = cy + ry * (sr + bezierArcLength * cs);
            var d1 = cx + rx * (ce + bezierArcLength * er);
            var d2 = cy + ry * (er - bezierArcLength * ce);
            var e1 = cx + rx * ce;
            var e2 = cy + ry * er;
			_pathSegments.Add(Segment.BezierTo(new Vector2((float)c1, (float)c2), new Vector2((float)d1, (float)d2), new Vector2((float)e1, (float)e2)));
        }
		#endregion

        private void AddEllipse(float x, float y, float width, float height, bool closeFigure)
        {
            // Four quarter arcs, each a Bezier with control offsets 0.5522848 times the half axes,
            // run from the right middle point to the bottom, the left, the top and back, clockwise
            // when y grows downward. The ellipse always starts its own figure and the caller
            // chooses whether its end is closed.
            PrepareToWrite();
            var x1 = 0.5522848f * width / 2f;
            var y1 = 0.5522848f * height / 2f;
            var xe = x + width;
            var ye = y + height;
            var xm = x + width / 2f;
            var ym = y + height / 2f;
			_pathSegments.Add(Segment.MoveTo(new Vector2(xe, ym)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(xe, ym + y1), new Vector2(xm + x1, ye), new Vector2(xm, ye)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(xm - x1, ye), new Vector2(x, ym + y1), new Vector2(x, ym)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(x, ym - y1), new Vector2(xm - x1, y), new Vector2(xm, y)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(xm + x1, y), new Vector2(xe, ym - y1), new Vector2(xe, ym)));
			_pathSegments.Add(Segment.FigureEnd(closeFigure));
		}

        private static RectangleF GetBezierBounds(Vector2 p1, Vector2 controlpoint1, Vector2 controlpoint2, Vector2 p2)
        {
            // Starts from the box of the two end points and widens it with interior extrema. Per
            // axis, a, b and c are the coefficients of the derivative a·t² + b·t + c, and roots
            // strictly between 0 and 1 go to UpdateMinMax.
            var min = new Vector2(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
			var max = new Vector2(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
			
			float a, b, c;
            for (var i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    b = 6 * p1.X - 12 * controlpoint1.X + 6 * controlpoint2.X;
                    a = -3 * p1.X + 9 * controlpoint1.X - 9 * controlpoint2.X + 3 * p2.X;
                    c = 3 * controlpoint1.X - 3 * p1.X;
                }
                else
                {
                    b = 6 * p1.Y - 12 * controlpoint1.Y + 6 * controlpoint2.Y;
                    a = -3 * p1.Y + 9 * controlpoint1.Y - 9 * controlpoint2.Y + 3 * p2.Y;
                    c = 3 * controlpoint1.Y - 3 * p1.Y;
                }

                // With a near zero the derivative is linear and its root is −c/b; for y values 0,
                // 10, 10, 0 this gives a = 0, b = −60, c = 30, so t = 0.5 and y reaches 7.5.
                if (Math.Abs(a) < float.Epsilon)
                {
                    if (Math.Abs(b) < float.Epsilon) continue;
                    var t = -c / b;
                    if (0 < t && t < 1)
                    {
                        UpdateMinMax(p1, controlpoint1, controlpoint2, p2, ref min, ref max, t);
                    }
                    continue;
                }
                var b2ac = b * b - 4 * c * a;
                // A negative discriminant means no extremum, except within float.Epsilon of zero,
                // where the double root −b/(2a) is used.
                if (b2ac < 0)
                {
                    if (Math.Abs(b2ac) > float.Epsilon) continue;
                    var t = (-b) / (2 * a);
                    if (0 < t && t < 1)
                    {
                        UpdateMinMax(p1, controlpoint1, controlpoint2, p2, ref min, ref max, t);
                    }
                    continue;
                }
                // Otherwise both roots are tried.
                var d = (float)Math.Sqrt(b2ac);
                var t1 = (-b + d) / (2 * a);
                if (0 < t1 && t1 < 1)
                {
                    UpdateMinMax(p1, controlpoint1, controlpoint2, p2, ref min, ref max, t1);
                }
                var t2 = (-b - d) / (2 * a);
                if (0 < t2 && t2 < 1)
                {
                    UpdateMinMax(p1, controlpoint1, controlpoint2, p2, ref min, ref max, t2);
                }
            }
            return RectangleF.FromLTRB(min.X, min.Y, max.X, max.Y);
        }

        private static void UpdateMinMax(Vector2 p1, Vector2 controlpoint1, Vector2 controlpoint2, Vector2 p2,
            ref Vector2 min, ref Vector2 max, float t)
        {
            // Evaluates the cubic at t on each axis and moves only the bound that the value
            // passes.
            var mt = 1 - t;
            var x = mt * mt * mt * p1.X + 3 * mt * mt * t * controlpoint1.X + 3 * mt * t * t * controlpoint2.X + t * t * t * p2.X;
            if (x < min.X)
            {
                min = new Vector2(x, min.Y);
            }
            if (x > max.X)
            {
                max = new Vector2(x, max.Y);
            }
            var y = mt * mt * mt * p1.Y + 3 * mt * mt * t * controlpoint1.Y + 3 * mt * t * t * controlpoint2.Y + t * t * t * p2.Y;
            if (y < min.Y)
            {
                min = new Vector2(min.X, y);
            }
            if (y > max.Y)
            {
                max = new Vector2(max.X, y);
            }
        }
        #endregion

        #region Convert to SVG
        public override string ToString()
        {
            // Writes SVG path data: M, L and C commands with invariant-culture coordinates of at
            // most two decimals, and Z for a closed figure end; an open figure end writes nothing.
            // A rectangle at 0, 0 of size 10 by 5 gives "M 0 0 L 10 0 L 10 5 L 0 5 Z".
            var builder = new StringBuilder();
            foreach (var segment in Segments)
            {
                switch (segment.Type)
                {
                    case SegmentType.MoveTo:
                        // Only MoveTo checks for earlier output, so a path starting with a MoveTo
                        // yields text without a leading space.
                        if (builder.Length > 0)
                            builder.Append(" ");
                        builder.Append("M ");
                        builder.Append(segment.Point1.X.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point1.Y.ToString("0.##", CultureInfo.InvariantCulture));
                        break;
                    case SegmentType.LineTo:
                        builder.Append(" L ");
                        builder.Append(segment.Point1.X.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point1.Y.ToString("0.##", CultureInfo.InvariantCulture));
                        break;
                    case SegmentType.BezierTo:
                        builder.Append(" C ");
                        builder.Append(segment.Point1.X.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point1.Y.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point2.X.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point2.Y.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point3.X.ToString("0.##", CultureInfo.InvariantCulture));
                        builder.Append(" ");
                        builder.Append(segment.Point3.Y.ToString("0.##", CultureInfo.InvariantCulture));
                        break;
                    case SegmentType.FigureEnd:
                        if (segment.Closed)
                            builder.Append(" Z");
                        break;
                }
            }
            return builder.ToString();
        }
        #endregion
    }
}
