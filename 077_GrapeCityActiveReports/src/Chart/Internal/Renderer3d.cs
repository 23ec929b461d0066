/*
 * Draws chart scene items in 3-D on a Canvas by mapping points given on a current drawing plane
 * into screen coordinates. ApplyViewSettings builds the rotation, projection and display matrices.
 * SetPlane fixes a plane in space and derives a 2-D affine transform from them, and
 * TransformPoints uses that transform or, for perspective, the full 3-D pipeline. Lines, text,
 * polygons, curves, arcs and sectors are transformed and then filled or stroked, with optional
 * directional lighting that recolours fills or lays black masks over them. Cylindrical sectors are
 * split at silhouette angles and drawn back to front, and all matrices live in one state value
 * that PushState and PopState save and restore.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

using DrawingPointF = System.Drawing.PointF;
using DrawingLine = GrapeCity.ActiveReports.Chart.Graphics.Line;
using Color = System.Drawing.Color;
using GraphicsPath = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath;
using Region = GrapeCity.ActiveReports.Chart.Drawing.Region;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;
using Matrix4 = GrapeCity.ActiveReports.Core.Rendering.Internal.Matrix4;
using GradientType = GrapeCity.ActiveReports.Chart.Graphics.GradientType;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	using TextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;
    /// <summary>
    /// Every drawing call depends on the plane last passed to SetPlane; helpers that move the plane
    /// for a moment set it back afterwards, either in a finally block or through a StateScope.
    /// </summary>
    internal sealed class Renderer3d : ProjectionRenderer
    {
        /// <summary>
        /// Z coordinate given to the view point for identical and orthogonal projection, and for
        /// perspective with a ratio of zero or less, placing the observer far in front of the
        /// scene.
        /// </summary>
        private const float MAX_COORD_VALUE = 100000.0f; // 10^5
        /// <summary>
        /// Number of sample points taken along a sector or arc when computing per-point lighting;
        /// the sweep is cut into one fewer steps, so 10 points give 9 steps.
        /// </summary>
        private const int SectorLightAccuracy = 10;
        /// <summary>
        /// Flattening tolerance passed to GraphicsPath.Flatten when a spline ribbon is cut into
        /// straight pieces.
        /// </summary>
        private const float SplineApproximatePrecision = 1.0f;

        /// <summary>
        /// Drawing target; every stroke, fill, text and clip call of this renderer ends up here.
        /// </summary>
        private readonly Canvas canvas;

        /// <summary>
        /// Receives a ShapeArea for each registered mouse handler; while it is null,
        /// RegisterMouseHandler still ends the canvas region recording but stores nothing.
        /// </summary>
        private ImageMap imageMap;

        /// <summary>
        /// Holds every matrix and the observer position; being a struct, PushState pushes a full
        /// copy of it and PopState replaces it wholesale.
        /// </summary>
        private RenderState2 state;

        /// <summary>
        /// Camera point in scene units, recomputed by ApplyViewSettings and used there to build the
        /// perspective matrix and the observer position.
        /// </summary>
        private Vector3d viewPoint = Vector3d.Zero;

        internal ImageMap ImageMap
        {
            get { return this.imageMap; }
            set { this.imageMap = value; }
        }

        internal Canvas Canvas => canvas;

        public Renderer3d(Canvas canvas)
        {
            this.canvas = canvas;
        }

        /// <summary>
        /// Starts recording on the canvas the region covered by what is drawn next;
        /// RegisterMouseHandler ends that recording and turns the region into a hit area, so the
        /// two calls bracket the drawing of one interactive shape.
        /// </summary>
        internal override void EndRender()
        {
            canvas.RegisteredDrawStart();
        }

        internal override void RegisterMouseHandler(IMouseHandler handler)
        {
            RegisterMouseHandler(handler, null);
        }

        /// <summary>
        /// The region is null when the canvas recorded nothing, and then no area is added.
        /// </summary>
        internal override void RegisterMouseHandler(IMouseHandler handler, DrawParams drawParams)
        {
            Region region;
            RectangleF bounds;

            canvas.RegisteredDrawEnd(out region, out bounds);
            if (region != null)
            {
                if (imageMap != null)
                {
                    var area = new ShapeArea();
                    area.Region = region;
                    area.Handler = handler;
                    area.Bounds = bounds;
                    area.DrawParams = drawParams;
                    // With a coordinate reverser, the area also gets the inverse of the current
                    // plane-to-screen transform so screen hits can be mapped back to plane
                    // coordinates; a non-invertible transform, such as one from a plane seen
                    // edge-on, falls back to identity.
                    if ((drawParams != null) && (drawParams.CoordReverser != null))
                    {
                        if (!Matrix3x2.Invert(TransformGdi, out Matrix3x2 transform))
                            transform = Matrix3x2.Identity;
                        area.InvertedTransform = transform;
                    }
                    imageMap.AddArea(area);
                }
            }
        }

        /// <summary>
        /// Returns the four screen corners of a label's box; with transform set, the anchor is
        /// first mapped from plane to screen, otherwise it is taken as already in screen units.
        /// </summary>
        internal override DrawingPointF[] TransformLabel(TextLabel label, bool transform = false)
        {
            DrawingPointF anchor = label.AnchorPoint;
            if (transform)
            {
                anchor = TransformPoints(new DrawingPointF[] { anchor })[0];
            }
            return GetTextCorners(label.TextValue, anchor, label.Style);
        }

        /// <summary>
        /// Corners come back as top-left, top-right, bottom-right, bottom-left of the unrotated box
        /// and are then rotated about the anchor by the style angle in degrees, so a label anchored
        /// at its centre turns in place.
        /// </summary>
        private DrawingPointF[] GetTextCorners(string text, DrawingPointF anchor, TextStyle style)
        {
            // Empty or null text yields a zero-size box made of four anchor copies, so callers can
            // still draw a background or border without measuring anything.
            if (string.IsNullOrEmpty(text))
            {
                return new DrawingPointF[] { anchor, anchor, anchor, anchor };
            }

            RectangleF rect = GetTextRectangle(text, anchor, style);

            DrawingPointF[] corners = new DrawingPointF[4];
            corners[0].X = rect.Left;
            corners[0].Y = rect.Top;
            corners[1].X = rect.Right;
            corners[1].Y = rect.Top;
            corners[2].X = rect.Right;
            corners[2].Y = rect.Bottom;
            corners[3].X = rect.Left;
            corners[3].Y = rect.Bottom;

            // Example: Angle 90 gives a rotation of π/2 about the anchor; an Angle of 0 skips the
            // matrix and leaves the box axis-aligned.
            if (style.Angle != 0)
            {
                var transform = Matrix3x2.CreateRotation((float)(style.Angle * System.Math.PI / 180.0), new Vector2(anchor.X, anchor.Y));
                for (int i = 0; i < corners.Length; i++)
                {
                    var v = Vector2.Transform(new Vector2(corners[i].X, corners[i].Y), transform);
                    corners[i] = new DrawingPointF(v.X, v.Y);
                }
            }
            return corners;
        }

        /// <summary>
        /// Places the measured text box so that the point named by style.Anchor sits on the anchor.
        /// Example: size 40×10 with Center at (100, 50) gives offsets 20 and 5 and a box starting
        /// at (80, 45). An anchor value outside the nine cases keeps zero offsets and behaves like
        /// TopLeft.
        /// </summary>
        private RectangleF GetTextRectangle(string text, DrawingPointF anchor, TextStyle style)
        {
            SizeF size = canvas.MeasureText(text, style);
            float offsetX = 0.0f;
            float offsetY = 0.0f;

            switch (style.Anchor)
            {
                case TextAnchor.TopLeft:
                    offsetX = 0.0f;
                    offsetY = 0.0f;
                    break;
                case TextAnchor.TopMiddle:
                    offsetX = size.Width / 2.0f;
                    offsetY = 0.0f;
                    break;
                case TextAnchor.TopRight:
                    offsetX = size.Width;
                    offsetY = 0.0f;
                    break;
                case TextAnchor.MiddleLeft:
                    offsetX = 0.0f;
                    offsetY = size.Height / 2.0f;
                    break;
                case TextAnchor.Center:
                    offsetX = size.Width / 2.0f;
                    offsetY = size.Height / 2.0f;
                    break;
                case TextAnchor.MiddleRight:
                    offsetX = size.Width;
                    offsetY = size.Height / 2.0f;
                    break;
                case TextAnchor.BottomLeft:
                    offsetX = 0.0f;
                    offsetY = size.Height;
                    break;
                case TextAnchor.BottomMiddle:
                    offsetX = size.Width / 2.0f;
                    offsetY = size.Height;
                    break;
                case TextAnchor.BottomRight:
                    offsetX = size.Width;
                    offsetY = size.Height;
                    break;
            }

            return new RectangleF(
                new DrawingPointF(anchor.X - offsetX, anchor.Y - offsetY),
                size);
        }

        /// <summary>
        /// Draws background, then text, then border, so the border ends up above both. Background
        /// and border follow the rotated corners, while the text gets the unrotated box together
        /// with the anchor.
        /// </summary>
        protected override void RenderText(TextStyle style, DrawingPointF anchor, string text, DrawingLine border, Backdrop background, bool transform)
        {
            if (transform)
            {
                anchor = TransformPoints(new DrawingPointF[] { anchor })[0];
            }

            // вычисляем контур метки
            DrawingPointF[] corners = GetTextCorners(text, anchor, style);

            // выводим фон метки
            if (background != null)
            {
                // Drawn with no outline; DrawPolygonShape skips it when the background's own
                // Bounds are below one unit in width or height.
                DrawPolygonShape(null, background, corners);
            }

            // рисуем текст
            if (!string.IsNullOrEmpty(text))
            {
                var rect = GetTextRectangle(text, anchor, style);
                canvas.DrawText(text, style, rect, anchor);
            }

            // выводим линии, окружающие метку
            if (border != null)
            {
                // Closed at both ends so the border joins at the first corner; the four-argument
                // overload uses miter joins.
                StrokePolyline(border, corners, true, true);
            }
        }

        /// <summary>
        /// The path is filled as given, with no plane transform applied here.
        /// </summary>
        protected override void RenderFilledPath(
            Backdrop fillStyle,
            GraphicsPath path)
        {
            // если по каким-то причинам размеры закраски получились слишком маленькими, выходим
            if (fillStyle != null)
            {
                if (fillStyle.Bounds.Width >= 1.0f)
                {
                    if (fillStyle.Bounds.Height >= 1.0f)
                    {
                        this.FillShape(fillStyle, path);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes onto the canvas mode stack; each call must be matched by ClearAntiAliasing, which
        /// pops it.
        /// </summary>
        protected override void ApplyAntiAliasMode(AntiAliasMode mode)
        {
            this.canvas.PushAAMode(mode);
        }

        protected override void ClearAntiAliasing()
        {
            this.canvas.PopAAMode();
        }


        #region Различные вычисления
        /// <summary>
        /// Rebuilds the view from the input cube (InputRegion width, height, depth), the rotation
        /// angles, the projection type and the output rectangle. Points are row vectors multiplied
        /// on the left (p * M), so in each product the leftmost matrix acts first.
        /// </summary>
        protected override void ApplyViewSettings()
        {
            float xSize = InputRegion.Width;
            float ySize = InputRegion.Height;
            float zSize = InputRegion.Depth;
            float xOut = OutputRegion.Width;
            float yOut = OutputRegion.Height;

            // вычисляем общую матрицу поворота
            Matrix4 rotX = Matrix4.GetRotationXMatrix(RotationAngleX);
            // Perspective negates the Y rotation and applies it before X, while the other
            // projections rotate about X first.
            Matrix4 rotY = Matrix4.GetRotationYMatrix(Projection != ProjectionType.Perspective ?
                    RotationAngleY : (-RotationAngleY));
            Matrix4 rotation;

            if (Projection == ProjectionType.Perspective)
                rotation = rotY * rotX;
            else
                rotation = rotX * rotY;

            // Moves the cube centre to the origin, rotates, and moves it back, so the cube turns
            // about its own centre rather than about a corner.
            rotation = Matrix4.GetTranslationMatrix(-xSize / 2, -ySize / 2, -zSize / 2) *
                rotation * Matrix4.GetTranslationMatrix(xSize / 2, ySize / 2, zSize / 2);

            // меняем ось Z на противоположную (для удобства)
            Matrix4 scaleZ =
                Matrix4.GetScalingMatrix(1.0f, 1.0f, -1.0f) *
                Matrix4.GetTranslationMatrix(0.0f, 0.0f, zSize);
            // After this step z becomes zSize − z, so the face at z = 0 moves to depth zSize.
            rotation *= scaleZ;

            // матрица проекции
            Matrix4 persp;

            // Example: a 300×200×100 cube gives r = √(140000 / 4) ≈ 187.1 and a view point at z ≈
            // 280.6, above the middle of the cube's x and y.
            if (Projection == ProjectionType.Perspective && PerspectiveRatio > 0)
            {
                // получаем максимальное удаление от центра всех точек куба (половину диагонали)
                float r = (float)System.Math.Sqrt((xSize * xSize + ySize * ySize + zSize * zSize) / 4.0f);
                viewPoint = new Vector3d(
                    xSize / 2,
                    ySize / 2,
                    r * 1.5f);
            }
            else
            {
                viewPoint = new Vector3d(
                    xSize / 2,
                    ySize / 2,
                    MAX_COORD_VALUE);
            }

            // Identical applies no projection and Orthogonal uses the DX and DY offsets.
            // Perspective wraps the projection matrix, whose parameter is PerspectiveRatio /
            // viewPoint.Z, between shifts to and from the view point's x,y, so it is centred on
            // the view axis.
            switch (Projection)
            {
                case ProjectionType.Identical:
                    persp = Matrix4.IdenticalMatrix;
                    break;
                case ProjectionType.Orthogonal:
                    persp = Matrix4.GetOrtProjectionMatrix(DX, DY);
                    break;
                case ProjectionType.Perspective:
                    persp =
                        Matrix4.GetTranslationMatrix(-viewPoint.X, -viewPoint.Y, 0) *
                        Matrix4.GetProjectionMatrix(PerspectiveRatio / viewPoint.Z) *
                        Matrix4.GetTranslationMatrix(viewPoint.X, viewPoint.Y, 0);
                    break;
                default:
                    throw new System.NotImplementedException("The device does not support this type of projection!");
            }

            // вычисляем зум и дисплейную матрицу
            float inputAspect = xSize / ySize, outputAspect = xOut / yOut, zoom;
            Matrix4 displayTranslateOut2d;
            // The input is scaled by one factor for both axes and centred along the spare
            // direction. Example: input 400×200 into output 300×300 has aspects 2 and 1, so zoom =
            // 300/400 = 0.75 and the picture is offset along y by (300 − 150)/2 = 75.
            if (inputAspect > outputAspect) // вписываем в высоту
            {
                zoom = xOut / xSize;
                displayTranslateOut2d =
                    Matrix4.GetTranslationMatrix(0, (yOut - ySize * zoom) / 2, 0);
            }
            else // вписываем в ширину
            {
                zoom = yOut / ySize;
                displayTranslateOut2d =
                    Matrix4.GetTranslationMatrix((xOut - xSize * zoom) / 2, 0, 0);
            }

            // масштабируем
            Matrix4 scaleOut2d = Matrix4.GetScalingMatrix(zoom, zoom, 1.0f);

            // переносим в выходную картинку
            // (также инвертируем изображение вокруг оси Х)
            Matrix4 translateOut2d =
                Matrix4.GetScalingMatrix(1.0f, -1.0f, 1.0f) *
                Matrix4.GetTranslationMatrix(OutputRegion.X, OutputRegion.Y + yOut, 0);

            // Transform3d2 holds rotation and projection in scene units; Transform2d maps those to
            // output pixels with zoom, centring and a y flip so that larger chart y moves up the
            // output; Transform3dFull chains both and is what SetPlane combines with the plane
            // matrix.
            Transform3d2 = rotation * persp;

            Transform2d = scaleOut2d * displayTranslateOut2d * translateOut2d;

            Transform3dFull = Transform3d2 * Transform2d;

            // вычисляем координаты наблюдателя
            Vector3d t = new Vector3d(viewPoint.X, viewPoint.Y, -viewPoint.Z);
            // The observer starts from the view point with z negated, divided by PerspectiveRatio
            // for perspective when the ratio is non-zero, and is taken back into scene coordinates
            // through the inverse of the rotation alone (perspective) or of the whole 3-D
            // transform (other projections).
            if (Projection == ProjectionType.Perspective && PerspectiveRatio != 0)
                t.Z /= PerspectiveRatio;
            if (Projection == ProjectionType.Perspective)
                Observer = t * rotation.Inverse();
            else
                Observer = t * Transform3d2.Inverse();
        }
        #endregion

        #region Задание прикладной плоскости

        /// <summary>
        /// Clips subsequent canvas drawing to the given rectangle; BeginRender clears the clip
        /// again.
        /// </summary>
        internal override void SetViewport(RectangleF clip)
        {
            canvas.SetClip(clip);
        }

        internal override void BeginRender()
        {
            canvas.ResetClip();
        }

        /// <summary>
        /// The base state is pushed before this renderer's state and PopState pops in the opposite
        /// order; both overrides must stay mirrored or the stack falls out of step.
        /// </summary>
        internal override void PushState(Stack stack)
        {
            base.PushState(stack);
            stack.Push(this.state);
        }

        internal override void PopState(Stack stack)
        {
            state = (RenderState2)stack.Pop();
            base.PopState(stack);
        }

        /// <summary>
        /// Signed length of v2's projection onto the direction of v1. Example: v1 = (3, 4), v2 =
        /// (5, 0) gives 15 / 5 = 3. A zero-length v1 divides by zero.
        /// </summary>
        private static double ProjectOnAxis(Point2d2 v1, Point2d2 v2)
        {
            return (v1.X * v2.X + v1.Y * v2.Y) / v1.Length;
        }

        public override bool SetPlane(Vector3d origin, Vector3d ortX, Vector3d ortY)
        {
            // вычисляем и сохраняем матрицу перехода
            base.SetPlane(origin, ortX, ortY);
            // Rows are ortX, ortY, a zero row and origin, so a plane point (x, y) maps to origin +
            // x·ortX + y·ortY and any z input is dropped.
            PlaneMatrix = new Matrix4(new float[]{
                    ortX.X, ortX.Y, ortX.Z, 0,
                    ortY.X, ortY.Y, ortY.Z, 0,
                    0, 0, 0, 0,
                    origin.X, origin.Y, origin.Z, 1.0f});

            Matrix4 trans = PlaneMatrix * Transform3dFull;

            // Keeps only the x,y parts of the first two rows and of the translation row of the
            // combined matrix; TransformPoints uses this directly for identical and orthogonal
            // projection only.
            TransformGdi = new Matrix3x2(
                trans.M11,
                trans.M12,
                trans.M21,
                trans.M22,
                trans.M41,
                trans.M42);

            // False signals a degenerate mapping, for example parallel axes or a plane that
            // projects to a line; the new state is stored either way.
            return TransformGdi.GetDeterminant() != 0;
        }

        /// <summary>
        /// Добавляет к вектору его спроектированную ось Z.
        /// </summary>
        private Vector3d ProjectPoint(Vector3d point)
        {
            // Keeps the projected Z of each point, which IsPlaneFacingObserver relies on;
            // identical projection leaves points untouched.
            switch (this.Projection)
            {
                case ProjectionType.Identical:
                    return point;
                case ProjectionType.Orthogonal:
                case ProjectionType.Perspective:

                    // учитываем ось Z при всех преобразованиях
                    return point * Transform3d2;

                default:
                    throw new System.NotImplementedException("The device does not support this type of projection!");
            }
        }

        protected override Vector3d ComputeObserverPoint()
        {
            // Returns the observer cached by ApplyViewSettings rather than computing a new one.
            return Observer;
        }

        /// <summary>
        /// Lifts 2-D plane coordinates into scene space through PlaneMatrix, with the input z fixed
        /// at 0.
        /// </summary>
        private Vector3d[] ToPlaneSpace(DrawingPointF[] points)
        {
            Matrix4 plane = PlaneMatrix;
            Vector3d[] result = new Vector3d[points.Length];
            for (int i = 0; i < result.Length; i++)
            {
                Vector3d p = new Vector3d(points[i].X, points[i].Y, 0);
                result[i] = p * plane;
            }
            return result;
        }

        /// <summary>
        /// Applies only the display matrix; Z is dropped after the multiplication.
        /// </summary>
        private DrawingPointF[] ToScreenSpace(Vector3d[] points)
        {
            DrawingPointF[] result = new DrawingPointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3d p = points[i] * Transform2d;
                result[i] = new DrawingPointF(p.X, p.Y);
            }
            return result;
        }

        internal override DrawingPointF[] TransformPoints(DrawingPointF[] points)
        {
            // Works on a clone, so the caller's array is never modified.
            DrawingPointF[] result = points.Clone() as DrawingPointF[];

            // Identical and orthogonal projection use the affine TransformGdi built by SetPlane,
            // so SetPlane must have run for the current view.
            if (Projection == ProjectionType.Identical) // Identical
            {
                for (int i = 0; i < result.Length; i++)
                {
                    Vector2 v = Vector2.Transform(new Vector2(result[i].X, result[i].Y), TransformGdi);
                    result[i] = new DrawingPointF(v.X, v.Y);
                }
                return result;
            }
            else if (Projection == ProjectionType.Orthogonal) // Orthogonal
            {
                for (int i = 0; i < result.Length; i++)
                {
                    Vector2 v = Vector2.Transform(new Vector2(result[i].X, result[i].Y), TransformGdi);
                    result[i] = new DrawingPointF(v.X, v.Y);
                }
                return result;
            }
            else if (Projection == ProjectionType.Perspective) // Perspective
            {
                // Perspective runs each point through plane space, the 3-D transform and the
                // display matrix in turn instead of the affine shortcut.
                Vector3d[] spacePoints = ToPlaneSpace(result);
                for (int i = 0; i < points.Length; i++)
                {
                    spacePoints[i] = ProjectPoint(spacePoints[i]);
                }
                result = ToScreenSpace(spacePoints);
                return result;
            }
            // Any other projection value returns the untransformed copy.
            return result;
        }
        #endregion

        #region Внутренние функции для секторов

        /// <summary>
        /// Cuts an arc at the silhouette angles phi1 and phi2 from GetSecantAngles: parts inside
        /// [phi1, phi2], shifted by whole turns, go to backArcs and the rest to frontArcs. Callers
        /// draw the back list before the front list.
        /// </summary>
        private void SplitArc(EllipseArc arc, System.Collections.ArrayList frontArcs, System.Collections.ArrayList backArcs)
        {
            double phi1, phi2;
            arc.GetSecantAngles(this, out phi1, out phi2);

            // A full-circle arc is handled here and never reaches the walk below.
            if (Math.Abs(arc.SweepAngle - Math.PI * 2) < 1.0E-5f)
            {
                // в случае с полным кругом ставим отдельный флаг, чтобы исключить комбинации
                // вида (phiX < phi1 < phiY < 2pi+phi1)
                if (Math.Abs(phi2 - phi1 - Math.PI * 2) < 1.0E-5f)
                {
                    // A silhouette spanning a full turn, which the cone calculation returns when
                    // it finds no root, means there is no back part, so the whole ring goes to the
                    // front list.
                    EllipseArc whole = new EllipseArc(arc, phi1, phi2);
                    frontArcs.Add(whole);
                }
                else
                {
                    // Otherwise the ring splits into the back half phi1→phi2 and the front half
                    // phi2→phi1+2π; the EllipseArc constructor moves each start into [0, 2π).
                    EllipseArc back = new EllipseArc(arc, phi1, phi2);
                    EllipseArc front = new EllipseArc(arc, phi2, phi1 + Math.PI * 2);
                    backArcs.Add(back);
                    frontArcs.Add(front);
                }
                return;
            }

            // The walk below cuts the arc at alternating silhouette angles, phi1, phi2, phi1+2pi,
            // phi2+2pi, phi1+4pi, sending each piece to the front or back list. It relies on the
            // arc start lying in [0, 2pi), which the EllipseArc constructor ensures.
            double startAngle = arc.StartAngle;
            double endAngle = arc.EndAngle;
            double bound;

            // Example: phi1 = −0.5, phi2 = 2.6 and an arc from 1.0 to 4.0. The first bound is
            // already passed, the second yields back [1.0, 2.6], and the third bound, about 5.78,
            // yields front [2.6, 4.0].
            bound = phi1;
            if (startAngle < bound)
            {
                if (endAngle <= bound)
                {
                    frontArcs.Add(new EllipseArc(arc, startAngle, endAngle));
                    return;
                }

                frontArcs.Add(new EllipseArc(arc, startAngle, bound));
                startAngle = bound;
            }

            bound = phi2;
            if (startAngle < bound)
            {
                if (endAngle <= bound)
                {
                    backArcs.Add(new EllipseArc(arc, startAngle, endAngle));
                    return;
                }

                backArcs.Add(new EllipseArc(arc, startAngle, bound));
                startAngle = bound;
            }

            bound = phi1 + Math.PI * 2;
            if (startAngle < bound)
            {
                if (endAngle <= bound)
                {
                    frontArcs.Add(new EllipseArc(arc, startAngle, endAngle));
                    return;
                }

                frontArcs.Add(new EllipseArc(arc, startAngle, bound));
                startAngle = bound;
            }

            bound = phi2 + Math.PI * 2;
            if (startAngle < bound)
            {
                if (endAngle <= bound)
                {
                    backArcs.Add(new EllipseArc(arc, startAngle, endAngle));
                    return;
                }

                backArcs.Add(new EllipseArc(arc, startAngle, bound));
                startAngle = bound;
            }

            bound = phi1 + Math.PI * 4;
            if (startAngle < bound)
            {
                if (endAngle <= bound)
                {
                    frontArcs.Add(new EllipseArc(arc, startAngle, endAngle));
                    return;
                }

                frontArcs.Add(new EllipseArc(arc, startAngle, bound));
                return;
            }

            // Reached only when the arc still runs past phi1 + 4π after all five bounds.
            throw new System.NotImplementedException("TransfromPolarPolygon: It's given a wrong angles of the polar polygon!");
        }
        #endregion

        /// <summary>
        /// Returns the matrix that maps fill-bounds coordinates to the screen. Non-perspective
        /// projections use TransformGdi directly; for perspective an affine map is fitted to the
        /// projected corners of the fill bounds.
        /// </summary>
        private Matrix3x2 GetFillTransform(Backdrop fillStyle)
        {
            if (fillStyle == null)
                throw new ArgumentNullException("fillStyle");
            if (this.Projection != ProjectionType.Perspective)
                return this.TransformGdi;

            var bounds = fillStyle.Bounds;
            var topLeft = bounds.Location;

            // Corners in the order top-left, top-right, bottom-right, bottom-left of fill.Bounds.
            var inputs = new DrawingPointF[]
            {
                topLeft,
                new DrawingPointF(topLeft.X + bounds.Width, topLeft.Y),
                new DrawingPointF(topLeft.X + bounds.Width, topLeft.Y + bounds.Height),
                new DrawingPointF(topLeft.X, topLeft.Y + bounds.Height)
            };

            var transformed = TransformPoints(inputs);
            // o is the projected top-left corner; v1, v2 and v3 run from it to the projected
            // top-right, bottom-right and bottom-left corners.
            Point2d2 o, v1, v2, v3, p1, p2;
            o = (Point2d2)transformed[0];
            v1 = (Point2d2)transformed[1] - o;
            v2 = (Point2d2)transformed[2] - o;
            v3 = (Point2d2)transformed[3] - o;

            // det2 is −det1, so both are zero together, which happens when the projected top and
            // left edges are parallel; the fill then uses identity.
            var det1 = v1.X * v3.Y - v1.Y * v3.X;
            var det2 = v3.X * v1.Y - v3.Y * v1.X;
            if (det1 == 0 || det2 == 0)
                return Matrix3x2.Identity;

            float k1, k2;
            // Cramer's rule for v2 = k1·v1 + k2·v3. Example: a projected parallelogram has v2 = v1
            // + v3, giving k1 = k2 = 1, and the fitted map is then exact.
            k1 = (v2.X * v3.Y - v2.Y * v3.X) / det1;
            k2 = (v2.X * v1.Y - v2.Y * v1.X) / det2;

            // p1 and p2 are the scaled edge vectors, each cut back to the projected edge length
            // when longer, then turned into screen positions by adding o.
            p1 = (double)k1 * v1;
            p2 = (double)k2 * v3;
            if (v1.Length < p1.Length)
                p1 = v1;
            if (v3.Length < p2.Length)
                p2 = v3;
            p1 += o;
            p2 += o;

            // Rows (x, y, 1) for the top-right, bottom-left and top-left bound corners;
            // dstTransform lists p1, p2 and o in the same order, so srcInverse × dst sends each
            // source corner to its target.
            var srcTransform = new Matrix4(new float[] {
                topLeft.X + bounds.Width, topLeft.Y, 1.0f, 0.0f,
                topLeft.X, topLeft.Y + bounds.Height, 1.0f, 0.0f,
                topLeft.X, topLeft.Y, 1.0f, 0.0f,
                0.0f, 0.0f, 0.0f, 1.0f });

            var dstTransform = new Matrix4(new float[] {
                p1.X, p1.Y, 1.0f, 0.0f,
                p2.X, p2.Y, 1.0f, 0.0f,
                o.X, o.Y, 1.0f, 0.0f,
                0.0f, 0.0f, 0.0f, 1.0f });

            Matrix3x2 transform;
            try
            {
                // The third row carries the translation because the homogeneous 1 sits in the
                // third column; any exception from the inverse leaves identity.
                Matrix4 matrix = srcTransform.Inverse() * dstTransform;
                transform = new Matrix3x2(
                    matrix.M11,
                    matrix.M12,
                    matrix.M21,
                    matrix.M22,
                    matrix.M31,
                    matrix.M32);
            }
            catch
            {
                transform = Matrix3x2.Identity;
            }
            return transform;
        }

        #region Функции отображения линий, текста, полигонов, секторов

        /// <summary>
        /// Cylinder3D items are held back and drawn together after all other items through one
        /// SectorRenderer, so their faces can be ordered against each other; the rest draw
        /// themselves in collection order.
        /// </summary>
        protected override void DrawItems(ICollection items)
        {
            ArrayList sectors = new ArrayList();
            foreach (SceneItem item in items)
            {
                if (item is Cylinder3D)
                {
                    sectors.Add(item);
                    continue;
                }

                item.Draw2(this);
            }

            if (sectors.Count > 0)
            {
                SectorRenderer renderer = new SectorRenderer(this);
                renderer.DrawSectors(sectors);
            }
        }

        protected override void RenderPolyline(DrawingLine line, DrawingPointF[] points, bool closeStart, bool closeEnd, LineJoin lineJoin, bool transform)
        {
            // A null line draws nothing, even when points are given.
            if (line != null)
            {
                if (transform)
                {
                    points = TransformPoints(points);
                }

                StrokePolyline(line, points, closeStart, closeEnd, lineJoin);
            }
        }

        /// <summary>
        /// Draws an ellipse outline: the ellipse is built as a Bézier path in plane units, its
        /// control points are transformed, and the Béziers are rebuilt from them and closed.
        /// </summary>
        protected override void RenderLineSegment(DrawingLine line, DrawingPointF center, float rx, float ry)
        {
            if (line == null)
                return;

            // сначала преобразовываем
            GraphicsPath path = new GraphicsPath();

            path.AddEllipse(center.X - rx, center.Y - ry, 2.0f * rx, 2.0f * ry);

            DrawingPointF[] points = TransformPoints(path.PathPoints);
            // из эллипса опять создаем кривую Безье
            path.Dispose();
            path = new GraphicsPath();
            path.AddBeziers(points);
            path.CloseFigure();
            DrawShape(line, null, path);
        }

        /// <summary>
        /// AddCurve turns the cardinal spline into Bézier segments; their control points are
        /// transformed and a new path is built from them, drawn as an outline only.
        /// </summary>
        protected override void RenderCurve(DrawingLine line, float tension, DrawingPointF[] point2Ds)
        {
            // преобразовываем линии
            GraphicsPath path = new GraphicsPath();
            path.AddCurve(point2Ds, tension);

            var transformedPoints = TransformPoints(path.PathPoints);
            path.Dispose();
            path = new GraphicsPath();
            path.AddBeziers(transformedPoints);

            DrawShape(line, null, path);
        }

        protected override void RenderFilledPolygon(
            DrawingLine line,
            Backdrop fill,
            DrawingPointF[] points)
        {
            // A None fill skips the whole polygon, outline included.
            if (fill.GraphicsBackdropStyle == BackdropStyle.None)
                return;

            PlaneLightModel lightModel = null;

            // A light model is built only when directional light is on; RenderLitPolygon does not
            // read it when DirectionalLightRatio is 0.
            if (DirectionalLightRatio != 0)
            {
                lightModel = new PlaneLightModel(this, PlaneOrigin, PlaneAxisX, PlaneAxisY);
            }
            RenderLitPolygon(line, fill, points, DrawPolygonShape, FillLitPolygon, lightModel);
        }

        /// <summary>
        /// Back pieces draw before front pieces, so the front wall covers the back one where they
        /// overlap on screen.
        /// </summary>
        protected override void RenderFilledArc(DrawingLine line, Backdrop fill, DrawingPointF center, RectangleF bounds, float height, float startAngle, float sweepAngle, float topRadiusFactor)
        {
            EllipseArc arc = new EllipseArc(center, bounds, height, topRadiusFactor, startAngle, startAngle + sweepAngle);
            ArrayList frontArcs = new ArrayList();
            ArrayList backArcs = new ArrayList();

            SplitArc(arc, frontArcs, backArcs);

            foreach (EllipseArc back in backArcs)
            {
                RenderLitArc(line, fill, back, DrawArcShape, FillLitArc);
            }

            foreach (EllipseArc front in frontArcs)
            {
                RenderLitArc(line, fill, front, DrawArcShape, FillLitArc);
            }
        }

        protected override void RenderFilledSector(DrawingLine line, Backdrop fill, DrawingPointF center, float innerRx, float innerRy, float outerRx, float outerRy, float startAngle, float sweepAngle)
        {
            // Returns early when there is neither a visible fill nor a visible line.
            if ((fill == null || fill.GraphicsBackdropStyle == BackdropStyle.None) &&
                (line == null || line.Style == LineStyle.None))
            {
                return;
            }

            var sector = new SectorShape(center, innerRx, innerRy, outerRx, outerRy, startAngle, sweepAngle);
            PlaneLightModel lightModel = null;

            if (DirectionalLightRatio != 0)
            {
                lightModel = new PlaneLightModel(this, PlaneOrigin, PlaneAxisX, PlaneAxisY);
            }
            RenderLitSector(line, fill, sector, DrawSectorShape, lightModel);
        }

        /// <summary>
        /// Draws the curve as a ribbon extruded by width against the plane normal; see
        /// SplineRenderer.
        /// </summary>
        protected override void RenderFilledCurve(DrawingLine line, Backdrop fill, float width, float tension, DrawingPointF[] points)
        {
            SplineRenderer sd = new SplineRenderer(this);
            sd.DrawSpline3D(line, fill, tension, width, points);
        }

        /// <summary>
        /// Without directional light the polygon is drawn plainly. With an infinite light one power
        /// serves the whole plane: solid and pattern fills are recoloured, other fills are drawn
        /// and then covered by a black mask whose alpha grows as power drops, with picture fills
        /// getting a transparent mask. With a finite light each vertex gets its own power and
        /// colour, spread by FillLitPolygon as a path gradient.
        /// </summary>
        private void RenderLitPolygon(DrawingLine line, Backdrop fill, DrawingPointF[] points, DrawPolygonDelegate drawPolygon, FillPolygonDelegate fillPolygon, LightModel lightModel)
        {
            DrawingPointF[] transformed = TransformPoints(points);
            if (DirectionalLightRatio == 0)
            {
                drawPolygon.Invoke(line, fill, transformed);
            }
            else if (InfiniteLightSource)
            {
                float power = lightModel.GetInfiniteLightPower();

                if (fill.GraphicsBackdropStyle == BackdropStyle.Solid)
                {
                    Backdrop solid = fill.Clone() as Backdrop;
                    solid.GraphicsColor1 = LightModel.GetSpotlitColor(solid.GraphicsColor1, power);
                    drawPolygon.Invoke(line, solid, transformed);
                }
                else if (fill.GraphicsBackdropStyle == BackdropStyle.Pattern)
                {
                    Backdrop pattern = fill.Clone() as Backdrop;
                    pattern.GraphicsColor1 = LightModel.GetSpotlitColor(pattern.GraphicsColor1, power);
                    pattern.GraphicsColor2 = LightModel.GetSpotlitColor(pattern.GraphicsColor2, power);

                    drawPolygon.Invoke(line, pattern, transformed);
                }
                else
                {
                    drawPolygon.Invoke(line, fill, transformed);
                    Backdrop mask = new Backdrop(fill.GraphicsBackdropStyle == BackdropStyle.Picture ? Color.Transparent : LightModel.GetLightMaskingColor(power));
                    drawPolygon.Invoke(line, mask, transformed);
                }
            }
            else
            {
                // Powers come from the untransformed plane points, because the light model works
                // in plane coordinates.
                float[] powers = new float[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    powers[i] = lightModel.GetFiniteLightPower(points[i]);
                }

                Color[] colors = new Color[powers.Length];
                for (int i = 0; i < powers.Length; i++)
                {
                    // Non-solid fills get mask colours to lay over the fill drawn below; solid
                    // fills get lit copies of Color1 and are drawn by the gradient alone.
                    if (fill.GraphicsBackdropStyle != BackdropStyle.Solid)
                    {
                        colors[i] = LightModel.GetLightMaskingColor(powers[i]);
                        continue;
                    }

                    colors[i] = LightModel.GetSpotlitColor(fill.GraphicsColor1, powers[i]);
                }

                if (fill.GraphicsBackdropStyle != BackdropStyle.Solid)
                {
                    drawPolygon.Invoke(line, fill, transformed);
                }

                fillPolygon.Invoke(transformed, colors);
            }
        }

        /// <summary>
        /// Without light only drawArc runs. A solid fill is drawn entirely by fillArc, which
        /// computes lit colours itself; other fills are drawn first and fillArc then lays mask
        /// colours over them.
        /// </summary>
        private void RenderLitArc(DrawingLine line, Backdrop fill, EllipseArc arc, DrawArcDelegate drawArc, FillArcDelegate fillArc)
        {
            if (DirectionalLightRatio == 0)
            {
                drawArc.Invoke(line, fill, arc);
                return;
            }

            if (fill.GraphicsBackdropStyle == BackdropStyle.Solid)
            {
                fillArc.Invoke(fill, arc);
                return;
            }

            drawArc.Invoke(line, fill, arc);
            fillArc.Invoke(fill, arc);
        }

        /// <summary>
        /// Infinite light treats the sector like a lit polygon. For a finite light the sector is
        /// enclosed by a polygon of SectorLightAccuracy points on its outer arc, plus as many on
        /// its inner arc when it is not a full circle, and the sector path is filled with a path
        /// gradient over those points.
        /// </summary>
        private void RenderLitSector(
            DrawingLine line,
            Backdrop fill,
            SectorShape sector,
            DrawSectorDelegate drawSector,
            LightModel lightModel)
        {
            if (DirectionalLightRatio == 0)
            {
                drawSector.Invoke(line, fill, sector);
                return;
            }

            if (InfiniteLightSource)
            {
                float power = lightModel.GetInfiniteLightPower();
                if (fill.GraphicsBackdropStyle != BackdropStyle.Solid)
                {
                    drawSector.Invoke(line, fill, sector);

                    var maskColor = LightModel.GetLightMaskingColor(power);
                    var maskLine = new DrawingLine(maskColor);
                    var maskFill = new Backdrop(maskColor);
                    drawSector.Invoke(maskLine, maskFill, sector);
                }
                else
                {
                    var litColor = LightModel.GetSpotlitColor(fill.GraphicsColor1, power);
                    // A null outline is replaced by one in the lit colour.
                    var litLine = line ?? new DrawingLine(litColor);
                    var litFill = new Backdrop(litColor);
                    drawSector.Invoke(litLine, litFill, sector);
                }
                return;
            }

            // A sweep within 0.001 of a full turn counts as a whole circle: no inner points are
            // made and the gradient centres on the transformed sector centre.
            bool withCenter = Math.Abs(sector.sweepAngle - (2 * Math.PI)) < 1e-3;
            float step = sector.sweepAngle / (SectorLightAccuracy - 1);
            // The larger outer and smaller inner radius are divided by cos(step/2). Example: a
            // full turn gives step = 2π/9 ≈ 0.698 and cos(0.349) ≈ 0.94, so radii grow by about 6%
            // and the polygon's straight edges touch the outer arc instead of cutting inside it.
            float outerRadius = (float)(Math.Max(sector.outerRx, sector.outerRy) / Math.Cos(step / 2));
            float innerRadius = (float)(Math.Min(sector.innerRx, sector.innerRy) / Math.Cos(step / 2));
            var center = TransformPoints(new DrawingPointF[] { sector.center })[0];

            DrawingPointF[] outerPoints = new DrawingPointF[SectorLightAccuracy];
            DrawingPointF[] innerPoints = new DrawingPointF[SectorLightAccuracy];
            for (int i = 0; i < SectorLightAccuracy; ++i)
            {
                float cos = (float)Math.Cos(sector.startAngle + i * step);
                float sin = (float)Math.Sin(sector.startAngle + i * step);
                outerPoints[i] = new DrawingPointF(
                    sector.center.X + outerRadius * cos,
                    sector.center.Y + outerRadius * sin);
                if (!withCenter)
                {
                    innerPoints[i] = new DrawingPointF(
                        sector.center.X + innerRadius * cos,
                        sector.center.Y + innerRadius * sin);
                }
            }

            if (!withCenter)
            {
                // Reversing the inner points makes outer-then-inner one loop that runs out along
                // the outer arc and back along the inner one.
                Array.Reverse(innerPoints);
            }

            // Colours follow the path order: the first SectorLightAccuracy belong to outer points,
            // the rest to the reversed inner points.
            int colorCount = withCenter ? SectorLightAccuracy : 2 * SectorLightAccuracy;
            Color[] colors = new Color[colorCount];
            for (int i = 0; i < colorCount; i++)
            {
                float power;
                if (i < SectorLightAccuracy)
                    power = lightModel.GetFiniteLightPower(outerPoints[i]);
                else
                    power = lightModel.GetFiniteLightPower(innerPoints[i - SectorLightAccuracy]);

                if (fill.GraphicsBackdropStyle != BackdropStyle.Solid)
                    colors[i] = LightModel.GetLightMaskingColor(power);
                else
                    colors[i] = LightModel.GetSpotlitColor(fill.GraphicsColor1, power);
            }

            using (var gradientPath = new GraphicsPath())
            {
                gradientPath.AddLines(TransformPoints(outerPoints));
                if (!withCenter)
                {
                    gradientPath.AddLines(TransformPoints(innerPoints));
                }
                gradientPath.CloseAllFigures();

                // The centre colour is the light at the sector centre for a full circle, otherwise
                // the average of all point colours.
                Color avgColor;
                if (withCenter)
                {
                    float power = lightModel.GetFiniteLightPower(sector.center);
                    if (fill.GraphicsBackdropStyle != BackdropStyle.Solid)
                        avgColor = LightModel.GetLightMaskingColor(power);
                    else
                        avgColor = LightModel.GetSpotlitColor(fill.GraphicsColor1, power);
                }
                else
                {
                    avgColor = GeometryHelper.GetAverageColor(colors);
                }

                using (var sectorPath = sector.ToGraphicsPath(this))
                    this.canvas.FillPath(sectorPath, gradientPath,
                        withCenter ? (DrawingPointF?)center : null,
                        avgColor,
                        colors,
                        Matrix3x2.Identity);
            }
        }
        #endregion

        #region Низкоуровневые API отображения линий и фигур

        /// <summary>
        /// The fill is skipped when fill.Bounds is under one unit in width or height; the outline
        /// is drawn after the fill so it stays on top.
        /// </summary>
        private void DrawShape(DrawingLine line, Backdrop fill, GraphicsPath path)
        {
            if (fill != null)
            {
                if (fill.Bounds.Width >= 1.0f)
                {
                    if (fill.Bounds.Height >= 1.0f)
                    {
                        FillShape(fill, path);
                    }
                }
            }

            if (line != null)
            {
                canvas.DrawPath(path, line.Color, line.Weight, line.Style);
            }
        }

        /// <summary>
        /// Picks a canvas fill call by backdrop style. Solid and None both fill with Color1.
        /// Gradient and Picture fills take their geometry from GetFillTransform so it follows the
        /// plane.
        /// </summary>
        private void FillShape(Backdrop fill, GraphicsPath path)
        {
            if ((fill.GraphicsBackdropStyle == BackdropStyle.Solid) || (fill.GraphicsBackdropStyle == BackdropStyle.None))
            {
                canvas.FillPath(path, fill.GraphicsColor1);
            }
            else if (fill.GraphicsBackdropStyle == BackdropStyle.Pattern)
            {
                canvas.FillPath(path, fill.Pattern, fill.GraphicsColor1, fill.GraphicsColor2);
            }
            else
            {
                Matrix3x2 transform = GetFillTransform(fill);

                if (fill.GraphicsBackdropStyle == BackdropStyle.Gradient)
                {
                    // Linear gradient angles: DiagonalDown 45°, DiagonalUp −45°, Horizontal 0°,
                    // Vertical 90°; an inverted y axis negates the angle.
                    if (fill.Gradient == GradientType.DiagonalDown
                        || fill.Gradient == GradientType.DiagonalUp
                        || fill.Gradient == GradientType.Horizontal
                        || fill.Gradient == GradientType.Vertical)
                    {
                        float angle;
                        switch (fill.Gradient)
                        {
                            case GradientType.DiagonalDown:
                                angle = 45;
                                break;
                            case GradientType.DiagonalUp:
                                angle = -45;
                                break;
                            case GradientType.Horizontal:
                                angle = 0;
                                break;
                            case GradientType.Vertical:
                                angle = 90;
                                break;
                            default:
                                throw new InvalidOperationException("unknown GradientType");
                        }

                        if (fill.IsInvertedY)
                        {
                            angle = -angle;
                        }

                        canvas.FillPath(path, fill.Bounds, new[] { fill.GraphicsColor1, fill.GraphicsColor2 }, null, angle, transform);
                    }
                    else if (fill.Gradient == GradientType.FromCenter || fill.Gradient == GradientType.FromCorner)
                    {
                        // FromCenter and FromCorner both become a radial gradient over a circle
                        // centred on the bounds with radius half the diagonal. Example: bounds
                        // 60×80 give radius 50. Gradient types outside both lists draw nothing.
                        RectangleF bounds = fill.Bounds;
                        DrawingPointF center = new DrawingPointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
                        float radius = (float)(Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height) / 2);
                        if (radius <= 0) { radius = 1; }

                        using (GraphicsPath ellipse = new GraphicsPath())
                        {
                            ellipse.AddEllipse(center.X - radius, center.Y - radius, 2.0f * radius, 2.0f * radius);
                            canvas.FillPath(path, ellipse, center, fill.GraphicsColor1, new[] { fill.GraphicsColor2 }, transform);
                        }
                    }
                }
                else if (fill.GraphicsBackdropStyle == BackdropStyle.Picture)
                {
                    if (fill.Picture != null)
                    {
                        bool isTiled = false;

                        var rect = fill.Bounds;
                        Matrix3x2 mt = Matrix3x2.Identity;
                        // Stretched scales the image to the bounds size, Tiled sets the tiling
                        // flag, and other alignments leave the scale at identity.
                        switch (fill.PictureAlignment)
                        {
                            case PicturePutStyle.Stretched:
                                mt = new Matrix3x2(
                                    (float)rect.Width / fill.Picture.Width, 0,
                                    0, (float)rect.Height / fill.Picture.Height,
                                    0, 0);
                                break;
                            case PicturePutStyle.Tiled:
                                isTiled = true;
                                break;
                        }

                        // With inverted y the image is mirrored about the bounds' middle and
                        // shifted so its top lands on the bounds' bottom. Example: bounds Y = 10,
                        // height 50: image y 0 maps to 60 and y 50 maps to 10.
                        if (fill.IsInvertedY)
                        {
                            Matrix3x2 mt2 = new Matrix3x2(
                                1, 0,
                                0, -1,
                                0, 2 * rect.Y + rect.Height);
                            mt = Matrix3x2.Multiply(mt, mt2);

                            Matrix3x2 mt3 = new Matrix3x2(
                                1, 0,
                                0, 1,
                                rect.Location.X, -rect.Location.Y);
                            mt = Matrix3x2.Multiply(mt, mt3);
                        }
                        else
                        {
                            Matrix3x2 mt2 = new Matrix3x2(
                                1, 0,
                                0, 1,
                                rect.Location.X, rect.Location.Y);
                            mt = Matrix3x2.Multiply(mt, mt2);
                        }

                        // сначала требуемое преобразование, а потом перевод в координаты устройства
                        transform = Matrix3x2.Multiply(mt, transform);
                        // Alpha in 0–255 is passed as a 0–1 opacity.
                        canvas.FillPath(path, fill.Picture, isTiled, fill.Alpha / 255F, transform);
                    }
                }
            }
        }

        private void StrokePolyline(DrawingLine line, DrawingPointF[] points, bool closeStart, bool closeEnd)
        {
            // Miter joins are the default for label borders and ribbon edges.
            StrokePolyline(line, points, closeStart, closeEnd, LineJoin.Miter);
        }

        private void StrokePolyline(DrawingLine line, DrawingPointF[] points, bool closeStart, bool closeEnd, LineJoin lineJoin)
        {
            if (line != null)
            {
                canvas.DrawPolyline(points, line.Color, line.Weight,
                    line.Style, closeStart, closeEnd, lineJoin);
            }
        }

        private delegate void DrawPolygonDelegate(DrawingLine lineStyle, Backdrop fillStyle, DrawingPointF[] polygon);

        /// <summary>
        /// Points are taken as already in screen space. The outline is closed at both ends with
        /// round joins, unlike StrokePolyline's miter default.
        /// </summary>
        private void DrawPolygonShape(DrawingLine line, Backdrop fill, DrawingPointF[] points)
        {
            if (fill != null)
            {
                if (fill.Bounds.Width >= 1.0f)
                {
                    if (fill.Bounds.Height >= 1.0f)
                    {
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            path.AddPolygon(points);
                            FillShape(fill, path);
                        }
                    }
                }
            }

            if (line != null)
            {
                canvas.DrawPolyline(points, line.Color, line.Weight,
                    line.Style, true, true, LineJoin.Round);
            }
        }

        private delegate void FillPolygonDelegate(DrawingPointF[] polygon, Color[] colors);

        private delegate void DrawArcDelegate(DrawingLine lineStyle, Backdrop fillStyle, EllipseArc polygon);

        private void DrawArcShape(DrawingLine line, Backdrop fill, EllipseArc arc)
        {
            // EllipseArc builds its path against the current plane, so the plane must be set
            // before the call.
            using (GraphicsPath path = arc.ToGraphicsPath(this))
            {
                DrawShape(line, fill, path);
            }
        }

        private delegate void FillArcDelegate(Backdrop fillStyle, EllipseArc polygon);

        private delegate void DrawSectorDelegate(DrawingLine lineStyle, Backdrop fillStyle, SectorShape sector);

        private void DrawSectorShape(DrawingLine line, Backdrop fill, SectorShape sector)
        {
            using (GraphicsPath path = sector.ToGraphicsPath(this))
            {
                DrawShape(line, fill, path);
            }
        }

        /// <summary>
        /// Path gradient whose boundary is the polygon itself: colours are paired with vertices by
        /// index, and the centre gets their average.
        /// </summary>
        private void FillLitPolygon(DrawingPointF[] points, Color[] colors)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddPolygon(points);
                this.canvas.FillPath(path, path, null,
                    GeometryHelper.GetAverageColor(colors),
                    colors,
                    Matrix3x2.Identity);
            }
        }

        /// <summary>
        /// Fills the curved wall of a cylinder or cone piece with lit colours, only when
        /// DirectionalLightRatio is positive. The screen positions of the arc centre at the base
        /// and at the apex, or top for a cylinder, come from moving the plane up and back. A
        /// cylinder gets a linear gradient along its chord; a cone gets a path gradient centred on
        /// the projected apex.
        /// </summary>
        private void FillLitArc(Backdrop fill, EllipseArc arc)
        {
            Vector3d origin = PlaneOrigin;
            Vector3d axisX = PlaneAxisX;
            Vector3d axisY = PlaneAxisY;
            Vector3d normal = PlaneNormal;
            float topRadiusFactor = arc.TopRadiusFactor;
            float height = arc.Height;
            // The cone apex lies at height / (1 − topRadiusFactor). Example: height 10 and factor
            // 0.5 give 20; a factor of 1 is a cylinder, whose top height is used instead.
            float apexHeight = topRadiusFactor == 1f ? height : height / (1f - topRadiusFactor);
            DrawingPointF[] centerPoints = new DrawingPointF[] { arc.Center };
            DrawingPointF bottomCenter = TransformPoints(centerPoints)[0];
            SetPlane(origin + normal * apexHeight, axisX, axisY);
            DrawingPointF topCenter = TransformPoints(centerPoints)[0];
            SetPlane(origin, axisX, axisY);

            if (DirectionalLightRatio > 0f)
            {
                DrawingPointF[] points;
                float[] powers;
                CalculateArcLight(arc, out points, out powers);

                Color[] colors = new Color[powers.Length];
                for (int i = 0; i < powers.Length; i++)
                {
                    colors[i] = fill.GraphicsBackdropStyle == BackdropStyle.Solid
                        ? LightModel.GetSpotlitColor(fill.GraphicsColor1, powers[i])
                        : LightModel.GetLightMaskingColor(powers[i]);
                }

                // The gradient rectangle is chord length by wall height, placed in the plane
                // spanned by the chord direction and the normal; the finally block restores the
                // original plane even if fitting throws.
                if (topRadiusFactor == 1f)
                {
                    RectangleF bounds;
                    Matrix3x2 transform = Matrix3x2.Identity;
                    try
                    {
                        Vector3d start = origin + axisX * points[0].X + axisY * points[0].Y;
                        Vector3d direction = axisX * (points[points.Length - 1].X - points[0].X) + axisY * (points[points.Length - 1].Y - points[0].Y);
                        float length = direction.Length;
                        direction /= length;
                        Backdrop fitted = fill.Clone() as Backdrop;
                        bounds = new RectangleF(0f, 0f, length, height);
                        fitted.FitToRectangle(bounds);
                        SetPlane(start, direction, normal);
                        transform = GetFillTransform(fitted);
                    }
                    finally
                    {
                        SetPlane(origin, axisX, axisY);
                    }

                    // Positions are each point's offset along an axis derived from the projected
                    // bottom-to-top centre vector, divided by the last point's offset. The loop
                    // runs backwards so that divisor is computed first. Example: offsets 0, 3, 6
                    // give 0, 0.5, 1.
                    points = TransformPoints(points);
                    float[] positions = new float[points.Length];
                    Point2d2 axis = !(new Point2d2(topCenter) - new Point2d2(bottomCenter));
                    bool valid = true;
                    for (int i = points.Length - 1; i >= 0; i--)
                    {
                        positions[i] = Convert.ToSingle(ProjectOnAxis(axis, new Point2d2(points[i]) - new Point2d2(points[0])));
                        // A last offset of zero or NaN cannot scale the others; the wall then gets
                        // a solid fill in the first colour.
                        if (0f == positions[points.Length - 1])
                        {
                            valid = false;
                            break;
                        }
                        if (float.IsNaN(positions[points.Length - 1]))
                        {
                            valid = false;
                            break;
                        }
                        if (i + 1 != points.Length)
                        {
                            positions[i] /= positions[points.Length - 1];
                        }
                    }
                    // Pins the last stop at exactly 1.
                    positions[points.Length - 1] = 1f;

                    if (valid && bounds != RectangleF.Empty)
                    {
                        using (GraphicsPath path = arc.ToGraphicsPath(this))
                        {
                            canvas.FillPath(path, bounds, colors, positions, 0f, transform);
                        }
                    }
                    else
                    {
                        using (GraphicsPath path = arc.ToGraphicsPath(this))
                        {
                            canvas.FillPath(path, colors[0]);
                        }
                    }
                }
                else if (points.Length != 0)
                {
                    // The gradient outline follows the sample points and closes through the
                    // projected apex, which is also the gradient centre.
                    using (GraphicsPath gradientPath = new GraphicsPath())
                    {
                        gradientPath.AddLines(TransformPoints(points));
                        gradientPath.AddLine(gradientPath.GetLastPoint(), topCenter);
                        gradientPath.CloseAllFigures();
                        using (GraphicsPath path = arc.ToGraphicsPath(this))
                        {
                            canvas.FillPath(path, gradientPath, topCenter, GeometryHelper.GetAverageColor(colors), colors, Matrix3x2.Identity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Samples the arc at evenly spaced parametric angles and returns each point's offset from
        /// the arc centre and its light power; a sweep under 0.1 radian uses only the two end
        /// points.
        /// </summary>
        private void CalculateArcLight(EllipseArc arc, out DrawingPointF[] points, out float[] powers)
        {
            float rx = arc.Rx;
            float ry = arc.Ry;
            double startAngle = arc.StartAngle;
            double sweepAngle = arc.SweepAngle;
            float topRadiusFactor = arc.TopRadiusFactor;
            int count = sweepAngle < 0.1 ? 2 : SectorLightAccuracy;
            points = new DrawingPointF[count];
            powers = new float[count];
            float normalShift = 0f;
            // For a cone the normal gains a component along the plane normal of (1 − f)·r²/h, with
            // r the mean radius, matching the slope of the cone's side. Example: r = 10, h = 10, f
            // = 0.5 gives a shift of 5.
            if (topRadiusFactor != 1f)
            {
                float radius = (rx + ry) / 2f;
                normalShift = (1f - topRadiusFactor) * radius * radius / arc.Height;
            }
            float step = (float)(sweepAngle / (count - 1));
            // Cone sample points are pushed out by 1/cos(step/2) so the polygon through them
            // encloses the curved outline; cylinders keep the exact points.
            float correction = topRadiusFactor < 1f ? (float)Math.Cos(step / 2f) : 1f;
            for (int i = 0; i < count; i++)
            {
                DrawingPointF point = new DrawingPointF((float)(rx * Math.Cos(startAngle + i * step)), (float)(ry * Math.Sin(startAngle + i * step)));
                points[i] = new DrawingPointF(point.X / correction, point.Y / correction);
                Vector3d normal = PlaneAxisX * point.X + PlaneAxisY * point.Y + PlaneNormal * normalShift;
                normal /= normal.Length;
                // Normals are flipped for inner walls and again in a left-handed world, so the two
                // flips cancel.
                if (!arc.IsOuterNormal)
                {
                    normal = -normal;
                }
                if (LeftHandWorld)
                {
                    normal = -normal;
                }
                Vector3d light;
                // An infinite light uses one fixed direction; a finite one points from the rim
                // point on the base plane toward LightSource.
                if (InfiniteLightSource)
                {
                    light = NormalizedLightSource;
                }
                else
                {
                    Vector3d surfacePoint = PlaneOrigin + PlaneAxisX * (arc.Center.X + point.X) + PlaneAxisY * (arc.Center.Y + point.Y);
                    light = LightSource - surfacePoint;
                    light /= light.Length;
                }
                powers[i] = LightModel.GetLightPower(light, normal, DirectionalLightRatio);
            }
        }

        /// <summary>
        /// Ring sector in plane coordinates with angles in radians; inner radii of zero give a
        /// plain pie slice.
        /// </summary>
        private struct SectorShape
        {
            public DrawingPointF center;
            public float innerRx;
            public float innerRy;
            public float outerRx;
            public float outerRy;
            public float startAngle;
            public float sweepAngle;

            public SectorShape(DrawingPointF center, float innerRx, float innerRy, float outerRx, float outerRy, float startAngle, float sweepAngle)
            {
                this.center = center;
                this.innerRx = innerRx;
                this.innerRy = innerRy;
                this.outerRx = outerRx;
                this.outerRy = outerRy;
                this.startAngle = startAngle;
                this.sweepAngle = sweepAngle;
            }
            /// <summary>
            /// Builds the sector outline in screen space for the current plane. A full circle
            /// starting at 0 becomes two closed ellipses, hole then outer, instead of a sector;
            /// zero or negative outer radii throw.
            /// </summary>
            public GraphicsPath ToGraphicsPath(Renderer3d device)
            {
                if (outerRx <= 0f)
                {
                    throw new ArgumentOutOfRangeException("outerRx");
                }
                if (outerRy <= 0f)
                {
                    throw new ArgumentOutOfRangeException("outerRy");
                }

                // преобразовываем значения в градусы
                float startDegrees = (float)((180.0f * startAngle) / Math.PI);
                float sweepDegrees = (float)((180.0f * sweepAngle) / Math.PI);

                GraphicsPath result = new GraphicsPath();

                // рисуем только эллиптическую область
                if ((startAngle == 0f) && (sweepAngle == (float)(2.0 * Math.PI)))
                {
                    GraphicsPath inner, outer;

                    // A hole is added only when both inner radii are positive.
                    if ((innerRx > 0f) && (innerRy > 0f))
                    {
                        inner = new GraphicsPath();
                        inner.AddEllipse(center.X - innerRx, center.Y - innerRy,
                            2.0f * innerRx, 2.0f * innerRy);

                        DrawingPointF[] innerPoints = device.TransformPoints(inner.PathPoints);
                        inner.Dispose();
                        inner = new GraphicsPath();
                        inner.AddBeziers(innerPoints);
                        inner.CloseFigure();
                        result.AddPath(inner, true);
                    }

                    outer = new GraphicsPath();
                    outer.AddEllipse(center.X - outerRx, center.Y - outerRy, 2.0f * outerRx, 2.0f * outerRy);
                    DrawingPointF[] outerPoints = device.TransformPoints(outer.PathPoints);
                    // из эллипса опять создаем кривую Безье
                    outer.Dispose();
                    outer = new GraphicsPath();
                    outer.AddBeziers(outerPoints);
                    outer.CloseFigure();
                    result.AddPath(outer, true);
                }
                else // Рисуем секторную прослойку (сектор с учетом внутреннего круга)
                {
                    // сначала внешний обвод
                    GraphicsPath outer = new GraphicsPath();
                    // The outer arc is built first but added last, reversed, so the outline runs
                    // along the inner arc (or from the centre), across to the outer arc's end, and
                    // back along the outer arc before closing.
                    outer.AddArc(center.X - outerRx, center.Y - outerRy, 2.0f * outerRx, 2.0f * outerRy, startDegrees, sweepDegrees);
                    DrawingPointF[] points = device.TransformPoints(outer.PathPoints);

                    outer.Dispose();
                    outer = new GraphicsPath();
                    outer.AddBeziers(points);

                    if ((innerRx > 0f) && (innerRy > 0f))
                    {
                        // потом внутренний
                        GraphicsPath inner = new GraphicsPath();
                        inner.AddArc(center.X - innerRx, center.Y - innerRy, 2.0f * innerRx, 2.0f * innerRy, startDegrees, sweepDegrees);
                        points = device.TransformPoints(inner.PathPoints);

                        inner.Dispose();
                        inner = new GraphicsPath();
                        inner.AddBeziers(points);
                        result.AddPath(inner, true);

                        // соединяем линией
                        if ((result.PathPoints.Length > 0) && (outer.PathPoints.Length > 0))
                        {
                            // Joins the end of the inner arc to the end of the outer arc, where
                            // the reversed outer arc begins.
                            result.AddLine(result.GetLastPoint(), outer.GetLastPoint());
                        }
                    }
                    else
                    {
                        // Without a hole the outline starts at the transformed centre, giving a
                        // pie slice.
                        DrawingPointF[] centerPoints = new DrawingPointF[] { center };
                        centerPoints = device.TransformPoints(centerPoints);
                        result.AddLines(centerPoints);
                    }

                    outer.Reverse();
                    result.AddPath(outer, true);
                    result.CloseAllFigures();
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Builds two axes perpendicular to vector and to each other, ordered so their cross
        /// product points along vector, and asks whether that plane through PlaneOrigin faces the
        /// observer. The (0, z, −y) choice covers vectors on the Z axis, where (y, −x, 0) would be
        /// zero.
        /// </summary>
        protected override bool IsVectorFacingObserver(Vector3d vector)
        {
            Vector3d first;
            if (vector.X != 0f || vector.Y != 0f)
            {
                first = new Vector3d(vector.Y, -vector.X, 0f);
            }
            else
            {
                first = new Vector3d(0f, vector.Z, -vector.Y);
            }
            Vector3d second = vector ^ first;
            return IsPlaneFacingObserver(PlaneOrigin, first, second);
        }

        /// <summary>
        /// Projects the origin and both axis tips and checks the winding of the projected axes: a
        /// non-negative Z of their cross product counts as facing, so an edge-on plane counts as
        /// facing too.
        /// </summary>
        protected override bool IsPlaneFacingObserver(Vector3d origin, Vector3d axisX, Vector3d axisY)
        {
            Vector3d projectedOrigin = ProjectPoint(origin);
            Vector3d projectedX = ProjectPoint(origin + axisX) - projectedOrigin;
            Vector3d projectedY = ProjectPoint(origin + axisY) - projectedOrigin;
            return (projectedX ^ projectedY).Z >= 0f;
        }

        /// <summary>
        /// All view and plane matrices kept in one struct, so saving the renderer state is a single
        /// copy.
        /// </summary>
        private struct RenderState2
        {
            public Vector3d Observer;
            public Matrix4 Planificator;
            public Matrix4 Transform3d;
            public Matrix4 Transform2d;
            public Matrix4 Transform3dFull;
            public Matrix3x2 TransformGdi;
        }

        /// <summary>
        /// Written by SetPlane; read by ToPlaneSpace and by the secant-angle calculations.
        /// </summary>
        internal Matrix4 PlaneMatrix
        {
            get
            {
                return state.Planificator;
            }
            set
            {
                state.Planificator = value;
            }
        }

        /// <summary>
        /// Rotation and projection in scene units without the display step; set by
        /// ApplyViewSettings.
        /// </summary>
        internal Matrix4 Transform3d2
        {
            get
            {
                return state.Transform3d;
            }
            set
            {
                state.Transform3d = value;
            }
        }

        private Vector3d Observer
        {
            get
            {
                return state.Observer;
            }
            set
            {
                state.Observer = value;
            }
        }

        /// <summary>
        /// Матрица уменьшения/увеличения картинки до размеров клиента
        /// </summary>
        private Matrix4 Transform2d
        {
            get
            {
                return state.Transform2d;
            }
            set
            {
                state.Transform2d = value;
            }
        }

        /// <summary>
        /// Transform3d2 followed by Transform2d; SetPlane combines it with the plane matrix.
        /// </summary>
        private Matrix4 Transform3dFull
        {
            get
            {
                return state.Transform3dFull;
            }
            set
            {
                state.Transform3dFull = value;
            }
        }

        /// <summary>
        /// Affine 2-D map from plane units to screen pixels; used by TransformPoints outside
        /// perspective, by non-perspective fills, and inverted for hit areas.
        /// </summary>
        private Matrix3x2 TransformGdi
        {
            get
            {
                return state.TransformGdi;
            }
            set
            {
                state.TransformGdi = value;
            }
        }

        /// <summary>
        /// Light arithmetic shared by polygon, sector and arc shading; for unit vectors a power
        /// runs from 1 in full light down to 1 − ratio for surfaces turned away.
        /// </summary>
        private abstract class LightModel
        {
            public abstract float GetInfiniteLightPower();

            public abstract float GetFiniteLightPower(DrawingPointF point);

            /// <summary>
            /// Cosine between light and normal, clamped at 0, blended by the ratio. Example: ratio
            /// 0.6 and cosine 0.5 give 1 + 0.6·(−0.5) = 0.7; a surface facing away gives 0.4; ratio
            /// 0 always gives 1.
            /// </summary>
            public static float GetLightPower(Vector3d v, Vector3d normal, float directionalLightRatio)
            {
                float cos = normal * v;
                if (cos < 0f)
                {
                    cos = 0f;
                }
                return 1f + directionalLightRatio * (cos - 1f);
            }

            /// <summary>
            /// Black with alpha 256·(1 − power) capped at 255. Example: power 0.7 gives alpha 76;
            /// power 1 gives a fully transparent mask; NaN counts as 0 and gives opaque black.
            /// </summary>
            public static Color GetLightMaskingColor(float lightPower)
            {
                if (float.IsNaN(lightPower))
                {
                    lightPower = 0f;
                }
                return Color.FromArgb(Math.Min((int)(256f * (1f - lightPower)), 255), Color.Black);
            }

            /// <summary>
            /// Scales the RGB channels by the power and keeps alpha. Example: (200, 100, 50) at 0.5
            /// becomes (100, 50, 25); NaN counts as 0 and gives black.
            /// </summary>
            public static Color GetSpotlitColor(Color color, float light)
            {
                if (float.IsNaN(light))
                {
                    light = 0f;
                }
                return Color.FromArgb(color.A, (int)(light * color.R), (int)(light * color.G), (int)(light * color.B));
            }
        }

        /// <summary>
        /// Lighting for one flat plane: the unit normal is fixed at construction and the power for
        /// an infinite light is computed once.
        /// </summary>
        private class PlaneLightModel : LightModel
        {
            private Vector3d axisX;
            private Vector3d axisY;
            private Vector3d normal;
            private float directionalLightRatio;
            private bool infiniteLightSource;
            private Vector3d lightOffset;
            private float infiniteLightPower;

            private PlaneLightModel()
            {
            }

            public PlaneLightModel(Renderer3d device, Vector3d origin, Vector3d ortX, Vector3d ortY)
            {
                axisX = ortX;
                axisY = ortY;
                // Unit normal from ortX × ortY, flipped for a left-handed world.
                normal = ortX ^ ortY;
                normal /= normal.Length;
                if (device.LeftHandWorld)
                {
                    normal = -normal;
                }
                directionalLightRatio = device.DirectionalLightRatio;
                infiniteLightSource = device.InfiniteLightSource;
                // Vector from the plane origin to the light; GetFiniteLightPower subtracts a
                // point's plane offset from it to get the direction from that point.
                lightOffset = device.LightSource + -origin;
                if (infiniteLightSource)
                {
                    infiniteLightPower = LightModel.GetLightPower(device.NormalizedLightSource, normal, directionalLightRatio);
                }
            }

            public override float GetInfiniteLightPower()
            {
                return infiniteLightPower;
            }

            public override float GetFiniteLightPower(DrawingPointF point)
            {
                Vector3d light = lightOffset + -(axisX * point.X + axisY * point.Y);
                light /= light.Length;
                return LightModel.GetLightPower(light, normal, directionalLightRatio);
            }
        }

        /// <summary>
        /// Draws a spline as a ribbon between the current plane and a copy shifted by width against
        /// the plane normal. The plane is captured at construction, and each segment sets it back
        /// after drawing.
        /// </summary>
        private sealed class SplineRenderer
        {
            private Renderer3d device;
            private Vector3d origin;
            private Vector3d axisX;
            private Vector3d axisY;
            private Vector3d normal;

            public SplineRenderer(Renderer3d device)
            {
                this.device = device;
                origin = device.PlaneOrigin;
                axisX = device.PlaneAxisX;
                axisY = device.PlaneAxisY;
                normal = device.PlaneNormal;
            }

            public void DrawSpline3D(DrawingLine lineStyle, Backdrop fillStyle, float tension, float width, DrawingPointF[] points2D)
            {
                if (lineStyle == null)
                {
                    if (fillStyle == null)
                    {
                        return;
                    }
                }

                Backdrop fill;
                // Non-solid fills are reduced to a solid fill of their first colour.
                if (fillStyle != null && fillStyle.GraphicsBackdropStyle != BackdropStyle.Solid)
                {
                    fill = new Backdrop(fillStyle.GraphicsColor1);
                }
                else
                {
                    fill = fillStyle;
                }

                // Segments are drawn in SegmentComparer order, so later ones paint over earlier
                // ones.
                ArrayList segments = SplitIntoSegments(points2D, tension);
                segments.Sort(new SegmentComparer(device));
                foreach (SplineSegment segment in segments)
                {
                    segment.Draw(device, lineStyle, fill, width);
                }
            }

            /// <summary>
            /// Flattens the curve into points and groups runs in which both the facing side and the
            /// vertical direction stay the same. A new segment starts at the previous point, so
            /// neighbouring segments share an endpoint.
            /// </summary>
            private ArrayList SplitIntoSegments(DrawingPointF[] points, float tension)
            {
                ArrayList segments = new ArrayList();
                DrawingPointF[] flattened;
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddCurve(points, tension);
                    path.Flatten(SplineApproximatePrecision);
                    flattened = (DrawingPointF[])path.PathPoints.Clone();
                }

                if (flattened == null)
                {
                    return segments;
                }

                SplineSegment segment = new SplineSegment(this, flattened[0], flattened[1]);
                for (int i = 2; i < flattened.Length; i++)
                {
                    if (!segment.Union(flattened[i]))
                    {
                        segments.Add(segment);
                        segment = new SplineSegment(this, flattened[i - 1], flattened[i]);
                    }
                }
                segments.Add(segment);
                return segments;
            }

            /// <summary>
            /// One run of flattened points. points holds an ArrayList while Union grows it and a
            /// DrawingPointF array once Draw has run; GetLightPowers and FillLit read the array
            /// form, so they work only after Draw's conversion.
            /// </summary>
            internal sealed class SplineSegment
            {
                private SplineRenderer renderer;
                private object points;
                private bool facesObserver;
                private Direction direction;
                private DrawingPointF lastPoint;
                private DrawingPointF nextPoint;
                private DrawingPointF center;

                public DrawingPointF Center
                {
                    get
                    {
                        return center;
                    }
                }

                /// <summary>
                /// Facing comes from the first step's direction in 3-D and the plane normal;
                /// Direction records whether y rises (or stays) or falls.
                /// </summary>
                public SplineSegment(SplineRenderer render, DrawingPointF x1, DrawingPointF x2)
                {
                    renderer = render;
                    Vector3d start = new Vector3d(x1.X, x1.Y, render.origin.Z);
                    Vector3d step = render.axisX * (x2.X - x1.X) + render.axisY * (x2.Y - x1.Y);
                    facesObserver = render.device.IsPlaneOrientedToObserver(start, render.normal, step);
                    ArrayList list = new ArrayList();
                    list.Add(x1);
                    list.Add(x2);
                    points = list;
                    lastPoint = x2;
                    nextPoint = DrawingPointF.Empty;
                    center = new DrawingPointF((x1.X + x2.X) / 2f, (x1.Y + x2.Y) / 2f);
                    direction = x2.Y - x1.Y >= 0f ? Direction.Up : Direction.Down;
                }

                /// <summary>
                /// Accepts xi only when the step to it keeps the same facing and vertical
                /// direction; otherwise xi is kept as nextPoint for lighting the last vertex and
                /// false ends the segment.
                /// </summary>
                public bool Union(DrawingPointF xi)
                {
                    Vector3d start = new Vector3d(lastPoint.X, lastPoint.Y, renderer.origin.Z);
                    Vector3d step = renderer.axisX * (xi.X - lastPoint.X) + renderer.axisY * (xi.Y - lastPoint.Y);
                    bool facing = renderer.device.IsPlaneOrientedToObserver(start, renderer.normal, step);
                    Direction stepDirection = xi.Y - lastPoint.Y >= 0f ? Direction.Up : Direction.Down;
                    ArrayList list = (ArrayList)points;
                    if (facesObserver != facing || direction != stepDirection)
                    {
                        nextPoint = xi;
                        return false;
                    }
                    list.Add(xi);
                    lastPoint = xi;
                    // Running mean of the points. Example: centre (1, 1) of two points plus (4, 4)
                    // gives count 3 and centre (2, 2).
                    float count = list.Count;
                    center.X = (center.X * (count - 1f) + lastPoint.X) / count;
                    center.Y = (center.Y * (count - 1f) + lastPoint.Y) / count;
                    return true;
                }

                /// <summary>
                /// Unit normal of the ribbon wall: the plane normal crossed with the unit step
                /// direction, reversed when the segment faces away.
                /// </summary>
                private Vector3d GetNormal(DrawingPointF from, DrawingPointF to)
                {
                    Vector3d tangent = renderer.axisY * 0f + renderer.axisX * (to.X - from.X) + renderer.axisY * (to.Y - from.Y);
                    tangent /= tangent.Length;
                    Vector3d normal = renderer.normal ^ tangent;
                    normal /= normal.Length;
                    if (!facesObserver)
                    {
                        return -normal;
                    }
                    return normal;
                }

                /// <summary>
                /// Each vertex is lit with the wall normal of the step to the next point; the last
                /// vertex uses nextPoint, and when there is none it copies the previous power.
                /// </summary>
                private float[] GetLightPowers(ProjectionRenderer device)
                {
                    DrawingPointF[] segmentPoints = points as DrawingPointF[];
                    float[] powers = new float[segmentPoints.Length];
                    for (int i = 0; i < segmentPoints.Length; i++)
                    {
                        DrawingPointF point = segmentPoints[i];
                        DrawingPointF next = i + 1 < segmentPoints.Length ? segmentPoints[i + 1] : nextPoint;
                        if (i + 1 == segmentPoints.Length && nextPoint == DrawingPointF.Empty)
                        {
                            powers[i] = powers[i - 1];
                            break;
                        }
                        Vector3d normal = GetNormal(point, next);
                        if (device.InfiniteLightSource)
                        {
                            powers[i] = LightModel.GetLightPower(device.NormalizedLightSource, normal, device.DirectionalLightRatio);
                        }
                        else
                        {
                            Vector3d surfacePoint = renderer.origin + renderer.axisX * point.X + renderer.axisY * point.Y;
                            Vector3d light = device.LightSource + -surfacePoint;
                            light /= light.Length;
                            powers[i] = LightModel.GetLightPower(light, normal, device.DirectionalLightRatio);
                        }
                    }
                    return powers;
                }

                /// <summary>
                /// Solid fills give lit copies of fill.Color; other styles give mask colours.
                /// </summary>
                private Color[] GetColors(Backdrop fill, float[] powers)
                {
                    Color[] colors = new Color[powers.Length];
                    for (int i = 0; i < powers.Length; i++)
                    {
                        if (fill.Style == BackdropStyle.Solid)
                        {
                            colors[i] = LightModel.GetSpotlitColor(fill.Color, powers[i]);
                        }
                        else
                        {
                            colors[i] = LightModel.GetLightMaskingColor(powers[i]);
                        }
                    }
                    return colors;
                }

                /// <summary>
                /// Signed distance of each point along the line from the first to the last point.
                /// Example: first (0, 0), last (10, 0): a point (4, 3) gives 4.
                /// </summary>
                private double[] GetOffsets(DrawingPointF[] linePoints)
                {
                    int count = linePoints.Length;
                    double[] offsets = new double[count];
                    Point2d2 axis = (Point2d2)linePoints[count - 1] - (Point2d2)linePoints[0];
                    axis /= (double)axis.Length;
                    for (int i = 0; i < count; i++)
                    {
                        Point2d2 vector = (Point2d2)linePoints[i] - (Point2d2)linePoints[0];
                        offsets[i] = Renderer3d.ProjectOnAxis(axis, vector);
                    }
                    return offsets;
                }

                /// <summary>
                /// Fills the ribbon with a linear gradient whose stops sit at the normalised
                /// offsets of the top edge points. The gradient rectangle is segment length by
                /// ribbon width, placed in the plane spanned by the segment direction and the
                /// negative normal, and the original plane is restored in finally.
                /// </summary>
                private void FillLit(Renderer3d device, Backdrop fill, DrawingPointF[] top, DrawingPointF[] bottom, float width)
                {
                    Color[] colors = GetColors(fill, GetLightPowers(device));
                    double[] offsets = GetOffsets(top);
                    DrawingPointF[] source = (DrawingPointF[])points;
                    RectangleF bounds;
                    Matrix3x2 transform;
                    try
                    {
                        Vector3d start = renderer.origin + renderer.axisX * source[0].X + renderer.axisY * source[0].Y;
                        Vector3d direction = renderer.axisX * (source[source.Length - 1].X - source[0].X) + renderer.axisY * (source[source.Length - 1].Y - source[0].Y);
                        float length = direction.Length;
                        direction /= length;
                        Backdrop fitted = fill.Clone() as Backdrop;
                        // The bounds width is the segment's length taken before normalising.
                        bounds = new RectangleF(0f, 0f, length, width);
                        fitted.FitToRectangle(bounds);
                        device.SetPlane(start, direction, -renderer.normal);
                        transform = device.GetFillTransform(fitted);
                    }
                    finally
                    {
                        device.SetPlane(renderer.origin, renderer.axisX, renderer.axisY);
                    }

                    if (bounds.IsEmpty)
                    {
                        return;
                    }

                    // Stops run from 0 at the first point to 1 at the last.
                    double range = offsets[offsets.Length - 1] - offsets[0];
                    float[] positions = new float[offsets.Length];
                    for (int i = 0; i < offsets.Length; i++)
                    {
                        positions[i] = (float)((offsets[i] - offsets[0]) / range);
                    }

                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddLines(top);
                        path.AddLines(bottom);
                        path.CloseFigure();
                        device.canvas.FillPath(path, bounds, colors, positions, 0f, transform);
                    }
                    // The two end edges joining top and bottom are stroked in the first and last
                    // colours.
                    device.canvas.DrawLine(top[0], bottom[bottom.Length - 1], colors[0]);
                    device.canvas.DrawLine(top[top.Length - 1], bottom[0], colors[colors.Length - 1]);
                }

                /// <summary>
                /// Top is the segment on the plane, bottom the same points on the plane shifted by
                /// width, reversed so top plus bottom form one closed outline. Bottom edge, fill
                /// and top edge are drawn in that order, leaving the top edge uppermost.
                /// </summary>
                public void Draw(Renderer3d device, DrawingLine lineStyle, Backdrop fillStyle, float width)
                {
                    DrawingPointF[] segmentPoints = (DrawingPointF[])((ArrayList)points).ToArray(typeof(DrawingPointF));
                    points = segmentPoints;
                    DrawingPointF[] top, bottom;
                    try
                    {
                        device.SetPlane(renderer.origin, renderer.axisX, renderer.axisY);
                        top = device.TransformPoints(segmentPoints);
                        device.SetPlane(renderer.origin - renderer.normal * width, renderer.axisX, renderer.axisY);
                        bottom = device.TransformPoints(segmentPoints);
                        Array.Reverse(bottom);
                    }
                    finally
                    {
                        device.SetPlane(renderer.origin, renderer.axisX, renderer.axisY);
                    }

                    device.StrokePolyline(lineStyle, bottom, false, false);
                    if (device.DirectionalLightRatio > 0f && fillStyle != null)
                    {
                        FillLit(device, fillStyle, top, bottom, width);
                    }
                    else
                    {
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            path.AddLines(top);
                            path.AddLines(bottom);
                            path.CloseFigure();
                            device.DrawShape(null, fillStyle, path);
                        }
                    }
                    device.StrokePolyline(lineStyle, top, false, false);
                }

                private enum Direction
                {
                    Up = 0,
                    Down = 1,
                }
            }

            /// <summary>
            /// Orders segments by distance along x between the observer and each segment centre,
            /// largest first, so the farthest are painted first. In a left-handed world the
            /// observer's x and y are swapped before use.
            /// </summary>
            internal sealed class SegmentComparer : IComparer
            {
                private readonly Vector3d observer;

                public SegmentComparer(ProjectionRenderer device)
                {
                    observer = device.GetObserverPoint();
                    if (device.LeftHandWorld)
                    {
                        float x = observer.X;
                        observer.X = observer.Y;
                        observer.Y = x;
                    }
                }

                public int Compare(object x, object y)
                {
                    if (x == y)
                    {
                        return 0;
                    }
                    SplineSegment first = (SplineSegment)x;
                    SplineSegment second = (SplineSegment)y;
                    double firstDistance = Math.Abs(observer.X - first.Center.X);
                    return Math.Sign(Math.Abs(observer.X - second.Center.X) - firstDistance);
                }
            }
        }

        /// <summary>
        /// Draws all cylinder sectors of one plane together in a fixed order: first lids, back wall
        /// pieces, front wall pieces, then the opposite lids.
        /// </summary>
        private sealed class SectorRenderer
        {
            private Renderer3d device;

            private SectorRenderer()
            {
            }

            public SectorRenderer(Renderer3d device)
            {
                this.device = device;
            }

            /// <summary>
            /// Draws a full lid for every arc. Whether the bottom or top lid is drawn depends on
            /// the base plane's facing XOR invert, so the two passes in DrawSectors draw opposite
            /// lids. Each lid sits on a plane moved to the sector's 3-D centre, hence the origin as
            /// its centre.
            /// </summary>
            private void DrawLids(ICollection arcs, bool invert)
            {
                using (new ProjectionRenderer.StateScope(device))
                {
                    Vector3d axisX = device.PlaneAxisX;
                    Vector3d axisY = device.PlaneAxisY;
                    Vector3d normal = device.PlaneNormal;
                    bool facing = device.IsPlaneOrientedToObserver(device.PlaneOrigin, axisX, axisY);
                    facing ^= invert;
                    foreach (EllipseArc arc in arcs)
                    {
                        SectorTag tag = arc.Tag as SectorTag;
                        if (tag != null)
                        {
                            Cylinder3D sector = tag.Sector;
                            // EndRender starts region recording so the lid becomes a hit area
                            // through RegisterMouseArea after drawing.
                            if (sector.MouseHandler != null)
                            {
                                device.EndRender();
                            }
                            Backdrop fill;
                            if (facing)
                            {
                                device.SetPlane(tag.Center3d, axisX, axisY);
                                fill = GetElementFill(SectorElement.BottomLid, sector.FillStyle);
                            }
                            else
                            {
                                device.SetPlane(tag.Center3d + normal * sector.Height, axisX, axisY);
                                fill = GetElementFill(SectorElement.TopLid, sector.FillStyle);
                            }
                            RectangleF outer = sector.OuterBounds;
                            RectangleF inner = sector.InnerBounds;
                            device.RenderFilledSector(sector.LineStyle, fill, new DrawingPointF(0f, 0f), inner.Width / 2f, inner.Height / 2f, outer.Width / 2f, outer.Height / 2f, (float)arc.StartAngle, (float)arc.SweepAngle);
                            if (sector.MouseHandler != null)
                            {
                                device.RegisterMouseArea(sector.MouseHandler, sector.ZOrder);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Draws one wall piece: outer wall, the two radial edges and inner wall, in that order
            /// for back pieces (outerFirst) and reversed for front pieces. At the back the edge
            /// whose angle lies nearer the middle of phi1–phi2 is drawn first; at the front that
            /// edge is drawn last.
            /// </summary>
            private void DrawSide(EllipseArc arc, double phi1, double phi2, bool outerFirst)
            {
                SectorTag tag = arc.Tag as SectorTag;
                if (tag == null)
                {
                    return;
                }
                double middle = (phi1 + phi2) / 2d;
                double start = AngleComparer.ReduceAngle(phi1, phi2, arc.StartAngle);
                double end = AngleComparer.ReduceAngle(phi1, phi2, arc.EndAngle);
                int startSideOrder, endSideOrder;
                if (Math.Abs(start - middle) < Math.Abs(end - middle))
                {
                    startSideOrder = 0;
                    endSideOrder = 1;
                }
                else
                {
                    startSideOrder = 1;
                    endSideOrder = 0;
                }
                int outerStep, sidesStep, innerStep;
                if (outerFirst)
                {
                    outerStep = 0;
                    sidesStep = 1;
                    innerStep = 2;
                }
                else
                {
                    innerStep = 0;
                    sidesStep = 1;
                    outerStep = 2;
                    startSideOrder = (startSideOrder + 1) % 2;
                    endSideOrder = (endSideOrder + 1) % 2;
                }
                if (tag.Sector.MouseHandler != null)
                {
                    device.EndRender();
                }
                for (int step = 0; step < 3; step++)
                {
                    if (step == outerStep)
                    {
                        device.RenderLitArc(tag.Sector.LineStyle, tag.Sector.FillStyle, arc, device.DrawArcShape, device.FillLitArc);
                    }
                    if (step == sidesStep)
                    {
                        for (int side = 0; side < 2; side++)
                        {
                            // An edge is drawn only when the piece ends where the sector itself
                            // starts or ends, modulo a full turn; cut ends of split pieces have no
                            // face.
                            if (side == startSideOrder && Math.Abs((arc.StartAngle - tag.Sector.StartAngle) % (Math.PI * 2)) < 1e-05)
                            {
                                DrawEdge(tag.Sector, SectorElement.StartSide);
                            }
                            if (side == endSideOrder)
                            {
                                double sectorEnd = tag.Sector.StartAngle + tag.Sector.SweepAngle;
                                if (Math.Abs((arc.EndAngle - sectorEnd) % (Math.PI * 2)) < 1e-05)
                                {
                                    DrawEdge(tag.Sector, SectorElement.EndSide);
                                }
                            }
                        }
                    }
                    if (step == innerStep)
                    {
                        RectangleF inner = tag.Sector.InnerBounds;
                        if (inner != RectangleF.Empty)
                        {
                            // The inner wall copies the piece's angles with the inner bounds; its
                            // normals are flipped for lighting and it carries no tag.
                            EllipseArc innerArc = new EllipseArc(arc, inner);
                            innerArc.IsOuterNormal = false;
                            device.RenderLitArc(tag.Sector.LineStyle, tag.Sector.FillStyle, innerArc, device.DrawArcShape, device.FillLitArc);
                        }
                    }
                }
                if (tag.Sector.MouseHandler != null)
                {
                    device.RegisterMouseArea(tag.Sector.MouseHandler, tag.Sector.ZOrder);
                }
            }

            /// <summary>
            /// Draws a radial face as a rectangle from inner to outer radius and from 0 to the
            /// sector height, on a plane through the sector centre spanned by the radial direction
            /// and the normal. The end side swaps the two axes and the rectangle's coordinates,
            /// reversing the plane's winding for facing tests.
            /// </summary>
            private void DrawEdge(Cylinder3D sector, SectorElement element)
            {
                double angle;
                if (element == SectorElement.StartSide)
                {
                    angle = sector.StartAngle;
                }
                else
                {
                    angle = sector.StartAngle + sector.SweepAngle;
                }
                Point2d2 inner = new Point2d2(sector.InnerBounds.Width / 2f * (float)Math.Cos(angle), sector.InnerBounds.Height / 2f * (float)Math.Sin(angle));
                Point2d2 outer = new Point2d2(sector.OuterBounds.Width / 2f * (float)Math.Cos(angle), sector.OuterBounds.Height / 2f * (float)Math.Sin(angle));
                Vector3d axisX = device.PlaneAxisX;
                Vector3d axisY = device.PlaneAxisY;
                Vector3d normal = device.PlaneNormal;
                Vector3d radial = axisX * outer.X + axisY * outer.Y;
                radial /= radial.Length;
                float innerLength = inner.Length;
                float outerLength = outer.Length;
                using (new ProjectionRenderer.StateScope(device))
                {
                    Vector3d center = device.PlaneOrigin + axisX * sector.Center.X + axisY * sector.Center.Y;
                    DrawingPointF[] polygon;
                    if (element == SectorElement.StartSide)
                    {
                        polygon = new DrawingPointF[]
                        {
                            new DrawingPointF(innerLength, 0f),
                            new DrawingPointF(outerLength, 0f),
                            new DrawingPointF(outerLength, sector.Height),
                            new DrawingPointF(innerLength, sector.Height)
                        };
                        device.SetPlane(center, radial, normal);
                    }
                    else
                    {
                        polygon = new DrawingPointF[]
                        {
                            new DrawingPointF(0f, innerLength),
                            new DrawingPointF(sector.Height, innerLength),
                            new DrawingPointF(sector.Height, outerLength),
                            new DrawingPointF(0f, outerLength)
                        };
                        device.SetPlane(center, normal, radial);
                    }
                    Backdrop fill = GetElementFill(SectorElement.StartSide, sector.FillStyle);
                    fill.FitToRectangle(polygon);
                    device.RenderFilledPolygon(sector.LineStyle, fill, polygon);
                }
            }

            /// <summary>
            /// Secant angles from the first arc order every piece. Back pieces sort by distance
            /// from the middle of phi1–phi2, nearest first; front pieces sort over phi2–phi1+2π and
            /// are then reversed.
            /// </summary>
            public void DrawSectors(ICollection sectors)
            {
                if (sectors.Count == 0)
                {
                    return;
                }
                using (new ProjectionRenderer.StateScope(device))
                {
                    ArrayList arcs = CreateArcs(sectors);
                    if (arcs.Count == 0)
                    {
                        return;
                    }
                    ArrayList frontArcs = new ArrayList();
                    ArrayList backArcs = new ArrayList();
                    foreach (EllipseArc arc in arcs)
                    {
                        device.SplitArc(arc, frontArcs, backArcs);
                    }
                    double phi1, phi2;
                    (arcs[0] as EllipseArc).GetSecantAngles(device, out phi1, out phi2);
                    backArcs.Sort(new AngleComparer(phi1, phi2));
                    frontArcs.Sort(new AngleComparer(phi2, phi1 + Math.PI * 2));
                    frontArcs.Reverse();
                    DrawLids(arcs, false);
                    foreach (EllipseArc arc in backArcs)
                    {
                        DrawSide(arc, phi1, phi2, true);
                    }
                    foreach (EllipseArc arc in frontArcs)
                    {
                        DrawSide(arc, phi2, phi1 + Math.PI * 2, false);
                    }
                    DrawLids(arcs, true);
                }
            }

            /// <summary>
            /// Sectors with invisible fills are left out. Each arc is a cylinder (top radius factor
            /// 1) built from the outer bounds, tagged with its sector and 3-D base centre.
            /// </summary>
            private ArrayList CreateArcs(ICollection sectors)
            {
                ArrayList arcs = new ArrayList();
                Vector3d axisX = device.PlaneAxisX;
                Vector3d axisY = device.PlaneAxisY;
                foreach (Cylinder3D sector in sectors)
                {
                    if (!sector.FillStyle.IsInvisible)
                    {
                        Vector3d center = device.PlaneOrigin + axisX * sector.Center.X + axisY * sector.Center.Y;
                        SectorTag tag = new SectorTag(sector);
                        tag.Center3d = center;
                        EllipseArc arc = new EllipseArc(sector.Center, sector.OuterBounds, sector.Height, 1f, sector.StartAngle, sector.StartAngle + sector.SweepAngle);
                        arc.Tag = tag;
                        arcs.Add(arc);
                    }
                }
                return arcs;
            }

            /// <summary>
            /// Gradient fills become solid on lids and radial sides: Color2 for the top lid of a
            /// vertical gradient, Color otherwise, alpha kept; other styles pass through unchanged.
            /// </summary>
            private static Backdrop GetElementFill(SectorElement element, Backdrop fill)
            {
                if (fill.Style == BackdropStyle.Gradient)
                {
                    if (fill.Gradient == GradientType.Vertical && element == SectorElement.TopLid)
                    {
                        return new Backdrop(fill.Color2, fill.Alpha);
                    }
                    return new Backdrop(fill.Color, fill.Alpha);
                }
                return fill;
            }

            /// <summary>
            /// Sorts arcs by how near their closer end lies to the middle of the window phi1–phi2,
            /// after mapping angles into that window.
            /// </summary>
            internal class AngleComparer : IComparer
            {
                private double phi1;
                private double phi2;
                private double middle;

                public AngleComparer(double phi1, double phi2)
                {
                    this.phi1 = phi1;
                    this.phi2 = phi2;
                    middle = (phi1 + phi2) / 2d;
                }

                /// <summary>
                /// Moves an angle below startAngle up and one above endStart down, using C#'s
                /// remainder, which keeps the dividend's sign. Example: start 0, end π: −1 becomes
                /// 2π − 1 ≈ 5.28 and 7 becomes 7 − 2π ≈ 0.72; angles inside stay.
                /// </summary>
                public static double ReduceAngle(double startAngle, double endStart, double angle)
                {
                    if (angle < startAngle)
                    {
                        return startAngle + (angle - startAngle) % (Math.PI * 2) + Math.PI * 2;
                    }
                    if (angle > endStart)
                    {
                        return startAngle + (angle - startAngle) % (Math.PI * 2);
                    }
                    return angle;
                }

                public int Compare(object x, object y)
                {
                    if (x == y)
                    {
                        return 0;
                    }
                    EllipseArc first = x as EllipseArc;
                    EllipseArc second = y as EllipseArc;
                    double firstStart = ReduceAngle(phi1, phi2, first.StartAngle);
                    double secondStart = ReduceAngle(phi1, phi2, second.StartAngle);
                    double firstEnd = ReduceAngle(phi1, phi2, first.EndAngle);
                    double secondEnd = ReduceAngle(phi1, phi2, second.EndAngle);
                    // Ends are moved 0.001 toward the arc's interior before measuring, so two
                    // pieces sharing an end angle compare by the side they extend into.
                    double firstDistance = Math.Min(Math.Abs(firstStart + 0.001 - middle), Math.Abs(firstEnd - 0.001 - middle));
                    double secondDistance = Math.Min(Math.Abs(secondStart + 0.001 - middle), Math.Abs(secondEnd - 0.001 - middle));
                    if (firstDistance < secondDistance)
                    {
                        return -1;
                    }
                    if (firstDistance > secondDistance)
                    {
                        return 1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Links an arc piece back to its Cylinder3D and to the sector's base centre in scene
            /// space.
            /// </summary>
            internal sealed class SectorTag
            {
                private Cylinder3D sector;

                public Vector3d Center3d;

                public Cylinder3D Sector
                {
                    get
                    {
                        return sector;
                    }
                }

                public SectorTag(Cylinder3D sector)
                {
                    this.sector = sector;
                }
            }

            private enum SectorElement
            {
                TopLid = 0,
                BottomLid = 1,
                OuterSide = 2,
                InnerSide = 3,
                StartSide = 4,
                EndSide = 5,
            }
        }

        /// <summary>
        /// Parametric elliptical arc with radii, wall height and top radius factor, 1 for a
        /// cylinder and 0 for a cone ending in a point; angles are in radians.
        /// </summary>
        private sealed class EllipseArc
        {
            private DrawingPointF center;
            private float rx;
            private float ry;
            private float height;
            private float topRadiusFactor;
            private double startAngle;
            private double endAngle;
            private object tag;
            private bool isOuterNormal = true;

            public DrawingPointF Center
            {
                get
                {
                    return center;
                }
            }

            public float Rx
            {
                get
                {
                    return rx;
                }
            }

            public float Ry
            {
                get
                {
                    return ry;
                }
            }

            public float Height
            {
                get
                {
                    return height;
                }
            }

            public float TopRadiusFactor
            {
                get
                {
                    return topRadiusFactor;
                }
            }

            public double StartAngle
            {
                get
                {
                    return startAngle;
                }
            }

            public double EndAngle
            {
                get
                {
                    return endAngle;
                }
            }

            public double SweepAngle
            {
                get
                {
                    return endAngle - startAngle;
                }
            }

            public object Tag
            {
                get
                {
                    return tag;
                }
                set
                {
                    tag = value;
                }
            }

            public bool IsOuterNormal
            {
                get
                {
                    return isOuterNormal;
                }
                set
                {
                    isOuterNormal = value;
                }
            }

            /// <summary>
            /// Sweep is the absolute angle difference capped at a full turn, the start is brought
            /// into [0, 2π), and the end is start plus sweep, so arcs always run forward. Example:
            /// start −π/2, end 0 becomes 3π/2 to 2π.
            /// </summary>
            public EllipseArc(DrawingPointF center, float Rx, float Ry, float height, float topRadiusFactor, double startAngle, double endAngle, object tag)
            {
                this.center = center;
                rx = Rx;
                ry = Ry;
                this.height = height;
                this.topRadiusFactor = topRadiusFactor;
                this.tag = tag;
                double sweep = Math.Abs(endAngle - startAngle);
                if (sweep > Math.PI * 2)
                {
                    sweep = Math.PI * 2;
                }
                this.startAngle = startAngle;
                this.startAngle %= Math.PI * 2;
                if (this.startAngle < 0d)
                {
                    this.startAngle += Math.PI * 2;
                }
                this.endAngle = this.startAngle + sweep;
            }

            /// <summary>
            /// Radii are half the bounds width and height; the tag is null.
            /// </summary>
            public EllipseArc(DrawingPointF center, RectangleF bounds, float height, float topRadiusFactor, double startAngle, double endAngle)
                : this(center, bounds.Width / 2f, bounds.Height / 2f, height, topRadiusFactor, startAngle, endAngle, null)
            {
            }

            /// <summary>
            /// Copies shape and tag with new angles.
            /// </summary>
            public EllipseArc(EllipseArc polygon, double startAngle, double endAngle)
                : this(polygon.center, polygon.rx, polygon.ry, polygon.height, polygon.topRadiusFactor, startAngle, endAngle, polygon.tag)
            {
            }

            /// <summary>
            /// Keeps angles and shape but takes radii from bounds; it passes through the
            /// constructor with no tag, so the tag is dropped.
            /// </summary>
            public EllipseArc(EllipseArc polygon, RectangleF bounds)
                : this(polygon.center, bounds, polygon.height, polygon.topRadiusFactor, polygon.startAngle, polygon.endAngle)
            {
            }

            /// <summary>
            /// Finds the two rim angles that bound the visible wall. It solves cosFactor·sin φ +
            /// sinFactor·cos φ + freeTerm = 0 by writing the left side as amplitude·sin(φ + θ). In
            /// the orthogonal case freeTerm is 0 and the condition is that the projected rim
            /// tangent is parallel to the projected axis (dx, dy); the perspective case adds the
            /// homogeneous column terms.
            /// </summary>
            public static void CalculateSecantAngleCylinder(Vector3d center, Vector3d top, float rx, float ry, Renderer3d device, out double phi1, out double phi2)
            {
                Matrix4 plane = device.PlaneMatrix;
                Matrix4 transform = device.Transform3d2;
                Matrix4 full = plane * transform;
                Vector3d projectedCenter = center * transform;
                Vector3d projectedTop = top * transform;
                double dx = projectedTop.X - projectedCenter.X;
                double dy = projectedTop.Y - projectedCenter.Y;
                double m11 = full.M11;
                double m12 = full.M12;
                double m14 = full.M14;
                double m21 = full.M21;
                double m22 = full.M22;
                double m24 = full.M24;
                double m31 = full.M31;
                double m32 = full.M32;
                double m34 = full.M34;
                double m41 = full.M41;
                double m42 = full.M42;
                double m44 = full.M44;
                double cosFactor, sinFactor, freeTerm;
                if (device.Projection == ProjectionType.Orthogonal)
                {
                    cosFactor = rx * (dy * m11 - dx * m12);
                    sinFactor = ry * (dx * m22 - dy * m21);
                    freeTerm = 0d;
                }
                else
                {
                    cosFactor = rx * (dx * (m42 * m14 - m12 * m44) + dy * (m11 * m44 - m41 * m14) + center.Z * (dx * (m32 * m14 - m12 * m34) + dy * (m11 * m34 - m31 * m14)));
                    sinFactor = ry * (dx * (m22 * m44 - m42 * m24) + dy * (m41 * m24 - m21 * m44) + center.Z * (dx * (m22 * m34 - m32 * m24) + dy * (m31 * m24 - m21 * m34)));
                    freeTerm = rx * ry * (dx * (m22 * m14 - m12 * m24) + dy * (m11 * m24 - m21 * m14));
                }
                double amplitude = Math.Sqrt(cosFactor * cosFactor + sinFactor * sinFactor);
                // An axis that projects to a point, as when looking straight along it, has no
                // silhouette; 0 and π are returned.
                if (amplitude <= 1.0E-5f)
                {
                    phi1 = 0d;
                    phi2 = Math.PI;
                    return;
                }
                double shift = Math.Asin(-freeTerm / amplitude);
                double phase = Math.Asin(sinFactor / amplitude);
                // θ is phase when cosFactor ≥ 0, else π − phase; the two roots come from sin(φ +
                // θ) = −freeTerm / amplitude.
                if (cosFactor >= 0d)
                {
                    phi1 = shift - phase;
                    phi2 = Math.PI - shift - phase;
                }
                else
                {
                    phi1 = phase - shift;
                    phi2 = shift + phase + Math.PI;
                }
                Vector3d radius = device.PlaneAxisX * (float)(rx * Math.Cos(phi1)) + device.PlaneAxisY * (float)(ry * Math.Sin(phi1));
                Vector3d axis = top - center;
                // Swaps the roots when the radius at phi1 and the axis span a plane turned away
                // from the observer, so phi1→phi2 is the range SplitArc sends to the back list,
                // and keeps phi2 from falling below phi1.
                if (!device.IsPlaneOrientedToObserver(center, radius, axis))
                {
                    double swap = phi1;
                    phi1 = phi2;
                    phi2 = swap;
                    if (phi2 < phi1)
                    {
                        phi2 = phi2 + Math.PI * 2;
                    }
                }
                // phi1 is reduced modulo 2π and, when at or above π, both angles move back one
                // full turn.
                phi1 = phi1 % (Math.PI * 2);
                if (phi1 >= Math.PI)
                {
                    phi1 = phi1 - Math.PI * 2;
                    phi2 = phi2 - Math.PI * 2;
                }
            }

            /// <summary>
            /// Cone version of the same sinusoid solution, with the projected apex (tx, ty) in the
            /// coefficients.
            /// </summary>
            public static void CalculateSecantAngleCone(Vector3d center, Vector3d top, float rx, float ry, Renderer3d device, out double phi1, out double phi2)
            {
                Matrix4 plane = device.PlaneMatrix;
                Matrix4 transform = device.Transform3d2;
                Matrix4 full = plane * transform;
                Vector3d projectedTop = top * transform;
                double tx = projectedTop.X;
                double ty = projectedTop.Y;
                double m11 = full.M11;
                double m12 = full.M12;
                double m14 = full.M14;
                double m21 = full.M21;
                double m22 = full.M22;
                double m24 = full.M24;
                double m31 = full.M31;
                double m32 = full.M32;
                double m34 = full.M34;
                double m41 = full.M41;
                double m42 = full.M42;
                double m44 = full.M44;
                double cosFactor, sinFactor, freeTerm;
                if (device.Projection == ProjectionType.Orthogonal)
                {
                    cosFactor = rx * (tx * m12 - ty * m11 - m41 * m12 + m42 * m11 + center.Z * (m32 * m11 - m31 * m12));
                    sinFactor = ry * (ty * m21 - tx * m22 + m41 * m22 - m42 * m21 + center.Z * (m31 * m22 - m32 * m21));
                    freeTerm = rx * ry * (m22 * m11 - m21 * m12);
                }
                else
                {
                    cosFactor = rx * (tx * (m12 * m44 - m14 * m42) - ty * (m11 * m44 - m14 * m41) - m41 * m12 + m42 * m11 + center.Z * (tx * (m34 * m12 - m32 * m14) - ty * (m34 * m11 - m31 * m14) - m31 * m12 + m32 * m11));
                    sinFactor = ry * (tx * (m42 * m24 - m22 * m44) - ty * (m41 * m24 - m21 * m44) + m41 * m22 - m42 * m21 + center.Z * (tx * (m32 * m24 - m34 * m22) - ty * (m31 * m24 - m34 * m21) + m31 * m22 - m32 * m21));
                    freeTerm = rx * ry * (m22 * m11 - m21 * m12 - tx * (m22 * m14 - m24 * m12) - ty * (m24 * m11 - m21 * m14));
                }
                double amplitude = Math.Sqrt(cosFactor * cosFactor + sinFactor * sinFactor);
                // When either ratio leaves [−1, 1] there is no real root and (0, 2π) is returned;
                // SplitArc then sends a full ring entirely to the front.
                if (Math.Abs(freeTerm / amplitude) > 1d || Math.Abs(sinFactor / amplitude) > 1d)
                {
                    phi1 = 0d;
                    phi2 = Math.PI * 2;
                    return;
                }
                double shift = Math.Asin(-freeTerm / amplitude);
                double phase = Math.Asin(sinFactor / amplitude);
                // Handedness picks which root becomes phi1.
                if (!device.LeftHandWorld)
                {
                    phi1 = phase - shift;
                    phi2 = shift + phase + Math.PI;
                    return;
                }
                phi1 = shift - phase;
                phi2 = Math.PI - shift - phase;
            }

            /// <summary>
            /// Chooses the solver by comparing the projected length of the top radius with that of
            /// the bottom radius.
            /// </summary>
            public void GetSecantAngles(Renderer3d device, out double phi1, out double phi2)
            {
                Vector3d bottomCenter = device.PlaneOrigin + device.PlaneAxisX * center.X + device.PlaneAxisY * center.Y;
                Vector3d bottomEdge = bottomCenter + device.PlaneAxisX * rx;
                Vector3d topCenter = device.PlaneOrigin + device.PlaneAxisX * center.X + device.PlaneAxisY * center.Y + device.PlaneNormal * height;
                Vector3d topEdge = topCenter + device.PlaneAxisX * rx * topRadiusFactor;
                bottomEdge = bottomEdge * device.Transform3d2 - bottomCenter * device.Transform3d2;
                topEdge = topEdge * device.Transform3d2 - topCenter * device.Transform3d2;
                bottomEdge.Z = 0f;
                topEdge.Z = 0f;
                float bottomLength = bottomEdge.Length;
                float ratio = topEdge.Length / bottomLength;
                // topRadiusFactor 1 is a cylinder whatever the ratio.
                if (topRadiusFactor == 1f)
                {
                    CalculateSecantAngleCylinder(bottomCenter, topCenter, rx, ry, device, out phi1, out phi2);
                    return;
                }
                if (ratio < 1f)
                {
                    // The top looks smaller: a cone whose apex lies above the base at height / (1
                    // − f). Example: height 10 and f 0.5 give 20.
                    float apexHeight = height / (1f - topRadiusFactor);
                    topCenter = device.PlaneOrigin + device.PlaneAxisX * center.X + device.PlaneAxisY * center.Y + device.PlaneNormal * apexHeight;
                    CalculateSecantAngleCone(bottomCenter, topCenter, rx, ry, device, out phi1, out phi2);
                    return;
                }
                if (ratio > 1f)
                {
                    // The top looks larger: the cone is solved upside down from the top centre
                    // with its apex below by height·f/(f − 1), and handedness is flipped for the
                    // call and restored. Example: height 10 and f 2 give 20, so the apex sits 10
                    // below the base.
                    float apexHeight = height * topRadiusFactor / (topRadiusFactor - 1f);
                    bottomCenter = topCenter;
                    topCenter = bottomCenter - device.PlaneNormal * apexHeight;
                    bool leftHandWorld = device.LeftHandWorld;
                    device.LeftHandWorld = !device.LeftHandWorld;
                    CalculateSecantAngleCone(bottomCenter, topCenter, rx, ry, device, out phi1, out phi2);
                    device.LeftHandWorld = leftHandWorld;
                    return;
                }
                // Equal projected radii use the cylinder solution.
                CalculateSecantAngleCylinder(bottomCenter, topCenter, rx, ry, device, out phi1, out phi2);
            }

            /// <summary>
            /// Builds the wall outline on screen: the bottom arc, then the top arc reversed, or the
            /// apex point when the top radius factor is 0 or less, then closes the figure. The
            /// plane is moved to the top for the second part and restored by the StateScope.
            /// </summary>
            public GraphicsPath ToGraphicsPath(Renderer3d device)
            {
                GraphicsPath result = new GraphicsPath();
                // Parametric angles become direction angles of the rim points. Example: rx 2, ry
                // 1, t = 45° gives atan2(0.71, 1.41) ≈ 26.6°. Both are moved into [0, 2π), and the
                // end is pushed a turn forward if it lies below the start.
                double start = Math.Atan2(ry * Math.Sin(startAngle), rx * Math.Cos(startAngle));
                double end = Math.Atan2(ry * Math.Sin(endAngle), rx * Math.Cos(endAngle));
                if (start < 0d)
                {
                    start += Math.PI * 2;
                }
                if (end < 0d)
                {
                    end += Math.PI * 2;
                }
                if (end < start)
                {
                    end += Math.PI * 2;
                }

                GraphicsPath bottom = new GraphicsPath();
                bottom.AddArc(center.X - rx, center.Y - ry, 2f * rx, 2f * ry, (float)(start * (180.0 / Math.PI)), (float)((end - start) * (180.0 / Math.PI)));
                DrawingPointF[] points = device.TransformPoints(bottom.PathPoints);
                bottom.Dispose();
                bottom = new GraphicsPath();
                bottom.AddBeziers(points);
                result.AddPath(bottom, false);

                using (new ProjectionRenderer.StateScope(device))
                {
                    Vector3d origin = device.PlaneOrigin;
                    Vector3d axisX = device.PlaneAxisX;
                    Vector3d axisY = device.PlaneAxisY;
                    Vector3d normal = device.PlaneNormal;
                    device.SetPlane(origin + normal * height, axisX, axisY);
                    if (topRadiusFactor > 0f)
                    {
                        float topRx = rx * topRadiusFactor;
                        float topRy = ry * topRadiusFactor;
                        GraphicsPath top = new GraphicsPath();
                        top.AddArc(center.X - topRx, center.Y - topRy, 2f * topRx, 2f * topRy, (float)(start * (180.0 / Math.PI)), (float)((end - start) * (180.0 / Math.PI)));
                        points = device.TransformPoints(top.PathPoints);
                        top.Dispose();
                        top = new GraphicsPath();
                        top.AddBeziers(points);
                        top.Reverse();
                        result.AddPath(top, true);
                    }
                    else
                    {
                        DrawingPointF[] apex = new DrawingPointF[] { new DrawingPointF(center.X, center.Y) };
                        apex = device.TransformPoints(apex);
                        result.AddLines(apex);
                    }
                }

                result.CloseAllFigures();
                return result;
            }
        }
    }
}
