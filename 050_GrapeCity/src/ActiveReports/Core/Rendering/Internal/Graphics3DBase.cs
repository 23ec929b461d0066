/*
 * Projection camera base that keeps every view, plane and lighting setting in one DeviceState
 * struct. The camera and light setters clear IsValid. EnsureValid then lazily checks both regions
 * and calls UpdateTransformCore before SetPlane or an orientation query relies on the transform.
 * Drawing wrappers pass pens, backdrops and text styles through the colour translator with the
 * PreserveColor2 flag, then delegate to abstract Core methods that derived devices implement.
 * CurrentState and StateScope save and restore the whole struct on a stack, so temporary camera
 * changes can be undone.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class Graphics3DBase : IProjectionCamera
    {
        /// <summary>
        /// All camera, plane and light settings live in this one struct so SaveStateCore can push a
        /// copy and RestoreStateCore can swap it back whole.
        /// </summary>
        private DeviceState state;

        /// <summary>
        /// Each setter like this one clears IsValid so the next EnsureValid call rebuilds the
        /// transform through UpdateTransformCore; many setter calls in a row cost only one rebuild.
        /// </summary>
        public Size3D InputRegion
        {
            get { return state.InputRegion; }
            set
            {
                state.IsValid = false;
                state.InputRegion = value;
            }
        }

        public virtual Rectangle OutputRegion
        {
            get { return state.OutputRegion; }
            set
            {
                state.IsValid = false;
                state.OutputRegion = value;
            }
        }

        public float RotationAngleX
        {
            get { return state.RotationAngleX; }
            set
            {
                state.IsValid = false;
                state.RotationAngleX = value;
            }
        }

        public float RotationAngleY
        {
            get { return state.RotationAngleY; }
            set
            {
                state.IsValid = false;
                state.RotationAngleY = value;
            }
        }

        public float DX
        {
            get { return state.OrthoDX; }
            set
            {
                state.IsValid = false;
                state.OrthoDX = value;
            }
        }

        public float DY
        {
            get { return state.OrthoDY; }
            set
            {
                state.IsValid = false;
                state.OrthoDY = value;
            }
        }

        public float PerspectiveRatio
        {
            get { return state.PerspectiveRatio; }
            set
            {
                state.IsValid = false;
                state.PerspectiveRatio = value;
            }
        }

        public ProjectionType Projection
        {
            get { return state.Projection; }
            set
            {
                state.Projection = value;
                state.IsValid = false;
            }
        }

        /// <summary>
        /// The plane getters throw until SetPlane has run on the current state; restoring a state
        /// saved before any SetPlane makes them throw again.
        /// </summary>
        internal Vector3d PlaneOrigin
        {
            get
            {
                if (!state.IsPlaneSet)
                {
                    throw new InvalidOperationException("No plane was set.");
                }

                return state.LastPlaneOrigin;
            }
        }

        internal Vector3d PlaneAxisX
        {
            get
            {
                if (!state.IsPlaneSet)
                {
                    throw new InvalidOperationException("No plane was set.");
                }

                return state.LastPlaneOX;
            }
        }

        internal Vector3d PlaneAxisY
        {
            get
            {
                if (!state.IsPlaneSet)
                {
                    throw new InvalidOperationException("No plane was set.");
                }

                return state.LastPlaneOY;
            }
        }

        internal Vector3d PlaneNormal
        {
            get
            {
                if (!state.IsPlaneSet)
                {
                    throw new InvalidOperationException("No plane was set.");
                }

                // The normal is computed on each read from the stored axes; in a left-handed world
                // the operands of ^ are taken in reverse order (OY, OX instead of OX, OY).
                var plane = IsLeftHanded ? state.LastPlaneOY ^ state.LastPlaneOX : state.LastPlaneOX ^ state.LastPlaneOY;

                return plane;
            }
        }

        //field for left hand world 
        internal bool IsLeftHanded
        {
            get
            {
                return state.IsLeftHandWorld;
            }
            // Handedness feeds both PlaneNormal and the XOR in IsPlaneOrientedToObserver, so
            // changing it also marks the transform stale.
            set
            {
                state.IsLeftHandWorld = value;
                state.IsValid = false;
            }
        }

        #region Light Sources

        public float DirectionalLightRatio
        {
            get { return state.DirectionalLightRatio; }
            set
            {
                // Out-of-range values throw before any state changes, so the previous ratio and
                // validity flag are kept; 0 and 1 themselves are accepted.
                if (value < 0f || value > 1f)
                    throw new ArgumentOutOfRangeException("value", "DirectionalLightRatio should be between 0 and 1 inclusive");

                state.IsValid = false;
                state.DirectionalLightRatio = value;
            }
        }

        public Vector3d LightSource
        {
            get { return state.LightSource; }
            set
            {
                state.IsValid = false;
                state.LightSource = value;
                // The normalized copy is refreshed on every set; for example (0, 0, 1000) has
                // length 1000 and yields (0, 0, 1).
                state.NormalizedLightSource = state.LightSource / state.LightSource.Length;
            }
        }

        public Vector3d NormalizedLightSource
        {
            get
            {
                return state.NormalizedLightSource;
            }
        }

        public bool InfiniteLightSource
        {
            get { return state.IsInfiniteLightSource; }
            set
            {
                state.IsValid = false;
                state.IsInfiniteLightSource = value;
            }
        }
        #endregion // Light Sources

        /// <summary>
        /// Unlike the camera setters this does not clear IsValid: the flag is only read by the
        /// drawing wrappers when they call the colour translator.
        /// </summary>
        internal bool PreserveColor2
        {
            get { return state.PreserveColor; }
            set { state.PreserveColor = value; }
        }

        internal IColorMapper Translator
        {
            get
            {
                return translator;
            }

            set
            {
                // Null is replaced by the identity mapper, so translator is never null and the
                // wrappers call it without checks.
                translator = (value == null) ? IdentityTranslator.Instance : value;
            }
        }

        internal abstract RectangleF? Clip { get; set; }

        /// <summary>
        /// AntiAliasMode.Default means leave the current mode alone; pass the same mode to
        /// RestoreAAMode afterwards so ResetAAModeCore runs only when SetAAModeCore did.
        /// </summary>
        internal void ApplyAAMode(AntiAliasMode mode)
        {
            if (mode != AntiAliasMode.Default)
            {
                SetAAModeCore(mode);
            }
        }

        protected abstract void SetAAModeCore(AntiAliasMode mode);

        internal void RestoreAAMode(AntiAliasMode mode)
        {
            if (mode != AntiAliasMode.Default)
            {
                ResetAAModeCore();
            }
        }

        protected abstract void ResetAAModeCore();

        private void CheckRegions()
        {
            // Rectangle.IsEmpty and Size3D.IsEmpty are true only when every component is zero, so
            // a region such as width 0 and height 10 passes this check.
            if (state.OutputRegion.IsEmpty)
            {
                throw new InvalidOperationException("OutputRegion is undefined");
            }

            if (state.InputRegion.IsEmpty)
            {
                throw new InvalidOperationException("InputRegion is undefined");
            }
        }

        /// <summary>
        /// IsValid is set only after UpdateTransformCore returns, so an exception from CheckRegions
        /// or the update leaves the state marked stale for the next attempt.
        /// </summary>
        private void EnsureValid()
        {
            if (!state.IsValid)
            {
                CheckRegions();
                UpdateTransformCore();
                state.IsValid = true;
            }
        }

        protected abstract void UpdateTransformCore();

        internal abstract RectangleF GetViewBoundsCore();
        internal abstract void BeginSceneCore();
        internal abstract void DrawShapeCore(ShapeHandler handler);
        internal abstract void DrawShapeCore(ShapeHandler handler, DrawParams drawParams);

        /// <summary>
        /// EnsureValid runs first, so setting a plane throws while either region is undefined; the
        /// vectors are stored as given for the Plane properties, and this base version returns
        /// true.
        /// </summary>
        public virtual bool SetPlane(Vector3d origin, Vector3d ortX, Vector3d ortY)
        {
            EnsureValid();
            state.IsPlaneSet = true;
            state.LastPlaneOrigin = origin;
            state.LastPlaneOX = ortX;
            state.LastPlaneOY = ortY;
            return true;
        }

        internal void DrawShapeItem(ShapeHandler handler, int idx)
        {
            DrawShapeCore(handler, new DrawParams(idx, null));
        }

        /// <summary>
        /// A single drawable is wrapped in a one-element array, which implements ICollection, so
        /// both overloads reach DrawCollectionCore.
        /// </summary>
        public void Draw(ChartDrawable s)
        {
            Draw(new ChartDrawable[] { s });
        }

        public void Draw(ICollection collection)
        {
            DrawCollectionCore(collection);
        }

        public abstract TextMeasure MeasureText(TextLabel text);

        public abstract MeasuredText MeasureTextEx(string text, PointF anchorPoint, TextStyle2 textStyle);


        internal void DrawPolygon(Pen2 pen, PointF[] points, bool isPolygon)
        {
            DrawPolygon(pen, points, isPolygon, true);
        }

        /// <summary>
        /// Each wrapper from here on translates its pen, backdrop or text style with PreserveColor2
        /// before calling the matching Core method; geometry arguments pass through unchanged.
        /// </summary>
        internal void DrawPolygon(Pen2 pen, PointF[] points, bool isPolygon, bool isFreeform)
        {
            DrawPolygonCore(translator.Translate(pen, PreserveColor2), points, isPolygon, isFreeform);
        }

        internal void DrawCircle(Pen2 pen, PointF center, float radiusX, float radiusY)
        {
            DrawCircleCore(translator.Translate(pen, PreserveColor2), center, radiusX, radiusY);
        }


        internal void DrawPolyline(Pen2 pen, float tension, PointF[] points)
        {
            DrawPolylineCore(translator.Translate(pen, PreserveColor2), tension, points);
        }

        /// <summary>
        /// The Core call receives a null pen, so this wrapper fills without an outline.
        /// </summary>
        internal void FillPolygon(ChartBackdrop backdrop, PointF[] points)
        {
            FillPolygonCore(null, translator.Translate(backdrop, PreserveColor2), points);
        }

        /// <summary>
        /// A gradient backdrop is replaced with a solid one in its base Color, fitted to the
        /// original FitBounds; other styles and a null backdrop pass through as they are.
        /// </summary>
        internal void FillSector(Pen2 pen, ChartBackdrop backdrop, PointF center, RectangleF bounds, float value1, float value2, float value3, float value4)
        {
            var backColor = backdrop;
            if (backdrop != null && backdrop.ResolvedBackdropStyle == BackdropStyle.Gradient)
            {
                backColor = new ChartBackdrop(backdrop.Color);
                backColor.FitToRectangle(backdrop.FitBounds);
            }

            FillSectorCore(translator.Translate(pen, PreserveColor2), translator.Translate(backColor, PreserveColor2), center, bounds, value1, value2, value3, value4);
        }

        internal void FillCone(Pen2 pen, ChartBackdrop backdrop, PointF center, float value1, float value2, float value3, float value4, float value5, float value6,
            bool solidGradient)
        {
            var backColor = backdrop;
            // Only when solidGradient is set does a gradient backdrop become solid in its base
            // Color; unlike FillSector, the replacement is not fitted to the original bounds.
            if (solidGradient)
            {
                if (backdrop.ResolvedBackdropStyle == BackdropStyle.Gradient)
                {
                    backColor = new ChartBackdrop(backdrop.Color);
                }
            }

            FillConeCore(translator.Translate(pen, PreserveColor2), translator.Translate(backColor, PreserveColor2), center, value1, value2, value3, value4, value5, value6);
        }

        internal void FillStrip(Pen2 pen, ChartBackdrop backdrop, float value1, float value2, PointF[] points)
        {
            FillStripCore(translator.Translate(pen, PreserveColor2), translator.Translate(backdrop, PreserveColor2), value1, value2, points);
        }

        internal void DrawText(TextStyle2 style, PointF anchorPoint, string text, Pen2 pen, ChartBackdrop fillStyle)
        {
            // Only the text style and the fill backdrop are translated; the pen reaches
            // DrawTextCore as given.
            DrawTextCore(translator.Translate(style, PreserveColor2), anchorPoint, text, pen, translator.Translate(fillStyle, PreserveColor2));
        }

        internal void FillRect(Pen2 pen, ChartBackdrop backdrop, RectangleF bounds, bool isCentered)
        {
            // Like the other fills, this passes the pen and backdrop through the colour
            // translator.
            FillRectCore(translator.Translate(pen, PreserveColor2), translator.Translate(backdrop, PreserveColor2), bounds, isCentered);
        }

        private IColorMapper translator = IdentityTranslator.Instance;

        public Vector3d GetObserverPoint()
        {
            return ComputeObserverPointCore();
        }

        protected abstract void DrawCollectionCore(ICollection collection);
        protected abstract void DrawPolygonCore(Pen2 pen, PointF[] points, bool isPolygon, bool isFreeform);
        protected abstract void DrawCircleCore(Pen2 pen, PointF center, float radiusX, float radiusY);
        protected abstract void DrawPolylineCore(Pen2 pen, float tension, PointF[] points);
        protected abstract void FillPolygonCore(Pen2 pen, ChartBackdrop backdrop, PointF[] points);

        protected abstract void FillSectorCore(Pen2 pen, ChartBackdrop backdrop, PointF center, RectangleF bounds, float value1,
            float value2, float value3, float value4);

        protected abstract void FillConeCore(Pen2 pen, ChartBackdrop backdrop, PointF center, float value1, float value2, float value3,
            float value4, float value5, float value6);

        protected abstract void FillStripCore(Pen2 pen, ChartBackdrop backdrop, float value1, float value2, PointF[] points);
        protected abstract void DrawTextCore(TextStyle2 style, PointF anchorPoint, string text, Pen2 pen, ChartBackdrop fillStyle);
        protected abstract void FillRectCore(Pen2 pen, ChartBackdrop backdrop, RectangleF bounds, bool isCentered);

        /// <summary>
        /// Initialize sets projection and light defaults; everything else, including both regions,
        /// starts at zero, so EnsureValid throws until InputRegion and OutputRegion are both
        /// assigned.
        /// </summary>
        protected Graphics3DBase()
        {
            state = new DeviceState();
            state.Initialize();
        }

        public abstract PointF[] TransformPoints(PointF[] points);

        public bool IsVectorOrientedToObserver(Vector3d planeNormal)
        {
            EnsureValid();
            return IsVectorOrientedCore(planeNormal);
        }

        /// <summary>
        /// Builds two in-plane axes from the normal (a, b, c): when a or b is non-zero, u = (b, -a,
        /// 0), whose dot product with the normal is b·a − a·b = 0; otherwise u = (0, c, -b), e.g.
        /// normal (0, 0, 5) gives u (0, 5, 0). v combines the normal and u through ^, and the pair
        /// is tested as a plane at origin.
        /// </summary>
        public bool IsVectorOrientedToObserver(Vector3d origin, Vector3d planeNormal)
        {
            Vector3d u;
            if (planeNormal.X != 0 || planeNormal.Y != 0)
            {
                u = new Vector3d(planeNormal.Y, -planeNormal.X, 0);
            }
            else
            {
                u = new Vector3d(0, planeNormal.Z, -planeNormal.Y);
            }
            Vector3d v = planeNormal ^ u;

            return IsPlaneOrientedToObserver(origin, u, v);
        }

        public bool IsPlaneOrientedToObserver(Vector3d o, Vector3d v1, Vector3d v2)
        {
            EnsureValid();
            // The core answer is inverted by XOR when the world is left-handed, so true becomes
            // false.
            return IsPlaneOrientedCore(o, v1, v2) ^ IsLeftHanded;
        }

        protected abstract Vector3d ComputeObserverPointCore();

        protected abstract bool IsVectorOrientedCore(Vector3d planeNormal);

        protected abstract bool IsPlaneOrientedCore(Vector3d origin, Vector3d v1, Vector3d v2);

        /// <summary>
        /// The getter returns a fresh Stack filled by SaveStateCore; the setter casts its value
        /// back to Stack and pops from it, so any other object throws InvalidCastException.
        /// </summary>
        public object CurrentState
        {
            get
            {
                var stack = new Stack();
                SaveStateCore(stack);
                return stack;
            }
            set
            {
                RestoreStateCore((Stack)value);
            }
        }

        internal virtual void SaveStateCore(Stack stack)
        {
            // DeviceState is a struct, so Push stores a boxed copy that later setter calls do not
            // change; overrides that push more must pop in reverse order in RestoreStateCore.
            stack.Push(state);
        }

        internal virtual void RestoreStateCore(Stack stack)
        {
            // Replaces the whole struct, including IsValid and the plane, so a restore also brings
            // back whether the transform needs rebuilding.
            state = (DeviceState)stack.Pop();
        }

        private struct DeviceState
        {
            public bool IsValid;
            public Rectangle OutputRegion;
            public Size3D InputRegion;
            public float RotationAngleX, RotationAngleY;
            public float OrthoDX, OrthoDY;
            public float PerspectiveRatio;
            public ProjectionType Projection;

            // in last plane coordinates		
            public bool IsPlaneSet;
            public Vector3d LastPlaneOX;
            public Vector3d LastPlaneOY;
            public Vector3d LastPlaneOrigin;

            public bool IsLeftHandWorld;
            public bool IsInfiniteLightSource;
            public float DirectionalLightRatio;
            public Vector3d LightSource;
            public Vector3d NormalizedLightSource;
            public bool PreserveColor;

            /// <summary>
            /// PerspectiveRatio starts at 50 and the light at (0, 0, 1000) with its normalized form
            /// (0, 0, 1) precomputed; IsValid stays false.
            /// </summary>
            internal void Initialize()
            {
                Projection = ProjectionType.Identical;
                PerspectiveRatio = 50f;

                IsInfiniteLightSource = true;
                LightSource = new Vector3d(0f, 0f, 1000f);
                NormalizedLightSource = new Vector3d(0f, 0f, 1f);
            }
        }

        /// <summary>
        /// Captures the device state on construction and writes it back on Dispose for a using
        /// block around temporary camera changes; clearing the fields makes a second Dispose do
        /// nothing.
        /// </summary>
        internal sealed class StateScope : IDisposable
        {
            private IProjectionCamera device;
            private object savedState;

            public StateScope(IProjectionCamera device)
            {
                this.device = device;
                savedState = device.CurrentState;
            }

            public void Dispose()
            {
                if (device != null)
                {
                    device.CurrentState = savedState;
                    savedState = null;
                    device = null;
                }
            }
        }
    }
}
