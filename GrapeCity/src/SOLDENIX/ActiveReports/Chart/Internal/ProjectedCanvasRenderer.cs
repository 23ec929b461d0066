/*
 * Projects flat chart drawing onto a Canvas through a three-dimensional view, and adds lighting
 * and depth ordering. CommitState builds the model, projection and viewport matrices from the bar
 * box, clip bounds and view angles. Each later SetVectors call places a local drawing plane
 * (origin plus two axes) in that space and derives LocalFrame and a 2D affine Transform2D.
 * TransformPoints uses these to turn local points into screen points, and every Draw/Fill helper
 * goes through it before calling the canvas. Lit fills darken colours or lay semi-transparent
 * black over them, using normals computed from the plane axes. Sector shapes go through
 * SectorRenderer, extruded curves through ScanlineRenderer, and the transform state lives in one
 * RenderState2 value saved and restored by PushState/PopState.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GraphicsPath = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Base-class members such as Projection, Pitch, Yaw, Roll, Zoom, Distance, BarSize,
    /// ClipBounds, Opacity, ShowFaces, IsReversed and the First/Second/Third/Cross vectors are read
    /// here as they stand. Many helpers below temporarily change the drawing plane with SetVectors
    /// and then put back the previous vectors, so any new helper that calls SetVectors must restore
    /// them the same way.
    /// </summary>
    internal sealed class ProjectedCanvasRenderer : GraphicsStateBase
    {
        #region Fields

        /// <summary>
        /// Used as the eye's Z coordinate for every projection other than a perspective one with
        /// positive Distance, which places the eye very far along Z.
        /// </summary>
        private const float MAX_COORD_VALUE = 100000f;
        /// <summary>
        /// Number of sample points taken along an arc when computing light; a ring that has both
        /// outer and inner edges therefore gets 2 * 10 = 20 colours.
        /// </summary>
        private const int SectorLightAccuracy = 10;
        /// <summary>
        /// Flatness passed to GraphicsPath.Flatten when a tension curve is broken into straight
        /// pieces for scan runs; smaller values give more, shorter pieces.
        /// </summary>
        private const float SplineApproximatePrecision = 1f;

        private readonly Canvas canvas;
        /// <summary>
        /// Optional hit-testing target; while it is null, DrawMouseHandler records no areas at all.
        /// </summary>
        private ImageMap hitMap;
        /// <summary>
        /// All transform state in one struct, so PushState can push it as a single value and
        /// PopState can restore all six members at once.
        /// </summary>
        private RenderState2 renderState;
        /// <summary>
        /// Viewer position in model space, recomputed by each CommitState; perspective projection
        /// is centred on its X and Y.
        /// </summary>
        private Vector3 eyePoint = Vector3.Zero;

        #endregion

        #region Properties

        internal Canvas Canvas
        {
            get { return canvas; }
        }

        internal ImageMap HitMap
        {
            get { return hitMap; }
            set { hitMap = value; }
        }

        /// <summary>
        /// Row-vector frame that maps a local 2D point (x, y, 0) to 3D: rows are axisX, axisY, a
        /// zero row and the origin, built by SetVectors.
        /// </summary>
        internal Matrix4x4 LocalFrame
        {
            get { return this.renderState.localFrame; }
            set { this.renderState.localFrame = value; }
        }

        /// <summary>
        /// Model rotation followed by the chosen projection, without the screen fit; perspective
        /// points and IsInside use it directly.
        /// </summary>
        internal Matrix4x4 ProjectionMatrix
        {
            get { return this.renderState.projection; }
            set { this.renderState.projection = value; }
        }

        /// <summary>
        /// Eye position mapped back through the inverse model (or projection) transform;
        /// GetTransform returns it to the base class.
        /// </summary>
        private Vector3 ViewOrigin
        {
            get { return this.renderState.viewOrigin; }
            set { this.renderState.viewOrigin = value; }
        }

        /// <summary>
        /// Maps projected coordinates to canvas pixels: uniform scale, centring offset and Y flip
        /// into ClipBounds.
        /// </summary>
        private Matrix4x4 ViewportMatrix
        {
            get { return this.renderState.viewport; }
            set { this.renderState.viewport = value; }
        }

        /// <summary>
        /// ProjectionMatrix followed by ViewportMatrix, recomposed only in CommitState; SetVectors
        /// combines it with LocalFrame.
        /// </summary>
        private Matrix4x4 FullTransform
        {
            get { return this.renderState.fullTransform; }
            set { this.renderState.fullTransform = value; }
        }

        /// <summary>
        /// Keeps only the x/y rows and the translation row of LocalFrame * FullTransform, dropping
        /// the W column, so it gives no perspective divide; TransformPoints uses it only for
        /// Identical and Orthogonal projections.
        /// </summary>
        private Matrix3x2 Transform2D
        {
            get { return this.renderState.transform2D; }
            set { this.renderState.transform2D = value; }
        }

        #endregion

        #region Constructors and Destructor

        public ProjectedCanvasRenderer(Canvas canvas)
        {
            this.canvas = canvas;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Starts region recording on the canvas; drawing done between this call and
        /// DrawMouseHandler becomes that handler's hit area.
        /// </summary>
        internal override void EndDrawing()
        {
            this.canvas.RegisteredDrawStart();
        }

        internal override void DrawMouseHandler(IMouseHandler handler)
        {
            this.DrawMouseHandler(handler, null);
        }

        /// <summary>
        /// Closes the recording started by EndDrawing and gets the region and bounds drawn since
        /// then. If either the region or hitMap is null the recording is simply discarded.
        /// </summary>
        internal override void DrawMouseHandler(IMouseHandler handler, DrawParams drawParams)
        {
            this.canvas.RegisteredDrawEnd(out var region, out RectangleF bounds);

            if (region != null && this.hitMap != null)
            {
                var area = new ShapeArea
                {
                    Region = region,
                    Handler = handler,
                    Bounds = bounds,
                    DrawParams = drawParams
                };

                // The inverse plane transform is stored only when the draw parameters carry a
                // Context, presumably so hit points can be mapped back to local coordinates; a
                // singular Transform2D stores identity instead of failing.
                if (drawParams != null && drawParams.Context != null)
                {
                    Matrix3x2 invertedTransform;
                    if (Matrix3x2.Invert(this.Transform2D, out invertedTransform))
                        area.InvertedTransform = invertedTransform;
                    else
                        area.InvertedTransform = Matrix3x2.Identity;
                }

                this.hitMap.AddArea(area);
            }
        }

        /// <summary>
        /// Returns the four corners of a label's text box; with transform set, only the anchor
        /// point is projected and the box itself stays screen-aligned.
        /// </summary>
        internal override PointF[] GetPolygon(TextLabel2 label, bool transform = false)
        {
            PointF location = label.Location;
            if (transform)
                location = this.TransformPoints(new[] { location })[0];

            return this.GetTextArea(label.Text, location, label.TextStyle);
        }

        /// <summary>
        /// Corners come out in order top-left, top-right, bottom-right, bottom-left of the anchored
        /// text rectangle; null or empty text yields four copies of location, a zero-area quad.
        /// </summary>
        private PointF[] GetTextArea(string text, PointF location, TextStyle style)
        {
            if (string.IsNullOrEmpty(text))
                return new[] { location, location, location, location };

            var textSize = this.GetTextRectangle(text, location, style);

            var textArea = new PointF[4];

            // Build a rectangle of points from a rect 
            textArea[0].X = textSize.Left;
            textArea[0].Y = textSize.Top;
            textArea[1].X = textSize.Right;
            textArea[1].Y = textSize.Top;
            textArea[2].X = textSize.Right;
            textArea[2].Y = textSize.Bottom;
            textArea[3].X = textSize.Left;
            textArea[3].Y = textSize.Bottom;

            // Rotate rectangle to its angle
            if (style.Angle != 0f)
            {
                // Create rotation matrix
                var matrix = Matrix3x2.CreateRotation(
                    (float)(style.Angle * Math.PI / 180.0),
                    new Vector2(location.X, location.Y));

                // The rotation turns each corner about the anchor location, converting the style
                // angle from degrees to radians; with Angle 90 every corner turns a quarter turn
                // around location, so the anchor itself never moves.
                for (int i = 0; i < textArea.Length; i++)
                {
                    // Apply the rotation matrix
                    var point = Vector2.Transform(
                        new Vector2(textArea[i].X, textArea[i].Y),
                        matrix);

                    textArea[i] = new PointF(point.X, point.Y);
                }
            }

            return textArea;
        }

        /// <summary>
        /// Places the measured text box so that the chosen anchor lands on location. For example
        /// TopMiddle with a 40 by 10 text at (100, 50) shifts by (20, 0) and gives the rectangle
        /// (80, 50, 40, 10); BottomRight shifts by (40, 10) and gives (60, 40, 40, 10).
        /// </summary>
        private RectangleF GetTextRectangle(string text, PointF location, TextStyle style)
        {
            var anchor = style.Anchor;

            var textSize = this.canvas.MeasureText(text, style);

            // Adjust labelPosition coordinate relative to a label anchor.
            float relHorizontalShift;
            float relVerticalShift;

            switch (anchor)
            {
                case TextAnchor.BottomLeft:
                    relHorizontalShift = 0;
                    relVerticalShift = textSize.Height;
                    break;

                case TextAnchor.BottomMiddle:
                    relHorizontalShift = textSize.Width / 2;
                    relVerticalShift = textSize.Height;
                    break;

                case TextAnchor.BottomRight:
                    relHorizontalShift = textSize.Width;
                    relVerticalShift = textSize.Height;
                    break;

                case TextAnchor.Center:
                    relHorizontalShift = textSize.Width / 2;
                    relVerticalShift = textSize.Height / 2;
                    break;

                case TextAnchor.MiddleLeft:
                    relHorizontalShift = 0;
                    relVerticalShift = textSize.Height / 2;
                    break;

                case TextAnchor.MiddleRight:
                    relHorizontalShift = textSize.Width;
                    relVerticalShift = textSize.Height / 2;
                    break;

                case TextAnchor.TopLeft:
                    relHorizontalShift = 0;
                    relVerticalShift = 0;
                    break;

                case TextAnchor.TopMiddle:
                    relHorizontalShift = textSize.Width / 2;
                    relVerticalShift = 0;
                    break;

                case TextAnchor.TopRight:
                    relHorizontalShift = textSize.Width;
                    relVerticalShift = 0;
                    break;

                // Any anchor not listed is treated like TopLeft, so location becomes the top-left
                // corner.
                default:
                    relHorizontalShift = 0;
                    relVerticalShift = 0;
                    break;
            }

            var point = new PointF(location.X - relHorizontalShift, location.Y - relVerticalShift);

            var result = new RectangleF(point, textSize);
            return result;
        }

        /// <summary>
        /// Paints in three layers: backdrop quad, then text, then border over both. The backdrop
        /// and border use the rotated quad, while the canvas gets the unrotated rectangle together
        /// with the anchor point.
        /// </summary>
        protected override void DrawTextLabel(TextStyle style, PointF location, string text, Line line, Backdrop backdrop, bool transform)
        {
            PointF point = location;
            if (transform)
                point = this.TransformPoints(new[] { point })[0];

            // Computed even for empty text so the backdrop and border still get a (degenerate)
            // quad.
            PointF[] textArea = this.GetTextArea(text, point, style);

            if (backdrop != null)
                this.FillPolygon(null, backdrop, textArea);

            if (!string.IsNullOrEmpty(text))
            {
                var textRectangle = this.GetTextRectangle(text, point, style);
                this.canvas.DrawText(text, style, textRectangle, point);
            }

            if (line != null)
                this.StrokePolyline(line, textArea, true, true);
        }

        /// <summary>
        /// A null backdrop or a picture bounds under one unit in width or height fills nothing.
        /// </summary>
        protected override void FillBackdropPath(Backdrop backdrop, GraphicsPath path)
        {
            if (backdrop == null)
                return;
            if (backdrop.PictureBounds.Width < 1.0f || backdrop.PictureBounds.Height < 1.0f)
                return;
            this.FillBackdrop(backdrop, path);
        }

        /// <summary>
        /// Pushes onto the canvas's anti-alias stack; each call must be matched by ClearAntiAlias,
        /// which pops it.
        /// </summary>
        protected override void ApplyAntiAlias(AntiAliasMode mode)
        {
            this.canvas.PushAAMode(mode);
        }

        protected override void ClearAntiAlias()
        {
            this.canvas.PopAAMode();
        }

        /// <summary>
        /// Rebuilds every matrix from the base-class view settings; it must run before SetVectors,
        /// since SetVectors multiplies by FullTransform. Points are row vectors multiplied on the
        /// left, so in a product A * B the transform A is applied first.
        /// </summary>
        protected override void CommitState()
        {
            // The bar box (width, height, depth) is the model volume; the clip bounds are the
            // screen area it must fit.
            float width = this.BarSize.Width;
            float height = this.BarSize.Height;
            float depth = this.BarSize.Depth;

            float width1 = this.ClipBounds.Width;
            float height1 = this.ClipBounds.Height;

            Matrix4x4 pitch = Matrix4x4.CreateRotationX(this.Pitch);
            // Perspective uses the negated yaw and applies yaw before pitch, while the other
            // projections apply pitch before yaw, as chosen in the next branch.
            Matrix4x4 yaw = Matrix4x4.CreateRotationY(this.Projection != ProjectionType.Perspective ? this.Yaw : -this.Yaw);

            Matrix4x4 modelTransform;
            if (this.Projection == ProjectionType.Perspective)
                modelTransform = yaw * pitch;
            else
                modelTransform = pitch * yaw;

            // Rotates about the centre of the box rather than its corner: shift the centre to the
            // origin, rotate, shift back. For a 200 by 100 by 40 box the pivot is (100, 50, 20).
            modelTransform = Matrix4x4.CreateTranslation(-width / 2, -height / 2, -depth / 2) * modelTransform * Matrix4x4.CreateTranslation(width / 2, height / 2, depth / 2);

            // Mirrors Z and shifts it by depth, so model z = 0 ends at depth and z = depth ends at
            // 0.
            modelTransform *= Matrix4x4.CreateScale(1, 1, -1) * Matrix4x4.CreateTranslation(0, 0, depth);

            if (this.Projection == ProjectionType.Perspective && this.Distance > 0)
            {
                // Half the box diagonal; the eye sits 1.5 times that in front of the box centre.
                // For 200 by 100 by 40 this is sqrt(51600 / 4) ≈ 113.6, so eye Z ≈ 170.4.
                float zc = (float)Math.Sqrt((width * width + height * height + depth * depth) / 4);
                this.eyePoint = new Vector3(width / 2, height / 2, zc * 1.5f);
            }
            else
                this.eyePoint = new Vector3(width / 2, height / 2, ProjectedCanvasRenderer.MAX_COORD_VALUE);

            // Identical, Orthogonal and Perspective are the only supported projections; any other
            // value throws NotImplementedException.
            Matrix4x4 projectionTransform;
            switch (this.Projection)
            {
                case ProjectionType.Identical:
                    projectionTransform = Matrix4x4.IdenticalMatrix;
                    break;
                case ProjectionType.Orthogonal:
                    projectionTransform = Matrix4x4.CreateOrthogonal(this.Roll, this.Zoom);
                    break;
                case ProjectionType.Perspective:
                    // The perspective matrix is applied around the eye's X and Y, so points
                    // straight in front of the eye keep their screen position; its factor is
                    // Distance divided by eye Z.
                    projectionTransform = Matrix4x4.CreateTranslation(-this.eyePoint.X, -this.eyePoint.Y, 0) * Matrix4x4.CreatePerspective(this.Distance / this.eyePoint.Z) * Matrix4x4.CreateTranslation(this.eyePoint.X, this.eyePoint.Y, 0);
                    break;
                default:
                    throw new NotImplementedException(ResourceStringTable.GetResourceString(20308));
            }

            // Fits the box into the clip area with one uniform scale and centres the spare room.
            // Example: box 200 by 100 (aspect 2) into 300 by 300 (aspect 1) gives scale 1.5 and a
            // vertical offset of (300 - 150) / 2 = 75.
            float aspect = width / height;
            float clipAspect = width1 / height1;

            float scale;
            Matrix4x4 alignScreen;
            if (aspect > clipAspect)
            {
                scale = width1 / width;
                alignScreen = Matrix4x4.CreateTranslation(0f, (height1 - height * scale) / 2, 0f);
            }
            else
            {
                scale = height1 / height;
                alignScreen = Matrix4x4.CreateTranslation((width1 - width * scale) / 2, 0f, 0f);
            }

            Matrix4x4 screenTransform = Matrix4x4.CreateScale(scale, scale, 1);

            // Flips Y so larger model Y is higher on screen, and moves the origin to the
            // bottom-left corner of ClipBounds.
            Matrix4x4 flip = Matrix4x4.CreateScale(1, -1, 1) * Matrix4x4.CreateTranslation(this.ClipBounds.X, this.ClipBounds.Y + height1, 0);

            // Order matters: projection first, then viewport; FullTransform is their product and
            // is used by SetVectors.
            this.ProjectionMatrix = modelTransform * projectionTransform;
            this.ViewportMatrix = screenTransform * alignScreen * flip;
            this.FullTransform = this.ProjectionMatrix * this.ViewportMatrix;

            // The eye is taken with negated Z; for perspective with nonzero Distance its Z is also
            // divided by Distance before mapping back.
            Vector3 eye = new Vector3(this.eyePoint.X, this.eyePoint.Y, -this.eyePoint.Z);

            if (this.Projection == ProjectionType.Perspective && this.Distance != 0)
                eye.Z /= this.Distance;

            // Perspective maps the eye back only through the model transform; the other
            // projections map it back through the whole ProjectionMatrix.
            if (this.Projection == ProjectionType.Perspective)
                this.ViewOrigin = eye * modelTransform.Invert();
            else
                this.ViewOrigin = eye * this.ProjectionMatrix.Invert();
        }

        internal override void SetClip(RectangleF bounds)
        {
            this.canvas.SetClip(bounds);
        }

        internal override void ResetDrawing()
        {
            this.canvas.ResetClip();
        }

        /// <summary>
        /// Base state is pushed first and renderState last, so PopState must pop renderState first;
        /// the two methods must stay mirror images.
        /// </summary>
        internal override void PushState(Stack stack)
        {
            base.PushState(stack);

            stack.Push(this.renderState);
        }

        internal override void PopState(Stack stack)
        {
            this.renderState = (RenderState2)stack.Pop();

            base.PopState(stack);
        }

        /// <summary>
        /// Scalar projection of vector onto direction: dot product divided by direction's length.
        /// Direction (3, 4) and vector (6, 0) give 18 / 5 = 3.6. A zero-length direction divides by
        /// zero.
        /// </summary>
        private static double ProjectLength(Vector22 direction, Vector22 vector)
        {
            return (direction.X * vector.X + direction.Y * vector.Y) / direction.Length;
        }

        /// <summary>
        /// Defines the current drawing plane: local (x, y) maps to origin + x * axisX + y * axisY.
        /// The third row of LocalFrame is zero, so local z never contributes. Returns false when
        /// Transform2D has a zero determinant, meaning the plane collapses to a line or point on
        /// screen.
        /// </summary>
        public override bool SetVectors(Vector3 origin, Vector3 axisX, Vector3 axisY)
        {
            base.SetVectors(origin, axisX, axisY);

            this.LocalFrame = new Matrix4x4(new float[]
            {
                axisX.X, axisX.Y, axisX.Z, 0f,
                axisY.X, axisY.Y, axisY.Z, 0f,
                0f, 0f, 0f, 0f,
                origin.X, origin.Y, origin.Z, 1f
            });

            Matrix4x4 prod = this.LocalFrame * this.FullTransform;

            // Drops row 3 and the W column: the affine part is rows 1 and 2, the translation is
            // row 4.
            this.Transform2D = new Matrix3x2(
                prod.M11,
                prod.M12,
                prod.M21,
                prod.M22,
                prod.M41,
                prod.M42);

            return this.Transform2D.GetDeterminant() != 0;
        }

        /// <summary>
        /// Applies ProjectionMatrix for Orthogonal and Perspective and leaves the point unchanged
        /// for Identical; used by the perspective path of TransformPoints and by IsInside.
        /// </summary>
        private Vector3 Project(Vector3 point)
        {
            switch (this.Projection)
            {
                case ProjectionType.Identical:
                    return point;
                case ProjectionType.Orthogonal:
                    return point * this.ProjectionMatrix;
                case ProjectionType.Perspective:
                    return point * this.ProjectionMatrix;
                default:
                    throw new NotImplementedException(ResourceStringTable.GetResourceString(20249));
            }
        }

        protected override Vector3 GetTransform()
        {
            return this.ViewOrigin;
        }

        /// <summary>
        /// Lifts local 2D points into 3D through LocalFrame with z fixed at 0; the projection is
        /// applied afterwards by the caller.
        /// </summary>
        private Vector3[] ToWorld(PointF[] points)
        {
            Matrix4x4 wTransform = this.LocalFrame;
            Vector3[] result = new Vector3[points.Length];

            for (int i = 0; i < result.Length; i++)
            {
                float x = points[i].X;
                float y = points[i].Y;
                const float z = 0;

                var point = new Vector3(x, y, z);
                result[i] = point * wTransform;
            }

            return result;
        }

        /// <summary>
        /// Applies only ViewportMatrix; points must already have gone through Project.
        /// </summary>
        private PointF[] ToScreen(Vector3[] points)
        {
            var result = new PointF[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                var pt = points[i] * this.ViewportMatrix;
                result[i] = new PointF(pt.X, pt.Y);
            }

            return result;
        }

        /// <summary>
        /// Works on a clone, so the caller's array is never changed. Identical and Orthogonal share
        /// the same affine Transform2D path; Perspective goes point by point through ToWorld,
        /// Project and ToScreen. Any other projection value returns the unchanged copy.
        /// </summary>
        internal override PointF[] TransformPoints(PointF[] points)
        {
            PointF[] result = points.Clone() as PointF[];

            if (base.Projection == ProjectionType.Identical)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    var p = Vector2.Transform(new Vector2(result[i].X, result[i].Y), this.Transform2D);
                    result[i] = new PointF(p.X, p.Y);
                }

                return result;
            }

            if (base.Projection == ProjectionType.Orthogonal)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    var p = Vector2.Transform(new Vector2(result[i].X, result[i].Y), this.Transform2D);
                    result[i] = new PointF(p.X, p.Y);
                }

                return result;
            }

            if (base.Projection == ProjectionType.Perspective)
            {
                var world = this.ToWorld(result);

                for (int i = 0; i < points.Length; i++)
                {
                    world[i] = this.Project(world[i]);
                }

                result = this.ToScreen(world);

                return result;
            }

            return result;
        }

        /// <summary>
        /// Cuts a segment at the two angles from ProjectAngles (absStart, absEnd): pieces inside
        /// [absStart, absEnd] go to secondary and pieces in the complementary range go to primary.
        /// Each piece keeps the source's tag, radii, depth and ratio.
        /// </summary>
        private void SplitSegment(ArcSegment segment, ArrayList primary, ArrayList secondary)
        {
            segment.ProjectAngles(this, out double absStart, out double absEnd);

            // A full 360° segment (sweep within 1e-5 of 2π) is handled apart from partial ones.
            double relAngleCenter = Math.Abs(segment.SweepAngle - 2 * Math.PI);

            const double relAngleTresh = 0.00001f;

            if (relAngleCenter < relAngleTresh)
            {
                // If the projected range is itself a full turn the whole circle goes to primary;
                // otherwise the circle is cut into [absStart, absEnd] for secondary and [absEnd,
                // absStart + 2π] for primary.
                double relAngle25 = Math.Abs(absEnd - absStart - 2 * Math.PI);

                if (relAngle25 < relAngleTresh)
                {
                    primary.Add(new ArcSegment(segment, absStart, absEnd));
                }
                else
                {
                    var start = new ArcSegment(segment, absStart, absEnd);
                    var end = new ArcSegment(segment, absEnd, absStart + 2 * Math.PI);

                    secondary.Add(start);
                    primary.Add(end);
                }

                return;
            }

            // For a partial segment, walks the boundaries absStart, absEnd, absStart + 2π, absEnd
            // + 2π, absStart + 4π, alternating primary and secondary, emitting each overlapped
            // piece. Example: absStart 1, absEnd 3, segment 0.5 to 4 yields primary 0.5 to 1,
            // secondary 1 to 3, primary 3 to 4.
            double relStart = segment.StartAngle;
            double relEnd = segment.EndAngle;

            double sectorStart = absStart;

            if (relStart < sectorStart)
            {
                if (relEnd <= sectorStart)
                {
                    primary.Add(new ArcSegment(segment, relStart, relEnd));
                    return;
                }

                primary.Add(new ArcSegment(segment, relStart, sectorStart));
                relStart = sectorStart;
            }

            sectorStart = absEnd;

            if (relStart < sectorStart)
            {
                if (relEnd <= sectorStart)
                {
                    secondary.Add(new ArcSegment(segment, relStart, relEnd));
                    return;
                }

                secondary.Add(new ArcSegment(segment, relStart, sectorStart));
                relStart = sectorStart;
            }

            sectorStart = absStart + 2 * Math.PI;

            if (relStart < sectorStart)
            {
                if (relEnd <= sectorStart)
                {
                    primary.Add(new ArcSegment(segment, relStart, relEnd));
                    return;
                }

                primary.Add(new ArcSegment(segment, relStart, sectorStart));
                relStart = sectorStart;
            }

            sectorStart = absEnd + 2 * Math.PI;

            if (relStart < sectorStart)
            {
                if (relEnd <= sectorStart)
                {
                    secondary.Add(new ArcSegment(segment, relStart, relEnd));
                    return;
                }

                secondary.Add(new ArcSegment(segment, relStart, sectorStart));
                relStart = sectorStart;
            }

            sectorStart = absStart + 4 * Math.PI;

            if (relStart < sectorStart)
            {
                if (relEnd <= sectorStart)
                {
                    primary.Add(new ArcSegment(segment, relStart, relEnd));
                    return;
                }

                primary.Add(new ArcSegment(segment, relStart, sectorStart));
                return;
            }

            // Reached only when relStart lies at or beyond absStart + 4π.
            throw new NotImplementedException(ResourceStringTable.GetResourceString(20178));
        }

        /// <summary>
        /// Gives the 2D transform that maps backdrop picture coordinates onto the screen for
        /// gradients and pictures. Only Perspective computes a fitted affine map; every other
        /// projection returns Transform2D. A null backdrop throws ArgumentNullException.
        /// </summary>
        private Matrix3x2 GetBackdropTransform(Backdrop backdrop)
        {
            if (backdrop == null)
                throw new ArgumentNullException(ResourceStringTable.GetResourceString(20095));

            switch (this.Projection)
            {
                case ProjectionType.Perspective:
                {
                    var rect = backdrop.PictureBounds;

                    var location = rect.Location;

                    var points = new PointF[]
                    {
                        location,
                        new PointF(location.X + rect.Width, location.Y),
                        new PointF(location.X + rect.Width, location.Y + rect.Height),
                        new PointF(location.X, location.Y + rect.Height),
                    };

                    // Projects the picture rectangle's corners: top-left, top-right, bottom-right,
                    // bottom-left.
                    points = this.TransformPoints(points);

                    Vector22 basePoint = (Vector22)points[0];
                    Vector22 baseX = (Vector22)points[1] - basePoint;
                    Vector22 baseY = (Vector22)points[2] - basePoint;
                    // baseX is the projected top edge, baseY the projected diagonal to the
                    // bottom-right corner, source the projected left edge, all measured from the
                    // top-left corner.
                    Vector22 source = (Vector22)points[3] - basePoint;

                    // The two determinants are 2D cross products of the top and left edges and
                    // differ only in sign; either being zero means the edges are parallel on
                    // screen, and identity is returned.
                    float determinantX = baseX.X * source.Y - baseX.Y * source.X;
                    float determinantY = source.X * baseX.Y - source.Y * baseX.X;

                    if (determinantX == 0 || determinantY == 0)
                        return Matrix3x2.Identity;

                    // Cramer's rule solving baseY = alphaX * baseX + alphaY * source, i.e. the
                    // diagonal written in the two edge directions. A projected parallelogram gives
                    // alphaX = alphaY = 1.
                    float alphaX = (baseY.X * source.Y - baseY.Y * source.X) / determinantX;
                    float alphaY = (baseY.X * baseX.Y - baseY.Y * baseX.X) / determinantY;

                    Vector22 dcZ = (double)alphaX * baseX;
                    Vector22 dcW = (double)alphaY * source;
                    // For each axis the longer of the real edge and the scaled edge is kept, so
                    // the affine frame covers the larger extent of a trapezoid; e.g. alphaX = 1.2
                    // makes g1 use 1.2 * baseX.
                    var g1 = baseX.Length >= dcZ.Length ? baseX : dcZ;
                    var g2 = source.Length >= dcW.Length ? source : dcW;
                    g1 += basePoint;
                    g2 += basePoint;

                    // Rows are the source top-right, bottom-left and top-left corners in
                    // homogeneous form. The destination rows are g1, g2 and the projected
                    // top-left, so inv(src) * dst maps each source corner onto its destination.
                    var srcPoints = new Matrix4x4(new float[]
                    {
                        location.X + rect.Width, location.Y, 1, 0,
                        location.X, location.Y + rect.Height, 1, 0,
                        location.X, location.Y, 1, 0,
                        0, 0, 0, 1
                    });

                    var dstPoints = new Matrix4x4(new float[]
                    {
                        g1.X, g1.Y, 1, 0,
                        g2.X, g2.Y, 1, 0,
                        basePoint.X, basePoint.Y, 1, 0,
                        0, 0, 0, 1
                    });

                    // Any exception from the inversion, for instance with a zero-size picture
                    // rectangle, falls back to identity.
                    try
                    {
                        Matrix4x4 prod = srcPoints.Invert() * dstPoints;
                        return new Matrix3x2(
                            prod.M11,
                            prod.M12,
                            prod.M21,
                            prod.M22,
                            prod.M31,
                            prod.M32);
                    }
                    catch
                    {
                        return Matrix3x2.Identity;
                    }
                }
            }

            return this.Transform2D;
        }

        /// <summary>
        /// Shapes are drawn in collection order, except LineEllipse sectors, which are held back
        /// and drawn together afterwards so SectorRenderer can order their faces among themselves.
        /// </summary>
        protected override void RenderCollection(ICollection shapes)
        {
            var others = new ArrayList();

            foreach (ShapeBase2 item in shapes)
            {
                if (item is LineEllipse polyLineItem)
                {
                    others.Add(polyLineItem);
                }
                else
                {
                    item.Draw(this);
                }
            }

            if (others.Count > 0)
            {
                var sectors = new SectorRenderer(this);
                sectors.RenderSectors(others);
            }
        }

        /// <summary>
        /// A null line draws nothing; points are projected only when transform is set.
        /// </summary>
        protected override void DrawPolyline(Line line, PointF[] points, bool closed, bool joinEnds, LineJoin lineJoin, bool transform)
        {
            if (line == null)
                return;

            var result = points;

            if (transform)
                result = this.TransformPoints(result);

            this.StrokePolyline(line, result, closed, joinEnds, lineJoin);
        }

        /// <summary>
        /// Builds the ellipse in local coordinates, projects its Bézier control points and rebuilds
        /// the curve from them. This is exact for the affine projections and an approximation under
        /// perspective.
        /// </summary>
        protected override void DrawMarker(Line line, PointF center, float radiusX, float radiusY)
        {
            if (line == null)
                return;

            GraphicsPath path1 = new GraphicsPath();

            path1.AddEllipse(center.X - radiusX, center.Y - radiusY, 2 * radiusX, 2 * radiusY);

            PointF[] points = this.TransformPoints(path1.PathPoints);

            path1.Dispose();

            path1 = new GraphicsPath();

            path1.AddBeziers(points);

            path1.CloseFigure();

            this.DrawPath(line, null, path1);
        }

        /// <summary>
        /// AddCurve turns the tension spline into Bézier points, which are projected and rebuilt in
        /// the same way as markers; there is no fill.
        /// </summary>
        protected override void DrawStrokedPath(Line line, float tension, PointF[] points)
        {
            GraphicsPath path = new GraphicsPath();

            path.AddCurve(points, tension);

            PointF[] transformed = this.TransformPoints(path.PathPoints);

            path.Dispose();

            path = new GraphicsPath();

            path.AddBeziers(transformed);

            this.DrawPath(line, null, path);
        }

        /// <summary>
        /// A transparent backdrop draws nothing, not even the outline. Shading is created only for
        /// nonzero Opacity, which controls how strong the lighting is (see ComputeShade).
        /// </summary>
        protected override void DrawBackdropPolygon(Line line, Backdrop backdrop, PointF[] points)
        {
            if (backdrop.GraphicsStyle == BackdropStyle.Transparent)
                return;

            PointLightShading shading = null;

            if (this.Opacity != 0)
                shading = new PointLightShading(this, base.FirstVector, base.SecondVector, this.ThirdVector);

            this.DrawShadedPolygon(line, backdrop, points, this.FillPolygon, this.FillShadedPolygon, shading);
        }

        /// <summary>
        /// The arc is split at its projected angles and the secondary pieces are drawn before the
        /// primary ones, so primary pieces paint over secondary.
        /// </summary>
        protected override void DrawBackdropGradient(Line line, Backdrop backdrop, PointF center, RectangleF bounds, float depth, float startAngle, float sweepAngle, float innerRatio)
        {
            var seg = new ArcSegment(center, bounds, depth, innerRatio, startAngle, startAngle + sweepAngle);

            var list1 = new ArrayList();
            var list2 = new ArrayList();

            this.SplitSegment(seg, list1, list2);

            foreach (object item in list2)
            {
                ArcSegment subSegment = item as ArcSegment;

                this.DrawShadedArc(line, backdrop, subSegment, this.DrawArc, this.FillShadedArc);
            }

            foreach (object item in list1)
            {
                ArcSegment subSegment = item as ArcSegment;

                this.DrawShadedArc(line, backdrop, subSegment, this.DrawArc, this.FillShadedArc);
            }
        }

        /// <summary>
        /// Skips only when both the fill and the outline would be invisible; otherwise the slice is
        /// drawn with lighting when Opacity is nonzero.
        /// </summary>
        protected override void DrawBackdropRadial(Line line, Backdrop backdrop, PointF center, float innerRadiusX, float innerRadiusY, float radiusX, float radiusY, float startAngle, float sweepAngle)
        {
            if ((backdrop == null || backdrop.GraphicsStyle == BackdropStyle.Transparent) &&
                (line == null || line.Style == LineStyle.None))
                return;

            var slice = new EllipticalSlice(center, innerRadiusX, innerRadiusY, radiusX, radiusY, startAngle, sweepAngle);

            PointLightShading shading = null;

            if (this.Opacity != 0)
                shading = new PointLightShading(this, base.FirstVector, base.SecondVector, this.ThirdVector);

            this.DrawShadedSlice(line, backdrop, slice, this.DrawSliceShape, shading);
        }

        /// <summary>
        /// Extrudes the tension curve by depth along the plane normal and draws it as sorted
        /// strips.
        /// </summary>
        protected override void DrawBackdropPath(Line line, Backdrop backdrop, float depth, float tension, PointF[] points)
        {
            ScanlineRenderer scanlines = new ScanlineRenderer(this);
            scanlines.DrawPolygonScanlines(line, backdrop, tension, depth, points);
        }

        /// <summary>
        /// Shading is evaluated at the original local points, while drawing uses the projected
        /// ones. shading must be non-null whenever Opacity is nonzero, which DrawBackdropPolygon
        /// ensures.
        /// </summary>
        private void DrawShadedPolygon(Line line, Backdrop backdrop, PointF[] points,
            ShapeDrawHandler drawMethod, PolygonFillHandler fillMethod, ShadingModel shading)
        {
            PointF[] projected = this.TransformPoints(points);

            if (this.Opacity == 0)
            {
                drawMethod(line, backdrop, projected);
                return;
            }

            // Flat-face lighting gives one shade for the whole face. Solid and Pattern fills have
            // their colours scaled directly. Other styles are drawn unchanged and then covered
            // with black at the shade's alpha, except pictures, whose cover is fully transparent.
            if (this.ShowFaces)
            {
                var shade = shading.GetFaceShade();

                if (backdrop.GraphicsStyle == BackdropStyle.Solid)
                {
                    var solid = backdrop.Clone() as Backdrop;
                    solid.GraphicsColor1 = ShadingModel.ScaleColor(solid.GraphicsColor1, shade);
                    drawMethod(line, solid, projected);
                    return;
                }

                if (backdrop.GraphicsStyle == BackdropStyle.Pattern)
                {
                    var pattern = backdrop.Clone() as Backdrop;
                    pattern.GraphicsColor1 = ShadingModel.ScaleColor(pattern.GraphicsColor1, shade);
                    pattern.GraphicsColor2 = ShadingModel.ScaleColor(pattern.GraphicsColor2, shade);
                    drawMethod(line, pattern, projected);
                    return;
                }

                drawMethod(line, backdrop, projected);

                var shadow = new Backdrop(backdrop.GraphicsStyle == BackdropStyle.Picture ?
                    Color.Transparent :
                    ShadingModel.CreateShadowColor(shade));

                drawMethod(line, shadow, projected);
                return;
            }

            // Per-vertex lighting gives one colour per point: a scaled fill colour for Solid, a
            // black overlay for other styles. Non-solid backdrops are drawn first so the overlay
            // lands on top; Solid relies on fillMethod alone.
            float[] colorRelations = new float[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                colorRelations[i] = shading.GetShade(points[i]);
            }

            var colors = new Color[colorRelations.Length];

            for (int i = 0; i < colorRelations.Length; i++)
            {
                if (backdrop.GraphicsStyle == BackdropStyle.Solid)
                    colors[i] = ShadingModel.ScaleColor(backdrop.GraphicsColor1, colorRelations[i]);
                else
                    colors[i] = ShadingModel.CreateShadowColor(colorRelations[i]);
            }

            if (backdrop.GraphicsStyle != BackdropStyle.Solid)
                drawMethod(line, backdrop, projected);

            fillMethod(projected, colors);
        }

        /// <summary>
        /// Unlit arcs are drawn plainly. Lit Solid arcs are painted only by the shaded fill, which
        /// builds its colours from the backdrop. Other styles are drawn first and then covered by
        /// the shaded fill.
        /// </summary>
        private void DrawShadedArc(Line line, Backdrop backdrop, ArcSegment segment, ArcDrawHandler drawMethod, ArcFillHandler fillMethod)
        {
            if (this.Opacity == 0)
            {
                drawMethod(line, backdrop, segment);
                return;
            }

            if (backdrop.GraphicsStyle == BackdropStyle.Solid)
            {
                fillMethod(backdrop, segment);
                return;
            }

            drawMethod(line, backdrop, segment);
            fillMethod(backdrop, segment);
        }

        /// <summary>
        /// With no lighting or no backdrop the slice is drawn plainly. Flat-face lighting either
        /// overlays a black shadow on the normal drawing (non-solid) or draws once with a scaled
        /// colour (solid). Otherwise the slice gets a per-vertex gradient from sampled points.
        /// </summary>
        private void DrawShadedSlice(Line line, Backdrop backdrop, EllipticalSlice slice, SliceDrawHandler drawMethod, ShadingModel shading)
        {
            if (this.Opacity == 0 || backdrop == null)
            {
                drawMethod(line, backdrop, slice);
                return;
            }

            if (this.ShowFaces)
            {
                var shade = shading.GetFaceShade();

                if (backdrop.GraphicsStyle != BackdropStyle.Solid)
                {
                    drawMethod(line, backdrop, slice);
                    var lc = ShadingModel.CreateShadowColor(shade);
                    var line2 = new Line(lc);
                    var backdrop2 = new Backdrop(lc);
                    drawMethod(line2, backdrop2, slice);
                }
                else
                {
                    var color = ShadingModel.ScaleColor(backdrop.GraphicsColor1, shade);
                    var solidLine = line == null ? new Line(color) : line;
                    var solidBackdrop = new Backdrop(color);
                    drawMethod(solidLine, solidBackdrop, slice);
                }

                return;
            }

            // A slice within 0.001 rad of a full turn is treated as a solid disc: only outer
            // samples are taken and the gradient is centred on the projected centre.
            bool hasSolidCircleSector = Math.Abs(slice.sweepAngle - 2 * Math.PI) < 0.001;

            // Ten samples split the sweep into nine steps; a quarter turn gives steps of π/18
            // (10°), at 0°, 10°, ..., 90°.
            float gap = slice.sweepAngle / 9;

            // Dividing by cos(step / 2) pushes the vertices outward so that the chord midpoints,
            // not the vertices, sit on the radius. With 10° steps and radius 100 the vertices are
            // at ≈ 100.38.
            float outerRadius = (float)(Math.Max(slice.radiusX, slice.radiusY) / Math.Cos(gap / 2));
            float innerRadius = (float)(Math.Min(slice.innerRadiusX, slice.innerRadiusY) / Math.Cos(gap / 2));

            PointF location = this.TransformPoints(new[] { slice.center })[0];

            PointF[] pointsOuter = new PointF[SectorLightAccuracy];
            PointF[] pointsInner = new PointF[SectorLightAccuracy];

            //calculate positions
            for (int i = 0; i < SectorLightAccuracy; i++)
            {
                float xg = (float)Math.Cos(slice.startAngle + i * gap);
                float yg = (float)Math.Sin(slice.startAngle + i * gap);

                pointsOuter[i] = new PointF(
                    slice.center.X + outerRadius * xg,
                    slice.center.Y + outerRadius * yg);

                if (!hasSolidCircleSector)
                {
                    pointsInner[i] = new PointF(
                        slice.center.X + innerRadius * xg,
                        slice.center.Y + innerRadius * yg);
                }
            }

            // The inner samples are reversed so that outer and inner points, taken in sequence,
            // trace one closed ring outline.
            if (!hasSolidCircleSector)
                Array.Reverse(pointsInner);

            // Colour order matches the path order built below: outer samples first, then the
            // reversed inner samples.
            int colorsCount = hasSolidCircleSector ?
                SectorLightAccuracy :
                2 * SectorLightAccuracy;

            Color[] colors = new Color[colorsCount];

            //get color of both sides
            for (int i = 0; i < colorsCount; i++)
            {
                float relation;

                if (i < SectorLightAccuracy)
                    relation = shading.GetShade(pointsOuter[i]);
                else
                    relation = shading.GetShade(pointsInner[i - SectorLightAccuracy]);

                if (backdrop.GraphicsStyle == BackdropStyle.Solid)
                    colors[i] = ShadingModel.ScaleColor(backdrop.GraphicsColor1, relation);
                else
                    colors[i] = ShadingModel.CreateShadowColor(relation);
            }

            // The sampled polygon carries the per-vertex colours, while slicePath is the exact
            // slice outline. The centre colour is the shade at the slice centre for a disc and the
            // average of all sample colours for a ring. Only discs pass a gradient centre point.
            using (var path = new GraphicsPath())
            {
                path.AddLines(this.TransformPoints(pointsOuter));

                if (!hasSolidCircleSector)
                    path.AddLines(this.TransformPoints(pointsInner));

                path.CloseAllFigures();

                Color fillColor;

                if (hasSolidCircleSector)
                {
                    float mid = shading.GetShade(slice.center);

                    fillColor = backdrop.GraphicsStyle == BackdropStyle.Solid ?
                        ShadingModel.ScaleColor(backdrop.GraphicsColor1, mid) :
                        ShadingModel.CreateShadowColor(mid);
                }
                else
                    fillColor = GeometryUtil.AverageColor(colors);

                using (var slicePath = slice.ToPath(this))
                {
                    this.canvas.FillPath(
                        slicePath,
                        path,
                        !hasSolidCircleSector ? null : (PointF?)location,
                        fillColor,
                        colors,
                        Matrix3x2.Identity);
                }
            }
        }

        /// <summary>
        /// The fill is skipped when the picture bounds are under one unit on either side; the
        /// outline is drawn after the fill so it stays on top.
        /// </summary>
        private void DrawPath(Line line, Backdrop backdrop, GraphicsPath path)
        {
            if (backdrop != null)
            {
                if ((backdrop.PictureBounds.Width >= 1 && backdrop.PictureBounds.Height >= 1))
                    this.FillBackdrop(backdrop, path);
            }

            if (line != null)
                this.canvas.DrawPath(path, line.Color, line.Weight, line.Style);
        }

        /// <summary>
        /// Solid and Pattern fill directly in screen space. Gradients and pictures first get
        /// GetBackdropTransform so they follow the projected plane.
        /// </summary>
        private void FillBackdrop(Backdrop backdrop, GraphicsPath path)
        {
            switch (backdrop.GraphicsStyle)
            {
                case BackdropStyle.Solid:
                {
                    this.canvas.FillPath(path, backdrop.GraphicsColor1);
                }
                    break;

                case BackdropStyle.Pattern:
                {
                    this.canvas.FillPath(path, backdrop.Pattern, backdrop.GraphicsColor1, backdrop.GraphicsColor2);
                }
                    break;

                default:
                {
                    Matrix3x2 transform = this.GetBackdropTransform(backdrop);

                    if (backdrop.GraphicsStyle == BackdropStyle.Gradient)
                    {
                        switch (backdrop.Gradient)
                        {
                            case GradientType.Horizontal:
                            case GradientType.Vertical:
                            case GradientType.DiagonalDown:
                            case GradientType.DiagonalUp:
                            {
                                // The four linear gradients map to fixed angles, and InvertedY
                                // negates them; e.g. DiagonalDown is 45°, or −45° when inverted.
                                float angle;

                                switch (backdrop.Gradient)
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
                                        throw new InvalidOperationException(ResourceStringTable.GetResourceString(19755));
                                }

                                if (backdrop.InvertedY)
                                    angle = -angle;

                                this.canvas.FillPath(path, backdrop.PictureBounds, new Color[] { backdrop.GraphicsColor1, backdrop.GraphicsColor2 }, null, angle, transform);
                                return;
                            }

                            case GradientType.FromCenter:
                            case GradientType.FromCorner:
                            {
                                // Both radial kinds use a circle around the bounds centre with a
                                // radius of half the diagonal, so it reaches all four corners; 60
                                // by 80 bounds give radius 50. A zero radius becomes 1. Colour 1
                                // is the centre and colour 2 the edge.
                                var rect = backdrop.PictureBounds;

                                PointF center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

                                float radius = (float)Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height) / 2;

                                if (radius <= 0)
                                    radius = 1;

                                using (var ellipse = new GraphicsPath())
                                {
                                    ellipse.AddEllipse(center.X - radius, center.Y - radius,
                                                    2 * radius, 2 * radius);

                                    this.canvas.FillPath(
                                        path,
                                        ellipse,
                                        center,
                                        backdrop.GraphicsColor1,
                                        new Color[] { backdrop.GraphicsColor2 },
                                        transform);
                                }
                            }

                                break;
                        }
                    }
                    else if (backdrop.GraphicsStyle == BackdropStyle.Picture)
                    {
                        // A picture style without a picture fills nothing.
                        if (backdrop.Picture == null)
                            break;

                        bool isTiled = false;

                        var rect = backdrop.PictureBounds;

                        Matrix3x2 transform2d = Matrix3x2.Identity;

                        switch (backdrop.PictureAlignment)
                        {
                            // Stretched scales picture pixels to the bounds, so a 100 by 50
                            // picture in 200 by 200 bounds scales by (2, 4). Tiled only sets the
                            // flag, and other alignments keep pixel scale; every case is then
                            // moved to the bounds' location.
                            case PicturePutStyle.Stretched:
                            {
                                transform2d =
                                    new Matrix3x2(
                                        rect.Width / backdrop.Picture.Width, 0,
                                        0, rect.Height / backdrop.Picture.Height,
                                        0, 0);
                            }

                                break;

                            case PicturePutStyle.Tiled:
                            {
                                isTiled = true;
                            }

                                break;

                            default:
                                break;
                        }

                        Matrix3x2 flip;
                        Matrix3x2 translate;
                        PointF loc;

                        // The flip mirrors y about rect.Y + rect.Height / 2, and the translation
                        // moves x by loc.X and y by −loc.Y, so picture y maps to rect.Y +
                        // rect.Height − y. With Y 10 and Height 50, picture row 0 lands at 60 and
                        // row 50 at 10.
                        if (backdrop.InvertedY)
                        {
                            flip = new Matrix3x2(1, 0, 0, -1, 0, 2 * rect.Y + rect.Height);
                            transform2d = Matrix3x2.Multiply(transform2d, flip);

                            loc = rect.Location;
                            translate = new Matrix3x2(1, 0, 0, 1, loc.X, -loc.Y);
                            transform2d = Matrix3x2.Multiply(transform2d, translate);
                        }
                        else
                        {
                            loc = rect.Location;
                            translate = new Matrix3x2(
                                1, 0, 0, 1,
                                loc.X, loc.Y);

                            transform2d = Matrix3x2.Multiply(transform2d, translate);
                        }

                        // The picture placement is applied first and the plane transform second;
                        // Alpha is converted from 0–255 to a 0–1 opacity.
                        transform = Matrix3x2.Multiply(transform2d, transform);
                        this.canvas.FillPath(path, backdrop.Picture, isTiled, backdrop.Alpha / 255f, transform);
                    }
                }
                    break;
            }
        }

        private void StrokePolyline(Line line, PointF[] points, bool closed, bool joinEnds)
        {
            this.StrokePolyline(line, points, closed, joinEnds, LineJoin.Miter);
        }

        /// <summary>
        /// Does nothing for a null line; the point array is used as given, so callers pass
        /// projected points.
        /// </summary>
        private void StrokePolyline(Line line, PointF[] points, bool closed, bool joinEnds, LineJoin lineJoin)
        {
            if (line != null)
                this.canvas.DrawPolyline(points, line.Color, line.Weight, line.Style, closed, joinEnds, lineJoin);
        }

        /// <summary>
        /// Fills only when the picture bounds are at least one unit on each side; the outline
        /// always uses round joins and is closed.
        /// </summary>
        private void FillPolygon(Line line, Backdrop backdrop, PointF[] points)
        {
            if (backdrop != null)
            {
                if ((backdrop.PictureBounds.Width >= 1 && backdrop.PictureBounds.Height >= 1))
                {
                    using (var path = new GraphicsPath())
                    {
                        path.AddPolygon(points);
                        this.FillBackdrop(backdrop, path);
                    }
                }
            }

            if (line != null)
                this.canvas.DrawPolyline(points, line.Color, line.Weight, line.Style, true, true, LineJoin.Round);
        }

        /// <summary>
        /// Each path built from a segment or slice is disposed right after drawing.
        /// </summary>
        private void DrawArc(Line line, Backdrop backdrop, ArcSegment segment)
        {
            using (var path = segment.ToPath(this))
            {
                this.DrawPath(line, backdrop, path);
            }
        }

        private void DrawSliceShape(Line line, Backdrop backdrop, EllipticalSlice slice)
        {
            using (var path = slice.ToPath(this))
            {
                this.DrawPath(line, backdrop, path);
            }
        }

        /// <summary>
        /// The polygon is used both as the shape and as the gradient outline, with its vertex
        /// colours, and their average as the centre colour.
        /// </summary>
        private void FillShadedPolygon(PointF[] points, Color[] colors)
        {
            using (var path = new GraphicsPath())
            {
                path.AddPolygon(points);

                this.canvas.FillPath(path, path, null, GeometryUtil.AverageColor(colors), colors, Matrix3x2.Identity);
            }
        }

        /// <summary>
        /// Lights one curved side surface. It first finds the projected base centre (pt1) and the
        /// projected top or apex (pt2), then samples shades along the arc. A cylinder gets a
        /// gradient across the arc, a cone a fan toward pt2.
        /// </summary>
        private void FillShadedArc(Backdrop backdrop, ArcSegment segment)
        {
            Vector3 center = base.FirstVector;
            Vector3 z = base.SecondVector;
            Vector3 x = this.ThirdVector;
            Vector3 y = this.CrossVector;

            var innerRatio = segment.InnerRatio;
            var depth = segment.Depth;
            // The offset to the top along CrossVector: depth for a cylinder (ratio 1), otherwise
            // the cone's apex distance depth / (1 − ratio); depth 10 with ratio 0.5 gives 20.
            var extrusion = innerRatio == 1 ? depth : depth / (1 - innerRatio);

            var centerPoints = new[] { segment.Center };
            var pt1 = this.TransformPoints(centerPoints)[0];
            this.SetVectors(center + y * extrusion, z, x);
            var pt2 = this.TransformPoints(centerPoints)[0];
            // The plane is restored immediately, so every later projection uses the original
            // vectors.
            this.SetVectors(center, z, x);

            // Returns after the restore when Opacity is not positive; nothing is filled.
            if (!(this.Opacity > 0))
                return;

            //get color by distance
            PointF[] points = null;
            float[] relations = null;
            this.GetArcShades(segment, out points, out relations);

            var colors = new Color[relations.Length];
            for (int i = 0; i < relations.Length; i++)
            {
                colors[i] = backdrop.GraphicsStyle == BackdropStyle.Solid ?
                    ShadingModel.ScaleColor(backdrop.GraphicsColor1, relations[i]) :
                    ShadingModel.CreateShadowColor(relations[i]);
            }

            // Cylinder case: a temporary plane runs along the chord from the first to the last
            // sample and up CrossVector, so GetBackdropTransform fits the backdrop to a length by
            // depth rectangle; the finally block restores the plane even if something throws.
            if (innerRatio == 1)
            {
                Matrix3x2 transform2d = Matrix3x2.Identity;
                RectangleF outClip;

                try
                {
                    var center3 = center + z * points[0].X + x * points[0].Y;

                    Vector3 direction = z * (points[points.Length - 1].X - points[0].X) + x * (points[points.Length - 1].Y - points[0].Y);

                    var length = direction.Length;
                    direction /= length;

                    var background = backdrop.Clone() as Backdrop;

                    outClip = new RectangleF(0, 0, length, depth);
                    background.FitToRectangle(outClip);

                    this.SetVectors(center3, direction, y);

                    transform2d = this.GetBackdropTransform(background);
                }
                finally
                {
                    this.SetVectors(center, z, x);
                }

                points = this.TransformPoints(points);

                // Each sample's offset from the first sample is measured against the value derived
                // from the projected axis pt1 → pt2, then divided by the last sample's offset,
                // giving positions from 0 to 1; offsets 0, 5, 10 become 0, 0.5, 1.
                var cameraDirection = !(new Vector22(pt2) - new Vector22(pt1));
                float[] widthPoints = new float[points.Length];

                //detect invalid polygon case
                bool makePath = true;

                // The loop runs backwards so the last offset is known before the others are
                // divided by it; a zero or NaN last offset stops it and switches to a flat fill.
                for (int i = points.Length - 1; i >= 0; i--)
                {
                    widthPoints[i] = Convert.ToSingle(ProjectedCanvasRenderer.ProjectLength(cameraDirection, new Vector22(points[i]) - new Vector22(points[0])));

                    if (0 == widthPoints[points.Length - 1])
                    {
                        makePath = false;
                        break;
                    }

                    if (float.IsNaN(widthPoints[points.Length - 1]))
                    {
                        makePath = false;
                        break;
                    }

                    if (i + 1 != points.Length)
                        widthPoints[i] /= widthPoints[points.Length - 1];
                }

                // The last position is set to exactly 1 because the loop never divides the last
                // entry by itself.
                widthPoints[points.Length - 1] = 1;

                // Degenerate widths or an all-zero clip rectangle fall back to a flat fill with
                // the first sample's colour.
                if (makePath && outClip != RectangleF.Empty)
                {
                    using (var routePath = segment.ToPath(this))
                    {
                        this.canvas.FillPath(
                            routePath,
                            outClip,
                            colors,
                            widthPoints,
                            0,
                            transform2d);
                    }
                }
                else
                {
                    using (var routePath = segment.ToPath(this))
                    {
                        this.canvas.FillPath(routePath, colors[0]);
                    }
                }
            }
            else
            {
                // Cone case: the sampled arc is joined to the projected apex pt2 and closed into a
                // fan, and pt2 becomes the gradient centre.
                if (points.Length == 0)
                    return;

                using (var path = new GraphicsPath())
                {
                    path.AddLines(this.TransformPoints(points));
                    path.AddLine(path.GetLastPoint(), pt2);
                    path.CloseAllFigures();

                    using (var arcPath = segment.ToPath(this))
                    {
                        this.canvas.FillPath(
                            arcPath,
                            path,
                            pt2,
                            GeometryUtil.AverageColor(colors),
                            colors,
                            Matrix3x2.Identity);
                    }
                }
            }
        }

        /// <summary>
        /// Samples two points when the sweep is under 0.1 rad, otherwise ten, at even parameter
        /// steps from the start angle. Each gets a shade from its surface normal and a view or
        /// light direction. The points are pushed out by 1 / cos(step / 2) for cones only.
        /// </summary>
        private void GetArcShades(ArcSegment segment, out PointF[] points, out float[] shades)
        {
            var radiusX = segment.RadiusX;
            var radiusY = segment.RadiusY;
            var start = segment.StartAngle;
            var sweep = segment.SweepAngle;

            var innerRatio = segment.InnerRatio;

            var count = sweep < 0.1 ? 2 : SectorLightAccuracy;

            points = new PointF[count];

            shades = new float[count];

            float arcRelative = 0;
            // Cones tilt their normals along CrossVector by arcRelative = (1 − ratio) * r² /
            // depth; radii 50, ratio 0.5 and depth 25 give 50, which is a 45° tilt at radius 50.
            // Cylinders keep arcRelative 0, so their normals lie in the plane.
            if (innerRatio != 1)
            {
                var avgRad = (radiusX + radiusY) / 2;
                arcRelative = (1 - innerRatio) * avgRad * avgRad / segment.Depth;
            }

            var normalSegment = (float)(sweep / (count - 1));
            var normalAdjustPoint = innerRatio < 1 ?
                (float)Math.Cos(normalSegment / 2) :
                1f;

            for (int i = 0; i < count; i++)
            {
                var screen = new PointF(
                    (float)(radiusX * Math.Cos(start + i * normalSegment)),
                    (float)(radiusY * Math.Sin(start + i * normalSegment)));

                points[i] = new PointF(
                    screen.X / normalAdjustPoint,
                    screen.Y / normalAdjustPoint);

                var worldRealNormal =
                    base.SecondVector * screen.X +
                    this.ThirdVector * screen.Y +
                    this.CrossVector * arcRelative;

                worldRealNormal /= worldRealNormal.Length;

                // Normals are flipped once for inner surfaces (IsForward false) and again when the
                // base state is reversed; both flips together cancel.
                if (!segment.IsForward)
                    worldRealNormal = -worldRealNormal;

                if (this.IsReversed)
                    worldRealNormal = -worldRealNormal;

                Vector3 worldViewNormal;

                // Flat-face mode lights every sample from the same NormalizedDirection; otherwise
                // each sample is lit from Direction2, treated as a point light, with the direction
                // computed from the sample's world position.
                if (this.ShowFaces)
                {
                    worldViewNormal = this.NormalizedDirection;
                }
                else
                {
                    Vector3 position = base.FirstVector + base.SecondVector * (segment.Center.X + screen.X) + this.ThirdVector * (segment.Center.Y + screen.Y);
                    worldViewNormal = this.Direction2 - position;
                    worldViewNormal /= worldViewNormal.Length;
                }

                shades[i] = ShadingModel.ComputeShade(worldViewNormal, worldRealNormal, this.Opacity);
            }
        }

        /// <summary>
        /// Builds a vector t that is perpendicular to direction: for a direction on the Z axis t is
        /// (0, Z, 0), otherwise (Y, −X, 0). It then tests the frame (t, direction ^ t) at
        /// FirstVector with IsInside.
        /// </summary>
        protected override bool IsVisible(Vector3 direction)
        {
            Vector3 t;

            if (direction.X == 0 && direction.Y == 0)
            {
                t = new Vector3(0, direction.Z, -direction.Y);
            }
            else
            {
                t = new Vector3(direction.Y, -direction.X, 0);
            }

            Vector3 binormal = direction ^ t;
            return this.IsInside(this.FirstVector, t, binormal);
        }

        /// <summary>
        /// Projects the origin and the two axis ends, and checks the Z of the ^ product of the
        /// projected axes. It returns true when that value is non-negative, so an edge-on plane
        /// (zero) also counts.
        /// </summary>
        protected override bool IsInside(Vector3 origin, Vector3 axisA, Vector3 axisB)
        {
            Vector3 pt = this.Project(origin);
            Vector3 pt2 = this.Project(origin + axisA) - pt;
            Vector3 pt3 = this.Project(origin + axisB) - pt;
            Vector3 z = pt2 ^ pt3;
            return z.Z >= 0;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Lighting strategy plus shared colour helpers; a shade of 1 means fully lit and smaller
        /// values mean darker.
        /// </summary>
        private abstract class ShadingModel
        {
            public abstract float GetFaceShade();
            public abstract float GetShade(PointF point);

            /// <summary>
            /// Clamps the dot product at zero, then blends by opacity: 1 + opacity * (dot − 1).
            /// With opacity 0.6, dot 0.5 gives 0.7, a back-facing dot gives 0.4, and opacity 0
            /// always gives 1.
            /// </summary>
            public static float ComputeShade(Vector3 light, Vector3 normal, float opacity)
            {
                float product = normal * light;

                float dot;
                if (product < 0)
                    dot = 0;
                else
                    dot = product;

                return 1 + opacity * (dot - 1);
            }

            /// <summary>
            /// Black with alpha 256 * (1 − shade), capped at 255: shade 1 gives alpha 0, shade 0.7
            /// gives 76, shade 0 gives 255. NaN is treated as 0, i.e. full black.
            /// </summary>
            public static Color CreateShadowColor(float shade)
            {
                if (float.IsNaN(shade))
                    shade = 0;

                var result = Color.FromArgb(Math.Min((int)(256 * (1 - shade)), 255), Color.Black);
                return result;
            }

            /// <summary>
            /// Keeps alpha and truncates each channel times shade: (200, 100, 50) at 0.7 becomes
            /// (140, 70, 35). NaN counts as 0, giving black.
            /// </summary>
            public static Color ScaleColor(Color color, float shade)
            {
                if (float.IsNaN(shade))
                    shade = 0;
                return Color.FromArgb((int)color.A, (int)(shade * color.R), (int)(shade * color.G), (int)(shade * color.B));
            }
        }

        /// <summary>
        /// Lighting for a flat face lit from the point Direction2; the face normal comes from the
        /// two axes given to the constructor.
        /// </summary>
        private class PointLightShading : ShadingModel
        {
            #region Fields

            private Vector3 axisX;
            private Vector3 axisY;
            private Vector3 normal;
            private float opacity;
            private bool showFaces;
            private Vector3 lightOffset;
            private float faceShade;

            #endregion

            public PointLightShading(ProjectedCanvasRenderer renderer, Vector3 origin, Vector3 axisX, Vector3 axisY)
            {
                this.axisX = axisX;
                this.axisY = axisY;

                // The normal is the normalised ^ product of the axes, flipped when the renderer is
                // reversed.
                this.normal = axisX ^ axisY;
                this.normal /= this.normal.Length;
                if (renderer.IsReversed)
                    this.normal = -this.normal;

                this.opacity = renderer.Opacity;

                this.showFaces = renderer.ShowFaces;

                // Vector from the face origin to the light point; GetShade subtracts each sample's
                // local offset from it.
                this.lightOffset = renderer.Direction2 - origin;

                // The face shade is precomputed only in flat-face mode; otherwise GetFaceShade
                // returns 0.
                if (this.showFaces)
                    this.faceShade = ShadingModel.ComputeShade(renderer.NormalizedDirection, this.normal, this.opacity);
            }

            public override float GetFaceShade()
            {
                return this.faceShade;
            }

            /// <summary>
            /// Takes a point in local plane coordinates and builds the normalised direction from
            /// that point to the light.
            /// </summary>
            public override float GetShade(PointF point)
            {
                var pr = this.lightOffset - (this.axisX * point.X + this.axisY * point.Y);
                pr /= pr.Length;

                return ShadingModel.ComputeShade(pr, this.normal, this.opacity);
            }
        }

        /// <summary>
        /// Draws the side wall of a tension curve extruded by depth. The flattened curve is cut
        /// into runs that keep the same facing and vertical direction. The runs are sorted farthest
        /// first and each is painted as a strip between the curve and its copy shifted by −normal *
        /// depth.
        /// </summary>
        private sealed class ScanlineRenderer
        {
            #region Fields

            private ProjectedCanvasRenderer renderer;
            private Vector3 origin;
            private Vector3 axisX;
            private Vector3 axisY;
            private Vector3 normal;

            #endregion

            public ScanlineRenderer(ProjectedCanvasRenderer renderer)
            {
                this.renderer = renderer;
                this.origin = renderer.FirstVector;
                this.axisX = renderer.SecondVector;
                this.axisY = renderer.ThirdVector;
                this.normal = renderer.CrossVector;
            }

            /// <summary>
            /// Nothing is drawn when both line and backdrop are null. Non-solid backdrops are
            /// replaced by a solid one in colour 1 for the walls.
            /// </summary>
            public void DrawPolygonScanlines(Line line, Backdrop backdrop, float tension, float depth, PointF[] points)
            {
                if (line == null && backdrop == null)
                    return;

                var shadowColor = backdrop;

                if (shadowColor != null && shadowColor.GraphicsStyle != BackdropStyle.Solid)
                    shadowColor = new Backdrop(backdrop.GraphicsColor1);

                var colArr = this.BuildRuns(points, tension);
                // The comparer puts runs with a larger X distance from the eye first, so nearer
                // runs paint over farther ones.
                colArr.Sort(new ScanRunComparer(this.renderer));

                foreach (object item in colArr)
                {
                    ((ScanRun)item).DrawRun(this.renderer, line, shadowColor, depth);
                }
            }

            /// <summary>
            /// Each new run starts at the previous point, so neighbouring runs share an endpoint
            /// and the wall has no gaps.
            /// </summary>
            private ArrayList BuildRuns(PointF[] curvePoints, float tension)
            {
                var col = new ArrayList();

                PointF[] points;

                using (var path = new GraphicsPath())
                {
                    path.AddCurve(curvePoints, tension);
                    path.Flatten(ProjectedCanvasRenderer.SplineApproximatePrecision);

                    points = (PointF[])path.PathPoints.Clone();
                }

                if (points == null)
                    return col;

                var seg = new ScanRun(this, points[0], points[1]);

                for (int i = 2; i < points.Length; i++)
                {
                    if (!seg.TryExtend(points[i]))
                    {
                        col.Add(seg);
                        seg = new ScanRun(this, points[i - 1], points[i]);
                    }
                }

                col.Add(seg);

                return col;
            }

            #region Nested Types

            /// <summary>
            /// One stretch of the wall with constant facing and constant vertical direction. Points
            /// are kept in an ArrayList while the run grows, and DrawRun converts them to PointF[]
            /// before shading.
            /// </summary>
            internal sealed class ScanRun
            {
                #region Enums

                private enum Direction
                {
                    Up,
                    Down
                }

                #endregion

                #region Properties

                public PointF Center
                {
                    get { return this.center; }
                }

                #endregion

                /// <summary>
                /// Facing comes from CheckInsideVisible on the first edge, and the direction is Up
                /// when y does not decrease. The centre starts as the midpoint of the two points.
                /// </summary>
                public ScanRun(ScanlineRenderer owner, PointF start, PointF end)
                {
                    this.owner = owner;

                    var startPoint = new Vector3(start.X, start.Y, owner.origin.Z);

                    var edge = owner.axisX * (end.X - start.X) + owner.axisY * (end.Y - start.Y);

                    this.isFacing = owner.renderer.CheckInsideVisible(startPoint, owner.normal, edge);

                    var points = new ArrayList();
                    points.Add(start);
                    points.Add(end);

                    this.points = points;

                    this.lastPoint = end;

                    this.nextPoint = PointF.Empty;
                    this.center = new PointF((start.X + end.X) / 2, (start.Y + end.Y) / 2);

                    this.direction = (end.Y - start.Y) >= 0 ?
                        Direction.Up :
                        Direction.Down;
                }

                /// <summary>
                /// A point is rejected when facing or vertical direction would change; it is kept
                /// in nextPoint so the last edge of this run still has a normal. An accepted point
                /// updates the centre as a running mean: centre (1, 1) over two points plus (4, 4)
                /// gives (2, 2).
                /// </summary>
                public bool TryExtend(PointF point)
                {
                    var startPoint = new Vector3(this.lastPoint.X, this.lastPoint.Y, this.owner.origin.Z);
                    var edge = this.owner.axisX * (point.X - this.lastPoint.X) + this.owner.axisY * (point.Y - this.lastPoint.Y);

                    var facing = this.owner.renderer.CheckInsideVisible(startPoint, this.owner.normal, edge);

                    var newDirection = (point.Y - this.lastPoint.Y) >= 0 ?
                        Direction.Up :
                        Direction.Down;

                    var collection = (ArrayList)this.points;

                    if ((this.isFacing != facing) || (this.direction != newDirection))
                    {
                        this.nextPoint = point;
                        return false;
                    }

                    collection.Add(point);
                    this.lastPoint = point;

                    var count = (float)collection.Count;
                    this.center.X = (this.center.X * (count - 1) + this.lastPoint.X) / count;
                    this.center.Y = (this.center.Y * (count - 1) + this.lastPoint.Y) / count;

                    return true;
                }

                /// <summary>
                /// Wall normal for one edge: the plane normal ^ the edge, normalised, and flipped
                /// for runs that do not face the viewer.
                /// </summary>
                private Vector3 GetNormal(PointF from, PointF to)
                {
                    Vector3 edge = this.owner.axisX * (to.X - from.X) + this.owner.axisY * (to.Y - from.Y);
                    edge = edge / edge.Length;

                    Vector3 result = this.owner.normal ^ edge;
                    result /= result.Length;

                    if (!this.isFacing)
                        return -result;

                    return result;
                }

                /// <summary>
                /// Needs points already converted to PointF[] by DrawRun. Each point uses the
                /// normal of its edge to the next point, the last one using nextPoint. When the run
                /// ends the curve (nextPoint empty) it copies the previous shade.
                /// </summary>
                private float[] GetShades(GraphicsStateBase state)
                {
                    PointF[] runPoints = this.points as PointF[];

                    float[] shades = new float[runPoints.Length];

                    for (int i = 0; i < runPoints.Length; i++)
                    {
                        PointF current = runPoints[i];
                        PointF next = i + 1 < runPoints.Length ? runPoints[i + 1] : this.nextPoint;

                        if (i + 1 == runPoints.Length && this.nextPoint == PointF.Empty)
                        {
                            shades[i] = shades[i - 1];
                            break;
                        }

                        Vector3 normal = this.GetNormal(current, next);

                        if (state.ShowFaces)
                        {
                            shades[i] = ShadingModel.ComputeShade(state.NormalizedDirection, normal, state.Opacity);
                        }
                        else
                        {
                            Vector3 position = this.owner.origin + this.owner.axisX * current.X + this.owner.axisY * current.Y;

                            Vector3 light = state.Direction2 - position;
                            light /= light.Length;

                            shades[i] = ShadingModel.ComputeShade(light, normal, state.Opacity);
                        }
                    }

                    return shades;
                }

                /// <summary>
                /// Reads Style and Color, not GraphicsStyle; Solid scales the colour, and anything
                /// else becomes a black overlay.
                /// </summary>
                private Color[] GetColors(Backdrop backdrop, float[] shades)
                {
                    var colors = new Color[shades.Length];

                    for (int i = 0; i < shades.Length; i++)
                    {
                        switch (backdrop.Style)
                        {
                            case BackdropStyle.Solid:
                            {
                                colors[i] = ShadingModel.ScaleColor(backdrop.Color, shades[i]);
                            }
                                break;

                            default:
                            {
                                colors[i] = ShadingModel.CreateShadowColor(shades[i]);
                            }
                                break;
                        }
                    }

                    return colors;
                }

                /// <summary>
                /// Distance of each point along the chord from first to last point, in screen
                /// units. Points (0, 0), (3, 4), (6, 8) give direction (0.6, 0.8) and offsets 0, 5,
                /// 10.
                /// </summary>
                private double[] GetOffsets(PointF[] runPoints)
                {
                    var length = runPoints.Length;

                    var offsets = new double[length];

                    var direction = (Vector22)runPoints[length - 1] - (Vector22)runPoints[0];

                    direction /= (double)direction.Length;

                    for (int i = 0; i < length; i++)
                    {
                        Vector22 offset = (Vector22)runPoints[i] - (Vector22)runPoints[0];

                        offsets[i] = ProjectedCanvasRenderer.ProjectLength(direction, offset);
                    }

                    return offsets;
                }

                /// <summary>
                /// Colours come from the run's shading and gradient positions from the screen
                /// offsets of the near edge. The backdrop is fitted to a run length by depth
                /// rectangle on a temporary plane, with the plane restored in the finally block.
                /// The strip is then filled, and its two end edges are stroked in the end colours.
                /// </summary>
                private void FillRun(ProjectedCanvasRenderer renderer, Backdrop backdrop, PointF[] near, PointF[] far, float depth)
                {
                    var colors = this.GetColors(backdrop, this.GetShades(renderer));
                    var relations = this.GetOffsets(near);
                    var runPoints = (PointF[])this.points;

                    RectangleF outside;
                    Matrix3x2 transform2d;

                    try
                    {
                        var origin = this.owner.origin + this.owner.axisX * runPoints[0].X + this.owner.axisY * runPoints[0].Y;

                        Vector3 furthestScale = this.owner.axisX * (runPoints[runPoints.Length - 1].X - runPoints[0].X) + this.owner.axisY * (runPoints[runPoints.Length - 1].Y - runPoints[0].Y);
                        float runLength = furthestScale.Length;
                        furthestScale /= runLength;

                        var back = backdrop.Clone() as Backdrop;
                        outside = new RectangleF(0, 0, runLength, depth);
                        back.FitToRectangle(outside);

                        renderer.SetVectors(origin, furthestScale, -this.owner.normal);

                        transform2d = renderer.GetBackdropTransform(back);
                    }
                    finally
                    {
                        renderer.SetVectors(this.owner.origin, this.owner.axisX, this.owner.axisY);
                    }

                    // An empty outside rectangle (zero run length or depth) skips the fill and the
                    // end lines.
                    if (outside.IsEmpty)
                        return;

                    double span = relations[relations.Length - 1] - relations[0];

                    float[] positions = new float[relations.Length];

                    // Positions are normalised to 0..1; offsets 0, 5, 10 give 0, 0.5, 1.
                    for (int i = 0; i < relations.Length; i++)
                        positions[i] = (float)((relations[i] - relations[0]) / span);

                    using (var path = new GraphicsPath())
                    {
                        path.AddLines(near);
                        path.AddLines(far);

                        path.CloseFigure();

                        renderer.canvas.FillPath(path, outside, colors, positions, 0, transform2d);
                    }

                    renderer.canvas.DrawLine(near[0], far[far.Length - 1], colors[0]);
                    renderer.canvas.DrawLine(near[near.Length - 1], far[0], colors[colors.Length - 1]);
                }

                /// <summary>
                /// Projects the run once on the base plane and once on the plane shifted by −normal
                /// * depth, then reverses the far copy so near + far trace one closed strip. The
                /// far line is drawn first, then the fill, then the near line, so the near outline
                /// stays on top.
                /// </summary>
                public void DrawRun(ProjectedCanvasRenderer renderer, Line line, Backdrop backdrop, float depth)
                {
                    var runPoints = (PointF[])((ArrayList)this.points).ToArray(typeof(PointF));

                    // Storing the array back is needed because GetShades reads points as PointF[].
                    this.points = runPoints;

                    PointF[] shadowRight;
                    PointF[] shadowLeft;

                    try
                    {
                        renderer.SetVectors(this.owner.origin, this.owner.axisX, this.owner.axisY);

                        shadowRight = renderer.TransformPoints(runPoints);
                        renderer.SetVectors(this.owner.origin - this.owner.normal * depth, this.owner.axisX, this.owner.axisY);

                        shadowLeft = renderer.TransformPoints(runPoints);
                        Array.Reverse(shadowLeft);
                    }
                    finally
                    {
                        renderer.SetVectors(this.owner.origin, this.owner.axisX, this.owner.axisY);
                    }

                    renderer.StrokePolyline(line, shadowLeft, false, false);

                    // Unlit walls get a plain fill with no shading.
                    if (renderer.Opacity > 0)
                    {
                        this.FillRun(renderer, backdrop, shadowRight, shadowLeft, depth);
                    }
                    else
                    {
                        using (var path = new GraphicsPath())
                        {
                            path.AddLines(shadowRight);
                            path.AddLines(shadowLeft);
                            path.CloseFigure();
                            renderer.DrawPath(null, backdrop, path);
                        }
                    }

                    renderer.StrokePolyline(line, shadowRight, false, false);
                }

                #region Fields

                private ScanlineRenderer owner;
                private object points;
                private bool isFacing;
                private Direction direction;
                private PointF lastPoint;
                private PointF nextPoint;
                private PointF center;

                #endregion
            }

            /// <summary>
            /// Orders runs by the X distance between their centre and the eye X taken from the
            /// state's transform matrix; eye X and Y are swapped when the state is reversed.
            /// </summary>
            internal sealed class ScanRunComparer : IComparer
            {
                #region Constructors and Destructor

                public ScanRunComparer(GraphicsStateBase state)
                {
                    this.eye = state.GetTransformMatrix();

                    if (state.IsReversed)
                    {
                        var xd = this.eye.X;
                        this.eye.X = this.eye.Y;
                        this.eye.Y = xd;
                    }
                }

                #endregion

                #region Functions

                /// <summary>
                /// The same instance compares equal. Otherwise the result is sign(d2 − d1), so the
                /// run farther from the eye sorts first.
                /// </summary>
                public int Compare(object x, object y)
                {
                    if (x == y)
                    {
                        return 0;
                    }

                    ScanRun item1 = (ScanRun)x;
                    ScanRun item2 = (ScanRun)y;

                    double distance1 = Math.Abs(this.eye.X - item1.Center.X);

                    double distance2 = Math.Abs(this.eye.X - item2.Center.X);

                    return Math.Sign(distance2 - distance1);
                }

                #endregion

                #region Fields

                private readonly Vector3 eye;

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Draws a set of pie or doughnut sectors. It builds one cylinder segment per sector and
        /// splits each at the view's outline angles, then paints lids, side walls and ends in an
        /// order chosen from those angles.
        /// </summary>
        private sealed class SectorRenderer
        {
            #region Constructors and Destructor

            public SectorRenderer(ProjectedCanvasRenderer renderer)
            {
                this.renderer = renderer;
            }

            #endregion

            #region Functions

            /// <summary>
            /// Called once before and once after the walls, with flip false and then true, so each
            /// call picks the opposite lid; one lid is painted under all walls and the other over
            /// them. Sectors without a SectorTag are skipped.
            /// </summary>
            private void DrawLids(ICollection segments, bool flip)
            {
                using (new GraphicsStateBase.RenderScope(this.renderer))
                {
                    Vector3 axisX = this.renderer.SecondVector;
                    Vector3 axisY = this.renderer.ThirdVector;
                    Vector3 normal = this.renderer.CrossVector;

                    // The base plane's visibility, XORed with flip, chooses the bottom lid (at the
                    // sector origin) or the top lid (raised by Gap along the normal).
                    bool mirrored = this.renderer.CheckInsideVisible(this.renderer.FirstVector, axisX, axisY);
                    mirrored ^= flip;

                    foreach (ArcSegment segment in segments)
                    {
                        var value = segment.Tag as SectorTag;

                        if (value == null)
                            continue;

                        LineEllipse area = value.SectorItem;

                        // For sectors with a mouse handler, region recording is started before
                        // drawing and closed by DrawHandlerItem afterwards, so every drawn part
                        // registers its own hit area.
                        if (((ShapeBase2)area).MouseHandler != null)
                            this.renderer.EndDrawing();

                        Backdrop lid;

                        if (mirrored)
                        {
                            this.renderer.SetVectors(value.Origin, axisX, axisY);
                            lid = SectorRenderer.GetElementBackdrop(SectorElement.BottomLid, area.Backdrop);
                        }
                        else
                        {
                            this.renderer.SetVectors(value.Origin + normal * area.Gap, axisX, axisY);
                            lid = SectorRenderer.GetElementBackdrop(SectorElement.TopLid, area.Backdrop);
                        }

                        RectangleF outerRadius = area.BaseBounds;
                        RectangleF innerRadius = area.Bounds;

                        // The plane origin is already at the sector centre, so the slice is drawn
                        // at (0, 0), with Bounds as the inner radii and BaseBounds as the outer
                        // radii.
                        this.renderer.DrawSlice(
                            area.Line,
                            lid,
                            new PointF(0, 0),
                            innerRadius.Width / 2, innerRadius.Height / 2,
                            outerRadius.Width / 2, outerRadius.Height / 2,
                            (float)segment.StartAngle, (float)segment.SweepAngle);

                        if (((ShapeBase2)area).MouseHandler != null)
                            this.renderer.DrawHandlerItem(((ShapeBase2)area).MouseHandler, ((ShapeBase2)area).HandlerIndex);
                    }
                }
            }

            /// <summary>
            /// Draws one split piece of a sector. An ascending (secondary) piece goes outer wall,
            /// sides, inner wall; a descending (primary) piece goes inner wall, sides, outer wall.
            /// The side nearer the middle of the range is drawn first in the ascending case and
            /// last in the descending case.
            /// </summary>
            private void DrawSegment(ArcSegment segment, double from, double to, bool ascending)
            {
                var value = segment.Tag as SectorTag;

                if (value == null)
                    return;

                LineEllipse area = value.SectorItem;

                double relAngle = (from + to) / 2;

                // NormalizeAngle moves the piece's ends into the range [from, from + 2π) before
                // measuring their distance from the range middle.
                double minStart = AngleComparer.NormalizeAngle(from, to, segment.StartAngle);
                double minEnd = AngleComparer.NormalizeAngle(from, to, segment.EndAngle);

                double startDistance = Math.Abs(minStart - relAngle);
                double endDistance = Math.Abs(minEnd - relAngle);

                int startOrder;
                int endOrder;

                if (startDistance < endDistance)
                {
                    startOrder = 0;
                    endOrder = 1;
                }
                else
                {
                    startOrder = 1;
                    endOrder = 0;
                }

                int surfaceStep;
                int sideStep;
                int innerStep;

                if (ascending)
                {
                    surfaceStep = 0;
                    sideStep = 1;
                    innerStep = 2;
                }
                else
                {
                    innerStep = 0;
                    sideStep = 1;
                    surfaceStep = 2;

                    startOrder = (startOrder + 1) % 2;
                    endOrder = (endOrder + 1) % 2;
                }

                if (((ShapeBase2)area).MouseHandler != null)
                    this.renderer.EndDrawing();

                for (int i = 0; i < 3; i++)
                {
                    if (i == surfaceStep)
                        this.renderer.DrawShadedArc(area.Line, area.Backdrop, segment, this.renderer.DrawArc, this.renderer.FillShadedArc);

                    if (i == sideStep)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            // A start or end side is drawn only when this piece's end matches the
                            // sector's true start (Offset) or end (Offset + Thickness) within 1e-5
                            // rad, so ends created by splitting get no wall.
                            if (j == startOrder && Math.Abs((segment.StartAngle - area.Offset) % (2 * Math.PI)) < 1E-05)
                            {
                                this.DrawSide(area, SectorElement.StartSide);
                            }

                            if (j == endOrder)
                            {
                                double endAngle = area.Offset + area.Thickness;
                                if (Math.Abs((segment.EndAngle - endAngle) % (2 * Math.PI)) < 1E-05)
                                {
                                    this.DrawSide(area, SectorElement.EndSide);
                                }
                            }
                        }
                    }

                    // The inner wall exists only for sectors with non-empty Bounds. It is marked
                    // not forward so GetArcShades flips its normals toward the hole.
                    if (i == innerStep)
                    {
                        var innerRadius = area.Bounds;

                        if (innerRadius != RectangleF.Empty)
                        {
                            var inner = new ArcSegment(segment, innerRadius);
                            inner.IsForward = false;

                            this.renderer.DrawShadedArc(area.Line, area.Backdrop, inner, this.renderer.DrawArc, this.renderer.FillShadedArc);
                        }
                    }
                }

                if (((ShapeBase2)area).MouseHandler != null)
                    this.renderer.DrawHandlerItem(((ShapeBase2)area).MouseHandler, ((ShapeBase2)area).HandlerIndex);
            }

            /// <summary>
            /// Draws the flat radial face at the start or end angle of a sector: a quad running
            /// from the inner to the outer radius, extruded by Gap along the normal. The two sides
            /// swap the plane axes and quad coordinates, so the face's ^ normal points the opposite
            /// way for the end side.
            /// </summary>
            private void DrawSide(LineEllipse area, SectorElement element)
            {
                double angle = element == SectorElement.StartSide ?
                    area.Offset :
                    area.Offset + area.Thickness;

                // Radius vectors sit on the inner and outer ellipses at the side's angle; 40 by 20
                // Bounds at angle 0 give (20, 0), i.e. an inner depth of 20.
                var innerRadius = new Vector22(area.Bounds.Width / 2 * (float)Math.Cos(angle), area.Bounds.Height / 2 * (float)Math.Sin(angle));
                var outerRadius = new Vector22(area.BaseBounds.Width / 2 * (float)Math.Cos(angle), area.BaseBounds.Height / 2 * (float)Math.Sin(angle));

                Vector3 axisX = this.renderer.SecondVector;
                Vector3 axisY = this.renderer.ThirdVector;
                Vector3 normal = this.renderer.CrossVector;

                Vector3 screenDirection = axisX * outerRadius.X + axisY * outerRadius.Y;
                screenDirection /= screenDirection.Length;

                float innerDepth = innerRadius.Length;
                float outerDepth = outerRadius.Length;

                using (new GraphicsStateBase.RenderScope(this.renderer))
                {
                    var origin = this.renderer.FirstVector +
                                 axisX * area.Center.X +
                                 axisY * area.Center.Y;

                    PointF[] quad;

                    if (element == SectorElement.StartSide)
                    {
                        quad =
                            new PointF[4]
                            {
                                new PointF(innerDepth, 0),
                                new PointF(outerDepth, 0),
                                new PointF(outerDepth, area.Gap),
                                new PointF(innerDepth, area.Gap),
                            };

                        this.renderer.SetVectors(origin, screenDirection, normal);
                    }
                    else
                    {
                        quad =
                            new PointF[4]
                            {
                                new PointF(0, innerDepth),
                                new PointF(area.Gap, innerDepth),
                                new PointF(area.Gap, outerDepth),
                                new PointF(0, outerDepth),
                            };

                        this.renderer.SetVectors(origin, normal, screenDirection);
                    }

                    // Both sides request the StartSide backdrop; GetElementBackdrop treats every
                    // element except TopLid alike.
                    var side = SectorRenderer.GetElementBackdrop(SectorElement.StartSide, area.Backdrop);
                    side.FitToRectangle(quad);

                    this.renderer.DrawBackdropPolygon(
                        area.Line,
                        side,
                        quad);
                }
            }

            /// <summary>
            /// The outline angles of the first segment are used to split and order every segment.
            /// Secondary pieces are sorted nearest to the middle of [start, end] first. Primary
            /// pieces are sorted around [end, start + 2π] and then reversed. Drawing order is:
            /// lids, secondary pieces, primary pieces, the opposite lids.
            /// </summary>
            public void RenderSectors(ICollection items)
            {
                if (items.Count == 0)
                    return;

                using (new GraphicsStateBase.RenderScope(this.renderer))
                {
                    ArrayList collection = this.BuildSegments(items);

                    if (collection.Count == 0)
                        return;

                    var primary = new ArrayList();
                    var secondary = new ArrayList();

                    foreach (ArcSegment item in collection)
                    {
                        this.renderer.SplitSegment(item, primary, secondary);
                    }

                    double start;
                    double end;

                    (collection[0] as ArcSegment).ProjectAngles(this.renderer, out start, out end);

                    secondary.Sort(new AngleComparer(start, end));
                    primary.Sort(new AngleComparer(end, start + 2 * Math.PI));

                    primary.Reverse();

                    this.DrawLids(collection, false);

                    foreach (ArcSegment seg in secondary)
                    {
                        this.DrawSegment(seg, start, end, true);
                    }

                    foreach (ArcSegment seg in primary)
                    {
                        this.DrawSegment(seg, end, start + 2 * Math.PI, false);
                    }

                    this.DrawLids(collection, true);
                }
            }

            /// <summary>
            /// Sectors whose backdrop is effectively transparent are left out. Each remaining one
            /// becomes a cylinder segment (inner ratio 1, depth Gap, from Offset to Offset +
            /// Thickness), tagged with its sector and world origin.
            /// </summary>
            private ArrayList BuildSegments(ICollection items)
            {
                var result = new ArrayList();

                Vector3 wAxisX = this.renderer.SecondVector;
                Vector3 wAxisY = this.renderer.ThirdVector;

                foreach (LineEllipse slice in items)
                {
                    if (slice.Backdrop.IsEffectivelyTransparent)
                        continue;

                    var origin = this.renderer.FirstVector + wAxisX * slice.Center.X + wAxisY * slice.Center.Y;
                    var wrapper = new SectorTag(slice);
                    wrapper.Origin = origin;
                    var segment = new ArcSegment(slice.Center, slice.BaseBounds, slice.Gap, 1, slice.Offset, slice.Offset + slice.Thickness);

                    segment.Tag = wrapper;
                    result.Add(segment);
                }

                return result;
            }

            /// <summary>
            /// For vertical gradients the top lid gets colour 2 and other faces colour 1; other
            /// gradients use colour 1. Non-gradient backdrops are returned as the same instance.
            /// </summary>
            private static Backdrop GetElementBackdrop(SectorElement element, Backdrop backdrop)
            {
                switch (backdrop.Style)
                {
                    case BackdropStyle.Gradient:

                        switch (backdrop.Gradient)
                        {
                            case GradientType.Vertical:
                            {
                                switch (element)
                                {
                                    case SectorElement.TopLid:
                                        return new Backdrop(backdrop.Color2, backdrop.Alpha);

                                    default:
                                        return new Backdrop(backdrop.Color, backdrop.Alpha);
                                }
                            }

                            default:
                                return new Backdrop(backdrop.Color, backdrop.Alpha);
                        }

                    default:
                        return backdrop;
                }
            }

            #endregion

            #region Nested Types

            /// <summary>
            /// Sorts segments by how close either end comes to the middle of [from, to], after
            /// normalising the angles; ends are nudged 1e-3 inward first. For 0..π (middle 1.571),
            /// a piece from 0.2 to 1.0 scores min(1.370, 0.572) = 0.572.
            /// </summary>
            internal class AngleComparer : IComparer
            {
                #region Constructors and Destructor

                public AngleComparer(double from, double to)
                {
                    this.from = from;
                    this.to = to;

                    this.middle = (from + to) / 2;
                }

                #endregion

                #region Functions

                /// <summary>
                /// Maps angles below from or above to into [from, from + 2π); C# % keeps the sign,
                /// so from 1 and angle 0.5 give 1 − 0.5 + 2π ≈ 6.783.
                /// </summary>
                public static double NormalizeAngle(double from, double to, double angle)
                {
                    if (angle < from)
                        return from + (angle - from) % (2 * Math.PI) + 2 * Math.PI;

                    if (angle > to)
                        return from + (angle - from) % (2 * Math.PI);

                    return angle;
                }

                public int Compare(object x, object y)
                {
                    if (x == y)
                        return 0;

                    var sx = x as ArcSegment;
                    var sy = y as ArcSegment;

                    var startX = AngleComparer.NormalizeAngle(this.from, this.to, sx.StartAngle);
                    var startY = AngleComparer.NormalizeAngle(this.from, this.to, sy.StartAngle);

                    var endX = AngleComparer.NormalizeAngle(this.from, this.to, sx.EndAngle);
                    var endY = AngleComparer.NormalizeAngle(this.from, this.to, sy.EndAngle);

                    var distanceX = Math.Min(Math.Abs(startX + 1E-03 - this.middle), Math.Abs(endX - 1E-03 - this.middle));
                    var distanceY = Math.Min(Math.Abs(startY + 1E-03 - this.middle), Math.Abs(endY - 1E-03 - this.middle));

                    if (distanceX < distanceY)
                        return -1;

                    if (distanceX > distanceY)
                        return 1;
                    else
                        return 0;
                }

                #endregion

                #region Fields

                private double from;
                private double to;
                private double middle;

                #endregion
            }

            /// <summary>
            /// Links a split arc piece back to its sector shape and the sector's world origin.
            /// </summary>
            internal sealed class SectorTag
            {
                #region Properties

                public LineEllipse SectorItem
                {
                    get { return this.item; }
                }

                #endregion

                #region Constructors and Destructor

                public SectorTag(LineEllipse item)
                {
                    this.item = item;
                }

                #endregion

                #region Fields

                private LineEllipse item;
                public Vector3 Origin;

                #endregion
            }

            /// <summary>
            /// Identifies which face of a sector a backdrop or side is being built for.
            /// </summary>
            private enum SectorElement
            {
                TopLid = 0,
                BottomLid,
                OuterSide,
                InnerSide,
                StartSide,
                EndSide,
            }

            #endregion

            #region Fields

            private ProjectedCanvasRenderer renderer;

            #endregion
        }

        /// <summary>
        /// An elliptical arc band, in radians, with depth and inner ratio: ratio 1 is a cylinder
        /// wall, below 1 narrows toward an apex, 0 closes at the centre.
        /// </summary>
        private sealed class ArcSegment
        {
            #region Properties

            public PointF Center
            {
                get { return this.center; }
            }

            public float RadiusX
            {
                get { return this.radiusX; }
            }

            public float RadiusY
            {
                get { return this.radiusY; }
            }

            public float Depth
            {
                get { return this.depth; }
            }

            public float InnerRatio
            {
                get { return this.innerRatio; }
            }

            public double StartAngle
            {
                get { return this.startAngle; }
            }

            public double EndAngle
            {
                get { return this.endAngle; }
            }

            public double SweepAngle
            {
                get { return this.endAngle - this.startAngle; }
            }

            public object Tag
            {
                get { return this.tag; }
                set { this.tag = value; }
            }

            public bool IsForward
            {
                get { return this.isForward; }
                set { this.isForward = value; }
            }
            /// <summary>
            /// False marks inner walls, whose lighting normals GetArcShades flips.
            /// </summary>
            private bool isForward = true;

            #endregion

            #region Constructors and Destructor

            public ArcSegment(PointF center, float radiusX, float radiusY, float depth, float innerRatio, double startAngle, double endAngle, object tag)
            {
                this.center = center;
                this.radiusX = radiusX;
                this.radiusY = radiusY;
                this.depth = depth;
                this.innerRatio = innerRatio;
                this.tag = tag;

                // The sweep is the absolute angle difference capped at 2π, and the start is
                // wrapped into [0, 2π), so end is always at or after start. For example −π/2..π/2
                // becomes 3π/2..5π/2, and a reversed pair 2..1 becomes 2..3.
                double sweep = Math.Abs(endAngle - startAngle);

                if (sweep > 2 * Math.PI)
                    sweep = 2 * Math.PI;

                this.startAngle = startAngle;

                this.startAngle %= 2 * Math.PI;

                if (this.startAngle < 0)
                {
                    this.startAngle += 2 * Math.PI;
                }

                this.endAngle = this.startAngle + sweep;
            }

            public ArcSegment(PointF center, RectangleF bounds, float depth, float innerRatio, double startAngle, double endAngle)
                : this(center, bounds.Width / 2, bounds.Height / 2, depth, innerRatio, startAngle, endAngle, null) { }

            /// <summary>
            /// Copying keeps the tag, so pieces made by SplitSegment still carry their SectorTag.
            /// </summary>
            public ArcSegment(ArcSegment other, double startAngle, double endAngle)
                : this(other.center, other.radiusX, other.radiusY, other.depth, other.innerRatio, startAngle, endAngle, other.tag) { }

            /// <summary>
            /// Copies angles, depth and ratio but takes new radii from bounds; the tag is not
            /// copied.
            /// </summary>
            public ArcSegment(ArcSegment other, RectangleF bounds)
                : this(other.center, bounds, other.depth, other.innerRatio, other.startAngle, other.endAngle) { }

            #endregion

            #region Functions

            /// <summary>
            /// Finds the two parameter angles where a cylinder's side outline meets its ellipse, as
            /// the roots of q·sin θ + r·cos θ + s = 0. In the orthogonal branch these are exactly
            /// the points where the projected ellipse tangent is parallel to the projected axis
            /// (dx, dy); the other branch adds terms from the matrix's fourth column.
            /// </summary>
            public static void SolveAnglesAligned(Vector3 bottom, Vector3 top, float radiusX, float radiusY, ProjectedCanvasRenderer renderer, out double start, out double end)
            {
                Matrix4x4 projection = renderer.ProjectionMatrix;
                Matrix4x4 matrix = renderer.LocalFrame * projection;

                Vector3 projectedBottom = bottom * projection;
                Vector3 projectedTop = top * projection;

                double dx = projectedTop.X - projectedBottom.X;
                double dy = projectedTop.Y - projectedBottom.Y;

                double m11 = matrix.M11;
                double m12 = matrix.M12;
                double m14 = matrix.M14;
                double m21 = matrix.M21;
                double m22 = matrix.M22;
                double m24 = matrix.M24;
                double m31 = matrix.M31;
                double m32 = matrix.M32;
                double m34 = matrix.M34;
                double m41 = matrix.M41;
                double m42 = matrix.M42;
                double m44 = matrix.M44;

                double q;
                double r;
                double s;

                if (renderer.Projection == ProjectionType.Orthogonal)
                {
                    q = radiusX * (dy * m11 - dx * m12);
                    r = radiusY * (dx * m22 - dy * m21);
                    s = 0;
                }
                else
                {
                    q = radiusX * (
                            dx * (m42 * m14 - m12 * m44) +
                            dy * (m11 * m44 - m41 * m14) +
                            bottom.Z * (
                                dx * (m32 * m14 - m12 * m34) +
                                dy * (m11 * m34 - m31 * m14)));

                    r = radiusY * (
                            dx * (m22 * m44 - m42 * m24) +
                            dy * (m41 * m24 - m21 * m44) +
                            bottom.Z * (
                                dx * (m22 * m34 - m32 * m24) +
                                dy * (m31 * m24 - m21 * m34)));

                    s = radiusX * radiusY * (
                            dx * (m22 * m14 - m12 * m24) +
                            dy * (m11 * m24 - m21 * m14));
                }

                var h = Math.Sqrt(q * q + r * r);

                // When the axis projects to almost nothing (h ≤ 1e-5) no outline exists, and the
                // fixed half range 0..π is returned.
                if (h <= 1E-05f)
                {
                    start = 0;
                    end = Math.PI;
                    return;
                }

                var alpha = Math.Asin(-s / h);
                var beta = Math.Asin(r / h);

                // Both branches give the same pair of roots for either sign of q; with q = 1, r =
                // 0, s = 0 the result is 0 and π.
                if (q >= 0)
                {
                    start = alpha - beta;
                    end = Math.PI - alpha - beta;
                }
                else
                {
                    start = beta - alpha;
                    end = alpha + beta + Math.PI;
                }

                var direction = renderer.SecondVector * (float)(radiusX * Math.Cos(start)) + renderer.ThirdVector * (float)(radiusY * Math.Sin(start));
                var axis = top - bottom;

                // If the ellipse point at start, with the axis, fails CheckInsideVisible, the
                // roots are swapped so the range covers the other half, and end is raised by 2π if
                // needed.
                if (!renderer.CheckInsideVisible(bottom, direction, axis))
                {
                    var swap = start;

                    start = end;
                    end = swap;

                    if (end < start)
                        end += 2 * Math.PI;
                }

                // Start is wrapped so it lies below π, and end is shifted by the same amount to
                // keep the sweep.
                start %= 2 * Math.PI;

                if (start >= Math.PI)
                {
                    start -= 2 * Math.PI;
                    end -= 2 * Math.PI;
                }
            }

            /// <summary>
            /// Cone version: roots for the lines from the projected apex that touch the projected
            /// base ellipse. When |s / h| or |r / h| exceeds 1 no real root exists and the full
            /// turn 0..2π is returned. The root order follows IsReversed.
            /// </summary>
            public static void SolveAnglesSkewed(Vector3 bottom, Vector3 top, float radiusX, float radiusY, ProjectedCanvasRenderer renderer, out double start, out double end)
            {
                Matrix4x4 projection = renderer.ProjectionMatrix;
                Matrix4x4 matrix = renderer.LocalFrame * projection;

                Vector3 apex = top * projection;

                double px = apex.X;
                double py = apex.Y;

                double m11 = matrix.M11;
                double m12 = matrix.M12;
                double m14 = matrix.M14;
                double m21 = matrix.M21;
                double m22 = matrix.M22;
                double m24 = matrix.M24;
                double m31 = matrix.M31;
                double m32 = matrix.M32;
                double m34 = matrix.M34;
                double m41 = matrix.M41;
                double m42 = matrix.M42;
                double m44 = matrix.M44;

                double q;
                double r;
                double s;

                if (renderer.Projection == ProjectionType.Orthogonal)
                {
                    q = radiusX * (px * m12 - py * m11 - m41 * m12 + m42 * m11 +
                                   bottom.Z * (m32 * m11 - m31 * m12));

                    r = radiusY * (py * m21 - px * m22 + m41 * m22 - m42 * m21 +
                                   bottom.Z * (m31 * m22 - m32 * m21));

                    s = radiusX * radiusY * (m22 * m11 - m21 * m12);
                }
                else
                {
                    q = radiusX * (px * (m12 * m44 - m14 * m42) - py * (m11 * m44 - m14 * m41) - m41 * m12 + m42 * m11 +
                                   bottom.Z * (px * (m34 * m12 - m32 * m14) - py * (m34 * m11 - m31 * m14) - m31 * m12 + m32 * m11));

                    r = radiusY * (px * (m42 * m24 - m22 * m44) - py * (m41 * m24 - m21 * m44) + m41 * m22 - m42 * m21 +
                                   bottom.Z * (px * (m32 * m24 - m34 * m22) - py * (m31 * m24 - m34 * m21) + m31 * m22 - m32 * m21));

                    s = radiusX * radiusY * (m22 * m11 - m21 * m12 - px * (m22 * m14 - m24 * m12) - py * (m24 * m11 - m21 * m14));
                }

                var h = Math.Sqrt(q * q + r * r);

                if (Math.Abs(s / h) > 1 ||
                    Math.Abs(r / h) > 1)
                {
                    start = 0;
                    end = 2 * Math.PI;
                    return;
                }

                var alpha = Math.Asin(-s / h);
                var beta = Math.Asin(r / h);

                if (renderer.IsReversed)
                {
                    start = alpha - beta;
                    end = Math.PI - alpha - beta;
                }
                else
                {
                    start = beta - alpha;
                    end = alpha + beta + Math.PI;
                }
            }

            /// <summary>
            /// Chooses the solver by comparing the projected base radius with the projected top
            /// radius. Ratio 1 or an equal screen ratio uses the cylinder solver. A smaller top
            /// uses an apex at depth / (1 − ratio) above the base; depth 10 with ratio 0.5 puts it
            /// at 20. A larger top uses an apex behind the base.
            /// </summary>
            public void ProjectAngles(ProjectedCanvasRenderer renderer, out double start, out double end)
            {
                Vector3 bottomCenter = renderer.FirstVector + renderer.SecondVector * this.center.X + renderer.ThirdVector * this.center.Y;
                Vector3 bottomEdge = bottomCenter + renderer.SecondVector * this.radiusX;

                Vector3 topCenter = renderer.FirstVector + renderer.SecondVector * this.center.X + renderer.ThirdVector * this.center.Y + renderer.CrossVector * this.depth;
                Vector3 topEdge = topCenter + renderer.SecondVector * this.radiusX * this.innerRatio;

                bottomEdge = bottomEdge * renderer.ProjectionMatrix - bottomCenter * renderer.ProjectionMatrix;
                topEdge = topEdge * renderer.ProjectionMatrix - topCenter * renderer.ProjectionMatrix;

                // Z is dropped so the radius ratio compares on-screen lengths only.
                bottomEdge.Z = 0;
                topEdge.Z = 0;

                float bottomLength = bottomEdge.Length;
                float ratio = topEdge.Length / bottomLength;

                if (this.innerRatio == 1)
                {
                    ArcSegment.SolveAnglesAligned(bottomCenter, topCenter, this.radiusX, this.radiusY, renderer, out start, out end);
                    return;
                }

                if (ratio < 1)
                {
                    //compress
                    var apexDepth = this.depth / (1 - this.innerRatio);

                    topCenter = renderer.FirstVector + renderer.SecondVector * this.center.X + renderer.ThirdVector * this.center.Y + renderer.CrossVector * apexDepth;

                    ArcSegment.SolveAnglesSkewed(bottomCenter, topCenter, this.radiusX, this.radiusY, renderer, out start, out end);
                    return;
                }

                if (ratio > 1)
                {
                    //expand
                    var apexDepth = this.depth * this.innerRatio / (this.innerRatio - 1);

                    bottomCenter = topCenter;
                    topCenter = bottomCenter - renderer.CrossVector * apexDepth;

                    var reversed = renderer.IsReversed;

                    renderer.IsReversed = !renderer.IsReversed;

                    ArcSegment.SolveAnglesSkewed(bottomCenter, topCenter, this.radiusX, this.radiusY, renderer, out start, out end);

                    renderer.IsReversed = reversed;
                    return;
                }

                ArcSegment.SolveAnglesAligned(bottomCenter, topCenter, this.radiusX, this.radiusY, renderer, out start, out end);
            }

            /// <summary>
            /// Builds the screen outline of the band. The outer arc is on the base plane, and the
            /// inner arc (radii times ratio) is on the plane raised by depth and reversed, so the
            /// outline goes out along one edge and back along the other. With ratio 0 it ends at
            /// the projected centre instead.
            /// </summary>
            public GraphicsPath ToPath(ProjectedCanvasRenderer renderer)
            {
                var result = new GraphicsPath();

                // Parameter angles are turned into the polar angles AddArc expects: atan2(ry·sin
                // θ, rx·cos θ). With rx 2, ry 1 and θ = π/4 this is ≈ 0.464 rad (26.6°); both are
                // then wrapped to [0, 2π) with end not before start.
                double startAlpha = Math.Atan2(
                    this.radiusY * Math.Sin(this.startAngle),
                    this.radiusX * Math.Cos(this.startAngle));

                double endAlpha = Math.Atan2(
                    this.radiusY * Math.Sin(this.endAngle),
                    this.radiusX * Math.Cos(this.endAngle));

                if (startAlpha < 0)
                    startAlpha += 2 * Math.PI;

                if (endAlpha < 0)
                    endAlpha += 2 * Math.PI;

                if (endAlpha < startAlpha)
                    endAlpha += 2 * Math.PI;

                var outerPath = new GraphicsPath();
                outerPath.AddArc(this.center.X - this.radiusX, this.center.Y - this.radiusY, 2 * this.radiusX, 2 * this.radiusY, (float)(startAlpha * 180.0 / Math.PI), (float)((endAlpha - startAlpha) * 180.0 / Math.PI));

                PointF[] wPoints = renderer.TransformPoints(outerPath.PathPoints);
                outerPath.Dispose();

                outerPath = new GraphicsPath();
                outerPath.AddBeziers(wPoints);

                result.AddPath(outerPath, false);

                using (new GraphicsStateBase.RenderScope(renderer))
                {
                    Vector3 origin = renderer.FirstVector;
                    Vector3 axisX = renderer.SecondVector;
                    Vector3 axisY = renderer.ThirdVector;
                    Vector3 normal = renderer.CrossVector;

                    renderer.SetVectors(origin + normal * this.depth, axisX, axisY);

                    if (this.innerRatio > 0)
                    {
                        float innerRadiusX = this.radiusX * this.innerRatio;
                        float innerRadiusY = this.radiusY * this.innerRatio;

                        var innerPath = new GraphicsPath();
                        innerPath.AddArc(this.center.X - innerRadiusX, this.center.Y - innerRadiusY, 2 * innerRadiusX, 2 * innerRadiusY, (float)(startAlpha * 180.0 / Math.PI), (float)((endAlpha - startAlpha) * 180.0 / Math.PI));

                        wPoints = renderer.TransformPoints(innerPath.PathPoints);
                        innerPath.Dispose();

                        innerPath = new GraphicsPath();
                        innerPath.AddBeziers(wPoints);
                        innerPath.Reverse();

                        result.AddPath(innerPath, true);
                    }
                    else
                    {
                        PointF[] corePoints = new PointF[]
                        {
                            new PointF(this.center.X, this.center.Y),
                        };

                        corePoints = renderer.TransformPoints(corePoints);

                        result.AddLines(corePoints);
                    }
                }

                result.CloseAllFigures();
                return result;
            }

            #endregion

            #region Fields

            private PointF center;
            private float radiusX;
            private float radiusY;

            private float depth;
            private float innerRatio;
            private double startAngle;
            private double endAngle;
            private object tag;

            #endregion
        }

        /// <summary>
        /// Flat elliptical slice or ring sector in the current plane, with angles in radians; inner
        /// radii of zero make a wedge to the centre.
        /// </summary>
        private struct EllipticalSlice
        {
            #region Fields
            public PointF center;
            public float innerRadiusX;
            public float innerRadiusY;
            public float radiusX;
            public float radiusY;
            public float startAngle;
            public float sweepAngle;
            #endregion

            #region Constructors and Destructor

            public EllipticalSlice(PointF center, float innerRadiusX, float innerRadiusY, float radiusX, float radiusY, float startAngle, float sweepAngle)
            {
                this.center = center;
                this.innerRadiusX = innerRadiusX;
                this.innerRadiusY = innerRadiusY;
                this.radiusX = radiusX;

                this.radiusY = radiusY;
                this.startAngle = startAngle;
                this.sweepAngle = sweepAngle;
            }

            #endregion

            #region Functions

            /// <summary>
            /// Both outer radii must be positive, otherwise ArgumentOutOfRangeException is thrown.
            /// A full ellipse (start exactly 0 and sweep exactly 2π as float) becomes separate
            /// closed inner and outer ellipses. Anything else becomes one outline: inner arc, a
            /// line to the outer arc's end, then the outer arc reversed, or the centre point in
            /// place of the inner arc.
            /// </summary>
            public GraphicsPath ToPath(ProjectedCanvasRenderer renderer)
            {
                if (this.radiusX <= 0)
                    throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(20162));

                if (this.radiusY <= 0)
                    throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(20186));

                var startDegrees = (float)(180f * this.startAngle / Math.PI);
                var sweepDegrees = (float)(180f * this.sweepAngle / Math.PI);

                var result = new GraphicsPath();
                PointF[] points;
                GraphicsPath path;

                if (this.startAngle == 0 && this.sweepAngle == (float)(2 * Math.PI))
                {
                    if (this.innerRadiusX > 0 && this.innerRadiusY > 0)
                    {
                        path = new GraphicsPath();
                        path.AddEllipse(this.center.X - this.innerRadiusX, this.center.Y - this.innerRadiusY, 2 * this.innerRadiusX, 2 * this.innerRadiusY);
                        points = renderer.TransformPoints(path.PathPoints);

                        path.Reset();
                        path.AddBeziers(points);
                        path.CloseFigure();

                        result.AddPath(path, true);
                    }

                    path = new GraphicsPath();
                    path.AddEllipse(this.center.X - this.radiusX, this.center.Y - this.radiusY, 2 * this.radiusX, 2 * this.radiusY);
                    points = renderer.TransformPoints(path.PathPoints);
                    path.Reset();
                    path.AddBeziers(points);
                    path.CloseFigure();
                    result.AddPath(path, true);

                    return result;
                }

                path = new GraphicsPath();
                path.AddArc(this.center.X - this.radiusX, this.center.Y - this.radiusY, 2 * this.radiusX, 2 * this.radiusY, startDegrees, sweepDegrees);
                points = renderer.TransformPoints(path.PathPoints);
                path.Reset();
                path.AddBeziers(points);

                if (this.innerRadiusX > 0 && this.innerRadiusY > 0)
                {
                    var innerRadius = new GraphicsPath();
                    innerRadius.AddArc(this.center.X - this.innerRadiusX, this.center.Y - this.innerRadiusY, 2 * this.innerRadiusX, 2 * this.innerRadiusY, startDegrees, sweepDegrees);
                    points = renderer.TransformPoints(innerRadius.PathPoints);

                    innerRadius.Reset();
                    innerRadius.AddBeziers(points);

                    result.AddPath(innerRadius, true);

                    if (result.PathPoints.Length != 0 && path.PathPoints.Length != 0)
                    {
                        result.AddLine(result.GetLastPoint(), path.GetLastPoint());
                    }
                }
                else
                {
                    PointF[] temp = { this.center };

                    temp = renderer.TransformPoints(temp);

                    result.AddLines(temp);
                }

                path.Reverse();

                result.AddPath(path, true);

                result.CloseAllFigures();
                return result;
            }
            #endregion
        }

        /// <summary>
        /// These delegates let the shading helpers take the plain-draw and shaded-fill steps as
        /// parameters, so polygons, arcs and slices share one lighting flow.
        /// </summary>
        private delegate void ShapeDrawHandler(Line line, Backdrop backdrop, PointF[] points);

        private delegate void PolygonFillHandler(PointF[] points, Color[] colors);

        private delegate void ArcDrawHandler(Line line, Backdrop backdrop, ArcSegment segment);

        private delegate void ArcFillHandler(Backdrop backdrop, ArcSegment segment);

        private delegate void SliceDrawHandler(Line line, Backdrop backdrop, EllipticalSlice slice);

        /// <summary>
        /// Snapshot of every transform SetVectors and CommitState produce; being a struct, pushing
        /// it onto the state stack stores a copy.
        /// </summary>
        private struct RenderState2
        {
            public Vector3 viewOrigin;
            public Matrix4x4 localFrame;
            public Matrix4x4 projection;
            public Matrix4x4 viewport;
            public Matrix4x4 fullTransform;
            public Matrix3x2 transform2D;
        }

        #endregion
    }
}
