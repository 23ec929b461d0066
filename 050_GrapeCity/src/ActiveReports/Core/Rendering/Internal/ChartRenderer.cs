/*
 * Renders 3D charts onto a CanvasBase by projecting plane-local 2D geometry into canvas
 * coordinates. UpdateTransformCore builds the scene transform: rotation about the input cuboid's
 * center, a depth flip, then identical, orthogonal or perspective projection. SetPlane then
 * derives the per-plane 2D transform TransformGdi. TransformPoints maps points through the current
 * plane, and every fill, outline, text and shape call is transformed and forwarded to the canvas,
 * with directional lighting applied through LightModel when DirectionalLightRatio is nonzero.
 * Sectors (Cylinder2) are held back in DrawCollectionCore and painted back to front by
 * SectorRenderer, which splits ArcShape slices at their secant angles. All matrices live in one
 * RendererState value that is pushed and popped on a Stack, and SetPlane depends on FullTransform,
 * so UpdateTransformCore must run before any plane is set.
 */
using GrapeCity.ActiveReports.Chart.Internal;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Numerics;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

    internal sealed class ChartRenderer : Graphics3DBase
    {
        #region Constants

        /// <summary>
        /// Viewer Z used for non-perspective projections, which places the observer far from a
        /// scene of ordinary size.
        /// </summary>
        private const float MAX_COORD_VALUE = 100E3f;
        /// <summary>
        /// Number of samples taken along an arc for per-point lighting: 10 samples give 9 equal
        /// angular steps.
        /// </summary>
        private const int SectorLightAccuracy = 10;
        private const double Pi2 = 2 * Math.PI;

        internal const float SplineApproximatePrecision = 1f;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Default plane axes that GetViewBoundsCore resets to. With OrtY = (0,0,-1), the plane's Y
        /// direction runs along negative Z.
        /// </summary>
        internal static readonly Vector3d OrtX = new Vector3d(1f, 0f, 0f);
        internal static readonly Vector3d OrtY = new Vector3d(0f, 0f, -1f);

        /// <summary>
        /// Set by UpdateTransformCore in input-region coordinates. It is centered over the cuboid
        /// in X and Y, and its Z is either a perspective distance or MAX_COORD_VALUE.
        /// </summary>
        private Vector3d _viewerPosition = Vector3d.Zero;
        /// <summary>
        /// Receives a ShapeArea for each shape drawn through DrawShapeCore. While it is null, those
        /// calls record nothing.
        /// </summary>
        private ShapeCollection _areaCollector;
        private CanvasBase _canvas;
        /// <summary>
        /// A struct holding every transform matrix. Pushing it on the Stack boxes a copy, so a
        /// later pop restores the earlier matrices unchanged, even if SetPlane has rewritten them
        /// in the meantime.
        /// </summary>
        private RendererState _state;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartRenderer"/> class.
        /// </summary>
        private ChartRenderer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartRenderer"/> class.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        public ChartRenderer(CanvasBase canvas)
        {
            // Every draw, measure, clip and antialiasing call of this renderer is forwarded to
            // this canvas.
            _canvas = canvas;
        }

        #endregion Constructors

        #region Properties

        internal ShapeCollection AreaCollector
        {
            get
            {
                return _areaCollector;
            }

            set
            {
                _areaCollector = value;
            }
        }

        #endregion Properties

        #region Methods

        internal override void BeginSceneCore()
        {
            // Forwarded to the canvas. SectorRenderer calls this before drawing a sector whose sfp
            // is set, and then calls DrawShapeItem after the sector's geometry.
            _canvas.__nb50c70715eb4c08cb9cacfe3();
        }

        internal override void DrawShapeCore(ShapeHandler a)
        {
            DrawShapeCore(a, null);
        }

        internal override void DrawShapeCore(ShapeHandler a, DrawParams b)
        {
            // Reads the canvas clip as both a region and a rectangle. A null region means the
            // current drawing area is entirely clipped away.
            _canvas.GetClipRegionCore(out var regionEx, out var rectangle);
            if (regionEx == null /* Do not process the area if it has been clipped out */)
            {
                return;
            }

            if (_areaCollector == null)
            {
                return;
            }

            // The reverser matrix is built only when the DrawParams carry a CoordReverser and
            // TransformGdi can be inverted. The inverse maps device points back into the current
            // plane's coordinates.
            Matrix3x2? reverserTransform = null;
            if (b?.CoordReverser != null && Matrix3x2.Invert(TransformGdi, out Matrix3x2 coordReverserTransform))
            {
                reverserTransform = coordReverserTransform;
            }

            // Records the clip rectangle, clip region, shape, its parameters and the optional
            // reverse transform together, so the area can later be resolved against the plane that
            // was current at this moment.
            _areaCollector.AddArea(new ShapeArea(rectangle, regionEx, a, b, reverserTransform));
        }

        public override TextMeasure MeasureText(TextLabel text)
        {
            // Measures through the canvas with the label's own anchor point, without projecting
            // it. Compare the draw method below, which projects the anchor first.
            return _canvas.MeasureText(text.TextValue, text.AnchorPoint, text.Style);
        }

        public override MeasuredText MeasureTextEx(string text, PointF anchorPoint, TextStyle2 textStyle)
        {
            return _canvas.MeasureTextEx(text, anchorPoint, textStyle);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="a">The text style.</param>
        /// <param name="b">The text anchor point.</param>
        /// <param name="c">The text.</param>
        /// <param name="d">The line style.</param>
        /// <param name="e">The fill style.</param>
        protected override void __nddb2ee5d167e3970d20fedf3(TextStyle2 a, PointF b, string c, Pen2 d, ChartBackdrop e)
        {
            // At a 90 degree angle, with VerticalLabelAxis set to false, the anchor's Y is held
            // back and added after projection. For example, anchor (10,40) is projected as (10,0),
            // and 40 is then added to the device Y, so the offset stays in canvas units rather
            // than being scaled by the plane.
            var offsetY = 0f;
            if (a.Angle == 90f)
            {
                if (a.VerticalLabelAxis.HasValue)
                {
                    if (!a.VerticalLabelAxis.Value)
                    {
                        offsetY = b.Y;
                        b.Y = 0f;
                    }
                }
            }

            // Projects the anchor through the current plane. On the vertical-label branch, the
            // stored offset is then applied in device space.
            var p0 = TransformPoints(new PointF[] {b})[0];
            p0.Y += offsetY;
            PointF[] textBoundsToRender = null;

            // When a backdrop is given, the text bounds are measured at the projected anchor and
            // filled before the text, so the text draws over its background. The bounds are kept
            // for the outline step.
            if (e != null)
            {
                var textMeasureExtension = _canvas.MeasureTextEx(c, p0, a);
                textBoundsToRender = textMeasureExtension.TextBounds;
                // The points are already device points, so the fill is drawn without another
                // projection. The null pen means only the backdrop is painted here.
                FillOutlinedPolygon(null, e, textBoundsToRender);
            }

            // Text is drawn after the backdrop and before the border, so the border stays visible
            // over the text.
            _canvas.DrawText(c, a, p0);
            if (d != null)
            {
                // Measures only when no backdrop was drawn, so the bounds are computed at most
                // once per call.
                if (textBoundsToRender == null)
                {
                    textBoundsToRender = _canvas.MeasureTextEx(c, p0, a).TextBounds;
                }

                // Draws the border as a closed polygon around the measured text bounds.
                DrawOutline(d, textBoundsToRender, true, true);
            }
        }

        protected override void SetAAModeCore(AntiAliasMode a)
        {
            // Pushes onto the canvas's antialiasing stack. Each call must be matched by
            // ResetAAModeCore, which pops, or later modes will be restored in the wrong order.
            _canvas.PushAAMode(a);
        }

        protected override void ResetAAModeCore()
        {
            _canvas.PopAAMode();
        }

        protected override void UpdateTransformCore()
        {
            // Builds the whole projection pipeline. Matrices are applied to row vectors (v * M),
            // so in each product the left matrix acts first. Transform3d2 is rotation, then depth
            // flip, then projection. ViewTransform fits the result into OutputRegion.
            // FullTransform is their product. Every later SetPlane depends on this result.
            var Dx = InputRegion.Width;
            var Dy = InputRegion.Height;
            var Dz = InputRegion.Depth;

            var width = OutputRegion.Width;
            var height = OutputRegion.Height;

            var rotationMatrix = Matrix4.GetRotationXMatrix(RotationAngleX);

            // Perspective negates the Y rotation and applies Y before X. The other projections
            // apply X before Y.
            var projectionRotY = Projection != ProjectionType.Perspective
                                     ? RotationAngleY
                                     : -RotationAngleY;
            var ortRotationMatrixY = Matrix4.GetRotationYMatrix(projectionRotY);
            Matrix4 rotaionMatrixFull;

            if (Projection == ProjectionType.Perspective)
            {
                rotaionMatrixFull = ortRotationMatrixY * rotationMatrix;
            }
            else
            {
                rotaionMatrixFull = rotationMatrix * ortRotationMatrixY;
            }
            // Translating to the cuboid center, rotating, and translating back spins the scene
            // around its center. For a 100x100x100 region, the pivot is (50,50,50).
            rotaionMatrixFull = Matrix4.GetTranslationMatrix(-Dx / 2, -Dy / 2, -Dz / 2) *
                                rotaionMatrixFull *
                                Matrix4.GetTranslationMatrix(Dx / 2, Dy / 2, Dz / 2);

            // Maps z to Dz minus z, mirroring depth inside [0, Dz]. With Dz = 100, z = 0 becomes
            // 100 and z = 100 becomes 0.
            var change_z = Matrix4.GetScalingMatrix(1, 1, -1) * Matrix4.GetTranslationMatrix(0, 0, Dz);

            rotaionMatrixFull = rotaionMatrixFull * change_z;

            // Find observer point
            if (Projection == ProjectionType.Perspective && PerspectiveRatio > 0f)
            {
                // The radius is half the cuboid diagonal. For 100x100x100 the diagonal is about
                // 173.2, so the radius is 86.6 and the viewer sits at Z ≈ 129.9 above the center.
                var radius = (float)Math.Sqrt((Dx * Dx + Dy * Dy + Dz * Dz) / 4f);
                _viewerPosition = new Vector3d(Dx / 2, Dy / 2, radius * 1.5f);
            }
            else
            {
                // Orthogonal and identical projections, or a zero or negative PerspectiveRatio,
                // put the viewer at MAX_COORD_VALUE.
                _viewerPosition = new Vector3d(Dx / 2, Dy / 2, MAX_COORD_VALUE);
            }
            Matrix4 projectionMatrix;

            switch (Projection)
            {
                case ProjectionType.Identical:
                    // The identical projection leaves the 3D transform as rotation and depth flip
                    // only.
                    projectionMatrix = Matrix4.IdenticalMatrix;
                    break;
                case ProjectionType.Orthogonal:
                    // Uses DX and DY as they stand.
                    projectionMatrix = Matrix4.GetOrtProjectionMatrix(DX, DY);
                    break;

                case ProjectionType.Perspective:
                    // Moves the viewer to the XY origin, applies the perspective divide scaled by
                    // PerspectiveRatio over the viewer distance, then moves back. The vanishing
                    // behavior is therefore centered under the viewer.
                    projectionMatrix =
                        Matrix4.GetTranslationMatrix(-_viewerPosition.X, -_viewerPosition.Y, 0) *
                        Matrix4.GetProjectionMatrix(PerspectiveRatio / _viewerPosition.Z) *
                        Matrix4.GetTranslationMatrix(_viewerPosition.X, _viewerPosition.Y, 0);

                    break;

                default:
                    // Any other projection type is rejected here. ProjectPoint rejects it the same
                    // way.
                    throw (new NotImplementedException("The device does not support this type of projection!"));
            }

            // Fits the cuboid's X-Y footprint into the output area with uniform scale, centering
            // it in the slack direction. Example: Dx=200, Dy=100 into 300x300. The ratio 2 exceeds
            // 1, so scale = 1.5, offsetX = 0 and offsetY = (300 − 150) / 2 = 75.
            var ratio = Dx / Dy;
            float viewScaleCoef, offsetX, offsetY;
            var imageRatio = width / height;
            if (ratio > imageRatio)
            {
                viewScaleCoef = width / Dx;
                offsetX = 0f;
                offsetY = (height - Dy * viewScaleCoef) / 2f;
            }
            else
            {
                viewScaleCoef = height / Dy;
                offsetY = 0f;
                offsetX = (width - Dx * viewScaleCoef) / 2f;
            }

            var viewTranslateOrigin = Matrix4.GetTranslationMatrix(offsetX, offsetY, 0);

            var viewMatrix = Matrix4.GetScalingMatrix(viewScaleCoef, viewScaleCoef, 1);
            // Flips Y and anchors it at the bottom of OutputRegion, so y maps to OutputRegion.Y +
            // height − y and chart Y grows upward on the canvas.
            var windRotY = Matrix4.GetScalingMatrix(1, -1, 1)
                * Matrix4.GetTranslationMatrix(OutputRegion.X, OutputRegion.Y + height, 0);

            Transform3d2 = rotaionMatrixFull * projectionMatrix;
            ViewTransform = viewMatrix * viewTranslateOrigin * windRotY;
            // FullTransform is what SetPlane combines with each plane. It must be set before any
            // plane is established.
            FullTransform = Transform3d2 * ViewTransform;

            // The observer direction starts as the viewer position with Z negated. For
            // perspective, Z is divided by the ratio. It is then mapped back into scene space:
            // through the inverse rotation for perspective, and through the inverse of the whole
            // 3D transform otherwise.
            var v = new Vector3d(_viewerPosition.X, _viewerPosition.Y, -_viewerPosition.Z);
            if (Projection == ProjectionType.Perspective && PerspectiveRatio != 0f)
            {
                v.Z /= PerspectiveRatio;
            }

            if (Projection == ProjectionType.Perspective)
            {
                ObserverVector = v * rotaionMatrixFull.Inverse();
            }
            else
            {
                ObserverVector = v * Transform3d2.Inverse();
            }
        }

        internal CanvasBase Canvas
        {
            get { return _canvas; }
        }

        internal override RectangleF? Clip
        {
            // Clip lives on the canvas, so it is shared with anything else drawing on the same
            // canvas.
            get { return _canvas.Clip; }
            set { _canvas.Clip = value; }
        }

        /// <summary>
        /// Returns the canvas rectangle covered by the projected input cuboid. The identical
        /// projection needs no projection, so it reports OutputRegion directly.
        /// </summary>
        internal override RectangleF GetViewBoundsCore()
        {
            // Get the rectangle on the canvas that the projected cuboid occupies.
            // 1) Get cuboid vertices.
            // 2) Project vertices to the canvas.
            if (Projection == ProjectionType.Identical) return (RectangleF)OutputRegion;

            // Get the plane
            var Dx = InputRegion.Width;
            var Dy = InputRegion.Height;
            var Dz = InputRegion.Depth;

            // Cache the device planar properties
            var cachedOrigin = PlaneOrigin;
            var cachedAxisX = PlaneAxisX;
            var cachedAxisY = PlaneAxisY;

            // Reset the plane for getting the rectangle
            SetPlane(new Vector3d(0, 0, 0), OrtX, OrtY);

            // Get plane points
            var p000 = ProjectPoint(new Vector3d(0, 0, 0));
            var p100 = ProjectPoint(new Vector3d(Dx, 0, 0));
            var p010 = ProjectPoint(new Vector3d(0, Dy, 0));
            var p110 = ProjectPoint(new Vector3d(Dx, Dy, 0));
            var p001 = ProjectPoint(new Vector3d(0, 0, Dz));
            var p101 = ProjectPoint(new Vector3d(Dx, 0, Dz));
            var p011 = ProjectPoint(new Vector3d(0, Dy, Dz));
            var p111 = ProjectPoint(new Vector3d(Dx, Dy, Dz));

            // Transform points to 2D
            var planePts = ToDevicePoints(new[]
                {
                    p000,
                    p001,
                    p010,
                    p011,
                    p100,
                    p101,
                    p110,
                    p111
                });

            // Restore the old plane
            SetPlane(cachedOrigin, cachedAxisX, cachedAxisY);

            // The axis-aligned bounding box of the eight device points.
            var bounds = GraphicsHelper.GetPolygonBounds(planePts);

            return bounds;
        }

        /// <summary>
        /// Pushes this renderer's state after the base class's. RestoreStateCore pops in the
        /// reverse order, which keeps the Stack balanced.
        /// </summary>
        internal override void __n3114c4ff5dc468eb97abec67(Stack a)
        {
            base.__n3114c4ff5dc468eb97abec67(a);
            a.Push(_state);
        }

        internal override void RestoreStateCore(Stack a)
        {
            // Pops before calling base, the mirror of the push order. Popping in another order
            // would cast the wrong stack entry to RendererState.
            _state = (RendererState)a.Pop();
            base.RestoreStateCore(a);
        }

        /// <summary>
        /// Signed length of vector along axis: dot product divided by the axis length. For axis
        /// (3,4) and vector (6,8), this is (18 + 32) / 5 = 10.
        /// </summary>
        private static double ProjectOnto(PointVector axis, PointVector vector)
        {
            return (axis.X * vector.X + axis.Y * vector.Y) / axis.Length;
        }

        /// <summary>
        /// Sets the current drawing plane. PlaneTransform rows are ortX, ortY, a zero row and the
        /// origin, so a plane point (x, y) maps to origin + x·ortX + y·ortY. That is combined with
        /// FullTransform, and the X-Y affine part (rows 1, 2 and 4) becomes TransformGdi. The
        /// return value is false when that 2D matrix is singular, for example for a plane seen
        /// edge-on.
        /// </summary>
        public override bool SetPlane(Vector3d origin, Vector3d ortX, Vector3d ortY)
        {
            base.SetPlane(origin, ortX, ortY);
            PlaneTransform = new Matrix4(new[]
                {
                    ortX.X, ortX.Y, ortX.Z, 0f,
                    ortY.X, ortY.Y, ortY.Z, 0f,
                    0f, 0f, 0f, 0f,
                    origin.X, origin.Y, origin.Z, 1f
                });

            var ct = PlaneTransform * FullTransform;
            // This 3x2 matrix drops any perspective divide. TransformPoints uses it only for the
            // identical and orthogonal projections.
            TransformGdi = new Matrix3x2(ct.M11, ct.M12, ct.M21, ct.M22, ct.M41, ct.M42);
            return Matrix3x2.Invert(TransformGdi, out _);
        }

        /// <summary>
        /// Applies only the 3D part of the pipeline. The result is still in pre-view coordinates
        /// and needs ViewTransform to reach the canvas.
        /// </summary>
        private Vector3d ProjectPoint(Vector3d p0)
        {
            var type = Projection;

            switch (type)
            {
                case ProjectionType.Identical:
                    return p0;

                case ProjectionType.Orthogonal:
                case ProjectionType.Perspective:
                    return p0 * Transform3d2;

                default:
                    throw (new NotImplementedException("The device does not support this type of projection!"));
            }
        }

        protected override Vector3d ComputeObserverPointCore()
        {
            return ObserverVector;
        }

        /// <summary>
        /// Lifts plane-local 2D points into scene space with PlaneTransform, using z = 0 on the
        /// plane.
        /// </summary>
        private Vector3d[] ToPlanePoints(PointF[] a)
        {
            var mtx = PlaneTransform;
            var pts = new Vector3d[a.Length];
            for (var i = 0; i < pts.Length; i++)
            {
                var pt = new Vector3d(a[i].X, a[i].Y, 0f);
                pts[i] = pt * mtx;
            }

            return pts;
        }

        /// <summary>
        /// Applies only ViewTransform and discards Z. Input must already be projected, for example
        /// by ProjectPoint.
        /// </summary>
        private PointF[] ToDevicePoints(Vector3d[] a)
        {
            var pts = new PointF[a.Length];
            for (var i = 0; i < pts.Length; i++)
            {
                var p = a[i] * ViewTransform;
                pts[i] = new PointF(p.X, p.Y);
            }

            return pts;
        }

        public override PointF[] TransformPoints(PointF[] points)
        {
            // Works on a copy, so the caller's array is never altered by this method.
            var ptsF = points.Clone() as PointF[];
            switch (Projection)
            {
                // The identical and orthogonal projections are affine on a plane, so the single
                // TransformGdi matrix maps every point.
                case ProjectionType.Identical:
                    MatrixEx.TransformPoints(TransformGdi, ptsF);
                    return ptsF;

                case ProjectionType.Orthogonal:
                    MatrixEx.TransformPoints(TransformGdi, ptsF);
                    return ptsF;

                // Perspective is not affine, so each point goes plane, then scene, then
                // projection, then view.
                case ProjectionType.Perspective:
                    {
                        var ptsV = ToPlanePoints(ptsF);

                        for (var i = 0; i < points.Length; i++)
                        {
                            ptsV[i] = ProjectPoint(ptsV[i]);
                        }

                        ptsF = ToDevicePoints(ptsV);
                        return ptsF;
                    }
                default:
                    // Projection values without a case come back as an untransformed copy.
                    return ptsF;
            }
        }

        /// <summary>
        /// Splits an arc at its two secant angles into a front list (b) and a rear list (c). A
        /// partial arc is followed across up to five boundaries: num, num2, num + 2pi, num2 + 2pi,
        /// num + 4pi. It throws if the arc reaches past the last one.
        /// </summary>
        private void SplitArc(ArcShape a, ArrayList b, ArrayList c)
        {
            a.GetSecantAngles(this, out double num, out double num2);
            // A full turn is detected with a tolerance. When the secant angles are exactly 2π
            // apart, the whole ring goes to the front list. Otherwise, [num, num2] is the rear arc
            // and [num2, num + 2π] the front arc. For num = −0.5 and num2 = 2.64, that gives rear
            // [−0.5, 2.64] and front [2.64, 5.78].
            if (Math.Abs(a.SweepAngle - Pi2) < 0.00001f)
            {
                if (Math.Abs(num2 - num - Pi2) < 0.00001f)
                {
                    ArcShape obj = new ArcShape(a, num, num2);
                    b.Add(obj);
                }
                else
                {
                    ArcShape obj2 = new ArcShape(a, num, num2);
                    var num3 = num + Pi2;
                    var obj3 = new ArcShape(a, num2, num3);
                    c.Add(obj2);
                    b.Add(obj3);
                }
            }
            else
            {
                // Walks the boundaries in increasing order. Each time the current start is below a
                // boundary, the piece up to min(end, boundary) is added to the boundary's list.
                // Example: start 1, end 4, num 0, num2 3. The first test fails (1 < 0 is false),
                // rear gets [1, 3], and front gets [3, 4].
                var num3 = a.StartAngle;
                var endAngle = a.EndAngle;
                var num4 = num;
                if (num3 < num4)
                {
                    // The arc ends before this boundary, so the rest of it belongs entirely to
                    // this list and the walk stops.
                    if (endAngle <= num4)
                    {
                        b.Add(new ArcShape(a, num3, endAngle));
                        return;
                    }

                    b.Add(new ArcShape(a, num3, num4));
                    num3 = num4;
                }

                num4 = num2;
                if (num3 < num4)
                {
                    if (endAngle <= num4)
                    {
                        c.Add(new ArcShape(a, num3, endAngle));
                        return;
                    }

                    c.Add(new ArcShape(a, num3, num4));
                    num3 = num4;
                }

                num4 = num + Pi2;
                if (num3 < num4)
                {
                    if (endAngle <= num4)
                    {
                        b.Add(new ArcShape(a, num3, endAngle));
                        return;
                    }

                    b.Add(new ArcShape(a, num3, num4));
                    num3 = num4;
                }

                num4 = num2 + Pi2;
                if (num3 < num4)
                {
                    if (endAngle <= num4)
                    {
                        c.Add(new ArcShape(a, num3, endAngle));
                        return;
                    }

                    c.Add(new ArcShape(a, num3, num4));
                    num3 = num4;
                }

                num4 = num + Math.PI * 4.0;
                if (num3 < num4)
                {
                    if (endAngle <= num4)
                    {
                        b.Add(new ArcShape(a, num3, endAngle));
                        return;
                    }

                    b.Add(new ArcShape(a, num3, num4));
                    return;
                }

                // Reached only when the arc's start lies at or beyond num + 4π.
                throw new NotImplementedException("TransfromPolarPolygon: It's given a wrong angles of the polar polygon!");
            }
        }

        /// <summary>
        /// Returns the matrix that places a gradient or picture fill onto the projected shape.
        /// Without perspective, the plane's TransformGdi does this exactly. With perspective, an
        /// affine map is fitted from the backdrop's FitBounds to its projected quadrilateral. A
        /// null result means the fill is drawn without a transform.
        /// </summary>
        private Matrix3x2? GetFillTransform(ChartBackdrop a)
        {
            if (a == null)
            {
                // A null backdrop raises an exception here.
                throw new ArgumentNullException("fillStyle");
            }

            if (Projection != ProjectionType.Perspective)
            {
                return TransformGdi;
            }

            // b - old bounds
            var b = a.FitBounds;

            // Replace it with new transform from the 2d backdrop region to the polygon of the 3d object
            var ptCenter = b.Location;
            // The corners of FitBounds in order: top-left, top-right, bottom-right, bottom-left.
            // Index 2 is the corner opposite Q0.
            var rectPts = new PointF[]
            {
                ptCenter,
                new PointF(ptCenter.X + b.Width, ptCenter.Y),
                new PointF(ptCenter.X + b.Width, ptCenter.Y + b.Height),
                new PointF(ptCenter.X, ptCenter.Y + b.Height)
            };

            rectPts = TransformPoints(rectPts);

            /* 3. Mapping the Rectangle to the Triangle
             * <...>
             * This is the same as mapping one rectangle to another rectangle, where the new rectangle is formed by two right 
             * angle triangles. When we do it with the rectangle (i.e., four corner points using the linear transformation), it does not 
             * always work if the angles (between the consecutive three corners) are not right angle. This makes sense, as a linear 
             * transformation cannot map a rectangle (or parallelogram) onto a general quadrilateral (not even a rectangle, as it will 
             * resolve to a parallelogram).
            */
            var Q0 = (PointVector)rectPts[0];
            var V1 = (PointVector)rectPts[1] - Q0;
            var V2 = (PointVector)rectPts[2] - Q0;
            var V3 = (PointVector)rectPts[3] - Q0;

            // Denominator
            var denX = V1.X * V3.Y - V1.Y * V3.X;
            var denY = V3.X * V1.Y - V3.Y * V1.X;
            if (denX == 0 || denY == 0)
            {
                return null;
            }

            // coef1 = cross(V2,V3) / cross(V1,V3) and coef2 = cross(V1,V2) / cross(V1,V3). For a
            // unit square, with V1=(1,0), V3=(0,1) and V2=(1,1), both are 1.
            var coef1 = (V2.X * V3.Y - V2.Y * V3.X) / denX;
            var coef2 = (V2.X * V1.Y - V2.Y * V1.X) / denY;

            var U1 = (double)coef1 * V1;
            var U2 = (double)coef2 * V3;

            // Extend the corners
            var finalV1 = V1.Length >= U1.Length ? V1 : U1;
            var finalV2 = V3.Length >= U2.Length ? V3 : U2;
            finalV1 += Q0;
            finalV2 += Q0;

            // Source rows are top-right, bottom-left and top-left in homogeneous form (x, y, 1).
            // The target rows are the chosen corners and Q0, in the same order, so T sends each
            // source corner onto its target.
            var p = new Matrix4(new[]
                {
                    ptCenter.X + b.Width, ptCenter.Y, 1f, 0f,
                    ptCenter.X, ptCenter.Y + b.Height, 1f, 0f,
                    ptCenter.X, ptCenter.Y, 1f, 0f,
                    0f, 0f, 0f, 1f
                });

            var f = new Matrix4(new[]
                {
                    finalV1.X, finalV1.Y, 1f, 0f,
                    finalV2.X, finalV2.Y, 1f, 0f,
                    Q0.X, Q0.Y, 1f, 0f,
                    0f, 0f, 0f, 1f
                });

            try
            {
                /* There is one point for each point in the 2d region:
                 * T * Ps = Pf =>
                 * \ P.W=0 \   =>
                 * T = f * p(^-1)
                 * T.W=0 */
                var T = p.Inverse() * f;
                // With the homogeneous 1 in the third column, T's rows 1 and 2 hold the linear
                // part and row 3 holds the translation.
                return new Matrix3x2(T.M11, T.M12, T.M21, T.M22, T.M31, T.M32);
            }
            catch
            {
                // Any exception from inverting p, as with a zero-width or zero-height FitBounds,
                // yields null.
                return null;
            }
        }

        protected override void DrawCollectionCore(ICollection a)
        {
            // Cylinder2 items are held back so that SectorRenderer can order all sectors of the
            // collection together. Every other drawable is drawn at once, in collection order.
            // Each item must be a ChartDrawable, or the foreach cast throws.
            var sectors = new ArrayList();
            foreach (ChartDrawable item in a)
            {
                if ((object)item is Cylinder2 sector)
                {
                    sectors.Add(sector);
                }
                else
                {
                    item.__n2498be2d378c521162be5bd4(this);
                }
            }

            if (sectors.Count > 0)
            {
                SectorRenderer sectorService = new SectorRenderer(this);
                // Sectors are drawn after all other items of the collection.
                sectorService.DrawSectors(sectors);
            }
        }

        /// <summary>
        /// Outlines only. The points are projected here, and c and d are passed through to the
        /// canvas unchanged.
        /// </summary>
        protected override void DrawPolygonCore(Pen2 a, PointF[] b, bool c, bool d)
        {
            // Skip drawing without line
            if (a == null)
            {
                return;
            }

            var devicePoints = TransformPoints(b);
            DrawOutline(a, devicePoints, c, d);
        }

        protected override void DrawCircleCore(Pen2 a, PointF b, float width, float height)
        {
            if (a == null)
            {
                return;
            }

            // Default bezier representation of the ellipse
            var circleEx = new PathEx();
            // Builds the ellipse as Bézier control points around center b, using width and height
            // as radii. Projecting the control points and rebuilding the Béziers approximates the
            // projected ellipse without sampling it.
            circleEx.AddEllipse(b.X - width, b.Y - height, 2f * width, 2f * height);
            var pts = TransformPoints(circleEx.PathPoints.ToPoints()).ToVectors();

            // Ellipse is deformed
            circleEx = new PathEx();
            circleEx.AddBeziers(pts);
            circleEx.CloseFigure();

            // Draw it
            FillPath(a, null, circleEx);
        }

        protected override void DrawPolylineCore(Pen2 a, float b, PointF[] c)
        {
            var crv = new PathEx();
            // A cardinal curve with tension b. Its Bézier points are projected and rebuilt as
            // Béziers. A null pen leaves both styles null, so FillPath draws nothing.
            crv.AddCurve(c, b);
            var pts = TransformPoints(crv.PathPoints.ToPoints());
            crv = new PathEx();
            crv.AddBeziers(pts);
            FillPath(a, null, crv);
        }

        protected override void FillPolygonCore(Pen2 a, ChartBackdrop b, PointF[] c)
        {
            // A disabled backdrop skips the fill and also the outline pen a.
            if (b.ResolvedBackdropStyle == BackdropStyle.Disable)
            {
                return;
            }

            PlanarLightModel infiniteLightPowerGetter = null;
            // The light model is built only when lighting is active, which is the only case in
            // which FillLitPolygon reads it.
            if (DirectionalLightRatio != 0f)
            {
                infiniteLightPowerGetter = new PlanarLightModel(this, PlaneOrigin, PlaneAxisX, PlaneAxisY);
            }

            FillLitPolygon(a, b, c, FillOutlinedPolygon, FillShadedPolygon, infiniteLightPowerGetter);
        }

        protected override void FillSectorCore(Pen2 a, ChartBackdrop b, PointF c, RectangleF bounds, float height, float startAngle, float sweepAngle, float topRadiusFactor)
        {
            // Sector angles are in radians; the end angle is start + sweep. topRadiusFactor 1
            // gives a cylinder, and smaller values taper toward a cone.
            var poly = new ArcShape(c, bounds, height, topRadiusFactor, startAngle, startAngle + sweepAngle);

            // Make list of rear polygons and list of front polygons
            var frontList = new ArrayList();
            var rearList = new ArrayList();

            // Separate whole polygon to the front polygons and the rear polygons
            SplitArc(poly, frontList, rearList);

            // Draw rear polygons before front polygons
            foreach (object item in rearList)
            {
                var rearPolygon = item as ArcShape;
                FillLitArc(a, b, rearPolygon, DrawArcShape, FillArcShading);
            }

            foreach (object item in frontList)
            {
                var polygon = item as ArcShape;
                FillLitArc(a, b, polygon, DrawArcShape, FillArcShading);
            }
        }

        protected override void FillConeCore(Pen2 lineStyle, ChartBackdrop fillStyle, PointF center, float rx, float ry, float outerWidth, float outerHeight, float startAngle, float sweepAngle)
        {
            // Nothing to draw without fill and visible line
            if (fillStyle.ResolvedBackdropStyle == BackdropStyle.Disable)
            {
                if (lineStyle == null || lineStyle.IsTransparent)
                {
                    return;
                }
            }

            // The constructor throws when an outer radius is zero or negative.
            var poly = new RingSectorShape(center, rx, ry, outerWidth, outerHeight, startAngle, sweepAngle);

            PlanarLightModel infiniteLightPowerGetter = null;
            if (DirectionalLightRatio != 0f)
            {
                infiniteLightPowerGetter = new PlanarLightModel(this, PlaneOrigin, PlaneAxisX, PlaneAxisY);
            }

            FillLitRing(
                lineStyle,
                fillStyle,
                poly,
                DrawRingSector,
                infiniteLightPowerGetter
                );
        }

        protected override void FillStripCore(Pen2 a, ChartBackdrop b, float width, float tension, PointF[] e)
        {
            // A fresh SplineRenderer snapshots the current plane, so strips drawn later on other
            // planes do not share state.
            var builder = new SplineRenderer(this);
            builder.DrawSpline3D(a, b, tension, width, e);
        }

        protected override void __nfab1b845b43430d5b3727e2c(Pen2 a, ChartBackdrop b, RectangleF rect, bool closed)
        {
            // Corners in order: bottom-left, top-left, top-right, bottom-right. After
            // transformation, indices 1 and 3 are diagonal, which is why they define the canvas
            // rectangle.
            var pts = new[]
                {
                    new PointF(rect.X, rect.Y + rect.Height),
                    new PointF(rect.X, rect.Y),
                    new PointF(rect.X + rect.Width, rect.Y),
                    new PointF(rect.X + rect.Width, rect.Y + rect.Height)
                };

            // The identical projection keeps rectangles axis-aligned, so native canvas rectangle
            // calls are used. Other projections go through the lit-polygon path.
            if (Projection == ProjectionType.Identical)
            {
                MatrixEx.TransformPoints(TransformGdi, pts);
                // Taking Min and Abs keeps the width and height positive even when TransformGdi
                // flips an axis, such as the Y flip in ViewTransform.
                rect = new RectangleF(Math.Min(pts[1].X, pts[3].X), Math.Min(pts[1].Y, pts[3].Y), Math.Abs(pts[3].X - pts[1].X), Math.Abs(pts[3].Y - pts[1].Y));
                if (b != null)
                {
                    Matrix3x2? newTransform = null;
                    // Only gradient and picture fills depend on where the shape lies, so only they
                    // need a fill transform. FillPath and FillOutlinedPolygon test the same
                    // condition.
                    if (b.Gradient != GradientType.None || b.ResolvedBackdropStyle == BackdropStyle.Gradient || b.ResolvedBackdropStyle == BackdropStyle.Picture)
                    {
                        newTransform = GetFillTransform(b);
                    }

                    var c = new FillStyle2(b, newTransform);
                    _canvas.FillRectangle(c, rect);
                }

                if (a != null)
                {
                    _canvas.DrawRectangle(a, rect, closed);
                }
            }
            else
            {
                if (b != null)
                {
                    // Projection and lighting happen inside FillPolygonCore. The null pen keeps
                    // the outline for the call below.
                    FillPolygonCore(null, b, pts);
                }

                if (a != null)
                {
                    DrawPolygonCore(a, pts, true, closed);
                }
            }
        }

        /// <summary>
        /// Projects c once and chooses a lighting strategy. drawer receives device points and
        /// colored filler receives device points with per-vertex colors, while finite light power
        /// is evaluated at the plane points in c. lightModel must be non-null whenever
        /// DirectionalLightRatio is nonzero.
        /// </summary>
        private void FillLitPolygon(Pen2 a, ChartBackdrop b, PointF[] c, PolygonDrawer drawer, ColoredPolygonFiller coloredFiller, LightModel lightModel)
        {
            var pts = TransformPoints(c);

            if (DirectionalLightRatio != 0f)
            {
                float[] lightPower;
                if (InfiniteLightSource)
                {
                    // With an infinite light source, the whole flat polygon shares one brightness.
                    var brightness = lightModel.GetInfiniteLightPower();
                    if (b.ResolvedBackdropStyle == BackdropStyle.Solid)
                    {
                        // A solid fill is recolored directly. With brightness 0.5, the color
                        // (200,100,50) becomes (100,50,25).
                        var cloned = b.Clone() as ChartBackdrop;
                        cloned.Color = LightModel.GetSpotlitColor(cloned.Color, brightness);
                        drawer(a, cloned, pts);
                    }
                    else if (b.ResolvedBackdropStyle == BackdropStyle.Pattern || b.ResolvedBackdropStyle == BackdropStyle.Gradient && b.Color.A == 255 && b.Color2.A == 255)
                    {
                        var cloned = b.Clone() as ChartBackdrop;
                        cloned.Color = LightModel.GetSpotlitColor(cloned.Color, brightness);
                        cloned.Color2 = LightModel.GetSpotlitColor(cloned.Color2, brightness);
                        drawer(a, cloned, pts);
                    }
                    else
                    {
                        // Other fills are drawn as they are. A translucent black mask is then laid
                        // over them when brightness is below 1. At brightness 1 the mask would be
                        // fully transparent, so it is skipped.
                        drawer(a, b, pts);
                        if (brightness < 1f)
                        {
                            var cloned = new ChartBackdrop(LightModel.GetLightMaskingColor(brightness));
                            drawer(a, cloned, pts);
                        }
                    }
                }
                else
                {
                    // Finite light: each vertex gets its own power from its plane coordinates. The
                    // shaded fill then blends those per-vertex colors.
                    lightPower = new float[c.Length];
                    for (var i = 0; i < c.Length; i++)
                    {
                        lightPower[i] = lightModel.GetFiniteLightPower(c[i]);
                    }

                    var colors = new Color[lightPower.Length];
                    for (var i = 0; i < lightPower.Length; i++)
                    {
                        if (b.ResolvedBackdropStyle != BackdropStyle.Solid)
                        {
                            colors[i] = LightModel.GetLightMaskingColor(lightPower[i]);
                        }
                        else
                        {
                            colors[i] = LightModel.GetSpotlitColor(b.Color, lightPower[i]);
                        }
                    }

                    // A non-solid fill is painted first and then shaded with black masks. A solid
                    // fill is replaced entirely by the spotlit per-vertex colors.
                    if (b.ResolvedBackdropStyle != BackdropStyle.Solid)
                    {
                        drawer(a, b, pts);
                    }

                    coloredFiller(pts, colors);
                }
            }
            else
            {
                drawer(a, b, pts);
            }
        }

        /// <summary>
        /// Arcs use ArcShape paths rather than point arrays. With lighting on, a solid fill is
        /// drawn by the shading pass alone, and the pen is not used. Other styles are drawn plainly
        /// and then get the shading overlay. Without lighting, only the plain draw happens.
        /// </summary>
        private void FillLitArc(Pen2 lineStyle, ChartBackdrop fillStyle, ArcShape polygon, ArcDrawer arcDrawer, ArcFillDrawer arcFillDrawer)
        {
            if (DirectionalLightRatio != 0f)
            {
                // Select proper drawing
                switch (fillStyle.ResolvedBackdropStyle)
                {
                    case BackdropStyle.Solid:
                        arcFillDrawer(fillStyle, polygon);
                        break;

                    default:
                        arcDrawer(lineStyle, fillStyle, polygon);
                        arcFillDrawer(fillStyle, polygon);
                        break;
                }
            }
            else
            {
                arcDrawer(lineStyle, fillStyle, polygon);
            }
        }

        /// <summary>
        /// Ring sectors: with an infinite light, the whole sector gets one color or one mask. With
        /// a finite light, up to 20 samples along the outer and inner arcs feed a path-gradient
        /// fill.
        /// </summary>
        private void FillLitRing(Pen2 lineStyle, ChartBackdrop fillStyle, RingSectorShape sector, RingDrawer ringDrawer, LightModel infiniteLightPowerGetter)
        {
            if (DirectionalLightRatio != 0f)
            {
                if (InfiniteLightSource)
                {
                    var lightPower = infiniteLightPowerGetter.GetInfiniteLightPower();
                    if (fillStyle.ResolvedBackdropStyle == BackdropStyle.Solid)
                    {
                        Color spotlitColor = LightModel.GetSpotlitColor(fillStyle.Color, lightPower);
                        // When no pen is given, the outline is drawn in the same spotlit color as
                        // the fill.
                        var backer = lineStyle ?? new Pen2(spotlitColor);
                        var f = new ChartBackdrop(spotlitColor);
                        ringDrawer(backer, f, sector);
                    }
                    else
                    {
                        ringDrawer(lineStyle, fillStyle, sector);
                        Color lightMaskingColor = LightModel.GetLightMaskingColor(lightPower);
                        var backer = new Pen2(lightMaskingColor);
                        var f = new ChartBackdrop(lightMaskingColor);
                        ringDrawer(backer, f, sector);
                    }
                }
                else
                {
                    // A sweep within 0.001 of 2π counts as a full ring. Inner samples are then
                    // skipped even if the ring has a hole.
                    var isFull = Math.Abs(sector.sweepAngle - Pi2) < 0.001;
                    var step = sector.sweepAngle / (float)(SectorLightAccuracy - 1);
                    // Dividing by cos(step/2) pushes the sample polygon outward so its chords
                    // enclose the arc. For a full ring, step = 2π/9 ≈ 0.698 and cos(0.349) ≈
                    // 0.940, so the radius grows by about 6.4%. The outer radius uses the larger
                    // of its two axes and the inner radius the smaller.
                    var outerRadius = (float)(Math.Max(sector.outerRx, sector.outerRy) / Math.Cos((double)(step / 2f)));
                    var innerRadius = (float)(Math.Min(sector.innerRx, sector.innerRy) / Math.Cos((double)(step / 2f)));
                    var deviceCent = TransformPoints(new[]
                        {
                            sector.center
                        })[0];
                    var outerPoints = new PointF[SectorLightAccuracy];
                    var innerPoints = new PointF[SectorLightAccuracy];
                    for (var i = 0; i < SectorLightAccuracy; i++)
                    {
                        var cos = (float)Math.Cos((double)(sector.startAngle + i * step));
                        var sin = (float)Math.Sin((double)(sector.startAngle + i * step));
                        outerPoints[i] = new PointF(sector.center.X + outerRadius * cos, sector.center.Y + outerRadius * sin);
                        if (!isFull)
                        {
                            innerPoints[i] = new PointF(sector.center.X + innerRadius * cos, sector.center.Y + innerRadius * sin);
                        }
                    }

                    if (!isFull)
                    {
                        // Reversing the inner samples makes the outer points followed by the inner
                        // points trace one closed ring outline.
                        Array.Reverse(innerPoints);
                    }

                    // The 20 covers 10 outer plus 10 inner samples when the ring is partial.
                    var len = isFull ? SectorLightAccuracy : 20;
                    var colors = new Color[len];
                    for (var i = 0; i < len; i++)
                    {
                        float lightPower;
                        if (i < SectorLightAccuracy)
                            lightPower = infiniteLightPowerGetter.GetFiniteLightPower(outerPoints[i]);
                        else
                            // In case of a ring with a hole
                            lightPower = infiniteLightPowerGetter.GetFiniteLightPower(innerPoints[i - SectorLightAccuracy]);

                        if (fillStyle.ResolvedBackdropStyle != BackdropStyle.Solid)
                        {
                            colors[i] = LightModel.GetLightMaskingColor(lightPower);
                        }
                        else
                        {
                            colors[i] = LightModel.GetSpotlitColor(fillStyle.Color, lightPower);
                        }
                    }

                    var path = new PathEx();
                    path.AddLines(TransformPoints(outerPoints));
                    if (!isFull)
                    {
                        path.AddLines(TransformPoints(innerPoints));
                    }

                    path.CloseAllFigures();

                    try
                    {
                        Color color;
                        var center = PointF.Empty;
                        // A full ring uses the projected center with its own light color as the
                        // gradient center. A partial ring uses PointF.Empty with the average of
                        // the sampled colors.
                        if (isFull)
                        {
                            var lightPower = infiniteLightPowerGetter.GetFiniteLightPower(sector.center);
                            center = deviceCent;
                            if (fillStyle.ResolvedBackdropStyle != BackdropStyle.Solid)
                            {
                                color = LightModel.GetLightMaskingColor(lightPower);
                            }
                            else
                            {
                                color = LightModel.GetSpotlitColor(fillStyle.Color, lightPower);
                            }
                        }
                        else
                        {
                            color = GraphicsHelper.GetAverageColor(colors);
                        }

                        // The sampled path only shapes the gradient. The sector's own outline is
                        // what gets filled, with no pen.
                        var shadedFill = new FillStyle2(path, center, color, colors[0], null);
                        var sectorPath = sector.ToGraphicsPath(this);
                        if (sectorPath != null)
                        {
                            _canvas.FillAndDrawPath(shadedFill,
                                null,
                                sectorPath);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                ringDrawer(lineStyle, fillStyle, sector);
            }
        }

        /// <summary>
        /// Path coordinates are already device coordinates. Nothing is sent to the canvas when both
        /// pen and fill are null.
        /// </summary>
        private void FillPath(Pen2 a, ChartBackdrop b, PathEx c)
        {
            FillStyle2 nativefill = null;
            if (b != null)
            {
                Matrix3x2? newTransform = null;
                if (b.Gradient != GradientType.None || b.ResolvedBackdropStyle == BackdropStyle.Gradient || b.ResolvedBackdropStyle == BackdropStyle.Picture)
                {
                    newTransform = GetFillTransform(b);
                }

                nativefill = new FillStyle2(b, newTransform);
            }

            if (nativefill != null || a != null)
            {
                _canvas.FillAndDrawPath(nativefill, a, c);
            }
        }

        private void DrawOutline(Pen2 a, PointF[] b, bool c, bool d)
        {
            if (a != null)
            {
                // A null pen draws nothing. Points must already be device points.
                _canvas.DrawPolygonCore(a, b, c, d);
            }
        }

        /// <summary>
        /// Takes device-space points. The fill comes first, then an outline drawn with the third
        /// flag true and the fourth false.
        /// </summary>
        private void FillOutlinedPolygon(Pen2 a, ChartBackdrop b, PointF[] c)
        {
            if (b != null)
            {
                Matrix3x2? newTransform = null;
                if (b.Gradient != GradientType.None ||
                    b.ResolvedBackdropStyle == BackdropStyle.Gradient ||
                    b.ResolvedBackdropStyle == BackdropStyle.Picture)
                {
                    newTransform = GetFillTransform(b);
                }

                var backer = new FillStyle2(b, newTransform);
                _canvas.FillPolygon(backer, c);
            }

            if (a != null)
            {
                _canvas.DrawPolygonCore(a, c, true, false);
            }
        }

        private void DrawArcShape(Pen2 a, ChartBackdrop b, ArcShape c)
        {
            // The shape's path is already projected by ToGraphicsPath, so it goes straight to
            // FillPath.
            var path = c.ToGraphicsPath(this);
            if (path != null)
            {
                FillPath(a, b, path);
            }
        }

        private void DrawRingSector(Pen2 a, ChartBackdrop b, RingSectorShape c)
        {
            var path = c.ToGraphicsPath(this);
            if (path != null)
            {
                FillPath(a, b, path);
            }
        }

        /// <summary>
        /// The colors align with the vertices of a. The average color becomes the center color of a
        /// path-gradient fill centered at PointF.Empty, and the first vertex color is passed
        /// alongside.
        /// </summary>
        private void FillShadedPolygon(PointF[] a, Color[] b)
        {
            var polygonPath = new PathEx();
            polygonPath.AddPolygon(a);
            var y = new FillStyle2(polygonPath, PointF.Empty, GraphicsHelper.GetAverageColor(b), b[0], null);
            _canvas.FillPolygon(y, a);
        }

        private void FillArcShading(ChartBackdrop a, ArcShape b)
        {
            // Plane state is captured first because this method moves the plane up and back. The
            // bottom plane is restored before any drawing.
            var center3d = PlaneOrigin;
            var dx = PlaneAxisX;
            var dy = PlaneAxisY;
            var dz = base.PlaneNormal;
            var topRadiusFactor = b.TopRadiusFactor;
            var trueHeight = b.Height;
            // For a cone, the apex height is h / (1 − f): with height 10 and factor 0.5, the apex
            // sits 20 above the base. A cylinder keeps its real height, so the point computed
            // below is the center of the top face.
            var height = topRadiusFactor == 1f ? trueHeight : trueHeight / (1f - topRadiusFactor);
            var centerArray3D = new PointF[] {b.Center};
            var topPoint2D = TransformPoints(centerArray3D)[0];
            // Set top plane
            SetPlane(center3d + dz * height, dx, dy);
            var cylindricRoofApex2D = TransformPoints(centerArray3D)[0];
            // Set back onto the bottom plane
            SetPlane(center3d, dx, dy);
            // Only a positive DirectionalLightRatio produces shading. A zero or negative ratio
            // draws nothing in this method.
            if (DirectionalLightRatio > 0f)
            {
                // Calculating powers -> colors
                ComputeArcLighting(b, out var basePoints, out var normalFactors);
                var colors = new Color[normalFactors.Length];
                for (var i = 0; i < normalFactors.Length; i++)
                {
                    colors[i] = a.ResolvedBackdropStyle == BackdropStyle.Solid ? LightModel.GetSpotlitColor(a.Color, normalFactors[i]) : LightModel.GetLightMaskingColor(normalFactors[i]);
                }

                FillStyle2 nativefill = null;
                var path = b.ToGraphicsPath(this);
                if (topRadiusFactor == 1f) // This is cylinder
                {
                    RectangleF bounds;
                    Matrix3x2? t;
                    float[] factors;
                    PointVector backwards;
                    try
                    {
                        // A temporary plane is laid along the chord from the first to the last
                        // base point, with the plane normal as its second axis. The fill is fitted
                        // to a chord-length by height rectangle there. The finally block restores
                        // the bottom plane even if fitting throws.
                        var linX = center3d + dx * basePoints[0].X + dy * basePoints[0].Y;
                        var linY = dx * (basePoints[basePoints.Length - 1].X - basePoints[0].X) +
                                   dy * (basePoints[basePoints.Length - 1].Y - basePoints[0].Y);
                        var w = linY.Length;
                        linY /= w;
                        var filler = a.Clone() as ChartBackdrop;
                        bounds = new RectangleF(0, 0, w, trueHeight);
                        filler.FitToRectangle(bounds);
                        SetPlane(linX, linY, dz);
                        t = GetFillTransform(filler);
                    }
                    finally
                    {
                        SetPlane(center3d, dx, dy);
                    }

                    basePoints = TransformPoints(basePoints);
                    factors = new float[basePoints.Length];
                    backwards = !(new PointVector(cylindricRoofApex2D) - new PointVector(topPoint2D));
                    // Each base point is projected, relative to the first, onto the vector derived
                    // from the projected axis. The loop runs from the end so the last raw value
                    // divides the others before it is overwritten with 1, which normalizes
                    // positions to run from 0 to 1.
                    for (var i = basePoints.Length - 1; i >= 0; i--)
                    {
                        factors[i] = (float)ProjectOnto(backwards, new PointVector(basePoints[i]) - new PointVector(basePoints[0]));
                        if (i + 1 != basePoints.Length)
                        {
                            factors[i] /= factors[basePoints.Length - 1];
                        }
                    }

                    factors[basePoints.Length - 1] = 1f;
                    if (bounds != RectangleF.Empty)
                    {
                        try
                        {
                            int indMin, indMax;
                            var fancy = new BlendEx(colors.Length);
                            // The colors are turned into normalized brightness factors. The
                            // gradient then runs from the darkest to the brightest sample color.
                            fancy.Factors = GetBlendFactors(colors, out indMin, out indMax);
                            fancy.Positions = factors;
                            var drawPath = path.Clone();
                            // The path is moved back into the fill's own space through the inverse
                            // fill transform. Its bounds there give the endpoints of the
                            // horizontal gradient line.
                            if (t.HasValue)
                            {
                                drawPath.Transform(MatrixEx.Invert(t.Value));
                            }

                            // Rectangle is transformed, so transform it back to calculate bounds
                            var rectBounds = drawPath.GetBounds();
                            nativefill = new FillStyle2(colors[indMin], colors[indMax],
                                new PointF(rectBounds.Left, rectBounds.Top + rectBounds.Height / 2.0f),
                                new PointF(rectBounds.Right, rectBounds.Top + rectBounds.Height / 2.0f),
                                fancy, t);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // A cone is shaded by a path gradient centered on the projected apex. It
                    // blends linearly from the first sample color at the rim to the average color
                    // at the apex.
                    var cone = new PathEx();
                    cone.AddLines(TransformPoints(basePoints));
                    cone.AddLineTo(cylindricRoofApex2D);
                    cone.CloseAllFigures();
                    try
                    {
                        // Two colors gradient from the apex
                        var brush = new BlendEx(2);
                        brush.Positions[0] = 0;
                        brush.Positions[1] = 1;
                        brush.Factors[0] = 0;
                        brush.Factors[1] = 1;
                        nativefill = new FillStyle2(cone, cylindricRoofApex2D, GraphicsHelper.GetAverageColor(colors), colors[0], brush);
                    }
                    catch
                    {
                    }
                }

                if (nativefill != null)
                {
                    _canvas.FillAndDrawPath(nativefill, null, path);
                }
            }
        }

        /// <summary>
        /// Brightness is weighted by alpha and rescaled to the range 0–1 between the darkest and
        /// brightest entries. For brightnesses 0.2, 0.5 and 0.8, the result is 0, 0.5 and 1. The
        /// indices are the first occurrences. When all are equal, every factor is 0.
        /// </summary>
        private static float[] GetBlendFactors(Color[] c, out int minIndex, out int maxIndex)
        {
            var bright = new float[c.Length];
            for (var i = 0; i < c.Length; i++)
            {
                bright[i] = c[i].A * c[i].GetBrightness() / 255;
            }

            minIndex = Array.IndexOf(bright, bright.Min());
            maxIndex = Array.IndexOf(bright, bright.Max());
            var result = new float[c.Length];
            if (maxIndex == minIndex)
            {
                return result;
            }

            for (var i = 0; i < c.Length; i++)
            {
                var br = c[i].A * c[i].GetBrightness() / 255;
                result[i] = (br - bright[minIndex]) / (bright[maxIndex] - bright[minIndex]);
            }

            return result;
        }

        /// <summary>
        /// Samples the arc at parametric angles and returns both the base points (offsets from the
        /// arc center, in plane units) and a light power per sample. Sweeps below 0.1 radian use 2
        /// samples, and wider ones use SectorLightAccuracy.
        /// </summary>
        private void ComputeArcLighting(ArcShape a, out PointF[] basePoints, out float[] lightFactors)
        {
            var rx = a.Rx;
            var ry = a.Ry;
            var startAngle = a.StartAngle;
            var sweepAngle = a.SweepAngle;
            var topRadiusFactor = a.TopRadiusFactor;
            // Find polygon's points
            var length = (sweepAngle < 0.1d ? 2 : SectorLightAccuracy);
            basePoints = new PointF[length];
            lightFactors = new float[length];
            var dz = 0f;
            // For a cone, the normal gains a component along the plane normal equal to (1 −
            // f)·r̄²/h, which is r̄² divided by the apex height. For a cylinder it stays 0, so the
            // normals are purely radial.
            if (topRadiusFactor != 1f)
            {
                var arifmetic = (rx + ry) / 2f;
                dz = (1f - topRadiusFactor) * arifmetic * arifmetic / a.Height;
            }

            // Prepare points of the base of the cylinder
            var step = (float)(sweepAngle / (length - 1));
            // Only tapered shapes push samples outward by 1/cos(step/2). With a sweep of π and 10
            // samples, step is π/9 ≈ 0.349.
            var cosinus = topRadiusFactor < 1f ? (float)Math.Cos(step / 2f) : 1f;

            for (var i = 0; i < length; i++)
            {
                var rvals = new PointF((float)(rx * Math.Cos(startAngle + i * step)), (float)(ry * Math.Sin(startAngle + i * step)));
                basePoints[i] = new PointF(rvals.X / cosinus, rvals.Y / cosinus);
                var normal = PlaneAxisX * rvals.X + PlaneAxisY * rvals.Y + base.PlaneNormal * dz;
                normal /= normal.Length;
                // Inner surfaces and left-handed spaces reverse the normal. When both apply, the
                // two flips cancel.
                if (!a.IsOuterNormal)
                {
                    normal = -normal;
                }

                if (base.IsLeftHanded)
                {
                    normal = -normal;
                }

                Vector3d backer;
                if (InfiniteLightSource)
                {
                    backer = NormalizedLightSource;
                }
                else
                {
                    // A finite light is measured from the actual surface point, center plus
                    // offset, so the lighting changes along the arc.
                    var surfacePoint = PlaneOrigin + PlaneAxisX *
                                                      (a.Center.X + rvals.X) +
                                                      PlaneAxisY * (a.Center.Y + rvals.Y);
                    // Light source:
                    backer = LightSource - surfacePoint;
                    backer /= backer.Length;
                }

                lightFactors[i] = LightModel.GetLightPower(backer, normal, DirectionalLightRatio);
            }
        }

        /// <summary>
        /// Builds a plane that contains vector a and tests whether it faces the observer. The first
        /// helper vector lies in XY perpendicular to a; if a points along Z, it lies in YZ instead.
        /// For a = (1,0,0), the first vector is (0,−1,0).
        /// </summary>
        protected override bool IsVectorOrientedCore(Vector3d a)
        {
            Vector3d normal;
            if (a.X != 0 || a.Y != 0)
            {
                normal = new Vector3d(a.Y, -a.X, 0);
            }
            else
            {
                normal = new Vector3d(0, a.Z, -a.Y);
            }

            Vector3d normal2 = a ^ normal;
            return IsPlaneOrientedCore(
                PlaneOrigin,
                normal,
                normal2);
        }

        /// <summary>
        /// Projects the origin and two offset points, then takes the Z of the cross product of the
        /// projected edges. A non-negative Z counts as facing. This works in pre-view space, so the
        /// later Y flip in ViewTransform does not affect it.
        /// </summary>
        protected override bool IsPlaneOrientedCore(Vector3d v, Vector3d n1, Vector3d n2)
        {
            var p = ProjectPoint(v);
            Vector3d p1 = ProjectPoint(v + n1) - p;
            Vector3d p2 = ProjectPoint(v + n2) - p;
            return (p1 ^ p2).Z >= 0f;
        }

        /// <summary>
        /// 2d planification matrix.
        /// </summary>
        internal Matrix4 PlaneTransform
        {
            // Stored in _state so it is saved and restored with the rest of the transform state.
            get { return _state.Planificator; }
            set { _state.Planificator = value; }
        }

        /// <summary>
        /// 3d world view matrix.
        /// </summary>
        internal Matrix4 Transform3d2
        {
            get { return _state.Transform3d; }
            set { _state.Transform3d = value; }
        }

        /// <summary>
        /// 3d observer projection point. This is the vector of the observer.
        /// </summary>
        private Vector3d ObserverVector
        {
            get { return _state.Observer; }
            set { _state.Observer = value; }
        }

        /// <summary>
        /// 3d view transform matrix.
        /// </summary>
        private Matrix4 ViewTransform
        {
            get { return _state.Transform2d; }
            set { _state.Transform2d = value; }
        }

        /// <summary>
        /// 2d projection matrix
        /// </summary>
        private Matrix4 FullTransform
        {
            get { return _state.Transform3dFull; }
            set { _state.Transform3dFull = value; }
        }

        /// <summary>
        /// Final transformation matrix of the current plane to the canvas.
        /// </summary>
        private Matrix3x2 TransformGdi
        {
            get { return _state.TransformGdi; }
            set { _state.TransformGdi = value; }
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Holds every matrix that SetPlane and UpdateTransformCore write. Saving one value
        /// restores the whole set together.
        /// </summary>
        private struct RendererState
        {
            #region Fields

            public Vector3d Observer;
            public Matrix4 Planificator, Transform3d, Transform2d, Transform3dFull;
            public Matrix3x2 TransformGdi;

            #endregion Fields
        }

        /// <summary>
        /// Represents a common interface for 3d backdrop fill colors and their 3d light representation.
        /// </summary>
        private abstract class LightModel
        {
            #region Constructors

            protected LightModel()
            {
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Gets the light power value for an infinite light source.
            /// </summary>
            /// <returns>The value, that describes a power of the light on the given backdrop.</returns>
            public abstract float GetInfiniteLightPower();

            /// <summary>
            /// Gets the light power for the point of the object.
            /// </summary>
            /// <param name="point">The X, Y coordinates of the object's point.</param>
            /// <returns>The value, that describes a power of the light in the point represented by the given backdrop.</returns>
            public abstract float GetFiniteLightPower(PointF point);

            /// <summary>
            /// Gets the light power.
            /// </summary>
            /// <param name="v">Normalized vector to light source.</param>
            /// <param name="normal">The normal vector to an object.</param>
            /// <param name="directionalLightRatio">Ratio of the directional light.</param>
            /// <returns>Power of the light.</returns>
            public static float GetLightPower(Vector3d v, Vector3d normal, float directionalLightRatio)
            {
                // Lambert term: the dot product of normal and light, clamped at 0 for surfaces
                // facing away. The result is 1 + r·(dot − 1), so with r = 0.5, a dot of 0.6 gives
                // 0.8 and a back face gives 0.5. For unit vectors and r in [0,1], the power stays
                // in [1 − r, 1].
                var scalarSign = normal * v;
                if (scalarSign < 0f)
                {
                    scalarSign = 0f;
                }

                return 1f + directionalLightRatio * (scalarSign - 1f);
            }

            /// <summary>
            /// Gets the color of the point on a surface in the 3d isometric projection.
            /// </summary>
            /// <param name="lightPower">The light power value.</param>
            /// <returns>The color of a point.</returns>
            public static Color GetLightMaskingColor(float lightPower)
            {
                if (Single.IsNaN(lightPower))
                {
                    lightPower = 0f;
                }

                // A black overlay whose alpha is 256·(1 − power), capped at 255. Power 1 gives a
                // transparent mask, 0.5 gives alpha 128, and 0 or NaN gives opaque black.
                return Color.FromArgb(Math.Min((int)(256 * (1f - lightPower)), 255), Color.Black);
            }

            /// <summary>
            /// Gets a highlighted color for a backdrop.
            /// </summary>
            /// <param name="color">The backdrop color.</param>
            /// <param name="light">The light power value.</param>
            /// <returns>The highlighted color.</returns>
            public static Color GetSpotlitColor(Color color, float light)
            {
                if (Single.IsNaN(light))
                {
                    light = 0f;
                }

                // Scales RGB by the light value and keeps alpha. NaN counts as 0, which makes the
                // color black.
                return Color.FromArgb(color.A, (int)(light * color.R), (int)(light * color.G), (int)(light * color.B));
            }

            #endregion Methods
        }

        /// <summary>
        /// Lighting for a flat plane. The unit normal and the vector to the light are computed
        /// once, and for an infinite light the whole power is computed once in the constructor.
        /// </summary>
        private class PlanarLightModel : LightModel
        {
            #region Fields

            private Vector3d _axisX;
            private Vector3d _axisY;
            private Vector3d _normal;
            private float _directionalLightRatio;
            private bool _infiniteLightSource;
            private Vector3d _toLight;
            private float _infiniteLightPower;

            #endregion Fields

            #region Constructors

            private PlanarLightModel() { }

            public PlanarLightModel(ChartRenderer device, Vector3d origin, Vector3d ortX, Vector3d ortY)
            {
                _axisX = ortX;
                _axisY = ortY;
                // The normal is ortX × ortY, normalized and flipped for left-handed spaces,
                // matching the flips in ComputeArcLighting.
                _normal = ortX ^ ortY;
                _normal /= _normal.Length;
                if (((Graphics3DBase)device).IsLeftHanded)
                {
                    _normal = -_normal;
                }

                _directionalLightRatio = device.DirectionalLightRatio;
                _infiniteLightSource = device.InfiniteLightSource;
                _toLight = device.LightSource + -origin;
                if (_infiniteLightSource)
                {
                    _infiniteLightPower = LightModel.GetLightPower(device.NormalizedLightSource, _normal, _directionalLightRatio);
                }
            }

            #endregion Constructors

            #region Methods

            public override float GetInfiniteLightPower()
            {
                return _infiniteLightPower;
            }

            public override float GetFiniteLightPower(PointF point)
            {
                // For a plane point, the direction to the light is (light − origin) − (x·axisX +
                // y·axisY), normalized. The point must be in plane coordinates, not device
                // coordinates.
                Vector3d v = _toLight + -(_axisX * point.X + _axisY * point.Y);
                v /= v.Length;
                return LightModel.GetLightPower(v, _normal, _directionalLightRatio);
            }

            #endregion Methods
        }

        /// <summary>
        /// Draws a 3D ribbon along a 2D spline on the plane captured at construction. The curve is
        /// flattened and cut into segments where facing or vertical direction changes, and the
        /// segments are painted from farthest to nearest.
        /// </summary>
        private sealed class SplineRenderer
        {
            #region Fields

            private ChartRenderer _renderer;
            private Vector3d _origin;
            private Vector3d _axisX;
            private Vector3d _axisY;
            private Vector3d _normal;

            #endregion Fields

            #region Constructors

            public SplineRenderer(ChartRenderer device)
            {
                _renderer = device;
                _origin = device.PlaneOrigin;
                _axisX = device.PlaneAxisX;
                _axisY = device.PlaneAxisY;
                _normal = ((Graphics3DBase)device).PlaneNormal;
            }

            #endregion Constructors

            #region Methods

            public void DrawSpline3D(Pen2 lineStyle, ChartBackdrop fillStyle, float tension, float width, PointF[] points2D)
            {
                if (lineStyle == null && fillStyle == null)
                {
                    return;
                }

                ChartBackdrop edgeFill;
                // A non-solid fill is reduced to a solid fill of its primary color for the ribbon
                // sides.
                if (fillStyle == null || fillStyle.ResolvedBackdropStyle == BackdropStyle.Solid)
                {
                    edgeFill = fillStyle;
                }
                else
                {
                    edgeFill = new ChartBackdrop(fillStyle.Color);
                }

                var polygons = BuildSegments(points2D, tension);
                // DepthComparer puts segments farther from the observer first, so nearer segments
                // paint over them.
                polygons.Sort(new DepthComparer(_renderer));
                foreach (SplineSegment item in polygons)
                {
                    item.Draw(_renderer, lineStyle, edgeFill, width);
                }
            }

            private ArrayList BuildSegments(PointF[] points, float tension)
            {
                var segments = new ArrayList();
                var curvePath = new PathEx();
                curvePath.AddCurve(points, tension);
                // Flattening with tolerance 1 turns the curve into line points. Each new segment
                // starts at the point before the one that broke the previous segment, so
                // neighbouring segments share an endpoint.
                curvePath.Flatten(1.0f);
                var line2d = curvePath.PathPoints.ToPoints();
                if (line2d == null)
                {
                    return segments;
                }

                // The first two flattened points seed a segment, so at least two points are
                // needed.
                var polygon = new SplineSegment(this, line2d[0], line2d[1]);
                for (var i = 2; i < line2d.Length; i++)
                {
                    // A point joins the current segment while the facing state and the up/down
                    // direction stay the same. For Y values 0, 2, 4, 3, the segment breaks when Y
                    // starts falling at 3.
                    if (!polygon.Union(line2d[i]))
                    {
                        segments.Add(polygon);
                        polygon = new SplineSegment(this, line2d[i - 1], line2d[i]);
                    }
                }

                segments.Add(polygon);
                return segments;
            }

            #endregion Methods

            #region Nested Types

            internal sealed class SplineSegment
            {
                #region Fields

                private SplineRenderer _owner;
                private IList<PointF> _points;
                // Is the plane oriented to the observer?
                private bool _isFacing;
                private Direction _direction;
                private PointF _last;
                /// <summary>
                /// The point that ended this segment, used for the normal at its last point. It
                /// stays PointF.Empty when the segment closes the curve.
                /// </summary>
                private PointF _next;
                /// <summary>
                /// Running mean of all points added so far. DepthComparer sorts on it.
                /// </summary>
                private PointF _center;

                #endregion Fields

                #region Constructors

                public SplineSegment(SplineRenderer render, PointF x1, PointF x2)
                {
                    _owner = render;
                    var first = new Vector3d(x1.X, x1.Y, render._origin.Z);
                    var second = render._axisX * (x2.X - x1.X) + render._axisY * (x2.Y - x1.Y);
                    _isFacing = render._renderer.IsPlaneOrientedToObserver(first, render._normal, second);
                    var points = new List<PointF> { x1, x2 };
                    _points = points;
                    _last = x2;
                    _next = PointF.Empty;
                    _center = new PointF((x1.X + x2.X) / 2f, (x1.Y + x2.Y) / 2f);
                    // Direction depends on the sign of the Y change, and a zero change counts as
                    // Up.
                    _direction = x2.Y - x1.Y >= 0f ? Direction.Up : Direction.Down;
                }

                #endregion Constructors

                #region Properties

                public PointF Center => _center;

                #endregion Properties

                #region Methods

                public bool Union(PointF xi)
                {
                    var first = new Vector3d(_last.X, _last.Y, _owner._origin.Z);
                    var second = _owner._axisX * (xi.X - _last.X) +
                                 _owner._axisY * (xi.Y - _last.Y);

                    var isFacing = _owner._renderer.IsPlaneOrientedToObserver(first, _owner._normal, second);
                    var direction = xi.Y - _last.Y >= 0f ? Direction.Up : Direction.Down;
                    var points = _points;
                    if (_isFacing != isFacing || _direction != direction)
                    {
                        _next = xi;
                        return false;
                    }

                    points.Add(xi);
                    _last = xi;
                    float count = points.Count;
                    // Incremental mean: new = (old·(n − 1) + x) / n. With the center at (1,1)
                    // after two points and (4,4) added, it becomes (2 + 4) / 3 = 2 on each axis.
                    _center.X = (_center.X * (count - 1f) + _last.X) / count;
                    _center.Y = (_center.Y * (count - 1f) + _last.Y) / count;
                    return true;
                }

                private Vector3d GetNormal(PointF left, PointF right)
                {
                    // The edge direction in 3D crossed with the plane normal gives the ribbon's
                    // outward normal. It is negated when the segment faces away, so the lighting
                    // sees the visible side.
                    Vector3d backer = _owner._axisX * (right.X - left.X) + _owner._axisY * (right.Y - left.Y);
                    backer /= backer.Length;
                    var v = _owner._normal ^ backer;
                    v /= v.Length;
                    return !_isFacing ? -v : v;
                }

                private float[] GetLightFactors(Graphics3DBase device)
                {
                    var points = _points;
                    var n = points.Count;

                    var factors = new float[n];
                    for (var i = 0; i < n; i++)
                    {
                        var left = points[i];
                        // The last point borrows the edge to _next. When there is no next point,
                        // it copies the previous factor instead.
                        var right = i + 1 < n ? points[i + 1] : _next;
                        if (i + 1 == n && _next == PointF.Empty)
                        {
                            factors[i] = factors[i - 1];
                            break;
                        }

                        var normal = GetNormal(left, right);
                        if (device.InfiniteLightSource)
                        {
                            factors[i] = LightModel.GetLightPower(device.NormalizedLightSource, normal, device.DirectionalLightRatio);
                        }
                        else
                        {
                            var apex = _owner._origin + _owner._axisX * left.X + _owner._axisY * left.Y;
                            var v = device.LightSource + -apex;
                            v /= v.Length;
                            factors[i] = LightModel.GetLightPower(v, normal, device.DirectionalLightRatio);
                        }
                    }

                    return factors;
                }

                private Color[] GetColors(ChartBackdrop style, float[] factors)
                {
                    var colors = new Color[factors.Length];
                    for (var i = 0; i < factors.Length; i++)
                    {
                        // Reads Style rather than ResolvedBackdropStyle: solid styles get spotlit
                        // colors, and any other style gets a black mask.
                        colors[i] = style.Style == BackdropStyle.Solid ? LightModel.GetSpotlitColor(style.Color, factors[i]) : LightModel.GetLightMaskingColor(factors[i]);
                    }

                    return colors;
                }

                private double[] GetPositions(PointF[] points)
                {
                    var countOfPoints = points.Length;
                    var positions = new double[countOfPoints];
                    // Positions are signed distances along the unit chord from the first to the
                    // last point, so they grow along the segment.
                    var twoDVector = (PointVector)points[countOfPoints - 1] - (PointVector)points[0];
                    twoDVector /= twoDVector.Length;
                    for (var i = 0; i < countOfPoints; i++)
                    {
                        var currentVector = (PointVector)points[i] - (PointVector)points[0];
                        positions[i] = ChartRenderer.ProjectOnto(twoDVector, currentVector);
                    }

                    return positions;
                }

                private void FillLitStrip(
                    ChartRenderer device, ChartBackdrop style, PointF[] underside, PointF[] sideDown, float height)
                {
                    // Part 1: Create a gradient
                    var colors = GetColors(style, GetLightFactors(device));
                    var positions = GetPositions(underside);
                    var points = _points;
                    Matrix3x2? transform;
                    try
                    {
                        // The plane is set to the vertical face along the segment's chord, with
                        // the fill fitted to a chord-length by height rectangle. The finally block
                        // restores the captured plane even if fitting throws.
                        var apex = _owner._origin + _owner._axisX * points[0].X + _owner._axisY * points[0].Y;
                        var a = _owner._axisX * (points[points.Count - 1].X - points[0].X) + _owner._axisY * (points[points.Count - 1].Y - points[0].Y);
                        var value = a.Length;
                        a /= value;
                        var fitA = style.Clone() as ChartBackdrop;
                        var bounds = new RectangleF(0f, 0f, value, height);
                        fitA.FitToRectangle(bounds);
                        device.SetPlane(apex, a, -_owner._normal);
                        transform = device.GetFillTransform(fitA);
                    }
                    finally
                    {
                        device.SetPlane(_owner._origin, _owner._axisX, _owner._axisY);
                    }

                    // Part 2: Fill the strip and draw its edges
                    try
                    {
                        int minIndex, maxIndex;
                        var fancy = new BlendEx(colors.Length);
                        fancy.Factors = ChartRenderer.GetBlendFactors(colors, out minIndex, out maxIndex);
                        var range = positions[positions.Length - 1] - positions[0];
                        for (var i = 0; i < positions.Length; i++)
                        {
                            // Positions are rescaled to [0,1] by their span. For distances 0, 3
                            // and 6, the result is 0, 0.5 and 1.
                            fancy.Positions[i] = (float)((positions[i] - positions[0]) / range);
                        }

                        var drawPath = new PathEx();
                        drawPath.AddLines(underside);
                        drawPath.AddLines(sideDown);
                        drawPath.CloseFigure();
                        var computePath = drawPath.Clone();
                        if (transform.HasValue)
                        {
                            computePath.Transform(MatrixEx.Invert(transform.Value));
                        }

                        var rectBounds = computePath.GetBounds();
                        var brushPoint1 = new PointF(rectBounds.Left, rectBounds.Top + rectBounds.Height / 2.0F);
                        var brushPoint2 = new PointF(rectBounds.Right, rectBounds.Top + rectBounds.Height / 2.0F);
                        var perfectGradient = new FillStyle2(colors[minIndex], colors[maxIndex], brushPoint1, brushPoint2, fancy, transform);
                        device._canvas.FillAndDrawPath(perfectGradient, null, drawPath);

                        // The two short ends of the strip are stroked in the colors of their end
                        // samples.
                        var frontBorderPts = new[] { underside[0], sideDown[sideDown.Length - 1] };
                        var rearBorderPts = new[] { underside[underside.Length - 1], sideDown[0] };
                        device._canvas.DrawPolygonCore(new Pen2(colors[0]), frontBorderPts, false, false);
                        device._canvas.DrawPolygonCore(new Pen2(colors[colors.Length - 1]), rearBorderPts, false, false);
                    }
                    catch
                    {
                    }
                }

                public void Draw(ChartRenderer device, Pen2 lineStyle, ChartBackdrop fillStyle, float width)
                {
                    // The point list becomes an array on the first Draw and is reused after that.
                    var points = _points as PointF[] ?? ((List<PointF>)_points).ToArray();
                    _points = points;
                    PointF[] bottom, top;
                    try
                    {
                        device.SetPlane(_owner._origin, _owner._axisX, _owner._axisY);
                        bottom = device.TransformPoints(points);
                        // The ribbon's top edge lies on a copy of the plane shifted by
                        // −normal·width. Its points are reversed so bottom plus top trace a closed
                        // loop.
                        device.SetPlane(_owner._origin - _owner._normal * width, _owner._axisX, _owner._axisY);
                        top = device.TransformPoints(points);
                        Array.Reverse(top);
                    }
                    finally
                    {
                        device.SetPlane(_owner._origin, _owner._axisX, _owner._axisY);
                    }

                    // Stroke, fill, stroke: the top edge is drawn first and the bottom edge last,
                    // so the bottom line stays visible over the fill.
                    device.DrawOutline(lineStyle, top, false, false);
                    // Shading is used only with a positive light ratio and a fill. Otherwise a
                    // plain path fill is used, which draws nothing when the fill is null.
                    if (device.DirectionalLightRatio > 0f && fillStyle != null)
                    {
                        FillLitStrip(device, fillStyle, bottom, top, width);
                    }
                    else
                    {
                        var path = new PathEx();
                        path.AddLines(bottom);
                        path.AddLines(top);
                        path.CloseFigure();
                        device.FillPath(null, fillStyle, path);
                    }

                    device.DrawOutline(lineStyle, bottom, false, false);
                }

                #endregion Methods

                private enum Direction
                {
                    Up = 0,
                    Down = 1
                }
            }

            internal sealed class DepthComparer : IComparer
            {
                #region Fields

                private readonly Vector3d _observer;

                #endregion Fields

                #region Constructors

                public DepthComparer(Graphics3DBase device)
                {
                    // Left-handed spaces swap the observer's X and Y before comparing.
                    _observer = device.GetObserverPoint();
                    if (device.IsLeftHanded)
                    {
                        var temp = _observer.X;
                        _observer.X = _observer.Y;
                        _observer.Y = temp;
                    }
                }

                #endregion Constructors

                #region Methods

                public int Compare(object x, object y)
                {
                    if (x == y)
                    {
                        return 0;
                    }

                    var centerX = ((SplineSegment)x).Center;
                    var centerY = ((SplineSegment)y).Center;
                    double numX = Math.Abs(_observer.X - centerX.X);
                    // Returns the sign of the distance of y minus the distance of x. A positive
                    // result sorts x after y, so a farther center comes first.
                    return Math.Sign(Math.Abs(_observer.X - centerY.X) - numX);
                }

                #endregion Methods
            }

            #endregion Nested Types
        }

        /// <summary>
        /// Draws a set of Cylinder2 sectors as one scene: first lids, then rear sides, then front
        /// sides, then the other lids, each ordered by angle. It uses the renderer's current plane
        /// as the base.
        /// </summary>
        private sealed class SectorRenderer
        {
            #region Fields

            private ChartRenderer _renderer;

            #endregion Fields

            #region Constructors

            private SectorRenderer() { }

            /// <summary>
            /// Initializes a new instance of the <see cref="SectorRenderer"/> class.
            /// </summary>
            /// <param name="device">The device.</param>
            public SectorRenderer(ChartRenderer device)
            {
                _renderer = device;
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Draws the lids of the aligned sectors.
            /// </summary>
            /// <param name="a">The aligned sectors.</param>
            /// <param name="b">Whether the opposite lid is drawn.</param>
            private void DrawLids(ICollection a, bool b)
            {
                // Plane changes inside this scope are undone when it ends.
                using (new Graphics3DBase.StateScope(_renderer))
                {
                    var xAxis = _renderer.PlaneAxisX;
                    var yAxis = _renderer.PlaneAxisY;
                    var up = ((Graphics3DBase)_renderer).PlaneNormal;
                    var isOrient = _renderer.IsPlaneOrientedToObserver(_renderer.PlaneOrigin, xAxis, yAxis);

                    // Flipping with b turns the two calls into complementary passes. When the base
                    // plane faces the observer, the first pass draws bottom lids and the second
                    // pass top lids, and the other way round when it does not.
                    isOrient ^= b;
                    foreach (ArcShape sector in a)
                    {
                        if (!(sector.Tag is SectorTag data))
                        {
                            continue;
                        }

                        var pi = data.Sector;
                        if (pi.sfp != null)
                        {
                            _renderer.BeginSceneCore();
                        }

                        ChartBackdrop fillStyle;
                        if (isOrient)
                        {
                            // The plane is moved to the sector's center, raised by the height for
                            // a top lid, so the lid is drawn around (0,0).
                            _renderer.SetPlane(data.Center3d, xAxis, yAxis);
                            fillStyle = GetLidFill(SectorElement.BottomLid, pi.FillStyle);
                        }
                        else
                        {
                            _renderer.SetPlane(data.Center3d + up * pi.Height, xAxis, yAxis);
                            fillStyle = GetLidFill(SectorElement.TopLid, pi.FillStyle);
                        }
                        var outerBounds = pi.OuterBounds;
                        var innerBounds = pi.InnerBounds;
                        // Inner bounds give the hole radii and outer bounds the rim radii. An
                        // empty inner bounds gives radius 0, and ring sectors with radius 0 are
                        // drawn with no hole.
                        _renderer.FillConeCore(pi.LineStyle, fillStyle, new PointF(0, 0), innerBounds.Width / 2f, innerBounds.Height / 2f,
                            outerBounds.Width / 2f, outerBounds.Height / 2f, (float)sector.StartAngle, (float)sector.SweepAngle);
                        if (pi.sfp != null)
                        {
                            _renderer.DrawShapeItem(pi.sfp, pi.sfo);
                        }
                    }
                }
            }

            /// <summary>
            /// Draws one slice's curved and flat faces. b and c bound the visible half it belongs
            /// to, and d is true for rear pieces. Flat faces are drawn only where the slice begins
            /// or ends at its sector's own angles.
            /// </summary>
            private void DrawSide(ArcShape a, double b, double c, bool d)
            {
                var data = a.Tag as SectorTag;
                if (data == null)
                {
                    return;
                }

                var center = (b + c) / 2;
                var anglebeg = AngleComparer.ReduceAngle(b, c, a.StartAngle);
                var angleend = AngleComparer.ReduceAngle(b, c, a.EndAngle);
                int v3, v4;
                // Picks which flat side (start 0, end 1) comes first: the one nearer the middle of
                // the half is drawn first. Front pieces invert this choice below.
                if (Math.Abs(anglebeg - center) < Math.Abs(angleend - center))
                {
                    v3 = 0;
                    v4 = 1;
                }
                else
                {
                    v3 = 1;
                    v4 = 0;
                }

                int ring1, ring2, nonring;
                // Rear pieces draw the outer wall, then the sides, then the inner wall. Front
                // pieces reverse that order, so the surface nearest the viewer is drawn last.
                if (d)
                {
                    ring1 = 0;
                    nonring = 1;
                    ring2 = 2;
                }
                else
                {
                    ring2 = 0;
                    nonring = 1;
                    ring1 = 2;
                    v3 = (v3 + 1) % 2;
                    v4 = (v4 + 1) % 2;
                }

                if (data.Sector.sfp != null)
                {
                    _renderer.BeginSceneCore();
                }

                for (var i = 0; i < 3; i++)
                {
                    if (i == ring1)
                    {
                        // The outer surface of the cylinder
                        _renderer.FillLitArc(data.Sector.LineStyle, data.Sector.FillStyle, a,
                            _renderer.DrawArcShape, _renderer.FillArcShading);
                    }

                    if (i == nonring)
                    {
                        // The sides of the sector
                        for (var j = 0; j < 2; j++)
                        {
                            // A split piece shares its sector's StartAngle only at the piece that
                            // begins the sector. The comparison is modulo 2π with a small
                            // tolerance.
                            if (j == v3 && Math.Abs((a.StartAngle - data.Sector.StartAngle) % Pi2) < 0.00001)
                            {
                                // Start side
                                DrawEdge(data.Sector, SectorElement.StartSide);
                            }

                            if (j == v4)
                            {
                                var endangle = data.Sector.StartAngle + data.Sector.SweepAngle;
                                if (Math.Abs((a.EndAngle - endangle) % Pi2) < 0.00001)
                                {
                                    // End side
                                    DrawEdge(data.Sector, SectorElement.EndSide);
                                }
                            }
                        }
                    }

                    if (i == ring2)
                    {
                        // The inner surface of the cylinder
                        var innerBounds = data.Sector.InnerBounds;
                        if (innerBounds != RectangleF.Empty)
                        {
                            // The inner wall reuses the slice angles with the inner radii. Its
                            // normal points inward, so lighting treats its visible side correctly.
                            var externRing = new ArcShape(a, innerBounds)
                            {
                                IsOuterNormal = false
                            };
                            _renderer.FillLitArc(data.Sector.LineStyle, data.Sector.FillStyle,
                                externRing, _renderer.DrawArcShape, _renderer.FillArcShading);
                        }
                    }
                }

                if (data.Sector.sfp != null)
                {
                    _renderer.DrawShapeItem(data.Sector.sfp,
                        data.Sector.sfo);
                }
            }

            /// <summary>
            /// Draws the flat side of a sector.
            /// </summary>
            private void DrawEdge(Cylinder2 sec, SectorElement side)
            {
                // Find secant points' radiuses
                double phi = side == SectorElement.StartSide ? sec.StartAngle : (sec.StartAngle + sec.SweepAngle);
                // Points on the inner and outer ellipses at the side's angle. Their lengths become
                // the side quad's near and far edges.
                var r1 = new PointVector(sec.InnerBounds.Width / 2F * (float)Math.Cos(phi), sec.InnerBounds.Height / 2F * (float)Math.Sin(phi));
                var r2 = new PointVector(sec.OuterBounds.Width / 2F * (float)Math.Cos(phi), sec.OuterBounds.Height / 2F * (float)Math.Sin(phi));
                var xAxis = _renderer.PlaneAxisX;
                var yAxis = _renderer.PlaneAxisY;
                var upAxis = ((Graphics3DBase)_renderer).PlaneNormal;
                Vector3d radial = xAxis * r2.X + yAxis * r2.Y;
                // Unit vector from the center through the side's outer point.
                radial /= radial.Length;
                var radius1 = r1.Length;
                var radius2 = r2.Length;
                using (new Graphics3DBase.StateScope(_renderer))
                {
                    // This is the bottom's center
                    var origin = _renderer.PlaneOrigin + xAxis * sec.Center.X + yAxis * sec.Center.Y;
                    PointF[] depthsDevicePoints;
                    if (side == SectorElement.StartSide)
                    {
                        depthsDevicePoints = new[]
                            {
                                new PointF(radius1, 0),
                                new PointF(radius2, 0),
                                new PointF(radius2, sec.Height),
                                new PointF(radius1, sec.Height)
                            };
                        // The start side uses (radial, up) and the end side (up, radial). Swapping
                        // the axes reverses the plane's normal, so the two flat faces have
                        // opposite orientation.
                        _renderer.SetPlane(origin, radial, upAxis);
                    }
                    else
                    {
                        depthsDevicePoints = new[]
                            {
                                new PointF(0, radius1),
                                new PointF(sec.Height, radius1),
                                new PointF(sec.Height, radius2),
                                new PointF(0, radius2)
                            };
                        _renderer.SetPlane(origin, upAxis, radial);
                    }

                    // A TopBottom gradient is flattened to its primary color for the flat faces.
                    var backer = GetLidFill(SectorElement.StartSide, sec.FillStyle);
                    backer.FitToRectangle(depthsDevicePoints);

                    // Draw
                    _renderer.FillPolygonCore(sec.LineStyle, backer, depthsDevicePoints);
                }
            }

            /// <summary>
            /// Draws the aligned sectors on the current 3d device.
            /// </summary>
            /// <param name="sectors">The aligned sectors.</param>
            public void DrawSectors(ICollection sectors)
            {
                if (sectors.Count == 0)
                {
                    return;
                }

                using (new Graphics3DBase.StateScope(_renderer))
                {
                    // Slices with no fill are dropped. When none remain, nothing is drawn.
                    var list = BuildSlices(sectors);
                    if (list.Count == 0)
                    {
                        return;
                    }

                    var front = new ArrayList();
                    var rear = new ArrayList();
                    foreach (ArcShape polygon in list)
                    {
                        _renderer.SplitArc(polygon, front, rear);
                    }

                    ((ArcShape)list[0]).GetSecantAngles(_renderer, out double a, out double b);

                    // Rear pieces are ordered by nearness to the middle of [a, b]. Front pieces
                    // use [b, a + 2π] and are then reversed so the piece nearest the middle is
                    // drawn last.
                    rear.Sort(new AngleComparer(a, b));
                    front.Sort(new AngleComparer(b, a + Pi2));

                    front.Reverse();

                    DrawLids(list, false);

                    foreach (ArcShape item in rear)
                    {
                        DrawSide(item, a, b, true);
                    }

                    foreach (ArcShape item in front)
                    {
                        DrawSide(item, b, a + Pi2, false);
                    }

                    DrawLids(list, true);
                }
            }

            /// <summary>
            /// Converts the filled sectors to cylindrical slices.
            /// </summary>
            private ArrayList BuildSlices(ICollection a)
            {
                var list = new ArrayList();

                var xAxis = _renderer.PlaneAxisX;
                var yAxis = _renderer.PlaneAxisY;
                foreach (Cylinder2 item in a)
                {
                    if (!item.FillStyle.IsNoFill)
                    {
                        var cent = _renderer.PlaneOrigin + xAxis * item.Center.X + yAxis * item.Center.Y;
                        var sect = new SectorTag(item) {Center3d = cent};
                        var slice = new ArcShape(item.Center, item.OuterBounds, item.Height, 1f, item.StartAngle, item.StartAngle + item.SweepAngle) {Tag = sect};

                        list.Add(slice);
                    }
                }

                return list;
            }

            /// <summary>
            /// For a TopBottom gradient, the top lid uses Color2 and every other element uses
            /// Color. Any other gradient uses Color. A non-gradient backdrop is returned as the
            /// same instance.
            /// </summary>
            private static ChartBackdrop GetLidFill(SectorElement b, ChartBackdrop c)
            {
                if (c.Style == BackdropStyle.Gradient)
                {
                    if (c.Gradient == GradientType.TopBottom)
                    {
                        if (b == SectorElement.TopLid)
                        {
                            return new ChartBackdrop(c.Color2, c.Alpha);
                        }

                        if (b == SectorElement.BottomLid)
                        {
                            return new ChartBackdrop(c.Color, c.Alpha);
                        }

                        return new ChartBackdrop(c.Color, c.Alpha);
                    }

                    return new ChartBackdrop(c.Color, c.Alpha);
                }

                return c;
            }

            #endregion Methods

            #region Nested Types

            internal class AngleComparer : IComparer
            {
                #region Fields

                private double _phi1;

                private double _phi2;

                private double _middle;

                #endregion Fields

                #region Constructors

                public AngleComparer(double phi1, double phi2)
                {
                    _phi1 = phi1;
                    _phi2 = phi2;
                    _middle = (phi1 + phi2) / 2;
                }

                #endregion Constructors

                #region Methods

                /// <summary>
                /// Brings an angle into the window starting at startAngle. Values below start land
                /// in (start, start + 2π]. Values above endStart land in [start, start + 2π). For
                /// start 0, angle −1 becomes 5.283 and angle 7 becomes 0.717. Angles already in
                /// range are kept.
                /// </summary>
                public static double ReduceAngle(double startAngle, double endStart, double angle)
                {
                    if (angle < startAngle)
                    {
                        return startAngle + (angle - startAngle) % Pi2 + Pi2;
                    }

                    return angle > endStart ? startAngle + (angle - startAngle) % Pi2 : angle;
                }

                public int Compare(object x, object y)
                {
                    // The distance from the middle to the nearest of sector's (start or end) angles
                    if (x == y)
                    {
                        return 0;
                    }

                    var a = x as ArcShape;
                    var b = y as ArcShape;
                    var beginA = ReduceAngle(_phi1, _phi2, a.StartAngle);
                    var beginB = ReduceAngle(_phi1, _phi2, b.StartAngle);
                    var enderA = ReduceAngle(_phi1, _phi2, a.EndAngle);
                    var enderB = ReduceAngle(_phi1, _phi2, b.EndAngle);
                    // Each endpoint is nudged 0.001 inward, and the nearer endpoint's distance to
                    // the middle decides the order: smaller first.
                    var aMin = Math.Min(Math.Abs(beginA + 0.001 - _middle), Math.Abs(enderA - 0.001 - _middle));
                    var bMin = Math.Min(Math.Abs(beginB + 0.001 - _middle), Math.Abs(enderB - 0.001 - _middle));

                    return aMin < bMin ? -1 : (aMin > bMin ? 1 : 0);
                }

                #endregion Methods
            }

            /// <summary>
            /// Links a slice to its source sector and the sector's 3D base center.
            /// </summary>
            internal sealed class SectorTag
            {
                #region Fields

                public Vector3d Center3d;
                private Cylinder2 _sector;

                #endregion Fields

                #region Constructors

                /// <summary>
                /// Initializes a new instance of the <see cref="SectorTag"/> class.
                /// </summary>
                /// <param name="sector">The sector.</param>
                public SectorTag(Cylinder2 sector)
                {
                    _sector = sector;
                }

                #endregion Constructors

                #region Properties

                public Cylinder2 Sector => _sector;

                #endregion Properties
            }

            private enum SectorElement
            {
                TopLid,
                BottomLid,
                OuterSide,
                InnerSide,
                StartSide,
                EndSide
            }

            #endregion Nested Types
        }

        /// <summary>
        /// The elliptic cylinder or cone slice used for sector calculating.
        /// </summary>
        private sealed class ArcShape
        {
            #region Fields

            private PointF _center;
            private float _rx;
            private float _ry;
            private float _height;
            private float _topRadiusFactor;
            private double _startAngle;
            private double _endAngle;
            private object _tag;
            private bool _isOuterNormal = true;

            #endregion Fields

            #region Constructors

            public ArcShape(PointF center, float Rx, float Ry, float height, float topRadiusFactor, double startAngle, double endAngle, object tag)
            {
                _center = center;
                _rx = Rx;
                _ry = Ry;
                _height = height;
                _topRadiusFactor = topRadiusFactor;
                _tag = tag;
                // The sweep is |end − start|, capped at 2π, and the start is reduced into [0, 2π).
                // For start −1 and end 1: sweep 2, start 5.283, end 7.283. A reversed pair such as
                // 3 to 1 becomes 3 to 5.
                var sweepAngle = Math.Abs(endAngle - startAngle);
                if (sweepAngle > Pi2)
                {
                    sweepAngle = Pi2;
                }

                _startAngle = startAngle;
                _startAngle %= Pi2;
                if (_startAngle < 0.0)
                {
                    _startAngle += Pi2;
                }

                _endAngle = _startAngle + sweepAngle;
            }

            public ArcShape(PointF center, RectangleF bounds, float height, float topRadiusFactor, double startAngle, double endAngle)
                : this(center, bounds.Width / 2, bounds.Height / 2, height, topRadiusFactor,
                      startAngle, endAngle, null) { }

            public ArcShape(ArcShape polygon, double startAngle, double endAngle)
                : this(polygon._center, polygon._rx, polygon._ry,
                      polygon._height, polygon._topRadiusFactor, startAngle,
                      endAngle, polygon._tag) { }

            /// <summary>
            /// Replaces the radii with those of bounds. The tag is dropped and IsOuterNormal
            /// returns to true.
            /// </summary>
            public ArcShape(ArcShape polygon, RectangleF bounds)
                : this(polygon._center, bounds, polygon._height,
                      polygon._topRadiusFactor, polygon._startAngle, polygon._endAngle) { }

            #endregion Constructors

            #region Properties

            /// <summary>
            /// Gets or sets the data attached to the object.
            /// </summary>
            /// <value>The tag.</value>
            public object Tag
            {
                get { return _tag; }
                set { _tag = value; }
            }

            public bool IsOuterNormal
            {
                get { return _isOuterNormal; }
                set { _isOuterNormal = value; }
            }

            public PointF Center => _center;

            public float Rx => _rx;

            public float Ry => _ry;

            public float Height => _height;

            public float TopRadiusFactor => _topRadiusFactor;

            public double StartAngle => _startAngle;

            public double EndAngle => _endAngle;

            public double SweepAngle => _endAngle - _startAngle;

            #endregion Properties

            #region Methods

            /// <summary>
            /// Finds the parametric angles where the projected side line of a cylinder grazes its
            /// base ellipse, by solving a1·cos φ + a2·sin φ = −a3. The coefficients come from the
            /// combined plane and scene matrix and the projected axis (dx, dy). The result is
            /// ordered so that phi1 is the secant nearer the observer.
            /// </summary>
            public static void CalculateSecantAngleCylinder(Vector3d center, Vector3d top, float rx,
                float ry, ChartRenderer device, out double phi1, out double phi2)
            {
                var planeTransform = device.PlaneTransform;
                var a = device.Transform3d2;

                var planned = planeTransform * a;
                var projectedCenter = center * a;
                var projectedTop = top * a;
                double dx = projectedTop.X - projectedCenter.X;
                double dy = projectedTop.Y - projectedCenter.Y;

                double m11 = planned.M11;
                double m12 = planned.M12;
                double m14 = planned.M14;
                double m21 = planned.M21;
                double m22 = planned.M22;
                double m24 = planned.M24;
                double m31 = planned.M31;
                double m32 = planned.M32;
                double m34 = planned.M34;
                double m41 = planned.M41;
                double m42 = planned.M42;
                double m44 = planned.M44;
                double a1;
                double a2;
                double a3;

                // In orthogonal projection a3 is 0. The two roots are then exactly π apart: with
                // a1 ≥ 0, phi1 = −asin(a2/tg) and phi2 = π − asin(a2/tg).
                if (device.Projection == ProjectionType.Orthogonal)
                {
                    a1 = rx * (dy * m11 - dx * m12);
                    a2 = ry * (dx * m22 - dy * m21);
                    a3 = 0;
                }
                else
                {
                    a1 = rx *
                         (dx * (m42 * m14 - m12 * m44) +
                          dy * (m11 * m44 - m41 * m14) +
                          center.Z * (dx * (m32 * m14 - m12 * m34) +
                                      dy * (m11 * m34 - m31 * m14)));

                    a2 = ry *
                         (dx * (m22 * m44 - m42 * m24) +
                          dy * (m41 * m24 - m21 * m44) +
                          center.Z * (dx * (m22 * m34 - m32 * m24) +
                                      dy * (m31 * m24 - m21 * m34)));

                    a3 = rx * ry *
                         (dx * (m22 * m14 - m12 * m24) + dy * (m11 * m24 - m21 * m14));
                }

                // a1 * cos(f) + a2 * sin(f) = -a3
                var tg = Math.Sqrt(a1 * a1 + a2 * a2);
                // When the projected axis gives no equation, the base is split at 0 and π.
                if (tg <= 0.00001f)
                {
                    phi1 = 0;
                    phi2 = Math.PI;
                    return;
                }

                var sin11 = Math.Asin(-a3 / tg);
                var sin1 = Math.Asin(a2 / tg);
                if (a1 >= 0)
                {
                    phi1 = sin11 - sin1;
                    phi2 = Math.PI - sin11 - sin1;
                }
                else
                {
                    phi1 = sin1 - sin11;
                    phi2 = sin11 + sin1 + Math.PI;
                }

                // Find out which secant is on the observer side and which one is farthest
                var secantVector = device.PlaneAxisX * (float)(rx * Math.Cos(phi1)) +
                                   device.PlaneAxisY * (float)(ry * Math.Sin(phi1));

                var axisVector = top - center;

                // If the plane spanned by the secant radius and the axis does not face the
                // observer, the angles are swapped, and phi2 is raised by 2π if it falls below
                // phi1.
                if (!device.IsPlaneOrientedToObserver(center, secantVector, axisVector))
                {
                    // Swap phi1 & phi2
                    var temp = phi1;
                    phi1 = phi2;
                    phi2 = temp;

                    if (phi2 < phi1)
                    {
                        phi2 = phi2 + Pi2;
                    }
                }

                // phi1 is reduced modulo 2π. If that leaves it at π or above, both angles are
                // lowered by 2π.
                phi1 = phi1 % Pi2;
                if (phi1 < Math.PI)
                {
                    return;
                }
                phi1 = phi1 - Pi2;
                phi2 = phi2 - Pi2;
            }

            /// <summary>
            /// Same equation for a cone whose apex is top. When |a3/tg| or |a2/tg| exceeds 1, there
            /// is no real tangent (the apex projects inside the base), and the range 0 to 2π is
            /// returned. Handedness, not a facing test, decides the root order.
            /// </summary>
            public static void CalculateSecantAngleCone(Vector3d center, Vector3d top, float rx,
                float ry, ChartRenderer device, out double phi1, out double phi2)
            {
                var planned = device.PlaneTransform;
                var a = device.Transform3d2;
                var planned2 = planned * a;
                var projectedTop = top * a;
                double x = projectedTop.X;
                double y = projectedTop.Y;
                double m11 = planned2.M11;
                double m12 = planned2.M12;
                double m14 = planned2.M14;
                double m21 = planned2.M21;
                double m22 = planned2.M22;
                double m24 = planned2.M24;
                double m31 = planned2.M31;
                double m32 = planned2.M32;
                double m34 = planned2.M34;
                double m41 = planned2.M41;
                double m42 = planned2.M42;
                double m44 = planned2.M44;
                double a1;
                double a2;
                double a3;
                if (device.Projection == ProjectionType.Orthogonal)
                {
                    a1 = rx * (x * m12 - y * m11 - m41 * m12 + m42 * m11 +
                               center.Z * (m32 * m11 - m31 * m12));
                    a2 = ry * (y * m21 - x * m22 + m41 * m22 - m42 * m21 +
                               center.Z * (m31 * m22 - m32 * m21));
                    a3 = rx * ry * (m22 * m11 - m21 * m12);
                }
                else
                {
                    a1 =
                        rx * (x * (m12 * m44 - m14 * m42) - y * (m11 * m44 - m14 * m41) -
                              m41 * m12 + m42 * m11 +
                              center.Z * (x * (m34 * m12 - m32 * m14) - y * (m34 * m11 - m31 * m14) -
                                          m31 * m12 + m32 * m11));
                    a2 =
                        ry * (x * (m42 * m24 - m22 * m44) - y * (m41 * m24 - m21 * m44) +
                              m41 * m22 - m42 * m21 +
                              center.Z * (x * (m32 * m24 - m34 * m22) - y * (m31 * m24 - m34 * m21) +
                                          m31 * m22 - m32 * m21));
                    a3 =
                        rx * ry * (m22 * m11 - m21 * m12 - x * (m22 * m14 - m24 * m12) -
                                   y * (m24 * m11 - m21 * m14));
                }

                var tg = Math.Sqrt(a1 * a1 + a2 * a2);
                if (Math.Abs(a3 / tg) > 1 || Math.Abs(a2 / tg) > 1)
                {
                    phi1 = 0;
                    phi2 = Pi2;
                    return;
                }

                var fi = Math.Asin(-a3 / tg);
                var fi2 = Math.Asin(a2 / tg);
                if (!((Graphics3DBase)device).IsLeftHanded)
                {
                    phi1 = fi2 - fi;
                    phi2 = fi + fi2 + Math.PI;
                    return;
                }

                phi1 = fi - fi2;
                phi2 = Math.PI - fi - fi2;
            }

            public void GetSecantAngles(ChartRenderer device, out double phi1, out double phi2)
            {
                // The base center and top center are placed in scene space. The projected lengths
                // of Rx at the base and of Rx·topRadiusFactor at the top give their ratio q.
                var ptBot = device.PlaneOrigin +
                            device.PlaneAxisX * _center.X +
                            device.PlaneAxisY * _center.Y;
                var v1 = ptBot + device.PlaneAxisX * _rx;
                var ptTop = device.PlaneOrigin +
                            device.PlaneAxisX * _center.X +
                            device.PlaneAxisY * _center.Y +
                            ((Graphics3DBase)device).PlaneNormal * _height;
                var v2 = ptTop + device.PlaneAxisX * _rx * _topRadiusFactor;
                v1 = v1 * device.Transform3d2 - ptBot * device.Transform3d2;
                v2 = v2 * device.Transform3d2 - ptTop * device.Transform3d2;
                v1.Z = 0;
                v2.Z = 0;
                var l1 = v1.Length; // Length corresponding to Rx
                var q = v2.Length / l1;
                // A factor of exactly 1, or a projected ratio of exactly 1, counts as a cylinder.
                // Otherwise q decides which way the cone narrows.
                if (_topRadiusFactor == 1f)
                {
                    // Cylinder
                    CalculateSecantAngleCylinder(ptBot, ptTop, _rx, _ry, device, out phi1, out phi2);
                }
                else if (q < 1f)
                {
                    // Cone with the apex above the bottom
                    var apexHeight = _height / (1f - _topRadiusFactor);
                    ptTop = device.PlaneOrigin +
                            device.PlaneAxisX * _center.X +
                            device.PlaneAxisY * _center.Y +
                            ((Graphics3DBase)device).PlaneNormal * apexHeight;
                    CalculateSecantAngleCone(ptBot, ptTop, _rx, _ry, device, out phi1, out phi2);
                }
                else if (q > 1f)
                {
                    // Flaring upward: the apex lies h·f/(f − 1) below the top face. With h = 10
                    // and f = 2, that is 20 below the top, 10 below the base. Handedness is
                    // flipped for the inverted cone and restored after.
                    var apexHeight = _height * _topRadiusFactor / (_topRadiusFactor - 1f);
                    ptBot = ptTop;
                    ptTop = ptBot - ((Graphics3DBase)device).PlaneNormal * apexHeight;
                    var old = ((Graphics3DBase)device).IsLeftHanded;
                    ((Graphics3DBase)device).IsLeftHanded = !((Graphics3DBase)device).IsLeftHanded;

                    CalculateSecantAngleCone(ptBot, ptTop, _rx, _ry, device, out phi1, out phi2);
                    ((Graphics3DBase)device).IsLeftHanded = old;
                }
                else
                {
                    // Cylinder
                    CalculateSecantAngleCylinder(ptBot, ptTop, _rx, _ry, device, out phi1, out phi2);
                }
            }

            public PathEx ToGraphicsPath(ChartRenderer device)
            {
                var ret = new PathEx();
                // The device does projection: arcs are built around the origin and moved to the center
                Matrix3x2 ft = new Matrix3x2(1, 0, 0, 1, _center.X, _center.Y);
                // GDI-style arcs take polar angles, so the parametric angles are converted with
                // atan2(ry·sin t, rx·cos t). For rx = 2, ry = 1 and t = π/4, this gives 0.464 rad
                // (about 26.6°).
                var startAngle = Math.Atan2(_ry * Math.Sin(_startAngle), _rx * Math.Cos(_startAngle));
                var endAngle = Math.Atan2(_ry * Math.Sin(_endAngle), _rx * Math.Cos(_endAngle));
                // Both may be less than 0
                if (startAngle < 0)
                {
                    startAngle += Pi2;
                }

                if (endAngle < 0)
                {
                    endAngle += Pi2;
                }

                // Fix reverse
                if (endAngle < startAngle)
                {
                    endAngle += Pi2;
                }

                var innerArc = new PathEx();
                var r = new RectangleF(-_rx, -_ry,
                                       2.0F * _rx, 2.0F * _ry);
                innerArc.AddArc(r.Left, r.Top, r.Width, r.Height, (float)(startAngle * (180 / Math.PI)), (float)((endAngle - startAngle) * (180 / Math.PI)));
                // The arc is built around the origin and moved to the center. Its Bézier control
                // points are then projected and rebuilt on the current plane.
                innerArc.Transform(ft);
                var pts = device.TransformPoints(innerArc.PathPoints.ToPoints());
                innerArc = new PathEx();
                innerArc.AddBeziers(pts);
                ret.AddPath(innerArc, false);
                using (new Graphics3DBase.StateScope(device))
                {
                    var origin = device.PlaneOrigin;
                    var axisX = device.PlaneAxisX;
                    var axisY = device.PlaneAxisY;
                    var normal = ((Graphics3DBase)device).PlaneNormal;
                    // The top outline is built on the plane raised by height, inside the scope, so
                    // the plane returns to the base afterwards.
                    device.SetPlane(origin + normal * _height, axisX,
                               axisY);
                    if (_topRadiusFactor > 0)
                    {
                        var nrx2 = _rx * _topRadiusFactor;
                        var nry2 = _ry * _topRadiusFactor;
                        r = new RectangleF(
                                    -nrx2, -nry2, 2.0F * nrx2,
                                    2.0F * nry2);

                        var innerArc3 = new PathEx();
                        innerArc3.AddArc(r.Left, r.Top, r.Width, r.Height, (float)(startAngle * (180 / Math.PI)), (float)((endAngle - startAngle) * (180 / Math.PI)));
                        innerArc3.Transform(ft);
                        pts = device.TransformPoints(innerArc3.PathPoints.ToPoints());
                        innerArc3 = new PathEx();
                        innerArc3.AddBeziers(pts);
                        // The top arc goes in the reverse direction
                        innerArc3.Reverse();
                        ret.AddPath(innerArc3, true);
                    }
                    else
                    {
                        // Center as a point: the apex of the cone
                        var centTrans = new PointF[] { new PointF(_center.X, _center.Y) };
                        centTrans = device.TransformPoints(centTrans);
                        ret.AddLines(centTrans);
                    }
                }

                ret.CloseAllFigures();
                return ret;
            }

            #endregion Methods
        }

        /// <summary>
        /// A flat ring or pie sector on the current plane, with angles in radians and separate
        /// inner and outer radii.
        /// </summary>
        private struct RingSectorShape
        {
            #region Fields

            public PointF center;

            public float innerRx;

            public float innerRy;

            public float outerRx;

            public float outerRy;

            public float startAngle;

            public float sweepAngle;

            #endregion Fields

            #region Constructors

            /// <summary>
            /// Outer radii must be positive, or the constructor throws. Inner radii of zero mean
            /// there is no hole.
            /// </summary>
            public RingSectorShape(PointF center, float innerRx, float innerRy, float outerRx, float outerRy, float startAngle, float sweepAngle)
            {
                if (outerRx <= 0)
                {
                    throw new System.ArgumentOutOfRangeException(nameof(outerRx));
                }

                if (outerRy <= 0)
                {
                    throw new System.ArgumentOutOfRangeException(nameof(outerRy));
                }

                this.center = center;
                this.innerRx = innerRx;
                this.innerRy = innerRy;
                this.outerRx = outerRx;
                this.outerRy = outerRy;
                this.startAngle = startAngle;
                this.sweepAngle = sweepAngle;
            }

            #endregion Constructors

            #region Methods

            public PathEx ToGraphicsPath(ChartRenderer device)
            {
                var deg2StartAngleToDrawArc = 180 * startAngle / Math.PI;
                var deg2SweepAngleToDrawArc = 180 * sweepAngle / Math.PI;

                var ret = new PathEx();
                var matrix = new Matrix3x2(1, 0, 0, 1, center.X, center.Y);
                PointF[] pts;
                // Only a start of exactly 0 with a sweep equal to float 2π takes the full-ring
                // branch. The first figure is the ellipse with the inner radii, when there is one,
                // and the second is the ellipse with the outer radii.
                if (startAngle == 0 && sweepAngle == (float)Pi2)
                {
                    if (innerRx > 0 && innerRy > 0)
                    {
                        var outerArc = new PathEx();
                        outerArc.AddEllipse(
                                    -innerRx, -innerRy, 2.0F * innerRx,
                                    2.0F * innerRy);
                        outerArc.Transform(matrix);
                        pts = device.TransformPoints(outerArc.PathPoints.ToPoints());
                        outerArc = new PathEx();
                        outerArc.AddBeziers(pts);
                        ret.AddPath(outerArc, true);
                    }

                    var innerArc = new PathEx();
                    innerArc.AddEllipse(
                                -outerRx, -outerRy, 2.0F * outerRx,
                                2.0F * outerRy);
                    innerArc.Transform(matrix);
                    var pts2 = device.TransformPoints(innerArc.PathPoints.ToPoints());
                    innerArc = new PathEx();
                    innerArc.AddBeziers(pts2);
                    innerArc.CloseFigure();
                    ret.AddPath(innerArc, true);
                }
                else
                {
                    // For a partial sector the path runs along the inner arc, then a line to the
                    // outer arc's end, then back along the outer arc, and closes. Without a hole,
                    // the inner arc is replaced by the projected center.
                    var outerArc = new PathEx();
                    outerArc.AddArc(-outerRx, -outerRy, 2.0F * outerRx,
                                2.0F * outerRy, (float)deg2StartAngleToDrawArc, (float)deg2SweepAngleToDrawArc);
                    outerArc.Transform(matrix);
                    pts = device.TransformPoints(outerArc.PathPoints.ToPoints());
                    outerArc = new PathEx();
                    outerArc.AddBeziers(pts);
                    var end = pts[pts.Length - 1];
                    if (innerRx > 0 && innerRy > 0)
                    {
                        var innerArc = new PathEx();
                        innerArc.AddArc(
                                    -innerRx, -innerRy, 2.0F * innerRx,
                                    2.0F * innerRy, (float)deg2StartAngleToDrawArc, (float)deg2SweepAngleToDrawArc);
                        innerArc.Transform(matrix);

                        var ptsInner = device.TransformPoints(innerArc.PathPoints.ToPoints());
                        innerArc = new PathEx();
                        innerArc.AddBeziers(ptsInner);
                        ret.AddPath(innerArc, true);
                        ret.AddLineTo(end);
                    }
                    else
                    {
                        var centTrans = device.TransformPoints(new PointF[] { center });
                        ret.AddLines(centTrans);
                    }

                    outerArc.Reverse();
                    ret.AddPath(outerArc, true);
                    ret.CloseAllFigures();
                }

                return ret;
            }

            #endregion Methods
        }

        /// <summary>
        /// Receives device-space points already projected by FillLitPolygon.
        /// </summary>
        private delegate void PolygonDrawer(Pen2 lineStyle, ChartBackdrop fillStyle, PointF[] polygon);

        /// <summary>
        /// Receives device-space points with one color per vertex, in the same order.
        /// </summary>
        private delegate void ColoredPolygonFiller(PointF[] polygon, Color[] colors);

        /// <summary>
        /// Receives an ArcShape in plane coordinates. The drawer projects it through
        /// ToGraphicsPath.
        /// </summary>
        private delegate void ArcDrawer(Pen2 lineStyle, ChartBackdrop fillStyle, ArcShape polygon);

        /// <summary>
        /// Shades an ArcShape with the fill's lighting. It takes no pen.
        /// </summary>
        private delegate void ArcFillDrawer(ChartBackdrop fillStyle, ArcShape polygon);

        /// <summary>
        /// Receives a RingSectorShape in plane coordinates. FillLitRing may call it twice, the
        /// second time with a mask fill and pen.
        /// </summary>
        private delegate void RingDrawer(Pen2 lineStyle, ChartBackdrop fillStyle, RingSectorShape sector);

        #endregion Nested Types
    }
}
