/*
 * Abstract 3D projection camera that keeps its view settings in one ViewState value and applies
 * them lazily. Each setter that affects the projection clears IsValid. The next SetPlane call or
 * orientation query runs EnsureValid, which requires non-empty input and output regions, lets the
 * subclass rebuild through ApplyViewState and then marks the state valid. Drawing wrappers pass
 * pens, fills and fonts through an IChartTranslator before handing them to abstract subclass
 * methods. CurrentState snapshots the whole ViewState onto a Stack, and StateScope uses that to
 * restore it.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class Viewport3D : IProjectionCamera
    {
        /// <summary>
        /// A plain value type, so assigning it copies every field; this is what keeps saved
        /// snapshots independent of later changes.
        /// </summary>
        private struct ViewState
        {
            /// <summary>
            /// Cleared by each setter that affects the projection, and set again by EnsureValid
            /// once ApplyViewState has returned.
            /// </summary>
            public bool IsValid;
            public Rectangle OutputRegion;
            public Size3D InputRegion;
            public float RotationAngleX;
            public float RotationAngleY;
            public float OrthoDX;
            public float OrthoDY;
            public float PerspectiveRatio;
            public ProjectionType Projection;

            /// <summary>
            /// Set by SetPlane; the Plane properties throw while this is false.
            /// </summary>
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

            internal void InitializeDefaults()
            {
                // Defaults: Identical projection, perspective ratio 50, and an infinite light at
                // (0, 0, 1000). Its unit direction (0, 0, 1) is filled in directly because the
                // LightSource setter is not used here. IsValid stays false and both regions stay
                // empty, so validation fails until both regions are assigned.
                Projection = ProjectionType.Identical;
                PerspectiveRatio = 50;
                IsInfiniteLightSource = true;
                LightSource = new Vector3d(0, 0, 1000);
                NormalizedLightSource = new Vector3d(0, 0, 1);
            }
        }
        /// <summary>
        /// Takes the camera's CurrentState when constructed and writes it back on Dispose, so a
        /// using block undoes any view changes made inside it. Disposing a second time does nothing
        /// because the owner is cleared.
        /// </summary>
        internal sealed class StateScope : IDisposable
        {
            public StateScope(IProjectionCamera camera)
            {
                owner = camera;
                savedState = camera.CurrentState;
            }
            public void Dispose()
            {
                if (owner != null)
                {
                    owner.CurrentState = savedState;

                    savedState = null;
                    owner = null;
                }
            }
            private IProjectionCamera owner;
            private object savedState;
        }

        public Size3D InputRegion
        {
            get { return viewState.InputRegion; }
            // Like the other view setters, this only marks the state invalid; the work of applying
            // it waits for EnsureValid.
            set { viewState.IsValid = false; viewState.InputRegion = value; }
        }
        public virtual Rectangle OutputRegion
        {
            get { return viewState.OutputRegion; }
            set { viewState.IsValid = false; viewState.OutputRegion = value; }
        }
        public float RotationAngleX
        {
            get { return viewState.RotationAngleX; }
            set { viewState.IsValid = false; viewState.RotationAngleX = value; }
        }
        public float RotationAngleY
        {
            get { return viewState.RotationAngleY; }
            set { viewState.IsValid = false; viewState.RotationAngleY = value; }
        }
        public float DX
        {
            get { return viewState.OrthoDX; }
            set { viewState.IsValid = false; viewState.OrthoDX = value; }
        }
        public float DY
        {
            get { return viewState.OrthoDY; }
            set { viewState.IsValid = false; viewState.OrthoDY = value; }
        }
        public float PerspectiveRatio
        {
            get { return viewState.PerspectiveRatio; }
            set { viewState.IsValid = false; viewState.PerspectiveRatio = value; }
        }
        public ProjectionType Projection
        {
            get { return viewState.Projection; }
            set
            {
                viewState.Projection = value;
                viewState.IsValid = false;
            }
        }
        internal Vector3d PlaneOrigin
        {
            get
            {
                // The plane can only be read after SetPlane. Restoring a snapshot taken before any
                // SetPlane call makes these properties throw again.
                if (!viewState.IsPlaneSet)
                    throw new InvalidOperationException("No plane was set.");
                return viewState.LastPlaneOrigin;
            }
        }
        internal Vector3d PlaneAxisX
        {
            get
            {
                if (!viewState.IsPlaneSet)
                    throw new InvalidOperationException("No plane was set.");
                return viewState.LastPlaneOX;
            }
        }
        internal Vector3d PlaneAxisY
        {
            get
            {
                if (!viewState.IsPlaneSet)
                    throw new InvalidOperationException("No plane was set.");
                return viewState.LastPlaneOY;
            }
        }
        internal Vector3d PlaneNormal
        {
            get
            {
                if (!viewState.IsPlaneSet)
                    throw new InvalidOperationException("No plane was set.");
                // The normal is the ^ product of the two stored axes, taken in swapped order when
                // the world is left-handed.
                return IsLeftHanded ? viewState.LastPlaneOY ^ viewState.LastPlaneOX : viewState.LastPlaneOX ^ viewState.LastPlaneOY;
            }
        }
        internal bool IsLeftHanded
        {
            get { return viewState.IsLeftHandWorld; }
            set
            {
                viewState.IsLeftHandWorld = value;
                viewState.IsValid = false;
            }
        }
        public float DirectionalLightRatio
        {
            get { return viewState.DirectionalLightRatio; }
            set
            {
                // The range is 0 to 1 inclusive. A value of 0.5 is accepted, while 1.2 throws
                // ArgumentOutOfRangeException and leaves the state unchanged.
                if (value < 0f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException("value", "DirectionalLightRatio should be between 0 and 1 inclusive");
                }
                viewState.IsValid = false;
                viewState.DirectionalLightRatio = value;
            }
        }
        public Vector3d LightSource
        {
            get { return viewState.LightSource; }
            set
            {
                viewState.IsValid = false;
                viewState.LightSource = value;
                // Keeps the unit direction in step with the light position, so (0, 0, 1000)
                // becomes (0, 0, 1).
                viewState.NormalizedLightSource = viewState.LightSource / viewState.LightSource.Length;
            }
        }
        public Vector3d NormalizedLightSource
        {
            get { return viewState.NormalizedLightSource; }
        }
        public bool InfiniteLightSource
        {
            get { return viewState.IsInfiniteLightSource; }
            set
            {
                viewState.IsValid = false;
                viewState.IsInfiniteLightSource = value;
            }
        }
        internal bool PreserveColorOnTransform
        {
            get { return viewState.PreserveColor; }
            // This does not affect the projection, so changing it does not invalidate the state;
            // the wrappers pass it to every translator call.
            set { viewState.PreserveColor = value; }
        }
        internal IChartTranslator Translator
        {
            get { return translator; }
            // Null falls back to IdentityTranslator.Instance, so the translator field is never
            // null and the drawing wrappers call it without checks.
            set { translator = value ?? IdentityTranslator.Instance; }
        }

        protected abstract void OnAntiAliasEnabled(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode mode);
        protected abstract void OnAntiAliasDisabled();
        protected abstract void ApplyViewState();
        internal abstract RectangleF? ClipRegion { get; set; }
        internal abstract RectangleF ComputeClipBounds();
        internal abstract void RefreshState();
        internal void SetAntiAlias(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode mode)
        {
            // With mode None, both SetAntiAlias and ResetAntiAlias do nothing. Callers therefore
            // pair them with the same mode to keep enable and disable calls balanced.
            if (mode != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.None)
                OnAntiAliasEnabled(mode);
        }
        internal void ResetAntiAlias(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode mode)
        {
            if (mode != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.None)
                OnAntiAliasDisabled();
        }
        private void ValidateRegions()
        {
            // Rectangle.IsEmpty and Size3D.IsEmpty are true only when every component is zero, so
            // a region such as (0, 0, 0, 10) passes this check.
            if (viewState.OutputRegion.IsEmpty)
                throw new InvalidOperationException("OutputRegion is undefined");
            if (viewState.InputRegion.IsEmpty)
                throw new InvalidOperationException("InputRegion is undefined");
        }
        private void EnsureValid()
        {
            if (!viewState.IsValid)
            {
                // The regions are checked before ApplyViewState runs, and IsValid is set only
                // after it returns. A throw from either step leaves the state invalid, so the next
                // call tries again.
                ValidateRegions();
                ApplyViewState();
                viewState.IsValid = true;
            }
        }
        public virtual bool SetPlane(Vector3d origin, Vector3d axisX, Vector3d axisY)
        {
            // Validating first means the subclass has applied the current view before the plane is
            // recorded. This base version always returns true.
            EnsureValid();
            viewState.IsPlaneSet = true;
            viewState.LastPlaneOrigin = origin;
            viewState.LastPlaneOX = axisX;
            viewState.LastPlaneOY = axisY;
            return true;
        }
        internal abstract void DrawShape(IMouseHandler2 handler);
        internal abstract void DrawShape(IMouseHandler2 handler, DrawParams2 drawParams);
        internal void DrawShapeItem(IMouseHandler2 handler, int itemIndex)
        {
            // Only the item index is supplied; the device transform in DrawParams2 is null.
            DrawShape(handler, new DrawParams2(itemIndex, null));
        }
        public abstract TextMeasurement2 MeasureText(TextLabelShape label);
        public abstract TextLayout2 MeasureTextEx(string text, PointF location, TextFont font);
        public void Draw(Drawable shape)
        {
            // A single shape is wrapped in a one-element array so that both overloads end in
            // DrawCollection.
            Draw(new Drawable[] { shape });
        }
        public void Draw(ICollection shapes)
        {
            DrawCollection(shapes);
        }

        protected abstract void DrawCollection(ICollection shapes);
        protected abstract void DrawPolygonInternal(Pen2 pen, PointF[] points, bool flag1, bool flag2);
        protected abstract void DrawEllipse(Pen2 pen, PointF center, float width, float height);
        protected abstract void DrawCurve(Pen2 pen, float tension, PointF[] points);
        protected abstract void FillPolygonWithBackdrop(Pen2 pen, BackdropFill backdrop, PointF[] points);
        protected abstract void DrawSector(Pen2 pen, BackdropFill backdrop, PointF center, RectangleF bounds, float arg1, float arg2, float arg3, float arg4);
        protected abstract void FillSector(Pen2 pen, BackdropFill backdrop, PointF center, float arg1, float arg2, float arg3, float arg4, float arg5, float arg6);
        protected abstract void FillCurve(Pen2 pen, BackdropFill backdrop, float arg1, float arg2, PointF[] points);
        protected abstract void DrawTextWithBackdrop(TextFont font, PointF location, string text, Pen2 pen, BackdropFill backdrop);
        protected abstract void DrawBackdropRectangle(Pen2 pen, BackdropFill backdrop, RectangleF rectangle, bool flag);
        internal void DrawPolygon(Pen2 pen, PointF[] points, bool flag)
        {
            // The second flag is fixed to true, and the pen goes through the translator as in the
            // wrappers below.
            DrawPolygonTranslated(pen, points, flag, true);
        }
        internal void DrawPolygonTranslated(Pen2 pen, PointF[] points, bool flag1, bool flag2)
        {
            DrawPolygonInternal(translator.Translate(pen, PreserveColorOnTransform), points, flag1, flag2);
        }
        internal void DrawEllipseTranslated(Pen2 pen, PointF center, float width, float height)
        {
            DrawEllipse(translator.Translate(pen, PreserveColorOnTransform), center, width, height);
        }
        internal void DrawCurveTranslated(Pen2 pen, float tension, PointF[] points)
        {
            DrawCurve(translator.Translate(pen, PreserveColorOnTransform), tension, points);
        }
        internal void FillPolygonBackdrop(BackdropFill backdrop, PointF[] points)
        {
            // The pen passed on is null, and only the backdrop is translated.
            FillPolygonWithBackdrop(null, translator.Translate(backdrop, PreserveColorOnTransform), points);
        }
        internal void DrawSectorBackdrop(Pen2 pen, BackdropFill backdrop, PointF center, RectangleF bounds, float arg1, float arg2, float arg3, float arg4)
        {
            BackdropFill fill = backdrop;
            if (backdrop != null)
            {
                // A gradient backdrop is replaced with a solid fill of its Color, fitted to the
                // same FitRectangle. Other styles and null pass through unchanged before
                // translation.
                if (backdrop.ResolvedStyle == BackdropStyle.Gradient)
                {
                    fill = new BackdropFill(backdrop.Color);
                    fill.FitToRectangle(backdrop.FitRectangle);
                }
            }
            DrawSector(translator.Translate(pen, PreserveColorOnTransform), translator.Translate(fill, PreserveColorOnTransform), center, bounds, arg1, arg2, arg3, arg4);
        }
        internal void FillSectorBackdrop(Pen2 pen, BackdropFill backdrop, PointF center, float arg1, float arg2, float arg3, float arg4, float arg5, float arg6, bool useSolidColor)
        {
            BackdropFill fill = backdrop;
            // The gradient is swapped for a solid color only when useSolidColor is true, and here
            // the replacement is not fitted to a rectangle.
            if (useSolidColor)
            {
                if (backdrop != null && backdrop.ResolvedStyle == BackdropStyle.Gradient)
                {
                    fill = new BackdropFill(backdrop.Color);
                }
            }
            FillSector(translator.Translate(pen, PreserveColorOnTransform), translator.Translate(fill, PreserveColorOnTransform), center, arg1, arg2, arg3, arg4, arg5, arg6);
        }
        internal void FillCurveBackdrop(Pen2 pen, BackdropFill backdrop, float arg1, float arg2, PointF[] points)
        {
            FillCurve(translator.Translate(pen, PreserveColorOnTransform), translator.Translate(backdrop, PreserveColorOnTransform), arg1, arg2, points);
        }
        internal void DrawTextBackdrop(TextFont font, PointF location, string text, Pen2 pen, BackdropFill backdrop)
        {
            // The font and backdrop are translated; the pen is handed on as given.
            DrawTextWithBackdrop(translator.Translate(font, PreserveColorOnTransform), location, text, pen, translator.Translate(backdrop, PreserveColorOnTransform));
        }
        /// <summary>
        /// Like the other wrappers, this passes pen and backdrop through the translator.
        /// </summary>
        internal void DrawBackdropRectangleTranslated(Pen2 pen, BackdropFill backdrop, RectangleF rectangle, bool flag)
        {
            DrawBackdropRectangle(translator.Translate(pen, PreserveColorOnTransform), translator.Translate(backdrop, PreserveColorOnTransform), rectangle, flag);
        }
        public Vector3d GetObserverPoint()
        {
            return GetObserverPointCore();
        }

        protected abstract Vector3d GetObserverPointCore();
        public bool IsVectorOrientedToObserver(Vector3d vector)
        {
            // Orientation queries need the subclass view to be applied, so they validate first and
            // throw if a region is still empty.
            EnsureValid();
            return IsVectorFacingObserver(vector);
        }

        protected abstract bool IsVectorFacingObserver(Vector3d vector);
        public bool IsVectorOrientedToObserver(Vector3d origin, Vector3d vector)
        {
            Vector3d axisX;
            // Builds an axis at right angles to the vector: (Y, -X, 0) when X or Y is non-zero,
            // otherwise (0, Z, -Y). For example, (0, 0, 5) takes the second branch and gives (0,
            // 5, 0). The second axis is vector ^ axisX, and the plane test makes the decision.
            if ((vector.X != 0) || (vector.Y != 0))
                axisX = new Vector3d(vector.Y, -vector.X, 0);
            else
                axisX = new Vector3d(0, vector.Z, -vector.Y);
            Vector3d axisY = vector ^ axisX;
            return IsPlaneOrientedToObserver(origin, axisX, axisY);
        }
        public bool IsPlaneOrientedToObserver(Vector3d origin, Vector3d axisX, Vector3d axisY)
        {
            EnsureValid();
            // XOR with IsLeftHanded inverts the subclass's answer in a left-handed world.
            return IsPlaneFacingObserver(origin, axisX, axisY) ^ IsLeftHanded;
        }

        protected abstract bool IsPlaneFacingObserver(Vector3d origin, Vector3d axisX, Vector3d axisY);

        public abstract PointF[] TransformPoints(PointF[] points);

        private Viewport3D.ViewState viewState;
        private IChartTranslator translator = IdentityTranslator.Instance;
        protected Viewport3D()
        {
            viewState = new ViewState(); viewState.InitializeDefaults();
        }
        public object CurrentState
        {
            get
            {
                // Each read builds a new Stack holding a boxed copy of the view state, so later
                // setter calls do not alter the snapshot. SaveState is virtual, so subclasses may
                // push further entries.
                Stack stack = new Stack();
                SaveState(stack);
                return stack;
            }
            // The value assigned must be a Stack; any other object fails the cast.
            set { RestoreState((Stack)value); }
        }
        internal virtual void SaveState(Stack stack)
        {
            stack.Push(viewState);
        }
        internal virtual void RestoreState(Stack stack)
        {
            // Entries come off in the reverse order of SaveState's pushes, so overrides must pop
            // their own entries in the mirror order of how they pushed them.
            viewState = (ViewState)stack.Pop();
        }
    }
}
