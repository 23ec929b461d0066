using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Represents a series of connected lines and curves.
	/// </summary>
#pragma warning disable 612
	public sealed class PathEx : ICloneable
#pragma warning restore 612
	{
		#region ToString

#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
		public enum SegmentType
		{
			MoveTo,
			LineTo,
			BezierTo,
			FigureEnd
		}

		/// <summary>
		/// Struct PathSegment
		/// </summary>
		[DebuggerDisplay("{DebugText}")]
		public struct Segment
		{
			/// <summary>
			/// Gets the MoveTo segment.
			/// </summary>
			/// <param name="point">The point.</param>
			/// <returns>Segment.</returns>
			public static Segment MoveTo(Vector2 point)
			{
				return new Segment
				{
					Type = SegmentType.MoveTo,
					Point1 = point,
				};
			}

			/// <summary>
			/// Gets the LineTo segment.
			/// </summary>
			/// <param name="point">The point.</param>
			/// <returns>Segment.</returns>
			public static Segment LineTo(Vector2 point)
			{
				return new Segment
				{
					Type = SegmentType.LineTo,
					Point1 = point
				};
			}

			/// <summary>
			/// Gets the BezierTo segment.
			/// </summary>
			/// <param name="p1">The p1.</param>
			/// <param name="p2">The p2.</param>
			/// <param name="endPoint">The end point.</param>
			/// <returns>Segment.</returns>
			public static Segment BezierTo(Vector2 p1, Vector2 p2, Vector2 endPoint)
			{
				return new Segment
				{
					Type = SegmentType.BezierTo,
					Point1 = p1,
					Point2 = p2,
					Point3 = endPoint
				};
			}

			/// <summary>
			/// Gets the end of figure.
			/// </summary>
			/// <param name="closed">if set to <c>true</c> [closed].</param>
			/// <returns>Segment.</returns>
			public static Segment FigureEnd(bool closed)
			{
				return new Segment
				{
					Type = SegmentType.FigureEnd,
					Closed = closed
				};
			}

			#region ToString

			/// <summary>
			/// Returns a <see cref="string" /> that represents this instance.
			/// </summary>
			/// <returns>A <see cref="string" /> that represents this instance.</returns>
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

#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
			internal string DebugText => ToString();
#pragma warning restore 1591 //Missing XML comment for publicly visible type or member

			#endregion

			/// <summary>
			/// Gets the last point. 
			/// </summary>
			/// <value>The last point.</value>
			internal Vector2 LastPoint
			{
				get
				{
					return Type == SegmentType.BezierTo ? Point3 : Point1;
				}
			}

			/// <summary>
			/// The point of a MoveTo or LineTo segment, or the first control point of the Bezier curve.
			/// </summary>
			public Vector2 Point1;

			/// <summary>
			/// The control point 2. Used only for BezierTo type.
			/// </summary>
			public Vector2 Point2;

			/// <summary>
			/// The end point of the Bezier curve. Used only for BezierTo type.
			/// </summary>
			public Vector2 Point3;

			/// <summary>
			/// Closed figure. Used only for FigureEnd type.
			/// </summary>
			public bool Closed;

			/// <summary>
			/// The segment type.
			/// </summary>
			public SegmentType Type;
		}
#pragma warning restore 1591 //Missing XML comment for publicly visible type or member

		#endregion

		/// <summary>
		/// Epsilon
		/// </summary>
		private const float Epsilon = 0.01f;

		/// <summary>
		/// The path read only segments
		/// </summary>
		private IReadOnlyList<Segment> _pathReadOnlySegments;

		/// <summary>
		/// The path segments
		/// </summary>
		private List<Segment> _pathSegments;

		/// <summary>
		/// The bounds
		/// </summary>
		private RectangleF? _bounds;

		/// <summary>
		/// Initializes a new instance of the <see cref="PathEx" /> class.
		/// </summary>
		public PathEx()
		{
			_pathSegments = new List<Segment>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PathEx"/> class.
		/// </summary>
		/// <param name="gpath">The gpath.</param>
		/// <param name="fillMode">The fill mode.</param>
		public PathEx(IEnumerable<Segment> gpath, FillModeEx fillMode)
		{
			// A read-only input list is shared, not copied. It is copied on the first write
			// through PrepareToWrite.
			if (gpath is IReadOnlyList<Segment> ro)
			{
				_pathReadOnlySegments = ro;
			}
			else
			{
				_pathSegments = new List<Segment>(gpath);
			}
			FillMode = fillMode;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void PrepareToWrite()
		{
			// Copy-on-write: the shared list is copied before the first mutation. After this call,
			// _pathSegments is always the live list.
			if (_pathSegments == null)
				_pathSegments = new List<Segment>(_pathReadOnlySegments);

			// The read-only view is dropped so that Segments rebuilds it over the new list.
			_pathReadOnlySegments = null;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		internal List<Segment> SegmentsInternal
		{
			get
			{
				PrepareToWrite();
				return _pathSegments;
			}
		}

		/// <summary>
		/// Gets all path's actual contained segments.
		/// </summary>
		/// <value>The segments.</value>
		public IReadOnlyCollection<Segment> Segments
		{
			// Once built, the AsReadOnly wrapper reflects later edits to the same list. Write
			// paths still reset the field.
			get { return _pathReadOnlySegments ?? (_pathReadOnlySegments = _pathSegments.AsReadOnly()); }
		}

		/// <summary>
		/// Gets the point path.
		/// </summary>
		/// <value>The point path.</value>
		public Vector2[] PathPoints
		{
			get
			{
				var points = new List<Vector2>();

				foreach (var s in Segments)
				{
					switch (s.Type)
					{
						case SegmentType.MoveTo:
						case SegmentType.LineTo:
							{
								points.Add(s.Point1);
							}
							break;
						case SegmentType.BezierTo:
							{
								points.Add(s.Point1);
								points.Add(s.Point2);
								points.Add(s.Point3);
							}
							break;
						case SegmentType.FigureEnd:
							break;
					}
				}
				return points.ToArray();
			}
		}

		#region Add methods

		/// <summary>
		/// Adds the curve.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="tension">The tension.</param>
		public void AddCurve(Vector2[] points, float tension)
		{
			if (points.Length <= 1)
			{
				return;
			}

			// normalize tension
			if (tension > 1.0f)
			{
				tension = 1.0f;
			}

			if (tension < 0.0f)
			{
				tension = 0.0f;
			}

			AppendOpenCurve(points, GetOpenCurveTangents(points, tension));
			_bounds = null;
		}

		/// <summary>
		/// Adds the polygon.
		/// </summary>
		/// <param name="pointData">The point data.</param>
		public void AddPolygon(Vector2[] pointData)
		{
			if (pointData.Length <= 2)
			{
				return;
			}

			PrepareToWrite();
			_pathSegments.Add(Segment.MoveTo(pointData[0]));

			for (int i = 1; i < pointData.Length; ++i)
			{
				_pathSegments.Add(Segment.LineTo(pointData[i]));
			}

			_pathSegments.Add(Segment.FigureEnd(true));
			_bounds = null;
		}

		/// <summary>
		/// Adds the ellipse.
		/// </summary>
		/// <param name="x">The left bound.</param>
		/// <param name="y">The top bound.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public void AddEllipse(float x, float y, float width, float height)
		{
			AddEllipse(x, y, width, height, true);
			_bounds = null;
		}

		/// <summary>
		/// Adds the beziers.
		/// </summary>
		/// <param name="points">The points.</param>
		public void AddBeziers(Vector2[] points)
		{
			// A first point plus three points per curve is required, so the length must be 1, 4,
			// 7, and so on.
			if (points.Length % 3 != 1)
				throw new ArgumentException(nameof(points));

			PrepareToWrite();

			// A new figure starts with MoveTo. Otherwise the first point is joined to the current
			// figure with a LineTo.
			if (_pathSegments.Count == 0 || _pathSegments[_pathSegments.Count - 1].Type == SegmentType.FigureEnd)
				_pathSegments.Add(Segment.MoveTo(points[0]));
			else
				_pathSegments.Add(Segment.LineTo(points[0]));

			for (int i = 1; i < points.Length; i = i + 3)
			{
				_pathSegments.Add(Segment.BezierTo(points[i], points[i + 1], points[i + 2]));
			}

			_bounds = null;
		}

		/// <summary>
		/// Adds the path.
		/// </summary>
		/// <param name="graphicsPath">The graphics path.</param>
		public void AddPath(PathEx graphicsPath)
		{
			PrepareToWrite();
			// Reads the source's backing storage directly, so a path whose list was replaced or
			// shared is appended as-is. Segments are structs, so they are copied.
			_pathSegments.AddRange(graphicsPath._pathSegments ?? graphicsPath._pathReadOnlySegments);
			_bounds = null;
		}

		/// <summary>
		/// Adds the path.
		/// </summary>
		/// <param name="graphicsPath">The graphics path.</param>
		/// <param name="connected">if set to <c>true</c> [connected].</param>
		public void AddPath(PathEx graphicsPath, bool connected)
		{
			if (connected == false)
			{
				AddPath(graphicsPath);
				return;
			}

			var pathSegments = graphicsPath.Segments;
			if (pathSegments.Count == 0)
			{
				return;
			}

			PrepareToWrite();
			// A trailing FigureEnd is removed so the added path continues the current figure
			// rather than starting a new one.
			if (_pathSegments.Count > 0 && _pathSegments.Last().Type == SegmentType.FigureEnd)
			{
				_pathSegments.RemoveAt(_pathSegments.Count - 1);
			}

			var startSegment = pathSegments.First();
			// Only the first MoveTo of the added path is merged. It becomes a LineTo if it differs
			// from the last point, or is dropped if it matches. Later MoveTos in the added path
			// start new figures as normal.
			if (startSegment.Type == SegmentType.MoveTo && _pathSegments.Count == 0)
			{
				_pathSegments.Add(startSegment);
			}
			else if (startSegment.Type == SegmentType.MoveTo)
			{
				var lastSeg = _pathSegments.Last();
				// Compares lastSeg.Point1 even when the last segment is a BezierTo, whose end
				// point is Point3.
				if (Math.Abs(lastSeg.Point1.X - startSegment.Point1.X) > float.Epsilon ||
					Math.Abs(lastSeg.Point1.Y - startSegment.Point1.Y) > float.Epsilon)
				{
					startSegment = Segment.LineTo(startSegment.Point1);
					_pathSegments.Add(startSegment);
				}
			}
			else
			{
				_pathSegments.Add(startSegment);
			}

			_pathSegments.AddRange(pathSegments.Skip(1));
			_bounds = null;
		}

		/// <summary>
		/// Adds the arc.
		/// </summary>
		/// <param name="rect">The arc's rectangle.</param>
		/// <param name="startAngle">The start angle.</param>
		/// <param name="sweepAngle">The sweep angle.</param>
		public void AddArc(RectangleF rect, float startAngle, float sweepAngle)
		{
			AddArcImpl(rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle);
			_bounds = null;
		}

		/// <summary>
		/// Adds the arc.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="startAngle">The start angle.</param>
		/// <param name="sweepAngle">The sweep angle.</param>
		public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
		{
			AddArcImpl(x, y, width, height, startAngle, sweepAngle);
			_bounds = null;
		}

		/// <summary>
		/// Adds the line.
		/// </summary>
		/// <param name="point1">The point1.</param>
		/// <param name="point2">The point2.</param>
		public void AddLine(Vector2 point1, Vector2 point2)
		{
			PrepareToWrite();
			if (_pathSegments.Count == 0 || _pathSegments.Last().Type == SegmentType.FigureEnd)
			{
				_pathSegments.Add(Segment.MoveTo(point1));
			}
			else
			{
				Segment lastSeg = _pathSegments.Last();
				// The start point is skipped if it already equals the current end, to avoid a
				// zero-length LineTo.
				if (((lastSeg.Type == SegmentType.LineTo || lastSeg.Type == SegmentType.MoveTo) && lastSeg.Point1 != point1) ||
					(lastSeg.Type == SegmentType.BezierTo && lastSeg.Point3 != point1))
				{
					_pathSegments.Add(Segment.LineTo(point1));
				}
			}

			_pathSegments.Add(Segment.LineTo(point2));
			_bounds = null;
		}

		/// <summary>
		/// Adds the lines.
		/// </summary>
		/// <param name="linePoints">The line points.</param>
		public void AddLines(Vector2[] linePoints)
		{
			if (linePoints.Length == 0)
			{
				return;
			}

			PrepareToWrite();
			_pathSegments.Add(_pathSegments.Count == 0 || _pathSegments.Last().Type == SegmentType.FigureEnd
				? Segment.MoveTo(linePoints[0])
				: Segment.LineTo(linePoints[0]));

			for (int i = 1; i < linePoints.Length; ++i)
			{
				_pathSegments.Add(Segment.LineTo(linePoints[i]));
			}

			_bounds = null;
		}

		/// <summary>
		/// Adds the rectangle.
		/// </summary>
		/// <param name="rectangle">The rectangle.</param>
		public void AddRectangle(RectangleF rectangle)
		{
			PrepareToWrite();
			_pathSegments.Add(Segment.MoveTo(new Vector2(rectangle.Left, rectangle.Top)));
			_pathSegments.Add(Segment.LineTo(new Vector2(rectangle.Right, rectangle.Top)));
			_pathSegments.Add(Segment.LineTo(new Vector2(rectangle.Right, rectangle.Bottom)));
			_pathSegments.Add(Segment.LineTo(new Vector2(rectangle.Left, rectangle.Bottom)));
			_pathSegments.Add(Segment.FigureEnd(true));
			_bounds = null;
		}

		#endregion

		#region Close methods

		/// <summary>
		/// Closes all figures.
		/// </summary>
		public void CloseAllFigures()
		{
			PrepareToWrite();
			for (int i = 0; i < _pathSegments.Count; ++i)
			{
				var segment = _pathSegments[i];
				if (segment.Type == SegmentType.FigureEnd)
				{
					if (!segment.Closed)
					{
						_pathSegments[i] = new Segment
						{
							Closed = true,
							Point1 = segment.Point1,
							Point2 = segment.Point2,
							Point3 = segment.Point3,
							Type = segment.Type,
						};
					}
				}
			}

			if (_pathSegments.Count > 0 && _pathSegments.Last().Type != SegmentType.FigureEnd)
			{
				_pathSegments.Add(Segment.FigureEnd(true));
			}
		}

		/// <summary>
		/// Closes the figure.
		/// </summary>
		public void CloseFigure()
		{
			PrepareToWrite();
			if (_pathSegments.Count > 0)
			{
				if (_pathSegments[_pathSegments.Count - 1].Type == SegmentType.FigureEnd)
				{
					_pathSegments[_pathSegments.Count - 1] = Segment.FigureEnd(true);
				}
				else
				{
					_pathSegments.Add(Segment.FigureEnd(true));
				}
			}
		}

		/// <summary>
		/// Adds the line to.
		/// </summary>
		/// <param name="point">The point.</param>
		public void AddLineTo(Vector2 point)
		{
			PrepareToWrite();
			// Last().Closed is true only for a closed FigureEnd. After an open FigureEnd, the
			// LineTo is still appended with no MoveTo.
			if (_pathSegments.Count == 0 || _pathSegments.Last().Closed)
			{
				return;
			}

			_pathSegments.Add(Segment.LineTo(point));
			_bounds = null;
		}

		#endregion

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>PathEx.</returns>
		public PathEx Clone()
		{
			// The clone takes its own copy of the segments, so later writes to either side stay apart.
			// The cached bounds are copied as well.
			return new PathEx(Segments.ToList(), FillMode) { _bounds = _bounds };
		}

		/// <summary>
		/// Gets or sets the fill mode.
		/// </summary>
		/// <value>The fill mode.</value>
		public FillModeEx FillMode { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty
		{
			get
			{
				if (_pathSegments == null)
				{
					// When both fields are null, this yields false, not true.
					return _pathReadOnlySegments?.Count == 0;
				}

				return _pathSegments.Count == 0;
			}
		}

		/// <summary>
		/// Transforms the specified matrix.
		/// </summary>
		/// <param name="matrix">The matrix.</param>
		public void Transform(Matrix3x2 matrix)
		{
			// Transform and Translate rebuild the list from whichever storage exists. This also
			// detaches a shared read-only list.
			_pathSegments = (_pathSegments ?? _pathReadOnlySegments).Select(delegate (Segment seg)
				{
				if (seg.Type == SegmentType.FigureEnd)
				{
					return seg;
				}

				if (seg.Type == SegmentType.BezierTo)
				{
					return new Segment
					{
						Type = SegmentType.BezierTo,
						Closed = seg.Closed,
						Point1 = Vector2.Transform(seg.Point1, matrix),
						Point2 = Vector2.Transform(seg.Point2, matrix),
						Point3 = Vector2.Transform(seg.Point3, matrix),
					};
				}

				return new Segment
				{
					Type = seg.Type,
					Closed = seg.Closed,
					Point1 = Vector2.Transform(seg.Point1, matrix),
				};
			}).ToList();

			_pathReadOnlySegments = null;
			_bounds = null;
		}

		/// <summary>
		/// Translates the specified x.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		public void Translate(float x, float y)
		{
			_pathSegments = (_pathSegments ?? _pathReadOnlySegments).Select(delegate (Segment seg)
				{
				if (seg.Type == SegmentType.FigureEnd)
				{
					return seg;
				}

				if (seg.Type == SegmentType.BezierTo)
				{
					return new Segment()
					{
						Type = SegmentType.BezierTo,
						Closed = seg.Closed,
						Point1 = new Vector2(seg.Point1.X + x, seg.Point1.Y + y),
						Point2 = new Vector2(seg.Point2.X + x, seg.Point2.Y + y),
						Point3 = new Vector2(seg.Point3.X + x, seg.Point3.Y + y),
					};
				}

				return new Segment
				{
					Type = seg.Type,
					Closed = seg.Closed,
					Point1 = new Vector2(seg.Point1.X + x, seg.Point1.Y + y)
				};
			}).ToList();
			_pathReadOnlySegments = null;
			_bounds = null;
		}

		/// <summary>
		/// Starts the figure.
		/// </summary>
		public void StartFigure()
		{
			PrepareToWrite();
			_bounds = null;
			if (_pathSegments.Count == 0)
			{
				return;
			}

			if (_pathSegments[_pathSegments.Count - 1].Type != SegmentType.FigureEnd)
			{
				_pathSegments.Add(Segment.FigureEnd(false));
			}
		}

		/// <summary>
		/// Reverses this instance.
		/// </summary>
		public void Reverse()
		{
			if (IsEmpty)
			{
				return;
			}

			PrepareToWrite();

			// originList is the same list as _pathSegments, so this RemoveAt also strips the
			// trailing FigureEnd from the list being reversed.
			var originList = _pathSegments;
			var closed = false;
			if (_pathSegments.Last().Type == SegmentType.FigureEnd)
			{
				closed = _pathSegments.Last().Closed;
				_pathSegments.RemoveAt(_pathSegments.Count - 1);
			}

			originList.Reverse();
			_pathSegments = new List<Segment>();
			// After reversal, the first element is the old last drawing segment, and its end point
			// becomes the new start.
			var lastSeg = originList.First();
			_pathSegments.Add(Segment.MoveTo(lastSeg.LastPoint));
			foreach (var seg in originList.Skip(1))
			{
				if (seg.Type == SegmentType.FigureEnd)
				{
					_pathSegments.Add(Segment.FigureEnd(closed));
					// The closed flag is carried forward. Each inner FigureEnd is written with the
					// flag of the figure that came after it in the original order.
					closed = seg.Closed;
					continue;
				}
				else if (lastSeg.Type == SegmentType.BezierTo)
				{
					// A Bezier is reversed by swapping its control points. Its new end is the
					// previous segment's end point.
					_pathSegments.Add(Segment.BezierTo(lastSeg.Point2, lastSeg.Point1, seg.LastPoint));
				}
				else if (lastSeg.Type == SegmentType.LineTo)
				{
					_pathSegments.Add(Segment.LineTo(seg.Point1));
				}
				else
				{
					_pathSegments.Add(Segment.MoveTo(seg.Point1));
				}

				lastSeg = seg;
			}

			if (closed)
			{
				_pathSegments.Add(Segment.FigureEnd(true));
			}

			_bounds = null;
		}

		/// <summary>
		/// Flattens the specified flatness.
		/// </summary>
		/// <param name="flatness">The flatness.</param>
		public void Flatten(float flatness)
		{
			// Segments is captured before _pathSegments is replaced. The foreach then reads the
			// old list, not the one being built.
			var originSegs = Segments;
			_pathSegments = new List<Segment>();
			_pathReadOnlySegments = null;

			Vector2? lastPoint = null;
			foreach (var seg in originSegs)
			{
				switch (seg.Type)
				{
					case SegmentType.MoveTo:
					case SegmentType.LineTo:
						_pathSegments.Add(seg);
						lastPoint = seg.Point1;
						break;
					case SegmentType.BezierTo:
						// A BezierTo with no preceding MoveTo or LineTo in the same figure is
						// dropped, because it has no start point.
						if (lastPoint != null)
						{
							RecursiveBezierFlatten(lastPoint.Value, seg.Point1, seg.Point2, seg.Point3, flatness, p => _pathSegments.Add(Segment.LineTo(p)));
							// RecursiveBezierFlatten emits only interior midpoints, so the curve's
							// end point is added explicitly.
							_pathSegments.Add(Segment.LineTo(seg.Point3));
							lastPoint = seg.Point3;
						}
						break;
					case SegmentType.FigureEnd:
						lastPoint = null;
						_pathSegments.Add(seg);
						break;
				}
			}
		}

		/// <summary>
		/// Flattens the specified segments count.
		/// </summary>
		/// <param name="segmentsCount">The segments count.</param>
		public void Flatten(int segmentsCount)
		{
			var originSegs = Segments;
			_pathSegments = new List<Segment>();
			_pathReadOnlySegments = null;

			Vector2? lastPoint = null;
			foreach (var seg in originSegs)
			{
				switch (seg.Type)
				{
					case SegmentType.MoveTo:
					case SegmentType.LineTo:
						_pathSegments.Add(seg);
						lastPoint = seg.Point1;
						break;
					case SegmentType.BezierTo:
						if (lastPoint != null)
						{
							// BezierFlatten already emits the end point at t = 1, so no extra
							// LineTo is added here. This differs from the float overload.
							BezierFlatten(lastPoint.Value, seg.Point1, seg.Point2, seg.Point3, segmentsCount, p => _pathSegments.Add(Segment.LineTo(p)));
							lastPoint = seg.Point3;
						}
						break;
					case SegmentType.FigureEnd:
						lastPoint = null;
						_pathSegments.Add(seg);
						break;
				}
			}
		}

		/// <summary>
		/// Widens the specified width.
		/// </summary>
		/// <param name="width">The width.</param>
		public void Widen(float width)
		{
			// Curves are flattened first, using the width as flatness, because the widening only
			// offsets straight segments.
			Flatten(width);
			var originSegments = _pathSegments;
			_pathSegments = new List<Segment>();
			var pathPart = new List<Segment>(originSegments.Count);
			for (int i = 0; i < originSegments.Count; ++i)
			{
				var segment = originSegments[i];
				if (segment.Type != SegmentType.FigureEnd)
				{
					pathPart.Add(segment);
				}
				else
				{
					PartWidden(pathPart, width);
					pathPart.Clear();
					// CloseFigure writes to _pathSegments, which now holds only the widened
					// output. Each figure's outline is closed after it is emitted.
					CloseFigure();
				}
			}
			if (pathPart.Count > 0)
			{
				PartWidden(pathPart, width);
			}
			CloseFigure();
		}

		/// <summary>
		/// Parts the widden.
		/// </summary>
		/// <param name="pathPart">The path part.</param>
		/// <param name="width">The width.</param>
		/// <exception cref="InvalidOperationException">Line start point is undefined.</exception>
		private void PartWidden(IList<Segment> pathPart, float width)
		{
			var revertPath = new PathEx(pathPart, FillMode);
			revertPath.Reverse();
			Segment? oldSeg = null;
			Tuple<Vector2, Vector2> lastMovedLine = null;
			var move = true;

			// The figure is walked forward, then back along its reversal, skipping the reversal's
			// MoveTo. Offsetting to one side on both passes outlines both sides of the stroke.
			foreach (var segment in pathPart.Concat(revertPath.Segments.Skip(1)))
			{
				switch (segment.Type)
				{
					case SegmentType.MoveTo:
						oldSeg = segment;
						break;

					case SegmentType.LineTo:
						if (oldSeg == null)
						{
							throw new InvalidOperationException("Line start point is undefined.");
						}

						var p1 = oldSeg.Value.Point1;
						var p2 = segment.Point1;

						// Zero-length steps are skipped. If every step is zero-length, move stays
						// true and a width-sized square is drawn around the point.
						if (p1 != p2)
						{
							move = false;
						}
						else
						{
							oldSeg = segment;
							break;
						}

						var movedLine = MoveLineOrthogonal(p1, p2, width / 2.0f);
						if (oldSeg.Value.Type == SegmentType.MoveTo)
						{
							_pathSegments.Add(Segment.MoveTo(movedLine.Item1));
						}
						else
						{
							if (lastMovedLine != null)
							{
								// Consecutive offset edges are joined at their line intersection.
								// GetIntersection may return two points when the lines are
								// parallel.
								var points = GetIntersection(lastMovedLine.Item1, lastMovedLine.Item2,
													movedLine.Item1, movedLine.Item2);
								AddLines(points);
							}
						}
						lastMovedLine = movedLine;
						oldSeg = segment;
						break;

					default:
						throw new ArgumentOutOfRangeException(nameof(segment.Type));
				}
			}

			if (lastMovedLine != null)
			{
				AddLineTo(lastMovedLine.Item2);
			}

			if (move && oldSeg != null)
			{
				var p1 = oldSeg.Value.Point1;
				var w = width / 2.0f;

				AddLines(new[]
				{
					new Vector2(p1.X - w, p1.Y - w),
					new Vector2(p1.X - w, p1.Y + w),
					new Vector2(p1.X + w, p1.Y + w),
					new Vector2(p1.X + w, p1.Y - w)
				});
			}
		}

		/// <summary>
		/// Moves the line orthogonal.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		/// <param name="dist">The dist.</param>
		/// <returns>System.Tuple&lt;Vector2, Vector2&gt;.</returns>
		private static Tuple<Vector2, Vector2> MoveLineOrthogonal(Vector2 p1, Vector2 p2, float dist)
		{
			// Atan2(dx, dy) with swapped arguments gives the angle from the Y axis. The offset v =
			// (dist·cos, −dist·sin) is perpendicular to p1→p2 with length dist. For example, p1
			// (0,0) and p2 (0,10) give v = (dist, 0).
			var ang = Math.Atan2((p2.X - p1.X), (p2.Y - p1.Y));
			var x = dist * Math.Cos(ang);
			var y = -dist * Math.Sin(ang);
			var v = new Vector2((float)x, (float)y);

			return new Tuple<Vector2, Vector2>(p1 + v, p2 + v);
		}

		/// <summary>
		/// Gets the intersection.
		/// </summary>
		/// <param name="line1V1">The line1 v1.</param>
		/// <param name="line1V2">The line1 v2.</param>
		/// <param name="line2V1">The line2 v1.</param>
		/// <param name="line2V2">The line2 v2.</param>
		/// <returns>Vector2[].</returns>
		private static Vector2[] GetIntersection(Vector2 line1V1, Vector2 line1V2,
											 Vector2 line2V1, Vector2 line2V2)
		{
			// Touching endpoints, within Epsilon, are returned directly. This avoids division by
			// near-zero slope differences.
			if (((Math.Abs(line1V1.X - line2V1.X) < Epsilon) && (Math.Abs(line1V1.Y - line2V1.Y) < Epsilon)) ||
				((Math.Abs(line1V1.X - line2V2.X) < Epsilon) && (Math.Abs(line1V1.Y - line2V2.Y) < Epsilon)))
			{
				return new[] { line1V1 };
			}

			if (((Math.Abs(line1V2.X - line2V1.X) < Epsilon) && (Math.Abs(line1V2.Y - line2V1.Y) < Epsilon)) ||
				((Math.Abs(line1V2.X - line2V2.X) < Epsilon) && (Math.Abs(line1V2.Y - line2V2.Y) < Epsilon)))
			{
				return new[] { line1V2 };
			}

			var line1Vertical = (Math.Abs(line1V1.X - line1V2.X) < Epsilon);
			var line2Vertical = (Math.Abs(line2V1.X - line2V2.X) < Epsilon);

			// Parallel vertical lines have no meeting point. Both inner endpoints are returned to
			// bridge them with a straight step.
			if (line1Vertical && line2Vertical && Math.Abs(line1V1.X - line2V1.X) > Epsilon)
			{
				return new[] { line1V2, line2V1 };
			}

			if (line1Vertical && line2Vertical)
			{
				return new[] { line1V2 };
			}

			var k1 = 0.0f;
			var b1 = 0.0f;
			var k2 = 0.0f;
			var b2 = 0.0f;

			if (!line1Vertical)
			{
				k1 = (line1V1.Y - line1V2.Y) / (line1V1.X - line1V2.X);
				b1 = line1V1.Y - k1 * line1V1.X;
			}

			if (!line2Vertical)
			{
				k2 = (line2V1.Y - line2V2.Y) / (line2V1.X - line2V2.X);
				b2 = line2V1.Y - k2 * line2V1.X;
			}

			if (line1Vertical)
			{
				return new[] { new Vector2(line1V1.X, k2 * line1V1.X + b2) };
			}

			if (line2Vertical)
			{
				return new[] { new Vector2(line2V1.X, k1 * line2V1.X + b1) };
			}

			// Parallel non-vertical lines: distinct lines are bridged with two points, and the
			// same line gives one point.
			if (Math.Abs(k1 - k2) < Epsilon)
			{
				return Math.Abs(b1 - b2) > Epsilon ? new[] { line1V2, line2V1 } : new[] { line1V2 };
			}

			var x = -(b1 - b2) / (k1 - k2);
			var y = k1 * x + b1;

			return new[] { new Vector2(x, y) };
		}

		/// <summary>
		/// Gets the bounds.
		/// </summary>
		/// <returns>RectangleF.</returns>
		public RectangleF GetBounds()
		{
			// Paths with fewer than two segments are Empty without consulting the cache. A MoveTo
			// alone has no extent.
			if ((_pathSegments == null || _pathSegments.Count < 2) &&
				(_pathReadOnlySegments == null || _pathReadOnlySegments.Count < 2))
			{
				return RectangleF.Empty;
			}

			// The cache is valid only while every mutator clears _bounds. Any new mutator must
			// also reset it.
			if (_bounds != null)
			{
				return _bounds.Value;
			}

			// calc for LineTo && BezierTo
			float? boundsLeft = null;
			float? boundsTop = null;
			float? boundsRight = null;
			float? boundsBottom = null;

			Vector2? lastPoint = null;
			foreach (var seg in Segments)
			{
				switch (seg.Type)
				{
					case SegmentType.MoveTo:
						lastPoint = seg.Point1;
						break;
					case SegmentType.LineTo:
						if (lastPoint != null)
						{
							var p2 = seg.Point1;
							var segLeft = Math.Min(lastPoint.Value.X, p2.X);
							var segTop = Math.Min(lastPoint.Value.Y, p2.Y);
							var segRight = Math.Max(lastPoint.Value.X, p2.X);
							var segBottom = Math.Max(lastPoint.Value.Y, p2.Y);

							boundsLeft = boundsLeft != null ? Math.Min(boundsLeft.Value, segLeft) : segLeft;
							boundsRight = boundsRight != null ? Math.Max(boundsRight.Value, segRight) : segRight;
							boundsTop = boundsTop != null ? Math.Min(boundsTop.Value, segTop) : segTop;
							boundsBottom = boundsBottom != null ? Math.Max(boundsBottom.Value, segBottom) : segBottom;
							lastPoint = p2;
						}
						break;
					case SegmentType.BezierTo:
						if (lastPoint != null)
						{
							var segBounds = GetBezierBounds(lastPoint.Value, seg.Point1, seg.Point2, seg.Point3);

							boundsLeft = boundsLeft != null ? Math.Min(boundsLeft.Value, segBounds.X) : segBounds.X;
							boundsRight = boundsRight != null ? Math.Max(boundsRight.Value, segBounds.Right) : segBounds.Right;
							boundsTop = boundsTop != null ? Math.Min(boundsTop.Value, segBounds.Y) : segBounds.Y;
							boundsBottom = boundsBottom != null ? Math.Max(boundsBottom.Value, segBounds.Bottom) : segBounds.Bottom;
							lastPoint = seg.Point3;
						}
						break;

					case SegmentType.FigureEnd:
						lastPoint = null;
						break;
				}
			}

			// A box that is degenerate in either axis collapses to Empty. For example, a pure
			// horizontal line yields Empty, not a zero-height rectangle.
			if (boundsLeft == null || boundsRight == null || boundsBottom == null || boundsTop == null ||
				(Math.Abs(boundsLeft.Value - boundsRight.Value) < Epsilon) ||
				(Math.Abs(boundsTop.Value - boundsBottom.Value) < Epsilon))
			{
				_bounds = RectangleF.Empty;
			}
			else
			{
				_bounds = RectangleF.FromLTRB(boundsLeft.Value, boundsTop.Value, boundsRight.Value, boundsBottom.Value);
			}

			return _bounds.Value;
		}

		/// <summary>
		/// Determines whether the specified point is visible.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns><c>true</c> if the specified point is visible; otherwise, <c>false</c>.</returns>
		public bool IsVisible(Vector2 point)
		{
			var bounds = GetBounds();
			if (!bounds.Contains(point.X, point.Y))
			{
				return false;
			}

			// Cast a ray from outer position to the given point, count the number of intersections with path segments
			// If selected point lies inside a closed figure, intersection points count is odd number
			var outerPoint = new Vector2(bounds.Right + 10, point.Y);
			Vector2? lastPoint = null;
			Vector2? fromPoint = null;
			var intersectionCount = 0;

			foreach (var seg in Segments)
			{
				switch (seg.Type)
				{
					case SegmentType.MoveTo:
						lastPoint = seg.Point1;
						fromPoint = lastPoint;
						break;
					case SegmentType.LineTo:
						if (lastPoint != null)
						{
							if (Intersect(outerPoint, point, lastPoint.Value, seg.Point1))
							{
								intersectionCount++;
							}

							lastPoint = seg.Point1;
						}
						break;
					case SegmentType.BezierTo:
						if (lastPoint != null)
						{
							// Curves are tested as nine-point polylines, so points very near a
							// curved edge may be classed by the chord rather than the curve.
							BezierFlatten(lastPoint.Value, seg.Point1, seg.Point2, seg.Point3, 9, p =>
							{
								if (Intersect(outerPoint, point, lastPoint.Value, p))
								{
									intersectionCount++;
								}

								lastPoint = p;
							});
							// The curve's last flattened point equals Point3, so this only resyncs
							// lastPoint.
							lastPoint = seg.Point3;
						}
						break;
					case SegmentType.FigureEnd:
						if (seg.Closed)
						{
							if (fromPoint != null && lastPoint != null && lastPoint != fromPoint &&
								Intersect(outerPoint, point, lastPoint.Value, fromPoint.Value))
							{
								intersectionCount++;
							}
						}
						// Each closed figure is judged alone. The point is visible if it lies
						// inside any one of them. Open figures never make it visible.
						if (seg.Closed)
						{
							if (intersectionCount % 2 == 1)
							{
								return true;
							}
						}
						intersectionCount = 0;
						lastPoint = null;
						break;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether [is intersect] [the specified line1 v1].
		/// </summary>
		/// <param name="line1V1">The line1 v1.</param>
		/// <param name="line1V2">The line1 v2.</param>
		/// <param name="line2V1">The line2 v1.</param>
		/// <param name="line2V2">The line2 v2.</param>
		/// <returns><c>true</c> if [is intersect] [the specified line1 v1]; otherwise, <c>false</c>.</returns>
		private static bool Intersect(Vector2 line1V1, Vector2 line1V2, Vector2 line2V1, Vector2 line2V2)
		{
			double l11x = line1V1.X;
			double l11y = line1V1.Y;
			double l12x = line1V2.X;
			double l12y = line1V2.Y;

			double l21x = line2V1.X;
			double l21y = line2V1.Y;
			double l22x = line2V2.X;
			double l22y = line2V2.Y;

			// looking for the coordinates of the intersection point
			var bothVertical = l11x == l12x && l21x == l22x;
			// Exact float comparison here; the later checks use Epsilon. Collinear vertical or
			// horizontal segments count as intersecting regardless of their extent.
			if (bothVertical)
			{
				if (l11x == l21x)
				{
					return true;
				}

				return false;
			}

			var bothHorizontal = l11y == l12y && l21y == l22y;
			if (bothHorizontal)
			{
				if (l11y == l21y)
				{
					return true;
				}

				return false;
			}

			double x;
			double y;

			if (Math.Abs(l11x - l12x) < Epsilon)
			{
				var b2 = (l22y - l21y) / (l22x - l21x);
				var b1 = -b2 * l21x + l21y;

				x = l11x;
				y = b1 + b2 * l11x;
			}
			else if (Math.Abs(l21x - l22x) < Epsilon)
			{
				var b1 = (l12y - l11y) / (l12x - l11x);
				var b2 = -b1 * l11x + l11y;

				x = l21x;
				y = b2 + b1 * l21x;
			}
			else
			{
				var b1 = (l12y - l11y) / (l12x - l11x);
				var c1 = -b1 * l11x + l11y;

				var b2 = (l22y - l21y) / (l22x - l21x);
				var c2 = -b2 * l21x + l21y;

				x = (c1 - c2) / (b2 - b1);
				y = b2 * x + c2;

				// Rejects a solution that does not satisfy both line equations. This guards the
				// division when the slopes are nearly equal.
				if ((Math.Abs(-b1 * x + y - c1) > Epsilon) || (Math.Abs(-b2 * x + y - c2) > Epsilon))
				{
					return false;
				}
			}

			// An intersection at the segment's first endpoint is not counted. This stops a vertex
			// shared by two consecutive edges from being counted twice.
			if (Math.Abs(x - line2V1.X) < Epsilon && Math.Abs(y - line2V1.Y) < Epsilon)
			{
				return false;
			}

			// check if this point lies into the given segments
			var l1MinX = Math.Min(line1V1.X, line1V2.X);
			// Endpoint-box test with Epsilon tolerance. It confirms that the line intersection
			// lies within both segments.
			var l1MaxX = Math.Max(line1V1.X, line1V2.X);
			var l1MinY = Math.Min(line1V1.Y, line1V2.Y);
			var l1MaxY = Math.Max(line1V1.Y, line1V2.Y);

			var l2MinX = Math.Min(line2V1.X, line2V2.X);
			var l2MaxX = Math.Max(line2V1.X, line2V2.X);
			var l2MinY = Math.Min(line2V1.Y, line2V2.Y);
			var l2MaxY = Math.Max(line2V1.Y, line2V2.Y);

			return (x >= l1MinX - Epsilon) && (x <= l1MaxX + Epsilon) && (x >= l2MinX - Epsilon) && (x <= l2MaxX + Epsilon) &&
				   (y >= l1MinY - Epsilon) && (y <= l1MaxY + Epsilon) && (y >= l2MinY - Epsilon) && (y <= l2MaxY + Epsilon);
		}

		/// <summary>
		/// Beziers the flatten.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="c1">The c1.</param>
		/// <param name="c2">The c2.</param>
		/// <param name="p2">The p2.</param>
		/// <param name="segmentsCount">The segments count.</param>
		/// <param name="addPoint">The add point.</param>
		private static void BezierFlatten(Vector2 p1, Vector2 c1, Vector2 c2, Vector2 p2, int segmentsCount, Action<Vector2> addPoint)
		{
			for (var i = 1; i < segmentsCount; i++)
			{
				// t runs from 1/(n−1) up to 1, so the start point is skipped and the end point is
				// emitted. With n = 9, eight points are produced at t = 1/8 … 1. A count below 2
				// emits nothing.
				var t = (float)i / (segmentsCount - 1);
				var t1 = 1 - t;

				var t2 = t * t;
				var t12 = t1 * t1;
				var t13 = t12 * t1;
				var t23 = t2 * t;

				var p = new Vector2(p1.X * t13, p1.Y * t13);

				p = new Vector2(p.X + 3 * t12 * t * c1.X, p.Y + 3 * t12 * t * c1.Y);
				p = new Vector2(p.X + 3 * t1 * t2 * c2.X, p.Y + 3 * t1 * t2 * c2.Y);
				p = new Vector2(p.X + t23 * p2.X, p.Y + t23 * p2.Y);

				addPoint(p);
			}
		}

		/// <summary>
		/// Recursives the bezier flatten.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="c1">The c1.</param>
		/// <param name="c2">The c2.</param>
		/// <param name="p2">The p2.</param>
		/// <param name="flatness">The flatness.</param>
		/// <param name="addPoint">The add point.</param>
		private static void RecursiveBezierFlatten(Vector2 p1, Vector2 c1, Vector2 c2, Vector2 p2, float flatness, Action<Vector2> addPoint)
		{
			var m1X = (p1.X + c1.X) / 2;
			var m1Y = (p1.Y + c1.Y) / 2;
			var m2X = (c1.X + c2.X) / 2;
			var m2Y = (c1.Y + c2.Y) / 2;
			var m3X = (c2.X + p2.X) / 2;
			var m3Y = (c2.Y + p2.Y) / 2;

			var m12X = (m1X + m2X) / 2;
			var m12Y = (m1Y + m2Y) / 2;
			var m23X = (m2X + m3X) / 2;
			var m23Y = (m2Y + m3Y) / 2;

			var m123X = (m12X + m23X) / 2;
			var m123Y = (m12Y + m23Y) / 2;

			var dx = p2.X - p1.X; //dx1
			var dy = p2.Y - p1.Y; //dy1 

			double d1 = Math.Abs((c1.X - p2.X) * dy - (c1.Y - p2.Y) * dx); //(dx1*dy2 - dy1*dx2)
			double d2 = Math.Abs((c2.X - p2.X) * dy - (c2.Y - p2.Y) * dx); //(dx2*dy3 - dy2*dx3)

			// The control points' distance from the chord, squared, is compared with flatness ×
			// chord length squared. Only the midpoint is emitted at each leaf, so the end point
			// must be added by the caller, as Flatten(float) does. A zero-length chord with
			// off-chord controls keeps splitting until the float midpoints converge.
			if ((d1 + d2) * (d1 + d2) < flatness * (dx * dx + dy * dy) || (p1 == c1 && c1 == c2 && c2 == p2))
			{
				addPoint(new Vector2(m123X, m123Y));
				return;
			}

			RecursiveBezierFlatten(p1, new Vector2(m1X, m1Y), new Vector2(m12X, m12Y), new Vector2(m123X, m123Y), flatness, addPoint);
			RecursiveBezierFlatten(new Vector2(m123X, m123Y), new Vector2(m23X, m23Y), new Vector2(m3X, m3Y), p2, flatness, addPoint);
		}

		/// <summary>
		/// Gets the open curve tangents.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="tension">The tension.</param>
		/// <returns>Vector2[].</returns>
		private static Vector2[] GetOpenCurveTangents(Vector2[] points, float tension)
		{
			// normalize tension
			var tangent = tension / 3.0f;

			int i;
			var npoints = points.Length;
			var tans = new Vector2[npoints];
			if (npoints <= 2)
			{
				// With two points, zero tangents are returned, so AddCurve draws a straight Bezier
				// between them.
				return tans;    // illegal !!
			}

			// find the tangents of each point based on the slopes
			for (i = 0; i < npoints; ++i)
			{
				var next = i + 1;    // next point
				var prev = i - 1;    // previous point

				// clip end points
				if (next >= npoints)
				{
					next = npoints - 1;
				}

				if (prev < 0)
				{
					prev = 0;
				}

				// amount each control point influences tangent
				tans[i].X += tangent * (points[next].X - points[prev].X);
				tans[i].Y += tangent * (points[next].Y - points[prev].Y);
			}

			return tans;
		}

		/// <summary>
		/// Appends the open curve.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="tangents">The tangents.</param>
		private void AppendOpenCurve(Vector2[] points, Vector2[] tangents)
		{
			PrepareToWrite();
			_pathSegments.Add(Segment.MoveTo(points[0]));

			var last = points.Length - 1;

			// add to path
			for (var i = 0; i < last; i++)
			{
				var j = i + 1;
				var c1x = points[i].X + tangents[i].X;
				var c1y = points[i].Y + tangents[i].Y;
				var c2x = points[j].X - tangents[j].X;
				var c2y = points[j].Y - tangents[j].Y;

				// Control points sit one tangent out from each end point, in the Catmull-Rom
				// style.
				_pathSegments.Add(Segment.BezierTo(new Vector2(c1x, c1y), new Vector2(c2x, c2y), points[j]));
			}
		}

		/// <summary>
		/// Adds the arc impl.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="startAngle">The start angle.</param>
		/// <param name="sweepAngle">The sweep angle.</param>
		private void AddArcImpl(float x, float y, float width, float height, float startAngle, float sweepAngle)
		{
			var endAngle = startAngle + sweepAngle;
			// The arc is split into pieces of at most 90° each, stepping in the direction of the
			// sweep. With at most four pieces, sweeps beyond 360° are cut off at 360°.
			var sign = endAngle < startAngle ? -90.0f : 90.0f;
			var arcSoFar = 0f;
			var done = false;

			for (var i = 0; i < 4; i++)
			{
				var start = startAngle + arcSoFar;
				float extent;

				if (done)
				{
					break;
				}

				extent = endAngle - start;

				if (Math.Abs(extent) > 90.0f)
				{
					extent = sign;
				}
				else
				{
					// When the remaining extent is about zero, no further piece is added. A zero
					// sweep therefore adds nothing.
					if (extent >= -0.0001f && extent <= 0.0001f)
					{
						break;
					}

					done = true;
				}

				AppendArc(i == 0, x, y, width, height, start, start + extent);
				arcSoFar += extent;
			}
		}

		/// <summary>
		/// Appends the arc.
		/// </summary>
		/// <param name="first">if set to <c>true</c> [first].</param>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="startAngle">The start angle.</param>
		/// <param name="endAngle">The end angle.</param>
		private void AppendArc(bool first, float x, float y, float width, float height, float startAngle, float endAngle)
		{
			var rw = width / 2.0f;
			var rh = height / 2.0f;

			var cx = x + rw;
			var cy = y + rh;

			var a1 = startAngle * Math.PI / 180.0f;
			var a2 = endAngle * Math.PI / 180.0f;

			// The angles are remapped through the radii, so on a non-circular ellipse the given
			// degrees are measured from the centre to the point on the ellipse, not as a
			// parametric angle. For rw == rh they stay unchanged.
			a1 = Math.Atan2(rw * Math.Sin(a1), rh * Math.Cos(a1));
			a2 = Math.Atan2(rw * Math.Sin(a2), rh * Math.Cos(a2));
			// Keeps the sweep in (−π, π] so each piece is drawn the short way round. AddArcImpl
			// never passes pieces wider than 90°.
			if (Math.Abs(a2 - a1) > Math.PI)
			{
				if (a2 > a1)
				{
					a2 -= 2.0 * Math.PI;
				}
				else
				{
					a1 -= 2.0 * Math.PI;
				}
			}

			var a = a2 - a1;
			// Control-point distance for a cubic approximating an elliptical arc of angle a: k =
			// 4/3·(1−cos(a/2))/sin(a/2). For a 90° arc, k ≈ 0.5523. When a is zero, sin(a/2) is
			// zero and k is not finite.
			var k = 4.0 / 3.0 * (1 - Math.Cos(a / 2)) / Math.Sin(a / 2);

			var sinA1 = Math.Sin(a1);
			var sinA2 = Math.Sin(a2);
			var cosA1 = Math.Cos(a1);
			var cosA2 = Math.Cos(a2);

			var startPointX = cx + rw * cosA1;
			var startPointY = cy + rh * sinA1;

			PrepareToWrite();
			// recalculate starting point
			if (first)
			{
				// Only the first piece connects to an open figure with a LineTo. Later pieces
				// continue from the previous Bezier end point.
				_pathSegments.Add(_pathSegments.Count > 0 && _pathSegments.Last().Type != SegmentType.FigureEnd
					? Segment.LineTo(new Vector2((float)startPointX, (float)startPointY))
					: Segment.MoveTo(new Vector2((float)startPointX, (float)startPointY)));
			}

			_pathSegments.Add(Segment.BezierTo(
				new Vector2((float)(cx + rw * (cosA1 - k * sinA1)), (float)(cy + rh * (sinA1 + k * cosA1))), // c1
				new Vector2((float)(cx + rw * (cosA2 + k * sinA2)), (float)(cy + rh * (sinA2 - k * cosA2))), // c2
				new Vector2((float)(cx + rw * cosA2), (float)(cy + rh * sinA2))));                            // p2
		}

		/// <summary>
		/// Adds the ellipse.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="closed">if set to <c>true</c> [closed].</param>
		private void AddEllipse(float x, float y, float width, float height, bool closed)
		{
			PrepareToWrite();
			// 0.5522848 is the usual cubic control factor for a quarter circle. It scales the
			// half-width and half-height.
			var controlWidth = 0.5522848f * width / 2.0f;
			var controlHeight = 0.5522848f * height / 2.0f;

			var right = x + width;
			var bottom = y + height;

			var cx = x + width / 2;
			var cy = y + height / 2;

			// The figure starts at the rightmost point and runs through the bottom, left and top
			// quarters, back to the rightmost point.
			_pathSegments.Add(Segment.MoveTo(new Vector2(right, cy)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(right, cy + controlHeight), new Vector2(cx + controlWidth, bottom), new Vector2(cx, bottom)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(cx - controlWidth, bottom), new Vector2(x, cy + controlHeight), new Vector2(x, cy)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(x, cy - controlHeight), new Vector2(cx - controlWidth, y), new Vector2(cx, y)));
			_pathSegments.Add(Segment.BezierTo(new Vector2(cx + controlWidth, y), new Vector2(right, cy - controlHeight), new Vector2(right, cy)));
			_pathSegments.Add(Segment.FigureEnd(closed));
		}

		/// <summary>
		/// Gets the bezier bounds. 
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="c1">The c1.</param>
		/// <param name="c2">The c2.</param>
		/// <param name="p2">The p2.</param>
		/// <returns>RectangleF.</returns>
		private static RectangleF GetBezierBounds(Vector2 p1, Vector2 c1, Vector2 c2, Vector2 p2)
		{
			Vector2 min = new Vector2(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
			Vector2 max = new Vector2(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));

			float a, b, c, t, t1, t2, b2ac, sqrtb2ac;
			// Per axis, roots of the derivative of the cubic (a·t² + b·t + c) give the interior
			// extrema. Only roots with 0 < t < 1 can widen the end-point box.
			for (var i = 0; i < 2; i++)
			{
				if (i == 0)
				{
					b = 6 * p1.X - 12 * c1.X + 6 * c2.X;
					a = -3 * p1.X + 9 * c1.X - 9 * c2.X + 3 * p2.X;
					c = 3 * c1.X - 3 * p1.X;
				}
				else
				{
					b = 6 * p1.Y - 12 * c1.Y + 6 * c2.Y;
					a = -3 * p1.Y + 9 * c1.Y - 9 * c2.Y + 3 * p2.Y;
					c = 3 * c1.Y - 3 * p1.Y;
				}

				if (Math.Abs(a) < float.Epsilon)
				{
					if (Math.Abs(b) < float.Epsilon)
					{
						continue;
					}

					// Linear case, one root
					t = -c / b;
					if (0 < t && t < 1)
					{
						UpdateMinMax(p1, c1, c2, p2, ref min, ref max, t);
					}

					continue;

				}

				b2ac = b * b - 4 * c * a;
				if (b2ac < 0)
				{
					if (Math.Abs(b2ac) > float.Epsilon)
					{
						// No roots
						continue;
					}

					// One root
					t = -b / (2 * a);
					if (0 < t && t < 1)
					{
						UpdateMinMax(p1, c1, c2, p2, ref min, ref max, t);
					}

					continue;
				}

				// Two roots
				sqrtb2ac = (float)Math.Sqrt(b2ac);
				t1 = (-b + sqrtb2ac) / (2 * a);
				t2 = (-b - sqrtb2ac) / (2 * a);
				if (0 < t1 && t1 < 1)
				{
					UpdateMinMax(p1, c1, c2, p2, ref min, ref max, t1);
				}

				if (0 < t2 && t2 < 1)
				{
					UpdateMinMax(p1, c1, c2, p2, ref min, ref max, t2);
				}
			}

			return RectangleF.FromLTRB(min.X, min.Y, max.X, max.Y);
		}

		/// <summary>
		/// Updates the min max.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="c1">The c1.</param>
		/// <param name="c2">The c2.</param>
		/// <param name="p2">The p2.</param>
		/// <param name="min">The minimum.</param>
		/// <param name="max">The maximum.</param>
		/// <param name="t">The t.</param>
		private static void UpdateMinMax(Vector2 p1, Vector2 c1, Vector2 c2, Vector2 p2, ref Vector2 min, ref Vector2 max, float t)
		{
			var t1 = 1 - t;

			var val = p1.X * t1 * t1 * t1 + 3.0f * c1.X * t1 * t1 * t + 3.0f * c2.X * t1 * t * t + p2.X * t * t * t;
			if (val < min.X)
			{
				min = new Vector2(val, min.Y);
			}

			if (val > max.X)
			{
				max = new Vector2(val, max.Y);
			}

			val = p1.Y * t1 * t1 * t1 + 3.0f * c1.Y * t1 * t1 * t + 3.0f * c2.Y * t1 * t * t + p2.Y * t * t * t;
			if (val < min.Y)
			{
				min = new Vector2(min.X, val);
			}

			if (val > max.Y)
			{
				max = new Vector2(max.X, val);
			}
		}

		#region ToString

		/// <summary>
		/// Returns a <see cref="string" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="string" /> that represents this instance.</returns>
		public override string ToString()
		{
			var path = new StringBuilder();
			foreach (var s in Segments)
			{
				switch (s.Type)
				{
					case SegmentType.MoveTo:
						{
							// The first MoveTo has no leading space. LineTo and BezierTo always
							// start with a space.
							if (path.Length > 0)
							{
								path.Append(" ");
							}

							path.Append("M ");
							// The invariant culture and at most two decimals make the output
							// stable across locales. For example, 1.005 prints as "1" or "1.01"
							// depending on float rounding.
							path.Append(s.Point1.X.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point1.Y.ToString("0.##", CultureInfo.InvariantCulture));
						}

						break;
					case SegmentType.LineTo:
						{
							path.Append(" L ");
							path.Append(s.Point1.X.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point1.Y.ToString("0.##", CultureInfo.InvariantCulture));
						}

						break;
					case SegmentType.BezierTo:
						{
							path.Append(" C ");
							path.Append(s.Point1.X.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point1.Y.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point2.X.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point2.Y.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point3.X.ToString("0.##", CultureInfo.InvariantCulture));
							path.Append(" ");
							path.Append(s.Point3.Y.ToString("0.##", CultureInfo.InvariantCulture));
						}

						break;
					case SegmentType.FigureEnd:
						{
							if (s.Closed)
							{
								path.Append(" Z");
							}
						}
						break;
				}
			}

			return path.ToString();
		}
		#endregion
	}
}
