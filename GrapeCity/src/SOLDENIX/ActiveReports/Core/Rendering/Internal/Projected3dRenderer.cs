/*
 * Draws chart geometry, given as 2D points on a plane placed in 3D space, onto a Canvas2 through a
 * rotated and projected view. ApplyViewState builds the rotation, projection and fit-to-output
 * matrices, and SetPlane then picks the plane that later points lie in. After that,
 * TransformPoints maps plane points to screen points: through one affine matrix for identical and
 * orthogonal projection, and through space, projection and screen mapping for perspective. Every
 * matrix and the observer sit in one RendererState that SaveState and RestoreState push and pop
 * with the base state, and code that moves the plane for a while puts it back or runs inside a
 * StateScope. Fills get brushes whose transforms follow the projection, and an optional
 * directional light scales colours by a power computed per face or per sampled point. Cylinders,
 * cones and spline ribbons are cut at their silhouettes into parts that are sorted and drawn one
 * after another, so nearer faces paint over farther ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Turns Viewport3D drawing calls into Canvas2 calls. It keeps its matrices in a RendererState
    /// and builds the nested helpers below (lights, sector and spline renderers, shape records) on
    /// demand, passing itself to them.
    /// </summary>
    internal sealed class Projected3dRenderer : Viewport3D
    {
        /// <summary>
        /// Z coordinate given to the view point when there is no finite perspective, so the
        /// observer sits far out along the view axis instead of near the box.
        /// </summary>
        private const float MAX_COORD_VALUE = 100000f;
        /// <summary>
        /// Number of rim samples used for finite-light shading in FillArcLit and
        /// ComputeSectorLight; FillArcLit steps by sweep/9 so its ten samples land on both ends of
        /// the arc.
        /// </summary>
        private const int SectorLightAccuracy = 10;
        internal const float SplineApproximatePrecision = 1f;
        /// <summary>
        /// Target of every fill, stroke, text and clip call made by this renderer and its nested
        /// helpers.
        /// </summary>
        private Canvas2 canvas;
        /// <summary>
        /// Collects hit areas in DrawShape; while it is null, DrawShape records nothing.
        /// </summary>
        private ShapeCollection areas;
        /// <summary>
        /// Holds the observer and every matrix the renderer uses; it is read and written only
        /// through the private properties near the end of the class and is pushed and popped as one
        /// value in SaveState and RestoreState.
        /// </summary>
        private Projected3dRenderer.RendererState state;
        /// <summary>
        /// Centre of the view used to build the perspective matrix and the observer; set on each
        /// ApplyViewState call.
        /// </summary>
        private Vector3d viewPoint = Vector3d.Zero;

        private Projected3dRenderer() { }

        public Projected3dRenderer(Canvas2 canvas) { this.canvas = canvas; }

        /// <summary>
        /// Set from outside to the collection that DrawShape fills with hit areas.
        /// </summary>
        internal ShapeCollection Areas { get { return areas; } set { areas = value; } }

        /// <summary>
        /// Resets the canvas drawing state; SectorRenderer calls it before drawing any part whose
        /// cylinder has an Owner, so that owner's item is drawn from a fresh state.
        /// </summary>
        internal override void RefreshState()
        {
            canvas.ResetCanvasState();
        }

        internal override void DrawShape(IMouseHandler2 handler)
        {
            DrawShape(handler, null);
        }

        /// <summary>
        /// Records the current canvas clip as a hit area for the handler. Nothing is recorded when
        /// the canvas reports no clip region or when Areas is null.
        /// </summary>
        internal override void DrawShape(IMouseHandler2 handler, DrawParams2 drawParams)
        {
            RegionEx region = null;
            RectangleF bounds;
            canvas.GetClip(out region, out bounds);
            if (region != null)
            {
                if (areas != null)
                {
                    Matrix3x2? reverseTransform;
                    Matrix3x2 inverted;
                    Matrix3x2? candidate = null;
                    // A reverse transform is attached only when the draw params ask for coordinate
                    // reversal and the current plane-to-screen affine matrix can be inverted;
                    // otherwise the area gets null, so screen points can't be mapped back to plane
                    // points.
                    if (drawParams?.CoordReverser != null && Matrix3x2.Invert(TransformGdi, out inverted))
                        candidate = inverted;
                    reverseTransform = candidate;
                    areas.AddArea(new ShapeArea2(bounds, region, handler, drawParams, reverseTransform));
                }
            }
        }

        public override TextMeasurement2 MeasureText(TextLabelShape label) { return canvas.MeasureText(label.TextValue, label.AnchorPoint, label.Style); }

        public override TextLayout2 MeasureTextEx(string text, PointF point, TextFont font) { return canvas.MeasureTextEx(text, point, font); }

        /// <summary>
        /// Draws text at a plane point mapped to the screen, with an optional background fill under
        /// it and an optional outline around its measured bounds.
        /// </summary>
        protected override void DrawTextWithBackdrop(TextFont font, PointF point, string text, Pen2 pen, BackdropFill fill)
        {
            float yOffset = 0f;
            // For 90-degree text whose VerticalLabelAxis is false, Y is taken out before
            // projection and added back in screen space, so only X goes through the view
            // transform. For example, point (5, 40) is transformed as (5, 0) and then moved down
            // 40 pixels.
            if (font.Angle == 90f)
            {
                if (font.VerticalLabelAxis != null)
                {
                    if (!font.VerticalLabelAxis.Value)
                    {
                        yOffset = point.Y;
                        point.Y = 0f;
                    }
                }
            }
            PointF location = TransformPoints(new PointF[] { point })[0];
            location.Y += yOffset;
            PointF[] bounds = null;
            // The background is measured and filled before the text is drawn so the text paints
            // over it; the same bounds are reused for the outline below and measured only when no
            // fill was drawn.
            if (fill != null)
            {
                TextLayout2 layout = canvas.MeasureTextEx(text, location, font);
                bounds = layout.TextBounds;
                FillPolygonPoints(null, fill, bounds);
            }
            canvas.DrawText(text, font, location);
            if (pen != null)
            {
                if (bounds == null) bounds = canvas.MeasureTextEx(text, location, font).TextBounds;
                DrawPoints(pen, bounds, true, true);
            }
        }

        /// <summary>
        /// Each enabled mode is pushed on the canvas and popped when disabled, so calls must come
        /// in matched pairs.
        /// </summary>
        protected override void OnAntiAliasEnabled(AntiAliasMode mode) { canvas.PushAAMode(mode); }

        protected override void OnAntiAliasDisabled() { canvas.PopAAMode(); }

        /// <summary>
        /// Rebuilds the three stored transforms and the observer from the input box, the output
        /// region, the rotation angles and the projection type. Points are multiplied on the left
        /// as row vectors (the translation sits in the fourth row), so in a product A * B the left
        /// factor is applied first.
        /// </summary>
        protected override void ApplyViewState()
        {
            Matrix4 flipZ, projectionMatrix, centering, scaling, toScreen;
            float width = InputRegion.Width;
            float height = InputRegion.Height;
            float depth = InputRegion.Depth;
            float outWidth = OutputRegion.Width;
            float outHeight = OutputRegion.Height;
            Matrix4 rotationX = Matrix4.GetRotationXMatrix(RotationAngleX);
            // Under perspective the Y rotation is negated and applied before the X rotation; the
            // other projections rotate about X first and then Y.
            Matrix4 rotationY = Matrix4.GetRotationYMatrix(Projection != ProjectionType.Perspective ? RotationAngleY : -RotationAngleY);
            Matrix4 rotation;
            if (Projection == ProjectionType.Perspective) rotation = rotationY * rotationX; else rotation = rotationX * rotationY;
            // Moves the box centre to the origin, rotates, then moves it back, so the rotation
            // pivots about the box centre. For a 200×100×50 box the pivot is (100, 50, 25).
            rotation = Matrix4.GetTranslationMatrix(-width / 2f, -height / 2f, -depth / 2f) * rotation * Matrix4.GetTranslationMatrix(width / 2f, height / 2f, depth / 2f);
            // Maps z to depth − z, mirroring the box along Z within its own depth range: z = 0
            // becomes depth and z = depth becomes 0.
            flipZ = Matrix4.GetScalingMatrix(1f, 1f, -1f) * Matrix4.GetTranslationMatrix(0f, 0f, depth);
            rotation *= flipZ;
            float outAspect, scale;
            // With a finite perspective, the view point sits over the box centre at 1.5 times half
            // the box diagonal. For a 300×400×0 box, radius = sqrt((90000 + 160000) / 4) = 250, so
            // the view point is (150, 200, 375).
            if (Projection == ProjectionType.Perspective && PerspectiveRatio > 0f)
            {
                float radius = (float)Math.Sqrt((width * width + height * height + depth * depth) / 4f);
                viewPoint = new Vector3d(width / 2f, height / 2f, radius * 1.5f);
            }
            else viewPoint = new Vector3d(width / 2f, height / 2f, MAX_COORD_VALUE);
            // Picks the projection: identical leaves points alone, orthogonal uses the DX and DY
            // shifts, and perspective applies GetProjectionMatrix with strength PerspectiveRatio /
            // viewPoint.Z around the view point's X and Y.
            switch (Projection)
            {
                case ProjectionType.Identical:
                    projectionMatrix = Matrix4.IdenticalMatrix;
                    break;
                case ProjectionType.Orthogonal:
                    projectionMatrix = Matrix4.GetOrtProjectionMatrix(DX, DY);
                    break;
                case ProjectionType.Perspective:
                    projectionMatrix = Matrix4.GetTranslationMatrix(-viewPoint.X, -viewPoint.Y, 0f) * Matrix4.GetProjectionMatrix(PerspectiveRatio / viewPoint.Z) * Matrix4.GetTranslationMatrix(viewPoint.X, viewPoint.Y, 0f);
                    break;
                default:
                    throw new NotImplementedException("The device does not support this type of projection!");
            }
            // Scales uniformly to fit the output while keeping the aspect ratio, and centres along
            // the slack direction. Example: a 200×100 input into a 400×400 output gives 2 > 1, so
            // scale = 400/200 = 2 and the Y offset is (400 − 100·2) / 2 = 100.
            float inAspect = width / height;
            outAspect = outWidth / outHeight;
            if (inAspect > outAspect)
            {
                scale = outWidth / width;
                centering = Matrix4.GetTranslationMatrix(0f, (outHeight - height * scale) / 2f, 0f);
            }
            else
            {
                scale = outHeight / height;
                centering = Matrix4.GetTranslationMatrix((outWidth - width * scale) / 2f, 0f, 0f);
            }
            scaling = Matrix4.GetScalingMatrix(scale, scale, 1f);
            // Flips Y and moves the origin to the bottom-left of the output region, so increasing
            // Y in space goes up the screen; y = 0 lands on OutputRegion.Y + outHeight.
            toScreen = Matrix4.GetScalingMatrix(1f, -1f, 1f) * Matrix4.GetTranslationMatrix(OutputRegion.X, OutputRegion.Y + outHeight, 0f);
            // Transform3d2 takes box space to projected space, Transform2d takes projected space
            // to the screen, and Transform3dFull chains both; SetPlane later multiplies the plane
            // matrix in front of Transform3dFull.
            Transform3d2 = rotation * projectionMatrix;
            Transform2d = scaling * centering * toScreen;
            Transform3dFull = Transform3d2 * Transform2d;
            // The observer starts at the mirrored view point, is pushed out by 1/PerspectiveRatio
            // under a nonzero perspective, and is mapped back into box space through the inverse
            // of the rotation (perspective) or of the whole space transform (other projections).
            Vector3d observer = new Vector3d(viewPoint.X, viewPoint.Y, -viewPoint.Z);
            if (Projection == ProjectionType.Perspective && PerspectiveRatio != 0f)
            {
                observer.Z /= PerspectiveRatio;
            }
            if (Projection == ProjectionType.Perspective) Observer = observer * rotation.Inverse(); else Observer = observer * Transform3d2.Inverse();
        }

        internal Canvas2 DrawContext { get { return canvas; } }

        internal override RectangleF? ClipRegion { get { return canvas.ClipBounds; } set { canvas.ClipBounds = value; } }

        /// <summary>
        /// Returns the screen rectangle that bounds the eight projected corners of the input box,
        /// or simply the output region under identical projection.
        /// </summary>
        internal override RectangleF ComputeClipBounds()
        {
            if (Projection == ProjectionType.Identical)
                return (RectangleF)OutputRegion;
            float width = InputRegion.Width;
            float height = InputRegion.Height;
            float depth = InputRegion.Depth;
            Vector3d origin = PlaneOrigin;
            Vector3d axisX = PlaneAxisX;
            Vector3d axisY = PlaneAxisY;
            // The current plane is saved and restored around the projection because SetPlane also
            // rewrites PlaneMatrix and TransformGdi; the corners themselves go through
            // Transform3d2 and Transform2d, which don't depend on the plane.
            SetPlane(new Vector3d(0f, 0f, 0f), OrthoAxisX, OrthoAxisY);
            Vector3d p000 = ProjectPoint(new Vector3d(0f, 0f, 0f));
            Vector3d p100 = ProjectPoint(new Vector3d(width, 0f, 0f));
            Vector3d p010 = ProjectPoint(new Vector3d(0f, height, 0f));
            Vector3d p110 = ProjectPoint(new Vector3d(width, height, 0f));
            Vector3d p001 = ProjectPoint(new Vector3d(0f, 0f, depth));
            Vector3d p101 = ProjectPoint(new Vector3d(width, 0f, depth));
            Vector3d p011 = ProjectPoint(new Vector3d(0f, height, depth));
            Vector3d p111 = ProjectPoint(new Vector3d(width, height, depth));
            // Corner order doesn't matter here, since only the bounding rectangle of the points is
            // returned.
            PointF[] corners = SpaceToScreen(new Vector3d[] { p000, p001, p010, p011, p100, p101, p110, p111 });
            SetPlane(origin, axisX, axisY);
            return GeometryHelper.GetPolygonBounds(corners);
        }

        /// <summary>
        /// Base state is pushed first and this renderer's state last, so RestoreState must pop this
        /// state first and then let the base pop its own; both methods keep that mirror order.
        /// </summary>
        internal override void SaveState(Stack stack)
        {
            base.SaveState(stack);
            stack.Push(state);
        }

        internal override void RestoreState(Stack stack)
        {
            state = (Projected3dRenderer.RendererState)stack.Pop();
            base.RestoreState(stack);
        }

        /// <summary>
        /// Scalar projection of a vector onto an axis: dot product divided by the axis length. For
        /// axis (3, 4) and vector (3, 4) it gives 25/5 = 5.
        /// </summary>
        private static double ProjectLength(PointVector axis, PointVector vector) { return (axis.X * vector.X + axis.Y * vector.Y) / axis.Length; }

        /// <summary>
        /// Plane X axis used by ComputeClipBounds while it projects the box corners.
        /// </summary>
        static internal readonly Vector3d OrthoAxisX = new Vector3d(1f, 0f, 0f);

        /// <summary>
        /// Plane Y axis paired with OrthoAxisX in ComputeClipBounds; it points along negative Z.
        /// </summary>
        static internal readonly Vector3d OrthoAxisY = new Vector3d(0f, 0f, -1f);

        /// <summary>
        /// Makes the given origin and axes the drawing plane: plane point (x, y) maps to origin +
        /// x·axisX + y·axisY. The call refreshes the plane matrix and the 2D affine matrix that
        /// TransformPoints uses for non-perspective projections.
        /// </summary>
        public override bool SetPlane(Vector3d origin, Vector3d axisX, Vector3d axisY)
        {
            base.SetPlane(origin, axisX, axisY);
            // Rows are axisX, axisY, zeros and origin, so a plane point's own Z is dropped and the
            // origin row supplies the translation.
            PlaneMatrix = new Matrix4(new float[] { axisX.X, axisX.Y, axisX.Z, 0f, axisY.X, axisY.Y, axisY.Z, 0f, 0f, 0f, 0f, 0f, origin.X, origin.Y, origin.Z, 1f });
            Matrix4 full = PlaneMatrix * Transform3dFull;
            // Only the 2D linear part and the translation of the full matrix are kept, which is
            // enough for identical and orthogonal projection. Perspective points go through
            // TransformPoints' own path instead of this matrix.
            TransformGdi = new Matrix3x2(full.M11, full.M12, full.M21, full.M22, full.M41, full.M42);
            Matrix3x2 inverse;
            // Reports whether the new plane is invertible on screen; an edge-on plane gives a
            // singular matrix and false.
            return Matrix3x2.Invert(TransformGdi, out inverse);
        }

        /// <summary>
        /// Applies Transform3d2 to a point already in box space; unlike TransformPoints, it ignores
        /// the current plane.
        /// </summary>
        private Vector3d ProjectPoint(Vector3d point)
        {
            switch (Projection)
            {
                case ProjectionType.Identical:
                    return point;
                case ProjectionType.Orthogonal:
                case ProjectionType.Perspective:
                    return point * Transform3d2;
            }
            throw new NotImplementedException("The device does not support this type of projection!");
        }

        protected override Vector3d GetObserverPointCore() { return Observer; }

        /// <summary>
        /// Lifts plane points to box space through PlaneMatrix, putting them on the plane at z = 0.
        /// </summary>
        private Vector3d[] PlaneToSpace(PointF[] points)
        {
            Matrix4 matrix = PlaneMatrix;
            Vector3d[] result = new Vector3d[points.Length];
            for (int i = 0; i < result.Length; i++)
            {
                Vector3d point = new Vector3d(points[i].X, points[i].Y, 0f);
                result[i] = point * matrix;
            }
            return result;
        }

        /// <summary>
        /// Applies only Transform2d, so the input must already have gone through ProjectPoint; Z is
        /// dropped in the result.
        /// </summary>
        private PointF[] SpaceToScreen(Vector3d[] points)
        {
            PointF[] result = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3d point = points[i] * Transform2d;
                result[i] = new PointF(point.X, point.Y);
            }
            return result;
        }

        /// <summary>
        /// Maps plane points to screen points under the current plane and projection. The input
        /// array is cloned and left unchanged, and any other projection value returns the
        /// untransformed copy.
        /// </summary>
        public override PointF[] TransformPoints(PointF[] points)
        {
            PointF[] result = points.Clone() as PointF[];
            if (Projection == ProjectionType.Identical)
            {
                MatrixEx.TransformPoints(TransformGdi, result);
                return result;
            }
            if (Projection == ProjectionType.Orthogonal)
            {
                MatrixEx.TransformPoints(TransformGdi, result);
                return result;
            }
            if (Projection == ProjectionType.Perspective)
            {
                // Perspective can't be folded into the affine matrix, so each point goes plane →
                // space → projected space → screen.
                Vector3d[] spacePoints = PlaneToSpace(result);
                for (int i = 0; i < points.Length; i++) spacePoints[i] = ProjectPoint(spacePoints[i]);
                result = SpaceToScreen(spacePoints);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Cuts a sector into arcs that face away from the viewer (between the secant angles start
        /// and end) and arcs that face it (from end to start + 2π), appending pieces to backParts
        /// and frontParts.
        /// </summary>
        private void SplitSector(SectorShape sector, ArrayList frontParts, ArrayList backParts)
        {
            double secantStart, secantEnd;
            sector.GetSecantAngles(this, out secantStart, out secantEnd);
            // A full turn is split at the two silhouette angles; if the secant span itself is a
            // full turn (the cone case with no silhouette), the whole sector goes to the front
            // list.
            if (Math.Abs(sector.SweepAngle - 2 * Math.PI) < 1e-05f)
            {
                if (Math.Abs(secantEnd - secantStart - 2 * Math.PI) < 1e-05f)
                {
                    SectorShape whole = new SectorShape(sector, secantStart, secantEnd);
                    frontParts.Add(whole);
                    return;
                }
                SectorShape backPart = new SectorShape(sector, secantStart, secantEnd);
                SectorShape frontPart = new SectorShape(sector, secantEnd, secantStart + 2 * Math.PI);
                backParts.Add(backPart);
                frontParts.Add(frontPart);
                return;
            }
            // Otherwise the sector is clipped against the limits start, end, start+2π, end+2π and
            // start+4π in turn, alternating front and back. Example: secants (−0.5, 2.6) and a
            // sector 0..1 skip the first limit and end up wholly in back.
            double start = sector.StartAngle, end = sector.EndAngle, limit;
            limit = secantStart;
            if (start < limit)
            {
                if (end <= limit)
                {
                    frontParts.Add(new SectorShape(sector, start, end));
                    return;
                }
                frontParts.Add(new SectorShape(sector, start, limit));
                start = limit;
            }
            limit = secantEnd;
            if (start < limit)
            {
                if (end <= limit)
                {
                    backParts.Add(new SectorShape(sector, start, end));
                    return;
                }
                backParts.Add(new SectorShape(sector, start, limit));
                start = limit;
            }
            limit = secantStart + 2 * Math.PI;
            if (start < limit)
            {
                if (end <= limit)
                {
                    frontParts.Add(new SectorShape(sector, start, end));
                    return;
                }
                frontParts.Add(new SectorShape(sector, start, limit));
                start = limit;
            }
            limit = secantEnd + 2 * Math.PI;
            if (start < limit)
            {
                if (end <= limit)
                {
                    backParts.Add(new SectorShape(sector, start, end));
                    return;
                }
                backParts.Add(new SectorShape(sector, start, limit));
                start = limit;
            }
            limit = secantStart + 4 * Math.PI;
            if (start < limit)
            {
                if (end <= limit)
                {
                    frontParts.Add(new SectorShape(sector, start, end));
                    return;
                }
                frontParts.Add(new SectorShape(sector, start, limit));
                return;
            }
            // Reached only if the sector runs past secantStart + 4π.
            throw new NotImplementedException("TransfromPolarPolygon: It's given a wrong angles of the polar polygon!");
        }

        /// <summary>
        /// Returns the matrix that puts a fill's brush onto the screen so gradients and pictures
        /// follow the projected shape. A null fill throws ArgumentNullException.
        /// </summary>
        private Matrix3x2 GetBrushTransform(BackdropFill fill)
        {
            if (fill == null)
                throw new ArgumentNullException("fillStyle");
            if (Projection == ProjectionType.Perspective)
            {
                // Under perspective, the fill's fit rectangle is projected corner by corner and an
                // affine matrix is fitted to the resulting quad.
                RectangleF rect = fill.FitRectangle;
                PointF location = rect.Location;
                PointF[] corners = { location, new PointF(location.X + rect.Width, location.Y), new PointF(location.X + rect.Width, location.Y + rect.Height), new PointF(location.X, location.Y + rect.Height) };
                corners = TransformPoints(corners);
                PointVector origin = (PointVector)corners[0];
                PointVector edgeX = (PointVector)corners[1] - origin;
                PointVector diagonal = (PointVector)corners[2] - origin;
                PointVector edgeY = (PointVector)corners[3] - origin;
                float crossX, crossY, diagScaleX;
                // Solves diagonal = a·edgeX + b·edgeY by Cramer's rule; crossY is the negation of
                // crossX. For a true parallelogram a = b = 1, and perspective makes them differ.
                crossX = edgeX.X * edgeY.Y - edgeX.Y * edgeY.X;
                crossY = edgeY.X * edgeX.Y - edgeY.Y * edgeX.X;
                // Collinear edges make the system singular, and the default all-zero matrix is
                // returned.
                if (crossX == 0f || crossY == 0f) return default(Matrix3x2);
                diagScaleX = (diagonal.X * edgeY.Y - diagonal.Y * edgeY.X) / crossX;
                float diagScaleY = (diagonal.X * edgeX.Y - diagonal.Y * edgeX.X) / crossY;
                PointVector scaledX = (double)diagScaleX * edgeX;
                PointVector scaledY = (double)diagScaleY * edgeY;
                // Of each edge and its scaled counterpart, the longer one is used, so the brush
                // frame spans the larger extent of the projected quad.
                PointVector axisX = edgeX.Length >= scaledX.Length ? edgeX : scaledX;
                PointVector axisY = edgeY.Length >= scaledY.Length ? edgeY : scaledY;
                axisX += origin;
                axisY += origin;
                // The homogeneous triangles (top-right, bottom-left, top-left corners) and (axisX,
                // axisY, origin) define the affine map source⁻¹ · target, which sends the
                // rectangle's corners onto the fitted frame.
                Matrix4 source = new Matrix4(new float[] { location.X + rect.Width, location.Y, 1f, 0f, location.X, location.Y + rect.Height, 1f, 0f, location.X, location.Y, 1f, 0f, 0f, 0f, 0f, 1f });
                Matrix4 target = new Matrix4(new float[] { axisX.X, axisX.Y, 1f, 0f, axisY.X, axisY.Y, 1f, 0f, origin.X, origin.Y, 1f, 0f, 0f, 0f, 0f, 1f });
                // If the source matrix can't be inverted, the exception is caught and the default
                // matrix is returned.
                try
                {
                    Matrix4 result = source.Inverse() * target;
                    return new Matrix3x2(result.M11, result.M12, result.M21, result.M22, result.M31, result.M32);
                }
                catch
                {
                    return default(Matrix3x2);
                }
            }
            // Without perspective the plane-to-screen affine matrix already carries the brush
            // correctly.
            return TransformGdi;
        }

        /// <summary>
        /// Renders shapes in collection order, except cylinder shapes, which are held back and
        /// drawn together at the end by one SectorRenderer so their parts can be ordered against
        /// each other.
        /// </summary>
        protected override void DrawCollection(ICollection shapes)
        {
            ArrayList sectors = new ArrayList();
            foreach (Drawable shape in shapes)
            {
                CylinderShape sector = shape as CylinderShape;
                if (sector != null)
                {
                    sectors.Add(sector);
                    continue;
                }
                shape.Render(this);
            }
            if (sectors.Count > 0)
            {
                Projected3dRenderer.SectorRenderer sectorRenderer = new Projected3dRenderer.SectorRenderer(this);
                sectorRenderer.DrawSectors(sectors);
            }
        }

        /// <summary>
        /// Strokes a polygon given in plane coordinates; nothing is drawn without a pen.
        /// </summary>
        protected override void DrawPolygonInternal(Pen2 pen, PointF[] points, bool closed, bool flag)
        {
            if (pen == null) return;
            PointF[] transformed = TransformPoints(points);
            DrawPoints(pen, transformed, closed, flag);
        }

        /// <summary>
        /// Builds the ellipse as a Bézier path in plane space, maps its control points and rebuilds
        /// the Béziers, so the outline follows the projection with no fill.
        /// </summary>
        protected override void DrawEllipse(Pen2 pen, PointF center, float rx, float ry)
        {
            if (pen == null) return;
            PathEx path = new PathEx();
            path.AddEllipse(center.X - rx, center.Y - ry, 2f * rx, 2f * ry);
            Vector2[] points = TransformPoints(path.PathPoints.ToPoints()).ToVectors();
            path = new PathEx();
            path.AddBeziers(points);
            path.CloseFigure();
            FillAndDrawPath(pen, null, path);
        }

        /// <summary>
        /// Same control-point mapping as DrawEllipse for a cardinal curve; FillAndDrawPath skips
        /// the call when the pen is null.
        /// </summary>
        protected override void DrawCurve(Pen2 pen, float tension, PointF[] points)
        {
            PathEx path = new PathEx();
            path.AddCurve(points, tension);
            PointF[] transformed = TransformPoints(path.PathPoints.ToPoints());
            path = new PathEx();
            path.AddBeziers(transformed);
            FillAndDrawPath(pen, null, path);
        }

        /// <summary>
        /// Fills a plane polygon, lit when the directional light ratio is nonzero; a fill whose
        /// resolved style is the enum's default value draws nothing.
        /// </summary>
        protected override void FillPolygonWithBackdrop(Pen2 pen, BackdropFill fill, PointF[] points)
        {
            if (fill.ResolvedStyle == default(BackdropStyle)) return;
            Projected3dRenderer.DirectionalLight light = null;
            if (DirectionalLightRatio != 0f)
            {
                light = new Projected3dRenderer.DirectionalLight(this, PlaneOrigin, PlaneAxisX, PlaneAxisY);
            }
            FillPolygonLit(pen, fill, points, new PolygonFiller(FillPolygonPoints), new ColoredPolygonFiller(FillColoredPolygon), light);
        }

        /// <summary>
        /// Draws one sector by splitting it at its silhouette and painting all back parts before
        /// all front parts, so the facing side covers the hidden one.
        /// </summary>
        protected override void DrawSector(Pen2 pen, BackdropFill fill, PointF center, RectangleF bounds, float height, float startAngle, float sweepAngle, float topRadiusFactor)
        {
            Projected3dRenderer.SectorShape sector = new Projected3dRenderer.SectorShape(center, bounds, height, topRadiusFactor, startAngle, startAngle + sweepAngle);
            ArrayList frontParts = new ArrayList();
            ArrayList backParts = new ArrayList();
            SplitSector(sector, frontParts, backParts);
            foreach (object backItem in backParts)
            {
                Projected3dRenderer.SectorShape backPart = backItem as Projected3dRenderer.SectorShape;
                FillSectorLit(pen, fill, backPart, new SectorFiller(FillSectorPath), new SectorShader(ShadeSector));
            }
            foreach (object frontItem in frontParts)
            {
                Projected3dRenderer.SectorShape frontPart = frontItem as Projected3dRenderer.SectorShape;
                FillSectorLit(pen, fill, frontPart, new SectorFiller(FillSectorPath), new SectorShader(ShadeSector));
            }
        }

        /// <summary>
        /// Fills an elliptical ring or wedge on the current plane. The call is skipped only when
        /// the fill style is the default and the pen is transparent, and ArcShape throws for
        /// non-positive outer radii.
        /// </summary>
        protected override void FillSector(Pen2 pen, BackdropFill fill, PointF center, float innerRx, float innerRy, float outerRx, float outerRy, float startAngle, float sweepAngle)
        {
            if (fill.ResolvedStyle == default(BackdropStyle))
            {
                if (pen.IsTransparent) return;
            }
            Projected3dRenderer.ArcShape arc = new Projected3dRenderer.ArcShape(center, innerRx, innerRy, outerRx, outerRy, startAngle, sweepAngle);
            Projected3dRenderer.DirectionalLight light = null;
            if (DirectionalLightRatio != 0f)
            {
                light = new Projected3dRenderer.DirectionalLight(this, PlaneOrigin, PlaneAxisX, PlaneAxisY);
            }
            FillArcLit(pen, fill, arc, new ArcFiller(FillArcPath), light);
        }

        protected override void FillCurve(Pen2 pen, BackdropFill fill, float depth, float tension, PointF[] points)
        {
            Projected3dRenderer.SplineRenderer3d splineRenderer = new Projected3dRenderer.SplineRenderer3d(this);
            splineRenderer.DrawSpline3D(pen, fill, tension, depth, points);
        }

        /// <summary>
        /// Draws a rectangle on the plane. Corners run bottom-left, top-left, top-right,
        /// bottom-right in plane coordinates.
        /// </summary>
        protected override void DrawBackdropRectangle(Pen2 pen, BackdropFill fill, RectangleF rect, bool flag)
        {
            PointF[] corners = new PointF[] {
                new PointF(rect.X, rect.Y + rect.Height),
                new PointF(rect.X, rect.Y),
                new PointF(rect.X + rect.Width, rect.Y),
                new PointF(rect.X + rect.Width, rect.Y + rect.Height)
            };
            // Projected views can turn the rectangle into any quad, so it goes through the polygon
            // paths.
            if (Projection != ProjectionType.Identical)
            {
                if (fill != null)
                {
                    FillPolygonWithBackdrop(null, fill, corners);
                }
                if (pen != null)
                {
                    DrawPolygonInternal(pen, corners, true, flag);
                }
                return;
            }
            // With identical projection the affine image stays axis-aligned, so a rectangle is
            // rebuilt from opposite corners 1 and 3; Min and Abs keep the size positive when Y is
            // flipped.
            MatrixEx.TransformPoints(TransformGdi, corners);
            rect = new RectangleF(Math.Min(corners[1].X, corners[3].X), Math.Min(corners[1].Y, corners[3].Y), Math.Abs(corners[3].X - corners[1].X), Math.Abs(corners[3].Y - corners[1].Y));
            if (fill != null)
            {
                Matrix3x2? transform;
                // Only gradient or picture fills get a brush transform; other styles are drawn
                // with a null transform.
                if (fill.Gradient == default(GradientType) && fill.ResolvedStyle != BackdropStyle.Gradient && fill.ResolvedStyle != BackdropStyle.Picture)
                    transform = null;
                else
                    transform = GetBrushTransform(fill);
                FillBrush brush = new FillBrush(fill, transform);
                canvas.FillRectangle(brush, rect);
            }
            if (pen != null)
            {
                canvas.DrawRectangle(pen, rect, flag);
            }
        }

        /// <summary>
        /// Transforms the polygon and fills it, scaled by the light through the two filler
        /// delegates. Light is unused when the ratio is zero, and is expected to be non-null
        /// otherwise.
        /// </summary>
        private void FillPolygonLit(Pen2 pen, BackdropFill fill, PointF[] points, PolygonFiller filler, ColoredPolygonFiller coloredFiller, Projected3dRenderer.LightModel light)
        {
            PointF[] transformed = TransformPoints(points);
            if (DirectionalLightRatio == 0f)
            {
                filler(pen, fill, transformed);
                return;
            }
            // An infinite light gives one power for the whole face: a solid fill is tinted, a
            // pattern or a fully opaque gradient has both colours tinted, and anything else is
            // filled as is and then covered by a black mask when the power is below 1.
            if (InfiniteLightSource)
            {
                float power;
                BackdropFill litFill;
                power = light.GetInfiniteLightPower();
                if (fill.ResolvedStyle == BackdropStyle.Solid)
                {
                    litFill = fill.Clone() as BackdropFill;
                    litFill.Color = Projected3dRenderer.LightModel.GetSpotlitColor(litFill.Color, power);
                    filler(pen, litFill, transformed);
                    return;
                }
                if (fill.ResolvedStyle == BackdropStyle.Pattern || (fill.ResolvedStyle == BackdropStyle.Gradient && fill.Color.A == 255 && fill.Color2.A == 255))
                {
                    BackdropFill litGradient = fill.Clone() as BackdropFill;
                    litGradient.Color = Projected3dRenderer.LightModel.GetSpotlitColor(litGradient.Color, power);
                    litGradient.Color2 = Projected3dRenderer.LightModel.GetSpotlitColor(litGradient.Color2, power);
                    filler(pen, litGradient, transformed);
                    return;
                }
                filler(pen, fill, transformed);
                if (power < 1f)
                {
                    BackdropFill maskFill = new BackdropFill(Projected3dRenderer.LightModel.GetLightMaskingColor(power));
                    filler(pen, maskFill, transformed);
                }
                return;
            }
            // A finite light gives one power per vertex, taken from the untransformed plane
            // points. Non-solid fills are drawn first and then shaded by a mask gradient; solid
            // fills are replaced by the tinted gradient.
            float[] powers = new float[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                powers[i] = light.GetFiniteLightPower(points[i]);
            }
            Color[] colors = new Color[powers.Length];
            for (int i = 0; i < powers.Length; i++)
            {
                if (fill.ResolvedStyle != BackdropStyle.Solid)
                    colors[i] = Projected3dRenderer.LightModel.GetLightMaskingColor(powers[i]);
                else
                    colors[i] = Projected3dRenderer.LightModel.GetSpotlitColor(fill.Color, powers[i]);
            }
            if (fill.ResolvedStyle != BackdropStyle.Solid)
            {
                filler(pen, fill, transformed);
            }
            coloredFiller(transformed, colors);
        }

        /// <summary>
        /// Solid sectors under light are painted only by the shader, since it produces the lit
        /// colours itself; other fills are drawn first and then shaded on top.
        /// </summary>
        private void FillSectorLit(Pen2 pen, BackdropFill fill, Projected3dRenderer.SectorShape sector, Projected3dRenderer.SectorFiller filler, Projected3dRenderer.SectorShader shader)
        {
            if (DirectionalLightRatio == 0f)
            {
                filler(pen, fill, sector);
                return;
            }
            if (fill.ResolvedStyle == BackdropStyle.Solid)
            {
                shader(fill, sector);
                return;
            }
            filler(pen, fill, sector);
            shader(fill, sector);
        }

        /// <summary>
        /// Fills an arc with lighting. With no light it uses the plain filler, with an infinite
        /// light it uses one tint or mask, and with a finite light it uses a path gradient built
        /// from sampled powers.
        /// </summary>
        private void FillArcLit(Pen2 pen, BackdropFill fill, Projected3dRenderer.ArcShape arc, Projected3dRenderer.ArcFiller filler, Projected3dRenderer.LightModel light)
        {
            if (DirectionalLightRatio == 0f)
            {
                filler(pen, fill, arc);
                return;
            }
            // With an infinite light, non-solid fills get a mask-coloured pen and fill drawn over
            // them; a solid fill is tinted and keeps the given pen, or gets a tinted one when the
            // pen is null.
            if (InfiniteLightSource)
            {
                float power = light.GetInfiniteLightPower();
                if (fill.ResolvedStyle != BackdropStyle.Solid)
                {
                    filler(pen, fill, arc);
                    Color maskColor = Projected3dRenderer.LightModel.GetLightMaskingColor(power);
                    Pen2 maskPen = new Pen2(maskColor);
                    BackdropFill maskFill = new BackdropFill(maskColor);
                    filler(maskPen, maskFill, arc);
                }
                else
                {
                    Color litColor = Projected3dRenderer.LightModel.GetSpotlitColor(fill.Color, power);
                    Pen2 litPen = pen == null ? new Pen2(litColor) : pen;
                    BackdropFill litFill = new BackdropFill(litColor);
                    filler(litPen, litFill, arc);
                }
                return;
            }
            // A sweep within 0.001 of 2π is a full ring, which is sampled only on its outer edge
            // and shaded from its centre.
            bool isFull = Math.Abs(arc.sweepAngle - 2 * Math.PI) < 0.001;
            float step = arc.sweepAngle / 9f;
            // Sample radii are divided by cos(step/2) so the polygon through the samples
            // circumscribes the arc. For a full ring, step = 40°, cos 20° ≈ 0.94, and radius 100
            // becomes about 106.4. The outer uses the larger and the inner the smaller ellipse
            // radius.
            float outerRadius = (float)(Math.Max(arc.outerRx, arc.outerRy) / Math.Cos(step / 2f));
            float innerRadius = (float)(Math.Min(arc.innerRx, arc.innerRy) / Math.Cos(step / 2f));
            PointF centerPoint = TransformPoints(new PointF[] { arc.center })[0];
            PointF[] outerPoints = new PointF[SectorLightAccuracy];
            PointF[] innerPoints = new PointF[SectorLightAccuracy];
            for (int i = 0; i < SectorLightAccuracy; i++)
            {
                float cos = (float)Math.Cos(arc.startAngle + i * step);
                float sin = (float)Math.Sin(arc.startAngle + i * step);
                outerPoints[i] = new PointF(arc.center.X + outerRadius * cos, arc.center.Y + outerRadius * sin);
                if (!isFull) innerPoints[i] = new PointF(arc.center.X + innerRadius * cos, arc.center.Y + innerRadius * sin);
            }
            // Inner samples are reversed so the outer and inner chains join into one closed
            // outline; colours 0–9 belong to the outer points and 10–19 to the inner points.
            if (!isFull) Array.Reverse(innerPoints);
            int colorCount = isFull ? SectorLightAccuracy : 20;
            Color[] colors = new Color[colorCount];
            for (int i = 0; i < colorCount; i++)
            {
                float power;
                if (i < SectorLightAccuracy) power = light.GetFiniteLightPower(outerPoints[i]);
                else power = light.GetFiniteLightPower(innerPoints[i - SectorLightAccuracy]);
                if (fill.ResolvedStyle != BackdropStyle.Solid)
                    colors[i] = Projected3dRenderer.LightModel.GetLightMaskingColor(power);
                else
                    colors[i] = Projected3dRenderer.LightModel.GetSpotlitColor(fill.Color, power);
            }
            PathEx path = new PathEx();
            path.AddLines(TransformPoints(outerPoints));
            if (!isFull) path.AddLines(TransformPoints(innerPoints));
            path.CloseAllFigures();
            try
            {
                // The centre colour is the lit colour at the arc centre for a full ring, or the
                // average of the sampled colours otherwise. Any exception while building or
                // drawing the brush is swallowed.
                Color centerColor;
                PointF focus = PointF.Empty;
                if (isFull)
                {
                    float centerPower = light.GetFiniteLightPower(arc.center);
                    focus = centerPoint;
                    if (fill.ResolvedStyle != BackdropStyle.Solid)
                        centerColor = Projected3dRenderer.LightModel.GetLightMaskingColor(centerPower);
                    else
                        centerColor = Projected3dRenderer.LightModel.GetSpotlitColor(fill.Color, centerPower);
                }
                else
                {
                    centerColor = GeometryHelper.GetAverageColor(colors);
                }
                FillBrush brush = new FillBrush(path, focus, centerColor, colors[0], null);
                PathEx arcPath = arc.ToGraphicsPath(this);
                if (arcPath != null) canvas.FillAndDrawPath(brush, null, arcPath);
            }
            catch { }
        }

        /// <summary>
        /// Fills and strokes a screen-space path; the brush gets a projected transform only for
        /// gradient or picture fills, and nothing is drawn when both fill and pen are null.
        /// </summary>
        private void FillAndDrawPath(Pen2 pen, BackdropFill fill, PathEx path)
        {
            FillBrush brush = null;
            if (fill != null)
            {
                Matrix3x2? transform;
                if (fill.Gradient == default(GradientType) && fill.ResolvedStyle != BackdropStyle.Gradient && fill.ResolvedStyle != BackdropStyle.Picture)
                    transform = null;
                else
                    transform = GetBrushTransform(fill);
                brush = new FillBrush(fill, transform);
            }
            if (brush != null || pen != null)
            {
                canvas.FillAndDrawPath(brush, pen, path);
            }
        }

        private void DrawPoints(Pen2 pen, PointF[] points, bool closed, bool flag) { if (pen != null) canvas.DrawPolygon(pen, points, closed, flag); }

        /// <summary>
        /// Fills then outlines an already transformed polygon, so the outline stays on top of the
        /// fill.
        /// </summary>
        private void FillPolygonPoints(Pen2 pen, BackdropFill fill, PointF[] points)
        {
            if (fill != null)
            {
                Matrix3x2? transform;
                if (fill.Gradient == default(GradientType) && fill.ResolvedStyle != BackdropStyle.Gradient && fill.ResolvedStyle != BackdropStyle.Picture)
                    transform = null;
                else
                    transform = GetBrushTransform(fill);
                FillBrush brush = new FillBrush(fill, transform);
                canvas.FillPolygon(brush, points);
            }
            if (pen != null)
            {
                canvas.DrawPolygon(pen, points, true, false);
            }
        }

        private void FillSectorPath(Pen2 pen, BackdropFill fill, Projected3dRenderer.SectorShape sector)
        {
            PathEx path = sector.ToGraphicsPath(this);
            if (path != null) FillAndDrawPath(pen, fill, path);
        }

        private void FillArcPath(Pen2 pen, BackdropFill fill, Projected3dRenderer.ArcShape arc)
        {
            PathEx path = arc.ToGraphicsPath(this);
            if (path != null) FillAndDrawPath(pen, fill, path);
        }

        /// <summary>
        /// Builds a path-based brush from the polygon, using the average of the vertex colours and
        /// the first vertex colour.
        /// </summary>
        private void FillColoredPolygon(PointF[] points, Color[] colors)
        {
            PathEx path = new PathEx();
            path.AddPolygon(points);
            FillBrush brush = new FillBrush(path, PointF.Empty, GeometryHelper.GetAverageColor(colors), colors[0], null);
            canvas.FillPolygon(brush, points);
        }

        /// <summary>
        /// Paints the lit colours over a cylinder or cone wall. It draws nothing unless the
        /// directional light ratio is positive.
        /// </summary>
        private void ShadeSector(BackdropFill fill, Projected3dRenderer.SectorShape sector)
        {
            Vector3d origin = PlaneOrigin;
            Vector3d axisX = PlaneAxisX;
            Vector3d axisY = PlaneAxisY;
            Vector3d normal = PlaneNormal;
            float topFactor = sector.TopRadiusFactor;
            float height = sector.Height;
            // A cone's apex lies at height / (1 − topFactor). For height 10 and factor 0.5 that is
            // 20; a cylinder uses its own height.
            float apexHeight = topFactor == 1f ? height : height / (1f - topFactor);
            PointF[] center = { sector.Center };
            PointF bottomCenter = TransformPoints(center)[0];
            // The centre is projected on the base plane and on a plane raised to the apex height;
            // the plane is restored before further drawing.
            SetPlane(origin + normal * apexHeight, axisX, axisY);
            PointF topCenter = TransformPoints(center)[0];
            SetPlane(origin, axisX, axisY);
            if (DirectionalLightRatio > 0f)
            {
                PointF[] rim;
                float[] powers;
                ComputeSectorLight(sector, out rim, out powers);
                Color[] colors = new Color[powers.Length];
                for (int i = 0; i < powers.Length; i++)
                {
                    colors[i] = fill.ResolvedStyle == BackdropStyle.Solid ? Projected3dRenderer.LightModel.GetSpotlitColor(fill.Color, powers[i]) : Projected3dRenderer.LightModel.GetLightMaskingColor(powers[i]);
                }
                FillBrush brush = null;
                PathEx path = sector.ToGraphicsPath(this);
                // For a cylinder, the brush frame lies in the plane spanned by the chord of the
                // sampled rim and the plane normal, with the fill fitted to chord length × height.
                if (topFactor == 1f)
                {
                    RectangleF fitRect;
                    Matrix3x2 brushTransform;
                    float[] positions;
                    PointVector axis;
                    try
                    {
                        Vector3d start = origin + axisX * rim[0].X + axisY * rim[0].Y;
                        Vector3d direction = axisX * (rim[rim.Length - 1].X - rim[0].X) + axisY * (rim[rim.Length - 1].Y - rim[0].Y);
                        float length = direction.Length;
                        direction /= length;
                        BackdropFill fitted = fill.Clone() as BackdropFill;
                        fitRect = new RectangleF(0f, 0f, length, height);
                        fitted.FitToRectangle(fitRect);
                        SetPlane(start, direction, normal);
                        brushTransform = GetBrushTransform(fitted);
                    }
                    finally
                    {
                        SetPlane(origin, axisX, axisY);
                    }
                    rim = TransformPoints(rim);
                    positions = new float[rim.Length];
                    axis = !(new PointVector(topCenter) - new PointVector(bottomCenter));
                    // Each rim point's offset is projected onto the screen axis, and all but the
                    // last are divided by the last. The loop runs backwards so the last value is
                    // still raw when it serves as the divisor; it is then set to exactly 1.
                    for (int i = rim.Length - 1; i >= 0; i--)
                    {
                        positions[i] = (float)ProjectLength(axis, new PointVector(rim[i]) - new PointVector(rim[0]));
                        if (i + 1 != rim.Length)
                        {
                            positions[i] /= positions[rim.Length - 1];
                        }
                    }
                    positions[rim.Length - 1] = 1f;
                    // The gradient runs across the path's bounds in brush space, from the darkest
                    // colour to the brightest, with blend factors and positions taken from the rim
                    // samples. Errors while building the brush leave it null, so nothing is
                    // painted.
                    if (fitRect != RectangleF.Empty)
                    {
                        try
                        {
                            int minIndex, maxIndex;
                            BlendEx blend = new BlendEx(colors.Length);
                            blend.Factors = GetBlendFactors(colors, out minIndex, out maxIndex);
                            blend.Positions = positions;
                            PathEx untransformed = path.Clone();
                            untransformed.Transform(MatrixEx.Invert(brushTransform));
                            RectangleF bounds = untransformed.GetBounds();
                            brush = new FillBrush(colors[minIndex], colors[maxIndex]
                                , new PointF(bounds.Left, bounds.Top + bounds.Height / 2f), new PointF(bounds.Right, bounds.Top + bounds.Height / 2f)
                                , blend, brushTransform);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // For a cone, a path gradient runs from the rim polygon to the apex, using the
                    // average rim colour and the first rim colour with a linear blend.
                    PathEx conePath = new PathEx();
                    conePath.AddLines(TransformPoints(rim));
                    conePath.AddLineTo(topCenter);
                    conePath.CloseAllFigures();
                    try
                    {
                        BlendEx blend = new BlendEx(2);
                        blend.Positions[0] = 0f;
                        blend.Positions[1] = 1f;
                        blend.Factors[0] = 0f;
                        blend.Factors[1] = 1f;
                        brush = new FillBrush(conePath, topCenter, GeometryHelper.GetAverageColor(colors), colors[0], blend);
                    }
                    catch { }
                }
                if (brush != null) canvas.FillAndDrawPath(brush, null, path);
            }
        }

        /// <summary>
        /// Normalises each colour's alpha-weighted brightness to 0..1 between the darkest and
        /// brightest entries, and returns their first indices. Example: brightness [0.2, 0.6, 0.4]
        /// gives factors [0, 1, 0.5].
        /// </summary>
        private static float[] GetBlendFactors(Color[] colors, out int minIndex, out int maxIndex)
        {
            float[] brightness = new float[colors.Length];
            float[] factors;
            for (int i = 0; i < colors.Length; i++)
            {
                brightness[i] = colors[i].A * colors[i].GetBrightness() / 255f;
            }
            minIndex = ((IList<float>)brightness).IndexOf(Enumerable.Min(brightness));
            maxIndex = ((IList<float>)brightness).IndexOf(Enumerable.Max(brightness));
            factors = new float[colors.Length];
            // If every colour has the same brightness, all factors stay 0.
            if (maxIndex == minIndex) return factors;
            for (int i = 0; i < colors.Length; i++)
            {
                float value = colors[i].A * colors[i].GetBrightness() / 255f;
                factors[i] = (value - brightness[minIndex]) / (brightness[maxIndex] - brightness[minIndex]);
            }
            return factors;
        }

        /// <summary>
        /// Samples points along a sector's rim and returns the light power at each, for
        /// ShadeSector's gradients.
        /// </summary>
        private void ComputeSectorLight(Projected3dRenderer.SectorShape sector, out PointF[] points, out float[] powers)
        {
            float rx = sector.Rx;
            float ry = sector.Ry;
            double startAngle = sector.StartAngle;
            double sweepAngle = sector.SweepAngle;
            float topFactor = sector.TopRadiusFactor;
            // Sweeps under 0.1 radians get only their two end points; wider sweeps get
            // SectorLightAccuracy points.
            int count = sweepAngle < .1 ? 2 : SectorLightAccuracy;
            points = new PointF[count];
            powers = new float[count];
            float normalZ = 0f;
            float step, scale;
            // For a cone, the wall normal gains a Z part of (1 − topFactor)·r²/height, with r the
            // mean of rx and ry. This tilts the normal along the slant; a cylinder keeps it flat.
            if (topFactor != 1f)
            {
                float radius = (rx + ry) / 2f;
                normalZ = (1f - topFactor) * radius * radius / sector.Height;
            }
            step = (float)(sweepAngle / (count - 1));
            // For cones, returned points are pushed out by 1/cos(step/2) so the rim polygon
            // circumscribes the ellipse; normals still use the unscaled rim point.
            scale = topFactor < 1f ? (float)Math.Cos(step / 2f) : 1f;
            for (int i = 0; i < count; i++)
            {
                PointF rimPoint = new PointF((float)(rx * Math.Cos(startAngle + (i * step))), (float)(ry * Math.Sin(startAngle + (i * step))));
                points[i] = new PointF(rimPoint.X / scale, rimPoint.Y / scale);
                Vector3d normal = PlaneAxisX * rimPoint.X + PlaneAxisY * rimPoint.Y + PlaneNormal * normalZ;
                normal /= normal.Length;
                // Inner walls and left-handed views flip the normal so it points out of the
                // visible surface.
                if (!sector.IsOuterNormal)
                    normal = -normal;
                if (IsLeftHanded) normal = -normal;
                Vector3d toLight;
                if (InfiniteLightSource)
                {
                    toLight = NormalizedLightSource;
                }
                else
                {
                    Vector3d surfacePoint = PlaneOrigin + PlaneAxisX * (sector.Center.X + rimPoint.X) + PlaneAxisY * (sector.Center.Y + rimPoint.Y);
                    toLight = LightSource - surfacePoint;
                    toLight /= toLight.Length;
                }
                powers[i] = Projected3dRenderer.LightModel.GetLightPower(toLight, normal, DirectionalLightRatio);
            }
        }

        /// <summary>
        /// Builds a plane that contains the vector, taking a perpendicular in XY, or in YZ when the
        /// vector lies along Z, and tests that plane's facing at the current plane origin.
        /// </summary>
        protected override bool IsVectorFacingObserver(Vector3d vector)
        {
            Vector3d perpendicular;
            if (vector.X != 0f || vector.Y != 0f)
            {
                perpendicular = new Vector3d(vector.Y, -vector.X, 0f);
            }
            else
            {
                perpendicular = new Vector3d(0f, vector.Z, -vector.Y);
            }
            Vector3d second = vector ^ perpendicular;
            return IsPlaneFacingObserver(PlaneOrigin, perpendicular, second);
        }

        /// <summary>
        /// Projects the plane's origin and axis ends and reports facing when the Z part of the ^
        /// product of the projected edges is not negative.
        /// </summary>
        protected override bool IsPlaneFacingObserver(Vector3d origin, Vector3d axisX, Vector3d axisY)
        {
            Vector3d projectedOrigin = ProjectPoint(origin);
            Vector3d projectedX = ProjectPoint(origin + axisX) - projectedOrigin;
            Vector3d projectedY = ProjectPoint(origin + axisY) - projectedOrigin;
            return (projectedX ^ projectedY).Z >= 0f;
        }

        /// <summary>
        /// Plane-to-space matrix that SetPlane writes; stored in the state field named
        /// Planificator.
        /// </summary>
        internal Matrix4 PlaneMatrix
        {
            get { return state.Planificator; }
            set { state.Planificator = value; }
        }

        internal Matrix4 Transform3d2
        {
            get { return state.Transform3d; }
            set { state.Transform3d = value; }
        }

        private Vector3d Observer
        {
            get { return state.Observer; }
            set { state.Observer = value; }
        }

        private Matrix4 Transform2d
        {
            get { return state.Transform2d; }
            set { state.Transform2d = value; }
        }

        private Matrix4 Transform3dFull
        {
            get { return state.Transform3dFull; }
            set { state.Transform3dFull = value; }
        }

        private Matrix3x2 TransformGdi
        {
            get { return state.TransformGdi; }
            set { state.TransformGdi = value; }
        }

        /// <summary>
        /// Light formulas shared by DirectionalLight, the polygon, sector and arc fills, and the
        /// spline shading.
        /// </summary>
        private abstract class LightModel
        {
            public abstract float GetInfiniteLightPower();

            public abstract float GetFiniteLightPower(PointF point);

            /// <summary>
            /// Computes 1 + ratio·(dot − 1), with negative dot products clamped to 0. With ratio
            /// 0.5, a face turned away gives 0.5 and a face turned straight at the light gives 1; a
            /// ratio of 0 always gives 1. Both vectors are expected to be unit length.
            /// </summary>
            public static float GetLightPower(Vector3d toLight, Vector3d normal, float ratio)
            {
                float dot = normal * toLight;
                if (dot < 0f) dot = 0f;
                return 1f + ratio * (dot - 1f);
            }

            /// <summary>
            /// Black with alpha min(⌊256·(1 − power)⌋, 255): power 1 is fully transparent, 0.5
            /// gives 128, and 0 gives 255. NaN counts as 0.
            /// </summary>
            public static Color GetLightMaskingColor(float power)
            {
                if (float.IsNaN(power)) power = 0f;
                return Color.FromArgb((int)Math.Min((int)(256f * (1f - power)), 255), Color.Black);
            }

            /// <summary>
            /// Scales RGB by the power and keeps alpha; power 0.5 turns (200, 100, 50) into (100,
            /// 50, 25). NaN counts as 0.
            /// </summary>
            public static Color GetSpotlitColor(Color color, float power)
            {
                if (float.IsNaN(power)) power = 0f;
                return Color.FromArgb(color.A, (int)(power * color.R), (int)(power * color.G), (int)(power * color.B));
            }

            protected LightModel() { }
        }

        /// <summary>
        /// Light state for one plane, captured when constructed: its unit normal, the vector from
        /// the plane origin to the light, and for an infinite light the single power.
        /// </summary>
        private class DirectionalLight : Projected3dRenderer.LightModel
        {
            private Vector3d axisX;
            private Vector3d axisY;
            private Vector3d normal;
            private float ratio;
            private bool infinite;
            private Vector3d toLight;
            private float infinitePower;

            private DirectionalLight() { }

            public DirectionalLight(Projected3dRenderer renderer, Vector3d origin, Vector3d axisX, Vector3d axisY)
            {
                this.axisX = axisX;
                this.axisY = axisY;
                // The normalised ^ product of the axes serves as the plane normal, negated in
                // left-handed views.
                normal = axisX ^ axisY;
                normal /= normal.Length;
                if (renderer.IsLeftHanded)
                {
                    normal = -normal;
                }
                ratio = renderer.DirectionalLightRatio;
                infinite = renderer.InfiniteLightSource;
                toLight = renderer.LightSource + -origin;
                if (infinite)
                {
                    infinitePower = Projected3dRenderer.LightModel.GetLightPower(renderer.NormalizedLightSource, normal, ratio);
                }
            }

            public override float GetInfiniteLightPower() { return infinitePower; }

            /// <summary>
            /// Direction from plane point (x, y) to the light: the origin-to-light vector minus the
            /// point's in-plane offset, normalised.
            /// </summary>
            public override float GetFiniteLightPower(PointF point)
            {
                Vector3d direction = toLight + -(axisX * point.X + axisY * point.Y);
                direction /= direction.Length;
                return Projected3dRenderer.LightModel.GetLightPower(direction, normal, ratio);
            }
        }

        /// <summary>
        /// Draws a spline extruded from the current plane by a depth, as a ribbon of wall segments.
        /// The plane is captured at construction and restored after each temporary change.
        /// </summary>
        private sealed class SplineRenderer3d
        {
            private Projected3dRenderer renderer;
            private Vector3d origin;
            private Vector3d axisX;
            private Vector3d axisY;
            private Vector3d normal;

            public SplineRenderer3d(Projected3dRenderer renderer)
            {
                this.renderer = renderer;
                origin = renderer.PlaneOrigin;
                axisX = renderer.PlaneAxisX;
                axisY = renderer.PlaneAxisY;
                normal = renderer.PlaneNormal;
            }

            /// <summary>
            /// Does nothing without pen or fill. A non-solid fill is replaced by a solid of its
            /// first colour, the curve is cut into segments, and the segments are drawn in comparer
            /// order.
            /// </summary>
            public void DrawSpline3D(Pen2 pen, BackdropFill fill, float tension, float depth, PointF[] points)
            {
                if (pen == null && fill == null) return;
                BackdropFill segmentFill;
                if (fill != null && fill.ResolvedStyle != BackdropStyle.Solid)
                {
                    segmentFill = new BackdropFill(fill.Color);
                }
                else
                {
                    segmentFill = fill;
                }
                ArrayList segments = SplitIntoSegments(points, tension);
                segments.Sort(new Projected3dRenderer.SplineRenderer3d.SegmentComparer(renderer));
                foreach (object segment in segments)
                {
                    ((Projected3dRenderer.SplineRenderer3d.SplineSegment)segment).Draw(renderer, pen, segmentFill, depth);
                }
            }

            /// <summary>
            /// Flattens the curve into a polyline and groups consecutive points into segments that
            /// share facing and vertical direction. Neighbouring segments share their boundary
            /// point.
            /// </summary>
            private ArrayList SplitIntoSegments(PointF[] points, float tension)
            {
                ArrayList segments = new ArrayList();
                PathEx path = new PathEx();
                path.AddCurve(points, tension);
                path.Flatten(1f);
                PointF[] flat = path.PathPoints.ToPoints();
                if (flat == null) return segments;
                Projected3dRenderer.SplineRenderer3d.SplineSegment current = new Projected3dRenderer.SplineRenderer3d.SplineSegment(this, flat[0], flat[1]);
                for (int i = 2; i < flat.Length; i++)
                {
                    if (!current.Union(flat[i]))
                    {
                        segments.Add(current);
                        current = new Projected3dRenderer.SplineRenderer3d.SplineSegment(this, flat[i - 1], flat[i]);
                    }
                }
                segments.Add(current);
                return segments;
            }

            /// <summary>
            /// One run of the flattened spline whose wall faces the same way and whose Y keeps the
            /// same direction; it draws its own wall strip between the near and far planes.
            /// </summary>
            internal sealed class SplineSegment
            {
                private Projected3dRenderer.SplineRenderer3d owner;
                private IList<PointF> points;
                private bool facesObserver;
                private Direction direction;
                private PointF lastPoint;
                private PointF nextPoint;
                private PointF center;

                public PointF Center { get { return center; } }

                /// <summary>
                /// Facing is tested for the wall spanned by the plane normal and the first edge's
                /// tangent; the centre starts at the midpoint of the two points.
                /// </summary>
                public SplineSegment(Projected3dRenderer.SplineRenderer3d owner, PointF start, PointF end)
                {
                    this.owner = owner;
                    Vector3d position = new Vector3d(start.X, start.Y, owner.origin.Z);
                    Vector3d tangent = owner.axisX * (end.X - start.X) + owner.axisY * (end.Y - start.Y);
                    facesObserver = owner.renderer.IsPlaneOrientedToObserver(position, owner.normal, tangent);
                    List<PointF> list = new List<PointF>();
                    list.Add(start);
                    list.Add(end);
                    points = list;
                    lastPoint = end;
                    nextPoint = PointF.Empty;
                    center = new PointF((start.X + end.X) / 2f, (start.Y + end.Y) / 2f);
                    direction = (end.Y - start.Y >= 0f) ? Direction.Up : Direction.Down;
                }

                /// <summary>
                /// Appends the point when facing and vertical direction match. Otherwise it keeps
                /// the point as nextPoint for lighting the last vertex and returns false without
                /// appending.
                /// </summary>
                public bool Union(PointF point)
                {
                    Vector3d position = new Vector3d(lastPoint.X, lastPoint.Y, owner.origin.Z);
                    Vector3d tangent = owner.axisX * (point.X - lastPoint.X) + owner.axisY * (point.Y - lastPoint.Y);
                    bool faces = owner.renderer.IsPlaneOrientedToObserver(position, owner.normal, tangent);
                    SplineSegment.Direction pointDirection = (point.Y - lastPoint.Y >= 0f) ? Direction.Up : Direction.Down;
                    IList<PointF> list = points;
                    if (facesObserver != faces || direction != pointDirection)
                    {
                        nextPoint = point;
                        return false;
                    }
                    list.Add(point);
                    lastPoint = point;
                    float count = list.Count;
                    // Running mean of all points. Example: after (0,0) and (2,0) the centre is
                    // (1,0); adding (4,0) with count 3 gives (1·2 + 4)/3 = 2.
                    center.X = (center.X * (count - 1f) + lastPoint.X) / count;
                    center.Y = (center.Y * (count - 1f) + lastPoint.Y) / count;
                    return true;
                }

                /// <summary>
                /// Wall normal for an edge: the ^ product of the plane normal and the unit tangent,
                /// normalised and flipped when the segment faces away.
                /// </summary>
                private Vector3d GetNormal(PointF from, PointF to)
                {
                    Vector3d tangent = owner.axisX * (to.X - from.X) + owner.axisY * (to.Y - from.Y);
                    tangent /= tangent.Length;
                    Vector3d result = owner.normal ^ tangent;
                    result /= result.Length;
                    if (!facesObserver) return -result;
                    return result;
                }

                /// <summary>
                /// Light power at each point, using the edge to the following point, or to
                /// nextPoint at the end.
                /// </summary>
                private float[] GetLightPowers(Viewport3D viewport)
                {
                    IList<PointF> list = points;
                    int count = list.Count;
                    float[] powers = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        PointF current = list[i];
                        PointF next = ((i + 1 < count) ? list[i + 1] : nextPoint);
                        // When no next point was recorded (nextPoint still empty), the last point
                        // reuses the previous power.
                        if (i + 1 == count && nextPoint == PointF.Empty)
                        {
                            powers[i] = powers[i - 1];
                            break;
                        }
                        Vector3d surfaceNormal = GetNormal(current, next);
                        if (viewport.InfiniteLightSource)
                        {
                            powers[i] = Projected3dRenderer.LightModel.GetLightPower(viewport.NormalizedLightSource, surfaceNormal, viewport.DirectionalLightRatio);
                        }
                        else
                        {
                            Vector3d surfacePoint = owner.origin + owner.axisX * current.X + owner.axisY * current.Y;
                            Vector3d toLight = viewport.LightSource + -surfacePoint;
                            toLight /= toLight.Length;
                            powers[i] = Projected3dRenderer.LightModel.GetLightPower(toLight, surfaceNormal, viewport.DirectionalLightRatio);
                        }
                    }
                    return powers;
                }

                private Color[] GetColors(BackdropFill fill, float[] powers)
                {
                    Color[] colors = new Color[powers.Length];
                    for (int i = 0; i < powers.Length; i++)
                    {
                        if (fill.Style == BackdropStyle.Solid) colors[i] = Projected3dRenderer.LightModel.GetSpotlitColor(fill.Color, powers[i]);
                        else colors[i] = Projected3dRenderer.LightModel.GetLightMaskingColor(powers[i]);
                    }
                    return colors;
                }

                /// <summary>
                /// Distance of each polyline point along the unit chord from the first to the last
                /// point. For chord (0,0)→(10,0), the point (4,3) gives 4.
                /// </summary>
                private double[] GetProjections(PointF[] polyline)
                {
                    int count = polyline.Length;
                    double[] result = new double[count];
                    PointVector axis = (PointVector)polyline[count - 1] - (PointVector)polyline[0];
                    axis /= axis.Length;
                    for (int i = 0; i < count; i++)
                    {
                        PointVector offset = (PointVector)polyline[i] - (PointVector)polyline[0];
                        result[i] = Projected3dRenderer.ProjectLength(axis, offset);
                    }
                    return result;
                }

                /// <summary>
                /// Fills the strip with a linear gradient whose stops follow the point powers along
                /// the near edge, then strokes both end edges in the end colours.
                /// </summary>
                private void DrawLit(Projected3dRenderer renderer, BackdropFill fill, PointF[] near, PointF[] far, float depth)
                {
                    Color[] colors = GetColors(fill, GetLightPowers(renderer));
                    double[] projections = GetProjections(near);
                    IList<PointF> list = points;
                    Matrix3x2 brushTransform;
                    // The brush frame lies on a plane at the first point, spanned by the chord
                    // direction and the reversed normal, with the fill fitted to chord length ×
                    // depth; the plane is restored in finally.
                    try
                    {
                        Vector3d start = owner.origin + owner.axisX * list[0].X + owner.axisY * list[0].Y;
                        Vector3d direction = owner.axisX * (list[list.Count - 1].X - list[0].X) + owner.axisY * (list[list.Count - 1].Y - list[0].Y);
                        float length = direction.Length;
                        direction /= length;
                        BackdropFill fitted = fill.Clone() as BackdropFill;
                        RectangleF fitRect = new RectangleF(0f, 0f, length, depth);
                        fitted.FitToRectangle(fitRect);
                        renderer.SetPlane(start, direction, -owner.normal);
                        brushTransform = renderer.GetBrushTransform(fitted);
                    }
                    finally
                    {
                        renderer.SetPlane(owner.origin, owner.axisX, owner.axisY);
                    }
                    try
                    {
                        int minIndex, maxIndex;
                        BlendEx blend = new BlendEx(colors.Length);
                        blend.Factors = Projected3dRenderer.GetBlendFactors(colors, out minIndex, out maxIndex);
                        // Blend positions are the near-edge projections scaled to 0..1 over the
                        // first-to-last range. Exceptions while drawing are swallowed.
                        double range = projections[projections.Length - 1] - projections[0];
                        for (int i = 0; i < projections.Length; i++)
                        {
                            blend.Positions[i] = (float)((projections[i] - projections[0]) / range);
                        }
                        PathEx path = new PathEx();
                        path.AddLines(near);
                        path.AddLines(far);
                        path.CloseFigure();
                        PathEx untransformed = path.Clone();
                        untransformed.Transform(MatrixEx.Invert(brushTransform));
                        RectangleF bounds = untransformed.GetBounds();
                        FillBrush brush = new FillBrush(colors[minIndex], colors[maxIndex]
                            , new PointF(bounds.Left, bounds.Top + bounds.Height / 2f), new PointF(bounds.Right, bounds.Top + bounds.Height / 2f)
                            , blend, brushTransform);
                        renderer.canvas.FillAndDrawPath(brush, null, path);
                        PointF[] startEdge = { near[0], far[far.Length - 1] };
                        PointF[] endEdge = { near[near.Length - 1], far[0] };
                        renderer.canvas.DrawPolygon(new Pen2(colors[0]), startEdge, false, false);
                        renderer.canvas.DrawPolygon(new Pen2(colors[colors.Length - 1]), endEdge, false, false);
                    }
                    catch
                    {
                    }
                }

                /// <summary>
                /// Projects the points on the near plane and on a plane shifted by −normal·depth.
                /// Far points are reversed so near + far forms one closed outline, and the far
                /// outline, fill and near outline are drawn in that order.
                /// </summary>
                public void Draw(Projected3dRenderer renderer, Pen2 pen, BackdropFill fill, float depth)
                {
                    // The list is turned into an array once and kept, so later reads in
                    // GetLightPowers and DrawLit use the array.
                    PointF[] array = points as PointF[];
                    if (array == null)
                        array = ((List<PointF>)points).ToArray();
                    points = array;
                    PointF[] near, far;
                    try
                    {
                        renderer.SetPlane(owner.origin, owner.axisX, owner.axisY);
                        near = renderer.TransformPoints(array);
                        renderer.SetPlane(owner.origin - owner.normal * depth, owner.axisX, owner.axisY);
                        far = renderer.TransformPoints(array);
                        Array.Reverse(far);
                    }
                    finally
                    {
                        renderer.SetPlane(owner.origin, owner.axisX, owner.axisY);
                    }
                    renderer.DrawPoints(pen, far, false, false);
                    if (renderer.DirectionalLightRatio > 0f && fill != null)
                    {
                        DrawLit(renderer, fill, near, far, depth);
                    }
                    else
                    {
                        PathEx path = new PathEx();
                        path.AddLines(near);
                        path.AddLines(far);
                        path.CloseFigure();
                        renderer.FillAndDrawPath(null, fill, path);
                    }
                    renderer.DrawPoints(pen, near, false, false);
                }

                private enum Direction
                {
                    Up,
                    Down,
                }
            }

            /// <summary>
            /// Orders segments by how far their centre X lies from the observer's X, farthest
            /// first, so nearer segments are drawn over farther ones.
            /// </summary>
            internal sealed class SegmentComparer : IComparer
            {
                private readonly Vector3d observer;

                public SegmentComparer(Viewport3D viewport)
                {
                    observer = viewport.GetObserverPoint();
                    // In left-handed views the observer's X and Y are swapped before the X
                    // distance is used.
                    if (viewport.IsLeftHanded)
                    {
                        float x = observer.X;
                        observer.X = observer.Y;
                        observer.Y = x;
                    }
                }

                /// <summary>
                /// Returns sign(d2 − d1). Example: observer X = 0 and centres 5 and 2 give −1, so
                /// the segment at 5 is drawn first.
                /// </summary>
                public int Compare(object x, object y)
                {
                    if (x == y) return 0;
                    Projected3dRenderer.SplineRenderer3d.SplineSegment first = (Projected3dRenderer.SplineRenderer3d.SplineSegment)x;
                    Projected3dRenderer.SplineRenderer3d.SplineSegment second = (Projected3dRenderer.SplineRenderer3d.SplineSegment)y;
                    double firstDistance = Math.Abs(observer.X - first.Center.X);
                    return Math.Sign(Math.Abs(observer.X - second.Center.X) - firstDistance);
                }
            }
        }

        #region Sectors
        /// <summary>
        /// Draws all cylinders of one collection together: it cuts them into front and back parts,
        /// sorts the parts by angle, and paints lids, walls and side faces in a fixed order.
        /// </summary>
        private sealed class SectorRenderer
        {
            private Projected3dRenderer renderer;

            private SectorRenderer() { }

            public SectorRenderer(Projected3dRenderer renderer) { this.renderer = renderer; }

            /// <summary>
            /// Draws a lid for each part on the sector's own plane. The first call (reversed false)
            /// draws bottom lids when the base plane faces the observer and top lids otherwise; the
            /// second call draws the other lid.
            /// </summary>
            private void DrawLids(ICollection parts, bool reversed)
            {
                using (new Viewport3D.StateScope(renderer))
                {
                    Vector3d axisX = renderer.PlaneAxisX;
                    Vector3d axisY = renderer.PlaneAxisY;
                    Vector3d normal = renderer.PlaneNormal;
                    bool bottomVisible = renderer.IsPlaneOrientedToObserver(renderer.PlaneOrigin, axisX, axisY);
                    bottomVisible ^= reversed;
                    foreach (Projected3dRenderer.SectorShape part in parts)
                    {
                        Projected3dRenderer.SectorRenderer.SectorTag tag = part.Tag as Projected3dRenderer.SectorRenderer.SectorTag;
                        if (tag != null)
                        {
                            CylinderShape sector = tag.Sector;
                            if (sector.Owner != null) renderer.RefreshState();
                            BackdropFill lidFill;
                            if (bottomVisible)
                            {
                                renderer.SetPlane(tag.Center3d, axisX, axisY);
                                lidFill = GetElementFill(SectorElement.BottomLid, sector.FillStyle);
                            }
                            else
                            {
                                renderer.SetPlane(tag.Center3d + normal * sector.Height, axisX, axisY);
                                lidFill = GetElementFill(SectorElement.TopLid, sector.FillStyle);
                            }
                            RectangleF outer = sector.OuterBounds;
                            RectangleF inner = sector.InnerBounds;
                            // The plane origin already sits at the lid centre, so the ring is
                            // drawn around (0,0) with half the inner and outer bounds as radii.
                            renderer.FillSector(sector.LineStyle, lidFill, new PointF(0f, 0f), inner.Width / 2f, inner.Height / 2f, outer.Width / 2f, outer.Height / 2f, (float)part.StartAngle, (float)part.SweepAngle);
                            if (sector.Owner != null) renderer.DrawShapeItem(sector.Owner, sector.ZOrder);
                        }
                    }
                }
            }

            /// <summary>
            /// Draws one part's outer wall, side faces and inner wall in an order that depends on
            /// whether the part is behind or in front.
            /// </summary>
            private void DrawPart(Projected3dRenderer.SectorShape part, double fromAngle, double toAngle, bool isBack)
            {
                Projected3dRenderer.SectorRenderer.SectorTag tag = part.Tag as Projected3dRenderer.SectorRenderer.SectorTag;
                if (tag == null) return;
                double middle = (fromAngle + toAngle) / 2d;
                double reducedStart = Projected3dRenderer.SectorRenderer.AngleComparer.ReduceAngle(fromAngle, toAngle, part.StartAngle);
                double reducedEnd = Projected3dRenderer.SectorRenderer.AngleComparer.ReduceAngle(fromAngle, toAngle, part.EndAngle);
                int startSideOrder, endSideOrder;
                // The side nearer the middle of the range gets order 0. Front parts then swap both
                // orders, so their side faces are drawn in the opposite sequence.
                if (Math.Abs(reducedStart - middle) < Math.Abs(reducedEnd - middle)) { startSideOrder = 0; endSideOrder = 1; }
                else { startSideOrder = 1; endSideOrder = 0; }
                int outerStep, innerStep, sideStep;
                // Back parts draw outer wall, then sides, then inner wall; front parts draw inner
                // wall first and outer wall last, so the nearest surface is painted last.
                if (isBack)
                {
                    outerStep = 0; sideStep = 1; innerStep = 2;
                }
                else
                {
                    innerStep = 0; sideStep = 1; outerStep = 2;
                    startSideOrder = (startSideOrder + 1) % 2;
                    endSideOrder = (endSideOrder + 1) % 2;
                }
                if (tag.Sector.Owner != null) renderer.RefreshState();
                for (int step = 0; step < 3; step++)
                {
                    if (step == outerStep)
                    {
                        renderer.FillSectorLit(tag.Sector.LineStyle, tag.Sector.FillStyle, part, new Projected3dRenderer.SectorFiller(renderer.FillSectorPath), new Projected3dRenderer.SectorShader(renderer.ShadeSector));
                    }
                    if (step == sideStep)
                    {
                        for (int side = 0; side < 2; side++)
                        {
                            // A side face is drawn only by the part whose start (or end) matches
                            // the sector's own start (or end) modulo 2π, so each face is drawn
                            // once.
                            if (side == startSideOrder && Math.Abs((part.StartAngle - tag.Sector.StartAngle) % (2 * Math.PI)) < 1.0e-05)
                            {
                                DrawSide(tag.Sector, SectorElement.StartSide);
                            }
                            if (side == endSideOrder)
                            {
                                double endAngle = tag.Sector.StartAngle + tag.Sector.SweepAngle;
                                if (Math.Abs((part.EndAngle - endAngle) % (2 * Math.PI)) < 1.0e-05)
                                {
                                    DrawSide(tag.Sector, SectorElement.EndSide);
                                }
                            }
                        }
                    }
                    if (step == innerStep)
                    {
                        RectangleF innerBounds = tag.Sector.InnerBounds;
                        if (innerBounds != RectangleF.Empty)
                        {
                            Projected3dRenderer.SectorShape innerPart = new Projected3dRenderer.SectorShape(part, innerBounds);
                            // The inner wall reuses the part's angles on the inner bounds; its
                            // normals point inward for lighting.
                            innerPart.IsOuterNormal = false;
                            renderer.FillSectorLit(tag.Sector.LineStyle, tag.Sector.FillStyle, innerPart, new Projected3dRenderer.SectorFiller(renderer.FillSectorPath), new Projected3dRenderer.SectorShader(renderer.ShadeSector));
                        }
                    }
                }
                if (tag.Sector.Owner != null) renderer.DrawShapeItem(tag.Sector.Owner, tag.Sector.ZOrder);
            }

            /// <summary>
            /// Draws one flat side face as a quad on a vertical plane through the sector centre,
            /// spanned by the radius direction at that angle and the plane normal.
            /// </summary>
            private void DrawSide(CylinderShape sector, SectorElement side)
            {
                double angle;
                if (side == SectorElement.StartSide) angle = sector.StartAngle;
                else angle = sector.StartAngle + sector.SweepAngle;
                PointVector innerPoint = new PointVector(sector.InnerBounds.Width / 2f * (float)Math.Cos(angle), sector.InnerBounds.Height / 2f * (float)Math.Sin(angle));
                PointVector outerPoint = new PointVector(sector.OuterBounds.Width / 2f * (float)Math.Cos(angle), sector.OuterBounds.Height / 2f * (float)Math.Sin(angle));
                Vector3d axisX = renderer.PlaneAxisX;
                Vector3d axisY = renderer.PlaneAxisY;
                Vector3d normal = renderer.PlaneNormal;
                // The radius direction points at the outer rim point at that angle; the inner and
                // outer radii are the distances of the inner and outer rim points there.
                Vector3d direction = axisX * outerPoint.X + axisY * outerPoint.Y;
                direction /= direction.Length;
                float innerRadius = innerPoint.Length, outerRadius = outerPoint.Length;
                using (new Viewport3D.StateScope(renderer))
                {
                    Vector3d origin = renderer.PlaneOrigin + axisX * sector.Center.X + axisY * sector.Center.Y;
                    PointF[] quad;
                    // The end face swaps the plane axes and the quad coordinates, which reverses
                    // its orientation relative to the start face.
                    if (side == SectorElement.StartSide)
                    {
                        quad = new PointF[] { new PointF(innerRadius, 0f), new PointF(outerRadius, 0f), new PointF(outerRadius, sector.Height), new PointF(innerRadius, sector.Height) };
                        renderer.SetPlane(origin, direction, normal);
                    }
                    else
                    {
                        quad = new PointF[] { new PointF(0f, innerRadius), new PointF(sector.Height, innerRadius), new PointF(sector.Height, outerRadius), new PointF(0f, outerRadius) };
                        renderer.SetPlane(origin, normal, direction);
                    }
                    BackdropFill sideFill = GetElementFill(SectorElement.StartSide, sector.FillStyle);
                    sideFill.FitToRectangle(quad);
                    renderer.FillPolygonWithBackdrop(sector.LineStyle, sideFill, quad);
                }
            }

            /// <summary>
            /// Builds parts for filled sectors, splits them at the silhouette of the first part,
            /// and draws the first lids, back parts, front parts and second lids in that order.
            /// </summary>
            public void DrawSectors(ICollection sectors)
            {
                if (sectors.Count == 0) return;
                using (new Viewport3D.StateScope(renderer))
                {
                    ArrayList parts = CreateParts(sectors);
                    if (parts.Count == 0) return;
                    ArrayList frontParts = new ArrayList();
                    ArrayList backParts = new ArrayList();
                    double secantStart, secantEnd;
                    foreach (Projected3dRenderer.SectorShape part in parts)
                    {
                        renderer.SplitSector(part, frontParts, backParts);
                    }
                    ((Projected3dRenderer.SectorShape)parts[0]).GetSecantAngles(renderer, out secantStart, out secantEnd);
                    // Back parts are sorted by closeness to the middle of the back arc. Front
                    // parts are sorted by closeness to the middle of the front arc and then
                    // reversed, so the part nearest that middle is drawn last.
                    backParts.Sort(new AngleComparer(secantStart, secantEnd));
                    frontParts.Sort(new AngleComparer(secantEnd, secantStart + 2 * Math.PI));
                    frontParts.Reverse();
                    DrawLids(parts, false);
                    foreach (Projected3dRenderer.SectorShape backPart in backParts)
                    {
                        DrawPart(backPart, secantStart, secantEnd, true);
                    }
                    foreach (Projected3dRenderer.SectorShape frontPart in frontParts)
                    {
                        DrawPart(frontPart, secantEnd, secantStart + 2 * Math.PI, false);
                    }
                    DrawLids(parts, true);
                }
            }

            /// <summary>
            /// Creates a full cylinder part (top factor 1) on the outer bounds for each sector
            /// whose fill is not NoFill, tagged with the sector and its 3D centre.
            /// </summary>
            private ArrayList CreateParts(ICollection sectors)
            {
                ArrayList parts = new ArrayList();
                Vector3d axisX = renderer.PlaneAxisX;
                Vector3d axisY = renderer.PlaneAxisY;
                foreach (CylinderShape sector in sectors)
                {
                    if (!sector.FillStyle.IsNoFill)
                    {
                        Vector3d center3d = renderer.PlaneOrigin + axisX * sector.Center.X + axisY * sector.Center.Y;
                        Projected3dRenderer.SectorRenderer.SectorTag tag = new Projected3dRenderer.SectorRenderer.SectorTag(sector);
                        tag.Center3d = center3d;
                        Projected3dRenderer.SectorShape part = new Projected3dRenderer.SectorShape(sector.Center, sector.OuterBounds, sector.Height, 1f, (double)sector.StartAngle, (double)(sector.StartAngle + sector.SweepAngle));
                        part.Tag = tag;
                        parts.Add(part);
                    }
                }
                return parts;
            }

            /// <summary>
            /// Gradient fills become solid: a TopBottom gradient gives Color2 to the top lid and
            /// Color to everything else, and other gradient types give Color. Non-gradient fills
            /// are returned as the same instance.
            /// </summary>
            private static BackdropFill GetElementFill(SectorElement element, BackdropFill fill)
            {
                if (fill.Style == BackdropStyle.Gradient)
                {
                    if (fill.Gradient == GradientType.TopBottom)
                    {
                        if (element == SectorElement.TopLid) return new BackdropFill(fill.Color2, fill.Alpha);
                        return new BackdropFill(fill.Color, fill.Alpha);
                    }
                    else return new BackdropFill(fill.Color, fill.Alpha);
                }
                return fill;
            }

            private enum SectorElement
            {
                TopLid, BottomLid, OuterSide, InnerSide, StartSide, EndSide
            }

            /// <summary>
            /// Sorts sector parts by how close their nearer end lies to the middle of a given angle
            /// range.
            /// </summary>
            internal class AngleComparer : IComparer
            {
                private double from;
                private double to;
                private double middle;

                public AngleComparer(double from, double to) { this.from = from; this.to = to; middle = (from + to) / 2d; }

                /// <summary>
                /// Brings an angle into the range by whole turns, using C#'s sign-keeping %. With
                /// from 1 and to 3: 0.5 becomes 0.5 + 2π ≈ 6.78, and 8 becomes 1 + (7 % 2π) ≈ 1.72.
                /// </summary>
                public static double ReduceAngle(double from, double to, double angle)
                {
                    if (angle < from) return from + (angle - from) % (2 * Math.PI) + 2 * Math.PI;
                    if (angle > to) return from + (angle - from) % (2 * Math.PI);
                    return angle;
                }

                /// <summary>
                /// The start and end are nudged inward by 0.001 before measuring, so parts that
                /// touch at the middle still rank by their inner extent.
                /// </summary>
                public int Compare(object x, object y)
                {
                    if (x == y) return 0;
                    Projected3dRenderer.SectorShape first = x as Projected3dRenderer.SectorShape;
                    Projected3dRenderer.SectorShape second = y as Projected3dRenderer.SectorShape;
                    double firstStart = ReduceAngle(from, to, first.StartAngle);
                    double secondStart = ReduceAngle(from, to, second.StartAngle);
                    double firstEnd = ReduceAngle(from, to, first.EndAngle);
                    double secondEnd = ReduceAngle(from, to, second.EndAngle);
                    double firstDistance = Math.Min(Math.Abs(firstStart + .001 - middle), Math.Abs(firstEnd - .001 - middle));
                    double secondDistance = Math.Min(Math.Abs(secondStart + .001 - middle), Math.Abs(secondEnd - .001 - middle));
                    if (firstDistance < secondDistance) return -1;
                    if (firstDistance > secondDistance) return 1;
                    return 0;
                }
            }

            /// <summary>
            /// Links a part back to its source cylinder and the cylinder's centre in space.
            /// </summary>
            internal sealed class SectorTag
            {
                private CylinderShape sector;

                public CylinderShape Sector { get { return sector; } }

                public Vector3d Center3d;

                public SectorTag(CylinderShape sector) { this.sector = sector; }
            }
        }

        /// <summary>
        /// An elliptical wall from startAngle to endAngle with a height and a top-radius factor: 1
        /// for a cylinder, below 1 for a narrowing cone, 0 for a pointed cone.
        /// </summary>
        private sealed class SectorShape
        {
            private bool isOuterNormal = true;
            private PointF center;
            private float rx;
            private float ry;
            private float height;
            private float topRadiusFactor;
            private double startAngle;
            private double endAngle;
            private object tag;

            public PointF Center { get { return center; } }

            public float Rx { get { return rx; } }

            public float Ry { get { return ry; } }

            public float Height { get { return height; } }

            public float TopRadiusFactor { get { return topRadiusFactor; } }

            public double StartAngle { get { return startAngle; } }

            public double EndAngle { get { return endAngle; } }

            public double SweepAngle { get { return endAngle - startAngle; } }

            public object Tag { get { return tag; } set { tag = value; } }

            public bool IsOuterNormal { get { return isOuterNormal; } set { isOuterNormal = value; } }

            /// <summary>
            /// Keeps only the magnitude of the sweep, capped at 2π, and moves the start into [0,
            /// 2π). Example: −π/2..π/2 becomes 3π/2..5π/2.
            /// </summary>
            public SectorShape(PointF center, float rx, float ry, float height, float topRadiusFactor, double start, double end, object tag)
            {
                this.center = center;
                this.rx = rx;
                this.ry = ry;
                this.height = height;
                this.topRadiusFactor = topRadiusFactor;
                this.tag = tag;
                double sweep = Math.Abs(end - start);
                if (sweep > 2 * Math.PI) sweep = 2 * Math.PI;
                startAngle = start;
                startAngle %= 2 * Math.PI;
                if (startAngle < 0) startAngle += 2 * Math.PI;
                endAngle = startAngle + sweep;
            }

            public SectorShape(PointF center, RectangleF bounds, float height, float topRadiusFactor, double start, double end)
                    : this(center, bounds.Width / 2f, bounds.Height / 2f, height, topRadiusFactor, start, end, null) { }

            public SectorShape(Projected3dRenderer.SectorShape source, double start, double end)
                    : this(source.center, source.rx, source.ry, source.height, source.topRadiusFactor, start, end, source.tag) { }

            public SectorShape(Projected3dRenderer.SectorShape source, RectangleF bounds)
                    : this(source.center, bounds, source.height, source.topRadiusFactor, source.startAngle, source.endAngle) { }

            /// <summary>
            /// Finds the two rim angles where the projected cylinder axis is tangent to the
            /// projected base ellipse, as the roots of A·sinθ + B·cosθ + C = 0. C is 0 for
            /// orthogonal projection, so the roots lie π apart.
            /// </summary>
            public static void CalculateSecantAngleCylinder(Vector3d bottom, Vector3d top, float rx, float ry, Projected3dRenderer renderer, out double start, out double end)
            {
                Matrix4 plane = renderer.PlaneMatrix;
                Matrix4 transform = renderer.Transform3d2;
                Matrix4 full = plane * transform;
                Vector3d bottomProjected = bottom * transform;
                Vector3d topProjected = top * transform;
                double axisDx = topProjected.X - bottomProjected.X;
                double axisDy = topProjected.Y - bottomProjected.Y;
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
                double coefA, coefB, coefC;
                if (renderer.Projection == ProjectionType.Orthogonal)
                {
                    coefA = rx * (axisDy * m11 - axisDx * m12);
                    coefB = ry * (axisDx * m22 - axisDy * m21);
                    coefC = 0;
                }
                else
                {
                    coefA = rx * (axisDx * (m42 * m14 - m12 * m44) + axisDy * (m11 * m44 - m41 * m14) + bottom.Z * (axisDx * (m32 * m14 - m12 * m34) + axisDy * (m11 * m34 - m31 * m14)));
                    coefB = ry * (axisDx * (m22 * m44 - m42 * m24) + axisDy * (m41 * m24 - m21 * m44) + bottom.Z * (axisDx * (m22 * m34 - m32 * m24) + axisDy * (m31 * m24 - m21 * m34)));
                    coefC = rx * ry * (axisDx * (m22 * m14 - m12 * m24) + axisDy * (m11 * m24 - m21 * m14));
                }
                // A near-zero amplitude means no usable direction, and the default (0, π) is
                // returned.
                double amplitude = Math.Sqrt(coefA * coefA + coefB * coefB);
                if (amplitude <= 1e-05f)
                {
                    start = 0;
                    end = Math.PI;
                    return;
                }
                // With R = sqrt(A² + B²), the roots are asin(−C/R) − φ and π − asin(−C/R) − φ,
                // with φ taken from asin(B/R) and the branch chosen by the sign of A. Example: A =
                // 1, B = C = 0 gives 0 and π.
                double phaseC = Math.Asin(-coefC / amplitude);
                double phaseB = Math.Asin(coefB / amplitude);
                if (coefA >= 0)
                {
                    start = phaseC - phaseB;
                    end = Math.PI - phaseC - phaseB;
                }
                else
                {
                    start = phaseB - phaseC;
                    end = phaseC + phaseB + Math.PI;
                }
                // If the plane through the start rim point and the axis is not oriented to the
                // observer, the angles are swapped, and end is pushed past start, so start..end is
                // the span SplitSector puts in back.
                Vector3d rimVector = renderer.PlaneAxisX * (float)(rx * Math.Cos(start)) + renderer.PlaneAxisY * (float)(ry * Math.Sin(start));
                Vector3d axis = top - bottom;
                if (!renderer.IsPlaneOrientedToObserver(bottom, rimVector, axis))
                {
                    double swap = start;
                    start = end;
                    end = swap;
                    if (end < start) end = end + 2 * Math.PI;
                }
                // Start is reduced so it stays below π, and end is shifted by the same amount.
                start = start % (2 * Math.PI);
                if (start >= Math.PI)
                {
                    start = start - 2 * Math.PI;
                    end = end - 2 * Math.PI;
                }
            }

            /// <summary>
            /// Finds the rim angles where lines from the projected apex touch the projected base
            /// ellipse, solving the same sine–cosine equation as the cylinder case.
            /// </summary>
            public static void CalculateSecantAngleCone(Vector3d bottom, Vector3d apex, float rx, float ry, Projected3dRenderer renderer, out double start, out double end)
            {
                Matrix4 plane = renderer.PlaneMatrix;
                Matrix4 transform = renderer.Transform3d2;
                Matrix4 full = plane * transform;
                Vector3d apexProjected = apex * transform;
                double apexX = apexProjected.X;
                double apexY = apexProjected.Y;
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
                double coefA, coefB, coefC;
                if (renderer.Projection == ProjectionType.Orthogonal)
                {
                    coefA = rx * (apexX * m12 - apexY * m11 - m41 * m12 + m42 * m11 + bottom.Z * (m32 * m11 - m31 * m12));
                    coefB = ry * (apexY * m21 - apexX * m22 + m41 * m22 - m42 * m21 + bottom.Z * (m31 * m22 - m32 * m21));
                    coefC = rx * ry * (m22 * m11 - m21 * m12);
                }
                else
                {
                    coefA = rx * (apexX * (m12 * m44 - m14 * m42) - apexY * (m11 * m44 - m14 * m41) - m41 * m12 + m42 * m11 + bottom.Z * (apexX * (m34 * m12 - m32 * m14) - apexY * (m34 * m11 - m31 * m14) - m31 * m12 + m32 * m11));
                    coefB = ry * (apexX * (m42 * m24 - m22 * m44) - apexY * (m41 * m24 - m21 * m44) + m41 * m22 - m42 * m21 + bottom.Z * (apexX * (m32 * m24 - m34 * m22) - apexY * (m31 * m24 - m34 * m21) + m31 * m22 - m32 * m21));
                    coefC = rx * ry * (m22 * m11 - m21 * m12 - apexX * (m22 * m14 - m24 * m12) - apexY * (m24 * m11 - m21 * m14));
                }
                double amplitude = Math.Sqrt(coefA * coefA + coefB * coefB);
                // If |C/R| > 1, the equation has no real root, so (0, 2π) is returned and
                // SplitSector keeps the whole rim in one part.
                if (Math.Abs(coefC / amplitude) > 1 || Math.Abs(coefB / amplitude) > 1)
                {
                    start = 0;
                    end = 2 * Math.PI;
                    return;
                }
                double phaseC = Math.Asin(-coefC / amplitude);
                double phaseB = Math.Asin(coefB / amplitude);
                // Handedness picks which root becomes the start.
                if (!renderer.IsLeftHanded)
                {
                    start = phaseB - phaseC;
                    end = phaseC + phaseB + Math.PI;
                }
                else
                {
                    start = phaseC - phaseB;
                    end = Math.PI - phaseC - phaseB;
                }
            }

            /// <summary>
            /// Chooses the cylinder or cone silhouette formula by comparing the projected bottom
            /// and top radii.
            /// </summary>
            public void GetSecantAngles(Projected3dRenderer renderer, out double start, out double end)
            {
                Vector3d bottom = renderer.PlaneOrigin + renderer.PlaneAxisX * center.X + renderer.PlaneAxisY * center.Y;
                Vector3d bottomRim = bottom + renderer.PlaneAxisX * rx;
                Vector3d top = renderer.PlaneOrigin + renderer.PlaneAxisX * center.X + renderer.PlaneAxisY * center.Y + renderer.PlaneNormal * height;
                Vector3d topRim = top + renderer.PlaneAxisX * rx * topRadiusFactor;
                // Only the on-screen radius matters, so both rim offsets are projected relative to
                // their centres and Z is dropped.
                bottomRim = bottomRim * renderer.Transform3d2 - bottom * renderer.Transform3d2;
                topRim = topRim * renderer.Transform3d2 - top * renderer.Transform3d2;
                bottomRim.Z = 0f;
                topRim.Z = 0f;
                float bottomRadius = bottomRim.Length;
                float ratio = topRim.Length / bottomRadius;
                // A factor of 1 is always treated as a cylinder.
                if (topRadiusFactor == 1f)
                {
                    CalculateSecantAngleCylinder(bottom, top, rx, ry, renderer, out start, out end);
                    return;
                }
                // A smaller-looking top is treated as a cone whose apex lies at height / (1 −
                // factor) above the base.
                if (ratio < 1f)
                {
                    float apexHeight = height / (1f - topRadiusFactor);
                    top = renderer.PlaneOrigin + renderer.PlaneAxisX * center.X + renderer.PlaneAxisY * center.Y + renderer.PlaneNormal * apexHeight;
                    CalculateSecantAngleCone(bottom, top, rx, ry, renderer, out start, out end);
                    return;
                }
                // A larger-looking top is treated as a cone with its base on top and its apex
                // offset by height·factor/(factor − 1) along −normal. For height 10 and factor 2
                // the apex lies 20 below the top, 10 below the base.
                if (ratio > 1f)
                {
                    float apexOffset = height * topRadiusFactor / (topRadiusFactor - 1f);
                    bottom = top;
                    top = bottom - renderer.PlaneNormal * apexOffset;
                    bool leftHanded = renderer.IsLeftHanded;
                    // Handedness is flipped only for this call, which reverses the root order for
                    // the upside-down cone, and is restored right after.
                    renderer.IsLeftHanded = !renderer.IsLeftHanded;
                    CalculateSecantAngleCone(bottom, top, rx, ry, renderer, out start, out end);
                    renderer.IsLeftHanded = leftHanded;
                    return;
                }
                CalculateSecantAngleCylinder(bottom, top, rx, ry, renderer, out start, out end);
            }

            /// <summary>
            /// Builds the screen outline of the wall: the bottom arc, then the reversed top arc (or
            /// the apex point when the top factor is 0), closed.
            /// </summary>
            public PathEx ToGraphicsPath(Projected3dRenderer renderer)
            {
                PathEx path = new PathEx();
                Matrix3x2 offset = new Matrix3x2(1f, 0f, 0f, 1f, center.X, center.Y);
                // Converts the parameter angle t of rim point (rx·cos t, ry·sin t) into that
                // point's polar angle, the form passed to AddArc in degrees. Example: rx = 2, ry =
                // 1, t = π/4 gives about 26.57°.
                double arcStart = Math.Atan2(ry * Math.Sin(startAngle), rx * Math.Cos(startAngle));
                double arcEnd = Math.Atan2(ry * Math.Sin(endAngle), rx * Math.Cos(endAngle));
                if (arcStart < 0) arcStart += 2 * Math.PI;
                if (arcEnd < 0) arcEnd += 2 * Math.PI;
                if (arcEnd < arcStart) arcEnd += 2 * Math.PI;
                PathEx arc = new PathEx();
                RectangleF rect = new RectangleF(-rx, -ry, 2f * rx, 2f * ry);
                arc.AddArc(rect.Left, rect.Top, rect.Width, rect.Height, (float)(arcStart * (180 / Math.PI)), (float)((arcEnd - arcStart) * (180 / Math.PI)));
                arc.Transform(offset);
                PointF[] points = renderer.TransformPoints(arc.PathPoints.ToPoints());
                arc = new PathEx();
                arc.AddBeziers(points);
                path.AddPath(arc, false);
                // The top edge is drawn on a plane raised by the height; the StateScope block
                // brackets that plane change.
                using (new Viewport3D.StateScope(renderer))
                {
                    Vector3d origin = renderer.PlaneOrigin;
                    Vector3d axisX = renderer.PlaneAxisX;
                    Vector3d axisY = renderer.PlaneAxisY;
                    Vector3d normal = renderer.PlaneNormal;
                    renderer.SetPlane(origin + normal * height, axisX, axisY);
                    float topRx, topRy;
                    RectangleF topRect;
                    PathEx topArc;
                    if (topRadiusFactor > 0f)
                    {
                        topRx = rx * topRadiusFactor;
                        topRy = ry * topRadiusFactor;
                        topRect = new RectangleF(-topRx, -topRy, 2f * topRx, 2f * topRy);
                        topArc = new PathEx();
                        topArc.AddArc(topRect.Left, topRect.Top, topRect.Width, topRect.Height, (float)(arcStart * (180 / Math.PI)), (float)((arcEnd - arcStart) * (180 / Math.PI)));
                        topArc.Transform(offset);
                        points = renderer.TransformPoints(topArc.PathPoints.ToPoints());
                        topArc = new PathEx();
                        topArc.AddBeziers(points);
                        topArc.Reverse();
                        path.AddPath(topArc, true);
                    }
                    else
                    {
                        PointF[] apex = { new PointF(center.X, center.Y) };
                        apex = renderer.TransformPoints(apex);
                        path.AddLines(apex);
                    }
                }
                path.CloseAllFigures();
                return path;
            }
        }
        #endregion

        /// <summary>
        /// Plain fill used by FillPolygonLit when no lit gradient is needed.
        /// </summary>
        private delegate void PolygonFiller(Pen2 pen, BackdropFill fill, PointF[] points);

        /// <summary>
        /// Draws a polygon with one colour per vertex, for finite-light shading.
        /// </summary>
        private delegate void ColoredPolygonFiller(PointF[] points, Color[] colors);

        private delegate void SectorFiller(Pen2 pen, BackdropFill fill, Projected3dRenderer.SectorShape sector);

        private delegate void SectorShader(BackdropFill fill, Projected3dRenderer.SectorShape sector);

        private delegate void ArcFiller(Pen2 pen, BackdropFill fill, Projected3dRenderer.ArcShape arc);

        /// <summary>
        /// Elliptical ring or wedge on the current plane, centred at center, with angles in
        /// radians.
        /// </summary>
        private struct ArcShape
        {
            public PointF center;
            public float innerRx;
            public float innerRy;
            public float outerRx;
            public float outerRy;
            public float startAngle;
            public float sweepAngle;

            public ArcShape(PointF center, float innerRx, float innerRy, float outerRx, float outerRy, float startAngle, float sweepAngle)
            {
                // Outer radii must be positive; inner radii of zero or less mean there is no hole.
                if (outerRx <= 0) throw new ArgumentOutOfRangeException("outerRx");
                if (outerRy <= 0) throw new ArgumentOutOfRangeException("outerRy");
                this.center = center;
                this.innerRx = innerRx;
                this.innerRy = innerRy;
                this.outerRx = outerRx;
                this.outerRy = outerRy;
                this.startAngle = startAngle;
                this.sweepAngle = sweepAngle;
            }

            /// <summary>
            /// Builds the projected outline: two ellipses for a full ring, or an inner arc, a line
            /// and the reversed outer arc for a partial one, with the centre point standing in for
            /// a missing inner arc.
            /// </summary>
            public PathEx ToGraphicsPath(Projected3dRenderer renderer)
            {
                float startDegrees = (float)(180 * startAngle / Math.PI);
                float sweepDegrees = (float)(180 * sweepAngle / Math.PI);
                PathEx path = new PathEx();
                Matrix3x2 offset = new Matrix3x2(1f, 0f, 0f, 1f, center.X, center.Y);
                PointF[] points;
                // Only a start of exactly 0 with a sweep equal to the float value of 2π counts as
                // a full ring; any other start draws even a full turn as a partial arc.
                if (startAngle == 0 && sweepAngle == (float)(2 * Math.PI))
                {
                    if (innerRx > 0 && innerRy > 0)
                    {
                        PathEx inner = new PathEx();
                        inner.AddEllipse(-innerRx, -innerRy, 2f * innerRx, 2f * innerRy);
                        inner.Transform(offset);
                        points = renderer.TransformPoints(inner.PathPoints.ToPoints());
                        inner = new PathEx();
                        inner.AddBeziers(points);
                        path.AddPath(inner, true);
                    }
                    PathEx outer = new PathEx();
                    outer.AddEllipse(-outerRx, -outerRy, 2f * outerRx, 2f * outerRy);
                    outer.Transform(offset);
                    points = renderer.TransformPoints(outer.PathPoints.ToPoints());
                    outer = new PathEx();
                    outer.AddBeziers(points);
                    outer.CloseFigure();
                    path.AddPath(outer, true);
                }
                else
                {
                    PathEx outerArc = new PathEx();
                    outerArc.AddArc(-outerRx, -outerRy, 2f * outerRx, 2f * outerRy, startDegrees, sweepDegrees);
                    outerArc.Transform(offset);
                    points = renderer.TransformPoints(outerArc.PathPoints.ToPoints());
                    outerArc = new PathEx();
                    outerArc.AddBeziers(points);
                    PointF arcEnd = points[points.Length - 1];
                    if (innerRx > 0 && innerRy > 0)
                    {
                        PathEx innerArc = new PathEx();
                        innerArc.AddArc(-innerRx, -innerRy, 2f * innerRx, 2f * innerRy, startDegrees, sweepDegrees);
                        innerArc.Transform(offset);
                        points = renderer.TransformPoints(innerArc.PathPoints.ToPoints());
                        innerArc = new PathEx();
                        innerArc.AddBeziers(points);
                        path.AddPath(innerArc, true);
                        path.AddLineTo(arcEnd);
                    }
                    else
                    {
                        PointF[] centerPoints = { center };
                        centerPoints = renderer.TransformPoints(centerPoints);
                        path.AddLines(centerPoints);
                    }
                    outerArc.Reverse();
                    path.AddPath(outerArc, true);
                    path.CloseAllFigures();
                }
                return path;
            }
        }

        /// <summary>
        /// All view and plane matrices plus the observer, kept together so SaveState and
        /// RestoreState treat them as one value.
        /// </summary>
        private struct RendererState
        {
            public Vector3d Observer;
            public Matrix4 Planificator;
            public Matrix4 Transform3d;
            public Matrix4 Transform2d;
            public Matrix4 Transform3dFull;
            public Matrix3x2 TransformGdi;
        }
    }
}
