/*
 * Holds a 2D path as an ordered list of PathSegment values (move, line, cubic Bezier, figure end)
 * and builds it up from rectangles, ellipses, arcs, smooth curves, lines, polygons and other
 * paths. The Add methods, Transform and Reverse clear a cached bounding box, which GetBounds
 * recomputes lazily from the segments, including each Bezier's interior extremes. Flatten replaces
 * Beziers with runs of lines by recursive subdivision. Widen flattens first and then replaces the
 * path with an outline band around each figure. IsVisible counts crossings of a horizontal test
 * segment per closed figure, and PathPoints and PathTypes expose index-aligned point and type
 * arrays in which each Bezier segment gives three entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Drawing.Drawing2D
{
    /// <summary>
    /// Класс реализует возможность применения геометрических преобразований к двухмерным графическим фигурам. 
    /// </summary>
    public sealed class GraphicsPath
        : IDisposable
    {
        /// <summary>
        /// Допустимое сравнение координат.
        /// </summary>
        const float Epsilon = 0.01f;

        /// <summary>
        /// Fraction of half the width or height used as the control-point offset for each
        /// quarter-ellipse Bezier in AddArcBezier; for a width of 100 the horizontal offset is
        /// about 0.5523 × 50 ≈ 27.6 from the quarter's end point.
        /// </summary>
        const float kappa = 0.5522848f;

        /// <summary>
        /// Byte values written by GetPathTypes: the low bits give the point kind, and CloseSubpath
        /// is added onto the last point of a closed figure.
        /// </summary>
        private enum PathPointType
        {
            Start = 0x0,
            Line = 0x1,
            Bezier = 0x3,
            PathTypeMask = 0x7,
            DashMode = 0x10,
            PathMarker = 0x20,
            CloseSubpath = 0x80,

            /// <summary>
            /// Alias that GetPathTypes writes for each of the three points a Bezier segment yields.
            /// </summary>
            Bezier3 = Bezier,
        }

        /// <summary>
        /// Kind of a stored segment; FigureEnd carries no point and only ends a figure, with its
        /// IsClosed flag telling whether that figure is closed.
        /// </summary>
        internal enum SegmentType
        {
            MoveTo = 0,
            LineTo = 1,
            BezierTo = 2,
            FigureEnd = 3
        }

        /// <summary>
        /// A figure starts with MoveTo and may end with FigureEnd. Reverse, Flatten and Widen point
        /// this field at a new list instead of editing the old one in place.
        /// </summary>
        private List<PathSegment> segments = new List<PathSegment>();
        /// <summary>
        /// Null means stale; GetBounds fills it on demand and the mutating methods set it back to
        /// null.
        /// </summary>
        private RectangleF? cachedBounds;

        /// <summary>
        /// A read-only wrapper over the current list, so later edits show through it; after
        /// Reverse, Flatten or Widen swap the list, an older wrapper still shows the old list.
        /// </summary>
        internal IReadOnlyCollection<PathSegment> Segments { get { return segments.AsReadOnly(); } }

        /// <summary>
        /// Высвобождает все ресурсы, используемые этим <see cref="GraphicsPath"/>.
        /// </summary>
        public void Dispose()
        {
            //Nothing to Dispose yet
        }

        // Точки пути.
        public PointF[] PathPoints
        {
            get
            {
                // A new array is built on each read: one point for MoveTo and LineTo, three for
                // BezierTo, and none for FigureEnd.
                return GetPathPoints().ToArray();
            }
        }

        //Типы точек пути.
        public byte[] PathTypes
        {
            get
            {
                // Index-aligned with PathPoints, since GetPathTypes also skips FigureEnd and
                // yields three entries per BezierTo.
                return GetPathTypes().ToArray();
            }
        }

        public GraphicsPath()
        {
        }

        //Полный клон графического пути.
        public GraphicsPath Clone()
        {
            // The segments are structs, so the new list holds copies and later edits to either
            // path leave the other alone; the cached bounds carry over as they are.
            return new GraphicsPath(segments, cachedBounds);
        }

        /// <summary>
        /// Also used by WideOpenFigure to wrap one figure's segments; with no bounds given, they
        /// are computed on demand.
        /// </summary>
        private GraphicsPath(IEnumerable<PathSegment> _path, RectangleF? _bounds = null)
        {
            segments.AddRange(_path);
            cachedBounds = _bounds;
        }

        // Закрывает текущую фигуру.
        public void CloseFigure()
        {
            if (segments.Count <= 0)
            {
                return;
            }

            // If the last segment already ends a figure, it is replaced by a closed end rather
            // than followed by a second one, so calling this twice still leaves one marker.
            if (segments[segments.Count - 1].Type == SegmentType.FigureEnd)
                segments[segments.Count - 1] = PathSegment.CreateFigureEnd(true);
            else
                segments.Add(PathSegment.CreateFigureEnd(true));
        }

        //Закрывает все незакрытые фигуры текущего пути
        public void CloseAllFigures()
        {
            // Each FigureEnd is rebuilt rather than edited, because the list hands out copies of
            // its struct elements.
            for (int i = 0; i < segments.Count; i++)
            {
                var point = segments[i];
                switch (point.Type)
                {
                    case SegmentType.FigureEnd:
                        if (!point.IsClosed)
                            segments[i] = new PathSegment
                            {
                                IsClosed = true,
                                Point = point.Point,
                                ControlPoint = point.ControlPoint,
                                EndPoint = point.EndPoint,
                                Type = point.Type
                            };
                        break;
                }
            }

            // A trailing figure with no end marker gets a closed one appended.
            if (segments.Count > 0 && segments.Last().Type != SegmentType.FigureEnd)
                segments.Add(PathSegment.CreateFigureEnd(true));
        }

        /// <summary>
        /// Применяет к текущему пути преобразование, определяемое матрицей.
        /// </summary>
        public void Transform(Matrix3x2 matrix)
        {
            // Each segment is copied out, changed and written back, because the list indexer
            // returns a struct copy.
            for (var i = 0; i < segments.Count; i++)
            {
                var point = segments[i];
                switch (point.Type)
                {
                    // A Bezier's ControlPoint and EndPoint are mapped here, and its first control
                    // in Point is mapped after the switch like the point of a move or line.
                    case SegmentType.BezierTo:
                        point.ControlPoint = PointFExtensions.Transform(point.ControlPoint, matrix);
                        point.EndPoint = PointFExtensions.Transform(point.EndPoint, matrix);
                        break;
                    case SegmentType.FigureEnd:
                        // FigureEnd has no coordinates; continue skips both the point transform
                        // and the write-back.
                        continue;
                }
                point.Point = PointFExtensions.Transform(point.Point, matrix);

                segments[i] = point;
            }
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет прямоугольник в текущий путь.
        /// </summary>
        public void AddRectangle(RectangleF rectangle)
        {
            // Always starts its own figure at the top-left, then visits top-right, bottom-right
            // and bottom-left, and closes the figure.
            segments.Add(PathSegment.CreateMoveTo(new PointF(rectangle.Left, rectangle.Top)));
            segments.Add(PathSegment.CreateLineTo(new PointF(rectangle.Right, rectangle.Top)));
            segments.Add(PathSegment.CreateLineTo(new PointF(rectangle.Right, rectangle.Bottom)));
            segments.Add(PathSegment.CreateLineTo(new PointF(rectangle.Left, rectangle.Bottom)));
            segments.Add(PathSegment.CreateFigureEnd(true));
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет кривую.
        /// </summary>
        /// <param name="points">Точки.</param>
        /// <param name="tension">Кривизна.</param>
        public void AddCurve(PointF[] points, float tension)
        {
            // A single point cannot form a segment.
            if (points.Length <= 1)
                return;

            // Tension is clamped to 0..1. With 0, every offset is zero, so each Bezier's controls
            // sit on its end points and the pieces are straight.
            if (tension > 1f)
                tension = 1f;
            if (tension < 0)
                tension = 0;
            // Offsets come from each point's neighbours, then AddReduced emits one Bezier per pair
            // of consecutive points.
            AddReduced(points, CalcReducedOffsets(points, tension));
            cachedBounds = null;
        }

        /// <summary>
        /// Получает прямоугольник ограничивающий текущий путь.
        /// </summary>
        public RectangleF GetBounds()
        {
            // Fewer than two segments cannot form an edge, so Empty is returned without touching
            // the cache.
            if (segments.Count < 2)
                return RectangleF.Empty;

            if (cachedBounds.HasValue)
                return cachedBounds.Value;
            // The extremes stay null until the first edge is seen; a MoveTo alone adds nothing, so
            // a lone point never widens the box.
            float? minX = null;
            float? maxX = null;
            float? minY = null;
            float? maxY = null;
            PointF? lastPoint = null;

            foreach (var item in segments)
            {
                switch (item.Type)
                {
                    case SegmentType.MoveTo:
                        lastPoint = item.Point;
                        break;
                    // Edges count only while a start point is known; after a FigureEnd, lines and
                    // Beziers are ignored until the next MoveTo.
                    case SegmentType.LineTo when lastPoint.HasValue:
                        {
                            var p2 = item.Point;
                            var fx1 = Math.Min(lastPoint.Value.X, p2.X);
                            var fy1 = Math.Min(lastPoint.Value.Y, p2.Y);
                            var fx2 = Math.Max(lastPoint.Value.X, p2.X);
                            var fy2 = Math.Max(lastPoint.Value.Y, p2.Y);

                            minX = minX.HasValue ? Math.Min(minX.Value, fx1) : fx1;
                            maxX = maxX.HasValue ? Math.Max(maxX.Value, fx2) : fx2;
                            minY = minY.HasValue ? Math.Min(minY.Value, fy1) : fy1;
                            maxY = maxY.HasValue ? Math.Max(maxY.Value, fy2) : fy2;
                            lastPoint = p2;
                            break;
                        }
                    // Uses the curve's true box (the end points plus any interior extremes), which
                    // can be smaller than the box of the control points.
                    case SegmentType.BezierTo when lastPoint.HasValue:
                        {
                            var bezier = GetBezierBound(lastPoint.Value, item.Point, item.ControlPoint, item.EndPoint);
                            minX = minX.HasValue ? Math.Min(minX.Value, bezier.X) : bezier.X;
                            maxX = maxX.HasValue ? Math.Max(maxX.Value, bezier.Right) : bezier.Right;
                            minY = minY.HasValue ? Math.Min(minY.Value, bezier.Y) : bezier.Y;
                            maxY = maxY.HasValue ? Math.Max(maxY.Value, bezier.Bottom) : bezier.Bottom;
                            lastPoint = item.EndPoint;
                            break;
                        }
                    case SegmentType.FigureEnd:
                        lastPoint = null;
                        break;
                }
            }

            // A box thinner than Epsilon in either direction is cached as Empty; for example, a
            // line from (0,5) to (10,5) has height 0, so GetBounds returns Empty and IsVisible
            // then rejects every point.
            if (
                !minX.HasValue || !maxX.HasValue ||
                !minY.HasValue || !maxY.HasValue ||
                Math.Abs(minX.Value - maxX.Value) < Epsilon || Math.Abs(minY.Value - maxY.Value) < Epsilon)
            {
                cachedBounds = RectangleF.Empty;
            }
            else
            {
                cachedBounds = RectangleF.FromLTRB(minX.Value, minY.Value, maxX.Value, maxY.Value);
            }
            return cachedBounds.Value;
        }

        /// <summary>
        /// Добавляет эллипс.
        /// </summary>
        /// <param name="x">Начальная координата X.</param>
        /// <param name="y">Начальная координата Y.</param>
        /// <param name="width">Ширина.</param>
        /// <param name="height">Высота.</param>
        public void AddEllipse(float x, float y, float width, float height)
        {
            // Adds a closed figure of four Beziers that starts and ends at the midpoint of the
            // right edge.
            AddArcBezier(x, y, width, height, true);
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет линию.
        /// </summary>
        /// <param name="x1">Координата X первой точки.</param>
        /// <param name="y1">Координата Y первой точки.</param>
        /// <param name="x2">Координата X второй точки.</param>
        /// <param name="y2">Координата Y второй точки.</param>
        public void AddLine(float x1, float y1, float x2, float y2)
        {
            AddLine(new PointF(x1, y1), new PointF(x2, y2));
        }

        /// <summary>
        /// Добавляет линию.
        /// </summary>
        /// <param name="point1">Первая точка.</param>
        /// <param name="point2">Вторая точка.</param>
        public void AddLine(PointF point1, PointF point2)
        {
            // A new figure is started when the path is empty or the last figure has ended;
            // otherwise the line continues the open figure.
            var fromLast =
                segments.Count == 0 || segments[segments.Count - 1].Type == SegmentType.FigureEnd ? SegmentType.MoveTo : SegmentType.LineTo;
            switch (fromLast)
            {
                case SegmentType.MoveTo:
                    segments.Add(PathSegment.CreateMoveTo(point1));
                    break;
                default:
                    var lastpoint = segments.Last();
                    // The unconditional break makes this loop act as an if. A connecting LineTo to
                    // point1 is added only when the current end (Point for a line or move,
                    // EndPoint for a Bezier) differs from point1, so chained calls that share end
                    // points do not repeat vertices.
                    while (
                        (lastpoint.Type == SegmentType.LineTo || lastpoint.Type == SegmentType.MoveTo)
                        && lastpoint.Point != point1
                        || lastpoint.Type == SegmentType.BezierTo && lastpoint.EndPoint != point1)
                    {
                        segments.Add(PathSegment.CreateLineTo(point1));
                        break;
                    }
                    break;
            }

            segments.Add(PathSegment.CreateLineTo(point2));
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет серию элементов 3-хточечной кривой Безье в текущий путь.
        /// </summary>
        public void AddBeziers(PointF[] points)
        {
            // Null or empty input adds nothing.
            if (points == null || points.Length == 0)
                return;

            // Needs a start point plus three points per curve, so lengths 4, 7, 10 and so on are
            // accepted, while a length of 5 throws.
            if (points.Length % 3 != 1)
                throw new ArgumentException(ResourceStringTable.GetResourceString(30186));

            // The first point either starts a new figure or is joined by a line to the open
            // figure's end.
            if (segments.Count <= 0 || segments[segments.Count - 1].Type == SegmentType.FigureEnd)
                segments.Add(PathSegment.CreateMoveTo(points[0]));
            else
                segments.Add(PathSegment.CreateLineTo(points[0]));
            // Each step reads control, control, end; with 7 points, i=1 uses points 1..3 and i=4
            // uses points 4..6.
            for (int i = 1; i < points.Length; i += 3)
            {
                segments.Add(PathSegment.CreateBezierTo(points[i], points[i + 1], points[i + 2]));
            }
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет последовательность линий.
        /// </summary>
        public void AddLines(PointF[] points)
        {
            if (points.Length == 0)
                return;

            // As in AddBeziers, the first point starts a figure after an end marker or on an empty
            // path, and otherwise continues the open figure.
            segments.Add(Segments.Count == 0 || Segments.Last().Type == SegmentType.FigureEnd
                    ? PathSegment.CreateMoveTo(points[0])
                    : PathSegment.CreateLineTo(points[0])
            );

            for (int i = 1; i < points.Length; i++)
            {
                segments.Add(PathSegment.CreateLineTo(points[i]));
            }
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет многоугольник.
        /// </summary>
        public void AddPolygon(PointF[] points)
        {
            // Two or fewer points add nothing. A polygon always begins its own figure with MoveTo,
            // even when a figure is open, and is closed at the end.
            if (points.Length <= 2)
                return;
            segments.Add(PathSegment.CreateMoveTo(points[0]));
            for (int i = 1; i < points.Length; i++)
            {
                segments.Add(PathSegment.CreateLineTo(points[i]));
            }
            segments.Add(PathSegment.CreateFigureEnd(true));
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет другой графический путь.
        /// </summary>
        /// <param name="addingPath">Добавляемый графический путь.</param>
        /// <param name="connect">Нужно ли соединить пути.</param>
        public void AddPath(GraphicsPath addingPath, bool connect)
        {
            // Without connect, the other path's segments are appended unchanged, including its
            // MoveTo, so its figures stay separate.
            if (!connect)
            {
                segments.AddRange(addingPath.segments);
                cachedBounds = null;
                return;
            }

            var path = addingPath.Segments;

            // When connecting, an empty source path leaves this path unchanged.
            if (path.Count == 0)
                return;

            // A trailing FigureEnd is removed so the added path continues the last figure; that
            // figure's closed flag is lost.
            if (segments.Count > 0 && segments.Last().Type == SegmentType.FigureEnd)
                segments.RemoveAt(segments.Count - 1);

            var segment = path.First();
            // On an empty path, the source's leading MoveTo is kept as the start.
            if (segment.Type == SegmentType.MoveTo && segments.Count == 0)
            {
                segments.Add(segment);
            }
            else if (segment.Type == SegmentType.MoveTo)
            {
                // A leading MoveTo becomes a connecting LineTo when its point differs from the
                // last segment's Point by more than float.Epsilon; otherwise it is dropped.
                var lastSegment = segments.Last();
                if (Math.Abs(lastSegment.Point.X - segment.Point.X) > float.Epsilon || Math.Abs(lastSegment.Point.Y - segment.Point.Y) > float.Epsilon)
                {
                    segment = PathSegment.CreateLineTo(segment.Point);
                    segments.Add(segment);

                }
            }
            else
            {
                // A leading segment that is not a MoveTo is copied unchanged.
                segments.Add(segment);
            }


            // The rest of the source path follows as copies of its structs.
            segments.AddRange(addingPath.segments.Skip(1));
            cachedBounds = null;
        }

        /// <summary>
        /// Добавляет дугу из овала.
        /// </summary>
        /// <param name="x">Координата X верхнего левого угла прямоугольника.</param>
        /// <param name="y">Координата Y верхнего левого угла прямоугольника.</param>
        /// <param name="width">Длина прямоугольника.</param>
        /// <param name="height">Высота прямоугольника.</param>
        /// <param name="startAngle">Начальный угол дуги в градусах.</param>
        /// <param name="sweepAngle">Угол развёртки дуги в градусах.</param>
        public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            // A sweep of 360 degrees or more in either direction becomes a full ellipse ending in
            // an open FigureEnd, and startAngle is ignored; a sweep of -400 draws the same ellipse
            // as 360.
            if (Math.Abs(sweepAngle) >= 360)
            {
                AddArcBezier(x, y, width, height);
                cachedBounds = null;
                return;
            }

            // Smaller sweeps become up to four Bezier pieces joined to the open figure by a line.
            AddArcInternal(x, y, width, height, startAngle, sweepAngle);

            cachedBounds = null;
        }

        /// <summary>
        /// Изменяет направление хода пути от точки обращения до текущей фигуры.
        /// </summary>
        public void Reverse()
        {
            if (segments.Count == 0)
            {
                return;
            }

            // result refers to the same list as segments, so removing the end marker and the
            // in-place Reverse both act on the old segments before segments is pointed at a new
            // list.
            var result = segments;
            var isClosed = false;
            var last = segments.Last();
            // The closed flag of the last figure is remembered and written once that figure's
            // reversed segments are out. An open trailing end marker is not restored.
            if (last.Type == SegmentType.FigureEnd)
            {
                isClosed = last.IsClosed;
                segments.RemoveAt(segments.Count - 1);
            }

            // Each segment's type describes the edge that ends at its point. That is why each
            // emitted segment takes its type from the element before it in reversed order:
            // [M(0,0), L(10,0), L(10,10), FE closed] becomes [M(10,10), L(10,0), L(0,0), FE
            // closed].
            result.Reverse();

            segments = new List<PathSegment>();

            var start = result.First();
            segments.Add(PathSegment.CreateMoveTo(start.AnchorPoint));

            foreach (var point in result.Skip(1))
            {
                switch (point.Type)
                {
                    // An old end marker closes the figure just emitted with the flag held from the
                    // later figure, then holds its own flag. start is not advanced, so the next
                    // point opens the figure with a MoveTo.
                    case SegmentType.FigureEnd:
                        segments.Add(PathSegment.CreateFigureEnd(isClosed));
                        isClosed = point.IsClosed;
                        continue;
                    default:
                        // A reversed Bezier swaps its two controls and ends at the anchor of the
                        // element before it in the original order.
                        segments.Add(start.Type == SegmentType.BezierTo
                            ? PathSegment.CreateBezierTo(start.ControlPoint, start.Point, point.AnchorPoint)
                            : start.Type == SegmentType.LineTo
                                ? PathSegment.CreateLineTo(point.Point)
                                : PathSegment.CreateMoveTo(point.Point));
                        break;
                }

                start = point;
            }

            if (isClosed)
                segments.Add(PathSegment.CreateFigureEnd(true));
            cachedBounds = null;
        }

        //Возвращает последнюю точку из всех точек подпутей графического пути.
        public PointF GetLastPoint()
        {
            // For a trailing Bezier this is its EndPoint. On an empty path, Last() throws
            // InvalidOperationException.
            return GetPathPoints().Last();
        }

        /// <summary>
        /// Преобразует кривые Безье в ломаную линию.
        /// </summary>
        /// <param name="splineApproximatePrecision">Точность аппроксимации кривых.</param>
        public void Flatten(float splineApproximatePrecision)
        {
            // Moves, lines and end markers are copied. Each Bezier becomes the points emitted by
            // CubicBezierToLineTo plus a final LineTo to its EndPoint, and a larger precision
            // value gives fewer points.
            var oldsegments = segments;
            segments = new List<PathSegment>();

            PointF? lastPoint = null;
            foreach (var element in oldsegments)
            {
                switch (element.Type)
                {
                    case SegmentType.MoveTo:
                        segments.Add(element);
                        lastPoint = element.Point;
                        break;
                    case SegmentType.LineTo:
                        {
                            segments.Add(element);
                            lastPoint = element.Point;
                            break;
                        }
                    // A Bezier with no known start, at the beginning or after a FigureEnd, matches
                    // no case and is dropped.
                    case SegmentType.BezierTo when lastPoint.HasValue:
                        {
                            CubicBezierToLineTo(lastPoint.Value, element.Point, element.ControlPoint, element.EndPoint,
                                splineApproximatePrecision, PointTo);
                            segments.Add(PathSegment.CreateLineTo(element.EndPoint));
                            lastPoint = element.EndPoint;
                            break;
                        }
                    case SegmentType.FigureEnd:
                        lastPoint = null;
                        segments.Add(element);
                        break;
                }
            }
        }

        /// <summary>
        /// Определяет, содержится ли указанная точка в текущей фигуре пути.
        /// </summary>
        public bool IsVisible(PointF point)
        {
            // Points outside the bounding box are rejected early, and so is every point when the
            // box is Empty.
            var bounds = GetBounds();
            if (!bounds.Contains(point))
                return false;

            // The test segment runs horizontally from the point to 10 units past the right edge,
            // so its far end lies outside the shape.
            var pointB = new PointF(bounds.Right + 10, point.Y);
            PointF? lastPoint = null;
            PointF? start = null;
            // count is kept per figure and reset at each FigureEnd.
            var count = 0;

            foreach (var item in segments)
            {
                switch (item.Type)
                {
                    case SegmentType.MoveTo:
                        lastPoint = item.Point;
                        start = lastPoint;
                        break;
                    case SegmentType.LineTo when lastPoint.HasValue:
                        {
                            if (IsLineIntersects(pointB, point, lastPoint.Value, item.Point))
                                count++;
                            lastPoint = item.Point;
                            break;
                        }
                    case SegmentType.BezierTo when lastPoint.HasValue:
                        {
                            // Beziers are sampled at t = 0.125, 0.25, …, 1, and each chord is
                            // tested. The lambda moves the captured lastPoint forward after each
                            // sample.
                            PointAt(lastPoint.Value, item.Point, item.ControlPoint, item.EndPoint, 9, p =>
                            {
                                if (IsLineIntersects(pointB, point, lastPoint.Value, p))
                                    count++;
                                lastPoint = p;
                            });
                            lastPoint = item.EndPoint;
                            break;
                        }
                    case SegmentType.FigureEnd:
                        // A closed figure's implicit edge back to its MoveTo is tested too. An odd
                        // count means inside under the even-odd rule, so the first closed figure
                        // with an odd count returns true.
                        if (item.IsClosed && lastPoint.HasValue && start.HasValue && lastPoint.Value != start.Value &&
                            IsLineIntersects(pointB, point, lastPoint.Value, start.Value))
                            count++;
                        if (item.IsClosed && count % 2 == 1)
                            return true;
                        count = 0;
                        lastPoint = null;
                        break;
                }
            }

            // Open figures, and a last figure with no end marker, never report a hit.
            return false;
        }

        /// <summary>
        /// Производит преобразования фигуры добавления к ней контура пера заданной ширины.
        /// </summary>
        /// <param name="width">Ширина пера</param>
        public void Widen(float width)
        {
            // Flattening with the pen width as precision leaves only moves, lines and end markers.
            Flatten(width);

            // The flattened list is set aside and segments restarts empty, so WideOpenFigure and
            // CloseFigure write the outline into this path in place of the original.
            var currentPoints = segments;

            segments = new List<PathSegment>();

            var newPoints = new List<PathSegment>(currentPoints.Count);
            foreach (var point in currentPoints)
            {
                switch (point.Type)
                {
                    case SegmentType.LineTo:
                    case SegmentType.MoveTo:
                        newPoints.Add(point);
                        break;
                    // Each collected figure is outlined and that outline is closed, whatever the
                    // original figure's closed flag was.
                    case SegmentType.FigureEnd:
                        WideOpenFigure(newPoints, width);
                        newPoints.Clear();
                        CloseFigure();
                        continue;
                }
            }

            // A trailing figure with no end marker is outlined too.
            if (newPoints.Count > 0)
            {
                WideOpenFigure(newPoints, width);
            }

            // Closes the last outline. If an end marker is already there it is replaced, and on an
            // empty path nothing is added.
            CloseFigure();
        }

        /// <summary>
        /// Walks the figure forward and then along its reverse, skipping the reverse's MoveTo so
        /// the turnaround is a normal join. Every non-zero-length line is shifted half the width to
        /// the same side of its own direction, so the backward pass lands on the opposite side and
        /// the two passes form a band around the polyline. Consecutive offset lines are joined
        /// through GetMiterPoints.
        /// </summary>
        void WideOpenFigure(IList<PathSegment> fig, float width)
        {
            var reversed = new GraphicsPath(fig);
            reversed.Reverse();

            PathSegment? previous = null;
            Tuple<PointF, PointF> previousOutline = null;
            // Stays true while every line has zero length, for example for a lone MoveTo or
            // repeated points.
            var isPoint = true;

            foreach (var segment in fig.Concat(reversed.Segments.Skip(1)))
            {
                switch (segment.Type)
                {
                    case SegmentType.MoveTo:
                        previous = segment;
                        break;
                    case SegmentType.LineTo:
                        if (!previous.HasValue)
                            throw new InvalidOperationException(ResourceStringTable.GetResourceString(29957));
                        var start = previous.Value.Point;
                        var end = segment.Point;
                        // A zero-length line adds no outline but still becomes previous, so the
                        // next real line joins the last real offset.
                        if (start == end)
                        {
                            previous = segment;
                            break;
                        }
                        isPoint = false;
                        var outline = GetLineOutlines(start, end, width / 2);
                        // The first real line after the MoveTo opens the outline at its offset
                        // start. Later lines add only the join with the previous offset line, and
                        // each offset end point is reached through the next join.
                        if (previous.Value.Type == SegmentType.MoveTo)
                            segments.Add(PathSegment.CreateMoveTo(outline.Item1));
                        else if (previousOutline != null)
                            AddLines(GetMiterPoints(previousOutline.Item1, previousOutline.Item2, outline.Item1, outline.Item2));
                        previousOutline = outline;
                        previous = segment;
                        break;
                    default:
                        // Only moves and lines are expected here, which Flatten in Widen ensures;
                        // any other segment type throws.
                        throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(29893));
                }
            }

            // Finishes at the offset end of the last backward line, which lies beside the figure's
            // start, unless the path already ends in a closed marker.
            if (previousOutline != null)
                AddMiterPoint(previousOutline.Item2);

            // A figure that never moves becomes a square, width on each side, centred on its
            // point; for p = (5,5) and width 2 the corners are (4,4), (4,6), (6,6) and (6,4).
            if (isPoint && previous.HasValue)
            {
                var p = previous.Value.Point;

                AddLines(new[]
                {
                    new PointF(p.X - width / 2, p.Y - width / 2),
                    new PointF(p.X - width / 2, p.Y + width / 2),
                    new PointF(p.X + width / 2, p.Y + width / 2),
                    new PointF(p.X + width / 2, p.Y - width / 2)
                });
            }
        }

        /// <summary>
        /// The unconditional break makes this loop act as an if: the point is appended as a LineTo
        /// unless the path is empty or ends in a closed FigureEnd.
        /// </summary>
        void AddMiterPoint(PointF point)
        {
            var points = segments;
            var count = points.Count;
            while (count > 0)
            {
                if (points.Last().IsClosed)
                    return;

                segments.Add(PathSegment.CreateLineTo(point));
                cachedBounds = null;
                break;
            }
        }

        /// <summary>
        /// Atan2 gets (dx, dy), so ang is measured from the y axis, and v = (r·cos ang, −r·sin ang)
        /// has length r and is perpendicular to the segment. For p1=(0,0), p2=(10,0) and r=2, ang =
        /// π/2 and v ≈ (0,−2), so the shifted line runs from (0,−2) to (10,−2).
        /// </summary>
        static Tuple<PointF, PointF> GetLineOutlines(PointF p1, PointF p2, float r)
        {
            var ang = Math.Atan2(p2.X - p1.X, p2.Y - p1.Y);
            var v = new PointF((float)(r * Math.Cos(ang)), (float)(-r * Math.Sin(ang)));
            return new Tuple<PointF, PointF>(PointFExtensions.Add(p1, v), PointFExtensions.Add(p2, v));
        }

        static PointF[] GetMiterPoints(PointF l1p1, PointF l1p2, PointF l2p1, PointF l2p2)
        {
            if (Math.Abs(l1p1.X - l2p1.X) < Epsilon && Math.Abs(l1p1.Y - l2p1.Y) < Epsilon)
                return new PointF[] { l1p1 };

            if (Math.Abs(l1p1.X - l2p2.X) < Epsilon && Math.Abs(l1p1.Y - l2p2.Y) < Epsilon)
                return new PointF[] { l1p1 };

            if (Math.Abs(l1p2.X - l2p1.X) < Epsilon && Math.Abs(l1p2.Y - l2p1.Y) < Epsilon
                || Math.Abs(l1p2.X - l2p2.X) < Epsilon && Math.Abs(l1p2.Y - l2p2.Y) < Epsilon)
                return new PointF[] { l1p2 };


            // Vertical lines have no slope, so they are handled as x = constant.
            var l1vv = Math.Abs(l1p1.X - l1p2.X) < Epsilon;
            var l2vv = Math.Abs(l2p1.X - l2p2.X) < Epsilon;

            if (l1vv && l2vv && Math.Abs(l1p1.X - l2p1.X) > Epsilon)
                return new PointF[] { l1p2, l2p1 };

            if (l1vv && l2vv)
                return new PointF[] { l1p2 };

            // Non-vertical lines use slope-intercept form, y = k·x + b.
            float k1 = 0, b1 = 0, k2 = 0, b2 = 0;

            if (!l1vv)
            {
                k1 = (l1p1.Y - l1p2.Y) / (l1p1.X - l1p2.X);
                b1 = l1p1.Y - k1 * l1p1.X;
            }
            if (!l2vv)
            {
                k2 = (l2p1.Y - l2p2.Y) / (l2p1.X - l2p2.X);
                b2 = l2p1.Y - k2 * l2p1.X;
            }
            // When one line is vertical, the crossing is at its x on the other line.
            if (l1vv)
                return new PointF[] { new PointF(l1p1.X, k2 * l1p1.X + b2) };


            if (l2vv)
                return new[] { new PointF(l2p1.X, k1 * l2p1.X + b1) };

            if (Math.Abs(k1 - k2) < Epsilon && Math.Abs(b1 - b2) > Epsilon)
                return new PointF[] { l1p2, l2p1 };

            if (Math.Abs(k1 - k2) < Epsilon)
                return new PointF[] { l1p2 };


            //k1 * x + b1 = k2 * x + b2 => (k1 - k2) * x = b2 - b1
            var x = -(b1 - b2) / (k1 - k2);
            //y1 = k1 * x + b1
            var y = k1 * x + b1;

            return new PointF[] { new PointF(x, y) };
        }

        /// <summary>
        /// Each offset is tension/3 times the vector from the previous neighbour to the next. At
        /// the ends the index is clamped, so the point itself is used on the missing side. For
        /// tension 0.5 and points (0,0), (10,10), (20,0), the middle offset is 0.5/3 × (20,0) ≈
        /// (3.33,0) and the first is 0.5/3 × (10,10) ≈ (1.67,1.67).
        /// </summary>
        static PointF[] CalcReducedOffsets(IReadOnlyList<PointF> points, float tension)
        {
            float f3d = tension / 3.0f;
            PointF[] offsets = new PointF[points.Count];
            // With two points every offset stays zero, so AddCurve draws a straight piece.
            if (points.Count <= 2)
                return offsets;
            for(var i = 0; i < points.Count; i++)
            {
                int j = i + 1;
                int k = i - 1;
                if (j >= points.Count)
                    j = points.Count - 1;
                if (k < 0)
                    k = 0;
                offsets[i].X += f3d *(points[j].X - points[k].X);
                offsets[i].Y += f3d *(points[j].Y - points[k].Y);
            }
            return offsets;
        }

        void AddReduced(IReadOnlyList<PointF> points, IReadOnlyList<PointF> offsets)
        {
            // Always starts a new figure, even when one is open, and leaves it without an end
            // marker.
            segments.Add(PathSegment.CreateMoveTo(points[0]));

            int count = points.Count - 1;
            for (int i = 0; i < count; i++)
            {
                PointF cp1 = new PointF(points[i].X + offsets[i].X, points[i].Y + offsets[i].Y);
                // The first control is the start point plus its offset and the second is the end
                // point minus its offset. Adjoining pieces therefore share a tangent direction at
                // each interior point, and the curve is smooth there.
                PointF cp2 = new PointF(points[i + 1].X - offsets[i + 1].X, points[i + 1].Y - offsets[i + 1].Y);

                segments.Add(PathSegment.CreateBezierTo(cp1, cp2, points[i + 1]));
            }
        }

        //Добавить дугу
        void AddArcBezier(float x, float y, float width, float height, bool close = false)
        {
            var xStep = kappa * width / 2;
            var yStep = kappa * height / 2;
            var right = x + width;
            var bottom = y + height;
            var xc = x + width / 2;
            var yc = y + height / 2;

            segments.Add(PathSegment.CreateMoveTo(new PointF(right, yc)));
            segments.Add(PathSegment.CreateBezierTo(new PointF(right, yc + yStep), new PointF(xc + xStep, bottom), new PointF(xc, bottom)));
            segments.Add(PathSegment.CreateBezierTo(new PointF(xc - xStep, bottom), new PointF(x, yc + yStep), new PointF(x, yc)));
            segments.Add(PathSegment.CreateBezierTo(new PointF(x, yc - yStep), new PointF(xc - xStep, y), new PointF(xc, y)));
            segments.Add(PathSegment.CreateBezierTo(new PointF(xc + xStep, y), new PointF(right, yc - yStep), new PointF(right, yc)));
            segments.Add(PathSegment.CreateFigureEnd(close));
        }

        /// <summary>
        /// Splits the sweep into steps of at most 90 degrees in its own direction. For start 0 and
        /// sweep 200 the pieces are 0→90, 90→180 and 180→200, after which fDone stops the loop.
        /// Sweeps under 360 never need more than four steps.
        /// </summary>
        void AddArcInternal(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            float endAngle = startAngle + sweepAngle;
            //Направление прохода угла
            float sweepStep = endAngle < startAngle ? -90 : 90;
            float passed = 0;

            bool fDone = false;
            for (int i = 0; i < 4; i++)
            {
                float currentAngle = startAngle + passed;

                if (fDone)
                    break;

                //Сколько осталось до конца
                float sweep = endAngle - currentAngle;

                // A remainder within ±0.0001 degrees ends the loop without another piece, so exact
                // multiples of 90 add no empty last piece and a zero sweep adds nothing.
                if (Math.Abs(sweep) > 90)
                    sweep = sweepStep;
                else if (sweep >= -0.0001f && sweep <= 0.0001f)
                    break;
                else
                    fDone = true;

                // Only the first piece adds a start point; each later piece starts where the last
                // one ended.
                AngleToBezier(i == 0, x, y, width, height, currentAngle, currentAngle + sweep);

                passed += sweep;
            }
        }

        /// <summary>
        /// Turns one arc piece on the ellipse inscribed in (x, y, a, be) into one Bezier. Each
        /// angle is mapped through Atan2(ax·sin, bx·cos) to the ellipse's parametric angle, so the
        /// resulting point lies on the ray at the given angle. For 45° in a 200×100 box, the
        /// parametric angle is atan(2) ≈ 63.4° and the point is (cx+44.7, cy+44.7).
        /// </summary>
        void AngleToBezier(bool first, float x, float y, float a, float be, float fArc1, float fArc2)
        {
            float ax = a / 2;
            float bx = be / 2;
            float cx = x + ax;
            float cy = y + bx;
            double fRadians1 = fArc1 * Math.PI / 180;
            double fRadians2 = fArc2 * Math.PI / 180;
            fRadians1 = Math.Atan2(ax * Math.Sin(fRadians1), bx * Math.Cos(fRadians1));
            fRadians2 = Math.Atan2(ax * Math.Sin(fRadians2), bx * Math.Cos(fRadians2));
            // Atan2 returns values in −π..π, so a piece crossing that seam would look longer than
            // π; moving one end by 2π restores the short way round.
            if (Math.Abs(fRadians2 - fRadians1) > Math.PI)
            {
                if (fRadians2 > fRadians1)
                    fRadians2 -= 2 * Math.PI;
                else
                    fRadians1 -= 2 * Math.PI;
            }
            double fDelta = fRadians2 - fRadians1;

            // Вычисление длины кривой Безье
            double t = (8.0 / 6.0) * (1.0 - Math.Cos(fDelta / 2.0)) / Math.Sin(fDelta / 2.0);

            double sinf1 = Math.Sin(fRadians1);
            double sinf2 = Math.Sin(fRadians2);
            double cosf1 = Math.Cos(fRadians1);
            double cosf2 = Math.Cos(fRadians2);

            double fPointX = cx + ax * cosf1;
            double fPointY = cy + bx * sinf1;
            // The arc's start is joined to an open figure by a LineTo, or opens a new figure with
            // a MoveTo.
            if (first)
                segments.Add(segments.Count > 0 && segments.Last().Type != SegmentType.FigureEnd ? PathSegment.CreateLineTo(new PointF((float)fPointX, (float)fPointY)) : PathSegment.CreateMoveTo(new PointF((float)fPointX, (float)fPointY)));

            // Both controls lie along the ellipse tangents at the piece's ends, scaled by t.
            segments.Add(PathSegment.CreateBezierTo(
                new PointF((float)(cx + ax * (cosf1 - t * sinf1)), (float)(cy + bx * (sinf1 + t * cosf1))),
                new PointF((float)(cx + ax * (cosf2 + t * sinf2)), (float)(cy + bx * (sinf2 - t * cosf2))),
                new PointF((float)(cx + ax * cosf2), (float)(cy + bx * sinf2))
            ));
        }

        /// <summary>
        /// Takes p1 and p4 as the end points and p2 and p3 as the controls, starts from the box of
        /// the end points, and widens it with interior extremes.
        /// </summary>
        static RectangleF GetBezierBound(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            var minX = Math.Min(p1.X, p4.X);
            var minY = Math.Min(p1.Y, p4.Y);
            var maxX = Math.Max(p1.X, p4.X);
            var maxY = Math.Max(p1.Y, p4.Y);
            TestBezierBound(p1.X, p2.X, p3.X, p4.X, p1.Y, p2.Y, p3.Y, p4.Y, ref minX, ref minY, ref maxX, ref maxY);
            return RectangleF.FromLTRB(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// For x and then y, finds where the curve's derivative b·t² + a·t + c is zero. For x
        /// values 0, 10, 10, 0: b = 0, a = −60 and c = 30, so t = 0.5 gives x = 7.5, which becomes
        /// maxX.
        /// </summary>
        static void TestBezierBound(
            float x1, float x2, float x3, float x4,
            float y1, float y2, float y3, float y4,
            ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            for (var i = 0; i < 2; i++)
            {
                float a, b, c;
                if (i == 0)
                {
                    a = 6 * x1 - 12 * x2 + 6 * x3;
                    b = -3 * x1 + 9 * x2 - 9 * x3 + 3 * x4;
                    c = 3 * x2 - 3 * x1;
                }
                else
                {
                    a = 6 * y1 - 12 * y2 + 6 * y3;
                    b = -3 * y1 + 9 * y2 - 9 * y3 + 3 * y4;
                    c = 3 * y2 - 3 * y1;
                }

                // With b near zero the derivative is linear; if a is also near zero that axis has
                // no interior extreme.
                if (Math.Abs(b) < float.Epsilon)
                {
                    if (Math.Abs(a) < float.Epsilon)
                        continue;

                    var t = -c / a;
                    if (0.0 < t && t < 1.0)
                    {
                        TestBezierBoundHelper(x1, x2, x3, x4, y1, y2, y3, y4, t, ref minX, ref minY, ref maxX, ref maxY);
                    }
                    continue;
                }

                var b2ac = a * a - 4 * c * b;
                // A negative discriminant means there is no real root, unless it is within
                // float.Epsilon of zero, where the double root −a/(2b) is tested.
                if (b2ac < 0)
                {
                    if (Math.Abs(b2ac) > float.Epsilon)
                        continue;

                    var t = -a / (2 * b);
                    if (0.0 < t && t < 1.0)
                    {
                        TestBezierBoundHelper(x1, x2, x3, x4, y1, y2, y3, y4, t, ref minX, ref minY, ref maxX, ref maxY);
                    }
                    continue;
                }

                var sqrt_b2ac = (float)Math.Sqrt(b2ac);

                var t1 = (-a + sqrt_b2ac) / (2 * b);
                // Only roots strictly inside 0..1 are used, since the end points are already in
                // the box.
                if (0.0 < t1 && t1 < 1.0)
                {
                    TestBezierBoundHelper(x1, x2, x3, x4, y1, y2, y3, y4, t1, ref minX, ref minY, ref maxX, ref maxY);
                }

                var t2 = (-a - sqrt_b2ac) / (2 * b);
                if (0.0 < t2 && t2 < 1.0)
                {
                    TestBezierBoundHelper(x1, x2, x3, x4, y1, y2, y3, y4, t2, ref minX, ref minY, ref maxX, ref maxY);
                }
            }
        }

        /// <summary>
        /// Evaluates the cubic at t in Bernstein form and widens the box on both axes. The point
        /// lies on the curve, so it can never push the box past it.
        /// </summary>
        static void TestBezierBoundHelper(
            float x1, float x2, float x3, float x4,
            float y1, float y2, float y3, float y4,
            float t,
            ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            var _t = 1 - t;

            var x = _t * _t * _t * x1 + 3 * _t * _t * t * x2 + 3 * _t * t * t * x3 + t * t * t * x4;
            if (x < minX) minX = x;
            if (x > maxX) maxX = x;

            var y = _t * _t * _t * y1 + 3 * _t * _t * t * y2 + 3 * _t * t * t * y3 + t * t * t * y4;
            if (y < minY) minY = y;
            if (y > maxY) maxY = y;
        }

        /// <summary>
        /// Calls action count−1 times at t = j/(count−1) for j = 1..count−1, skipping t = 0. For
        /// count 9, t runs 0.125, 0.25, …, 1, and the last call gives exactly point4.
        /// </summary>
        private static void PointAt(PointF point1, PointF point2, PointF point3, PointF point4, int count, Action<PointF> action)
        {
            for (var j = 1; j < count; j++)
            {
                var t = j / (float)(count - 1);

                var ti = 1 - t;
                var T = t * t;
                var TI = ti * ti;
                var TI_MULT_TI = TI * ti;

                var pt = new PointF(point1.X * TI_MULT_TI, point1.Y * TI_MULT_TI);
                pt = new PointF(pt.X + (3 * TI * t * point2.X), pt.Y + (3 * TI * t * point2.Y));
                pt = new PointF(pt.X + (3 * ti * T * point3.X), pt.Y + (3 * ti * T * point3.Y));
                pt = new PointF(pt.X + (T * t * point4.X), pt.Y + (T * t * point4.Y));

                action(pt);
            }
        }

        /// <summary>
        /// Splits the cubic at t = 0.5. (ax,ay), (bx,uy) and (cx,by) are the midpoints of the three
        /// control-polygon edges, (p1,q1) and (p2,q2) are midpoints of those, and their midpoint
        /// lies on the curve.
        /// </summary>
        void CubicBezierToLineTo(PointF point1, PointF point2, PointF point3, PointF point4, float error, Action<PointF> action)
        {
            var ax = (point1.X + point2.X) / 2;
            var ay = (point1.Y + point2.Y) / 2;
            var bx = (point2.X + point3.X) / 2;
            var cx = (point3.X + point4.X) / 2;
            var uy = (point2.Y + point3.Y) / 2;
            var by = (point3.Y + point4.Y) / 2;

            var p1 = (ax + bx) / 2;
            var q1 = (ay + uy) / 2;

            var p2 = (bx + cx) / 2;
            var q2 = (uy + by) / 2;

            var xd = point4.X - point1.X;
            var yd = point4.Y - point1.Y;

            // Each cross product is a control point's distance from the chord times the chord's
            // length. The test therefore stops once the two distances together fall under √error;
            // error 4 stops below a combined 2 units.
            var x1 = Math.Abs((point2.X - point4.X) * yd - (point2.Y - point4.Y) * xd);
            var x2 = Math.Abs((point3.X - point4.X) * yd - (point3.Y - point4.Y) * xd);

            if ((x1 + x2) * (x1 + x2) < error * (xd * xd + yd * yd))
            {
                // A flat piece emits only its midpoint, and the recursion runs left half first, so
                // points come out in order. If the first split gives two flat halves, the points
                // are at t = 0.25 and 0.75, and Flatten then adds the end at t = 1.
                action(new PointF((p1 + p2) / 2, (q1 + q2) / 2));
                return;
            }

            CubicBezierToLineTo(point1, new PointF(ax, ay), new PointF(p1, q1), new PointF((p1 + p2) / 2, (q1 + q2) / 2), error, action);
            CubicBezierToLineTo(new PointF((p1 + p2) / 2, (q1 + q2) / 2), new PointF(p2, q2), new PointF(cx, by), point4, error, action);
        }

        /// <summary>
        /// Callback from Flatten that appends each flattened point as a LineTo.
        /// </summary>
        void PointTo(PointF pf)
        {
            segments.Add(PathSegment.CreateLineTo(pf));
        }

        //проверяет пересекаются ли на плоскости два отрезка p1 р2 и p3 p4
        private static bool IsLineIntersects(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            double pAx = p1.X;
            double pAy = p1.Y;
            double pBx = p2.X;
            double pBy = p2.Y;
            double pCx = p3.X;
            double pCy = p3.Y;
            double pDx = p4.X;
            double pDy = p4.Y;

            // Two segments on the same vertical or horizontal line count as crossing without an
            // overlap check, so a horizontal edge at the test y is counted. Parallel vertical or
            // horizontal segments on different lines do not cross.
            if (pAx == pBx && pCx == pDx && pAx == pCx)
                return true;
            if (pAy == pBy && pCy == pDy && pAy == pCy)
                return true;
            if (pAx == pBx && pCx == pDx)
                return false;
            if (pAy == pBy && pCy == pDy)
                return false;

            double? pIx = null;
            double? pIy = null;

            // When one segment is within Epsilon of vertical, the crossing takes that x and reads
            // y from the other line's equation.
            if (Math.Abs(pAx - pBx) < Epsilon)
            {
                var l2K = (pDy - pCy) / (pDx - pCx);
                var l2C = -l2K * pCx + pCy;
                pIx = pAx;
                pIy = l2C + l2K * pIx;
            }
            else if (Math.Abs(pCx - pDx) < Epsilon)
            {
                var l1K = (pBy - pAy) / (pBx - pAx);
                var l1C = -l1K * pAx + pAy;
                pIx = pCx;
                pIy = l1C + l1K * pIx;
            }
            else
            {
                var l1K = (pBy - pAy) / (pBx - pAx);
                var l1C = -l1K * pAx + pAy;
                var l2K = (pDy - pCy) / (pDx - pCx);
                var l2C = -l2K * pCx + pCy;
                pIx = (l1C - l2C) / (l2K - l1K);
                pIy = l2C + l2K * pIx;
                // The computed point must satisfy both line equations within Epsilon.
                if (Math.Abs(-l1K * pIx.Value + pIy.Value - l1C) > Epsilon
                    || Math.Abs(-l2K * pIx.Value + pIy.Value - l2C) > Epsilon)
                    return false;
            }

            // A crossing at the edge's start p3 is not counted. A vertex on the test line is then
            // counted once, through the edge that ends there.
            if (Math.Abs(pIx.Value - p3.X) < Epsilon && Math.Abs(pIy.Value - p3.Y) < Epsilon)
            {
                return false;
            }

            // The crossing must lie inside both segments' boxes, each widened by Epsilon.
            var minX = Math.Min(p1.X, p2.X);
            var maxX = Math.Max(p1.X, p2.X);
            var minY = Math.Min(p1.Y, p2.Y);
            var maxY = Math.Max(p1.Y, p2.Y);
            var minX2 = Math.Min(p3.X, p4.X);
            var maxX2 = Math.Max(p3.X, p4.X);
            var minY2 = Math.Min(p3.Y, p4.Y);
            var maxY2 = Math.Max(p3.Y, p4.Y);

            return pIx >= minX - Epsilon && pIx <= maxX + Epsilon && pIx >= minX2 - Epsilon && pIx <= maxX2 + Epsilon
                && pIy >= minY - Epsilon && pIy <= maxY + Epsilon && pIy >= minY2 - Epsilon && pIy <= maxY2 + Epsilon;
        }

        /// <summary>
        /// Yields points lazily in segment order: FigureEnd yields none, and BezierTo yields its
        /// two controls and its end.
        /// </summary>
        IEnumerable<PointF> GetPathPoints()
        {
            foreach (var point in segments)
            {
                switch (point.Type)
                {
                    case SegmentType.MoveTo:
                    case SegmentType.LineTo:
                        yield return point.Point;
                        break;
                    case SegmentType.BezierTo:
                        yield return point.Point;
                        yield return point.ControlPoint;
                        yield return point.EndPoint;
                        break;
                }
            }
        }

        /// <summary>
        /// Yields one byte per point of GetPathPoints. CloseSubpath is added when the segment is
        /// closed or directly followed by a closed FigureEnd, so only a closed figure's last point
        /// carries it; a MoveTo never does, and for a Bezier only the third byte does. A closed
        /// triangle M, L, L, FE(closed) yields 0, 1, 0x81.
        /// </summary>
        IEnumerable<byte> GetPathTypes()
        {
            for (int i = 0; i < segments.Count; i++)
            {
                var isLast = segments[i].IsClosed;
                var nextisLast = !isLast && i < segments.Count - 1
                    ? segments[i + 1].Type == SegmentType.FigureEnd && segments[i + 1].IsClosed
                    : false;

                var closeFlag = isLast || nextisLast ? (byte)PathPointType.CloseSubpath : (byte)0;
                switch (segments[i].Type)
                {
                    case SegmentType.MoveTo:
                        yield return (byte)PathPointType.Start;
                        break;
                    case SegmentType.LineTo:
                        yield return (byte)(PathPointType.Line + closeFlag);
                        break;
                    case SegmentType.BezierTo:
                        yield return (byte)PathPointType.Bezier3;
                        yield return (byte)PathPointType.Bezier3;
                        yield return (byte)(PathPointType.Bezier3 + closeFlag);
                        break;
                }
            }
        }

        /// <summary>
        /// Mutable value type, so a copy taken from the list must be written back for a change to
        /// stick. The fields in use depend on Type: Point for MoveTo and LineTo; Point,
        /// ControlPoint and EndPoint as first control, second control and end for BezierTo;
        /// IsClosed for FigureEnd.
        /// </summary>
        internal struct PathSegment
        {
            public PointF Point;
            public PointF ControlPoint;
            public PointF EndPoint;
            public bool IsClosed;
            public SegmentType Type;

            // Вспомогательный метод MoveTo
            public static PathSegment CreateMoveTo(PointF pnt)
            {
                var result = new PathSegment();
                result.Type = SegmentType.MoveTo;
                result.Point = pnt;
                return result;
            }

            // Вспомогательный метод LineTo
            public static PathSegment CreateLineTo(PointF pnt)
            {
                var result = new PathSegment();
                result.Type = SegmentType.LineTo;
                result.Point = pnt;
                return result;
            }

            // Вспомогательный метод CurveTo
            public static PathSegment CreateBezierTo(PointF pnt1, PointF pnt2, PointF pnt3)
            {
                // Storing the first control in Point and the end in EndPoint is the layout that
                // GetBounds, Flatten, IsVisible and Reverse read.
                PathSegment result = new PathSegment
                {
                    Point = pnt1,
                    ControlPoint = pnt2,
                    Type = SegmentType.BezierTo,
                    EndPoint = pnt3
                };
                return result;
            }

            // Вспомогательный метод CloseSubPath
            public static PathSegment CreateFigureEnd(bool closed)
            {
                var result = new PathSegment();
                result.Type = SegmentType.FigureEnd;
                result.IsClosed = closed;
                return result;
            }

            public override string ToString()
            {

                // Each segment type uses its own resource format string, and any other value falls
                // back to the default struct text.
                switch (Type)
                {
                    case SegmentType.MoveTo:
                        return string.Format(ResourceStringTable.GetResourceString(29401), Point);
                    case SegmentType.LineTo:
                        return string.Format(ResourceStringTable.GetResourceString(29430), Point);
                    case SegmentType.BezierTo:
                        return string.Format(ResourceStringTable.GetResourceString(29332), Point, ControlPoint, EndPoint);
                    case SegmentType.FigureEnd:
                        return string.Format(ResourceStringTable.GetResourceString(29274), IsClosed);
                }

                return base.ToString();
            }

            /// <summary>
            /// The point where this segment ends; Reverse uses it as the new start of each reversed
            /// piece.
            /// </summary>
            internal PointF AnchorPoint => Type == SegmentType.BezierTo
                                                ? EndPoint
                                                : Point;
        }
    }
}
