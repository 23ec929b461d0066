using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;
using GradientType = GrapeCity.ActiveReports.Chart.Graphics.GradientType;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Base implementation of a projecting graphics device
    /// </summary>
    internal abstract class ProjectionRenderer
    {
	    #region Graphic services
    	
	    protected abstract void ApplyAntiAliasMode(AntiAliasMode mode);
    	
		protected abstract void ClearAntiAliasing();
    	
    	protected abstract void ApplyViewSettings ();

	    /// <summary>
	    /// Gets or sets a bounding box inside the device
	    /// </summary>
	    public Bar InputRegion
	    {
		    // Every camera, region and lighting setter clears IsValid, so the next EnsureValid
		    // call reapplies the view settings before anything is projected.
		    get { return state.InputRegion; }
		    set 
		    {
			    state.IsValid = false;
			    state.InputRegion = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets a bounding box outside the device
	    /// </summary>
	    public virtual Rectangle OutputRegion
	    {
		    get { return state.OutputRegion; }
		    set 
		    {
			    state.IsValid = false; 
			    state.OutputRegion = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets a angle of rotation along OX direction
	    /// </summary>
	    public float RotationAngleX
	    {
		    get { return state.RotationAngleX; }
		    set 
		    { 
			    state.IsValid = false; 
			    state.RotationAngleX = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets a angle of rotation along OY direction
	    /// </summary>
	    public float RotationAngleY
	    {
		    get { return state.RotationAngleY; }
		    set 
		    { 
			    state.IsValid = false; 
			    state.RotationAngleY = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets OX-based orthographic camera offset
	    /// </summary>
	    public float DX
	    {
		    get { return state.OrthoDX; }
		    set 
		    { 
			    state.IsValid = false; 
			    state.OrthoDX = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets OY-based orthographic camera offset
	    /// </summary>
	    public float DY
	    {
		    get { return state.OrthoDY; }
		    set 
		    { 
			    state.IsValid = false; 
			    state.OrthoDY = value; 
		    }
	    }
    	
	    /// <summary>
	    /// Gets or sets perspective ratio
	    /// </summary>
	    public float PerspectiveRatio
	    {
		    get { return state.PerspectiveRatio; }
		    set 
		    { 
			    state.IsValid = false; 
			    state.PerspectiveRatio = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets projection type
	    /// </summary>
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
	    /// Gets last plane origin point
	    /// </summary>
	    internal Vector3d PlaneOrigin
	    {
		    // The plane accessors throw until SetPlane has run at least once; a state restored
		    // from a scope may clear that flag again.
		    get	
		    { 
			    if (!state.IsPlaneSet)
				    throw new InvalidOperationException("No plane was set."); 
			    return state.LastPlaneOrigin; 
		    }
	    }

	    /// <summary>
	    /// Gest last plane OrtX vector value
	    /// </summary>
	    internal Vector3d PlaneAxisX
	    {
		    get 
		    { 
			    if (!state.IsPlaneSet)
				    throw new InvalidOperationException("No plane was set."); 
			    return state.LastPlaneOX; 
		    }
	    }

	    /// <summary>
	    /// Gets last defined plane OrtY value
	    /// </summary>
	    internal Vector3d PlaneAxisY
	    {
		    get 
		    {
			    if (!state.IsPlaneSet)
				    throw new InvalidOperationException("No plane was set."); 
			    return state.LastPlaneOY; 
		    }
	    }

	    /// <summary>
	    /// Gets normal of the last defined plane
	    /// </summary>
	    internal Vector3d PlaneNormal
	    {
		    get 
		    { 
			    if (!state.IsPlaneSet)
				    throw new InvalidOperationException("No plane was set."); 
			    // The cross product order follows the handedness, so the normal points the same
			    // way in both left- and right-handed worlds.
			    return LeftHandWorld ? state.LastPlaneOY ^ state.LastPlaneOX : state.LastPlaneOX ^ state.LastPlaneOY; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets a sign of world coordinate system XYZ axis
	    /// </summary>
	    internal bool LeftHandWorld
	    {
		    get { return state.IsLeftHandWorld; }
		    set 
		    { 
			    state.IsLeftHandWorld = value; 
			    state.IsValid = false;
		    }
	    }

	    #region Lights

	    /// <summary>
	    /// Gets or sets a ration for intensity of the light while it passes through objects
	    /// </summary>
	    public float DirectionalLightRatio
	    {
		    get { return state.DirectionalLightRatio; }
		    set 
		    {
			    // Values outside 0 to 1 are rejected before the state is invalidated, so a bad
			    // value leaves the current view untouched.
			    if (value < 0 || value > 1)
				    throw new ArgumentOutOfRangeException("DirectionalLightRatio", "Should be between 0 and 1 inclusive");
			    state.IsValid = false; 
			    state.DirectionalLightRatio = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets a location of the light source at world XYZ coordiantes
	    /// </summary>
	    public Vector3d LightSource
	    {
		    get { return state.LightSource; }
		    set
		    {
			    state.IsValid = false;
			    state.LightSource = value;
			    // Normalizing divides by the length, so a zero vector gives non-finite components.
			    state.NormalizedLightSource = state.LightSource / state.LightSource.Length;
		    }
	    }

	    public Vector3d NormalizedLightSource
	    {
		    get { return state.NormalizedLightSource; }
	    }

	    /// <summary>
	    /// Gets or sets a value defining how much will be the intensity changed while object faces change to light source
	    /// </summary>
	    public bool InfiniteLightSource
	    {
		    get { return state.IsInfiniteLightSource; }
		    set
		    {
			    state.IsValid = false;
			    state.IsInfiniteLightSource = value;
		    }
	    }

	    #endregion

	    #endregion

	    /// <summary>
	    /// Determines whether the color palette should be preserved for potential translation
	    /// </summary>
	    internal bool PreserveColor2
	    {
		    get { return state.PreserveColor; }
		    set { state.PreserveColor = value; }
	    }

	    /// <summary>
	    /// Gets or sets the graphics-related translator
	    /// </summary>
	    internal IBackdropTranslator Translator
	    {
		    get { return translator; }
		    // Null falls back to the identity translator, so the draw calls below never need a
		    // null check.
		    set { translator = value ?? IdentityGraphicsTranslator.Instance; }
	    }

        internal void SetAntiAliasMode(AntiAliasMode a)
	    {
		    // None never calls into the device, so a mode that was never applied is never cleared
		    // either.
		    if (a != AntiAliasMode.None)
			    ApplyAntiAliasMode(a);
	    }

        internal void ResetAntiAliasMode(AntiAliasMode a)
	    {
		    if (a != AntiAliasMode.None)
			    ClearAntiAliasing();
	    }

	    private void ValidateRegions()
	    {
		    // Both regions must be set before any projection, and the output region is checked
		    // first.
		    if (state.OutputRegion.IsEmpty)
			    throw new InvalidOperationException("OutputRegion is undefined");
		    if (state.InputRegion.IsEmpty)
			    throw new InvalidOperationException("InputRegion is undefined");
	    }

	    private void EnsureValid()
	    {
		    // View settings are recomputed lazily, once per batch of changes, and not in each
		    // setter.
		    if (!state.IsValid)
		    {
			    ValidateRegions();
			    // IsValid is set only after ApplyViewSettings returns, so if that call throws, the
			    // next call tries again.
			    ApplyViewSettings();
				state.IsValid = true;
		    }
	    }

	    /// <summary>
		/// Sets virtual 3d plane of graphics that maps between device and world XYZ coordinates
		/// </summary>
		/// <param name="origin">Origin point in world XYZ coordinates.</param>
		/// <param name="ortX">World OX axis ending in the world XYZ coordinates.</param>
		/// <param name="ortY">World OY axis ending in the world XYZ coordinates.</param>
		public virtual bool SetPlane(Vector3d origin, Vector3d ortX, Vector3d ortY)
	    {
		    // The view is validated first, so SetPlane throws for undefined regions before it
		    // records any plane.
		    EnsureValid();
			state.IsPlaneSet = true;
			state.LastPlaneOrigin = origin;
			state.LastPlaneOX = ortX;
			state.LastPlaneOY = ortY;
		    return true;
	    }

	    #region Drawing loops

	    internal abstract void SetViewport(RectangleF viewport);

	    internal abstract void BeginRender();

	    internal abstract void EndRender();

	    internal abstract void RegisterMouseHandler(IMouseHandler handler);

	    internal abstract void RegisterMouseHandler(IMouseHandler handler, DrawParams drawParams);

	    internal void RegisterMouseArea(IMouseHandler a, int b)
	    {
		    RegisterMouseHandler(a, new DrawParams(b, null));
	    }

	    #endregion

	    #region Drawing primitives

	    internal void AddItem(SceneItem a)
	    {
			if (a != null)
			    AddItems(new[] {a});
	    }

	    internal void AddItems(ICollection a)
	    {
		    DrawItems(a);
	    }
    	
	    internal void DrawPolyline(Line a, PointF[] b, bool c)
	    {
		    DrawPolylineRounded(a, b, c, true);
	    }

	    internal void DrawPolylineJoined(Line a, PointF[] b, bool c, LineJoin d)
	    {
		    DrawPolylineWithJoin(a, b, c, true, d, true);
	    }

	    internal void DrawPolylineRounded(Line a, PointF[] b, bool c, bool d)
	    {
		    // Every line, fill and text draw call goes through the translator first, so monochrome
		    // output needs no handling in the concrete renderers.
		    RenderPolyline(translator.Translate(a, PreserveColor2), b, c, d, LineJoin.Round, true);
	    }

	    internal void DrawPolylineWithJoin(Line a, PointF[] b, bool c, bool d, LineJoin e, bool f = true)
	    {
		    RenderPolyline(translator.Translate(a, PreserveColor2), b, c, d, e, f);
	    }
    	
	    internal void DrawLineSegment(Line a, PointF b, float c, float d)
	    {
		    RenderLineSegment(translator.Translate(a, PreserveColor2), b, c, d);
	    }

	    internal void DrawCurve(Line a, float b, PointF[] c)
	    {
		    RenderCurve(translator.Translate(a, PreserveColor2), b, c);
	    }

	    internal void FillPolygon(Backdrop a, PointF[] b)
	    {
		    RenderFilledPolygon(null, translator.Translate(a, PreserveColor2), b);
	    }

	    internal void FillArc(Line a, Backdrop b, PointF c, RectangleF d, float e, float f, float g, float h)
		{
			var tb = b;
			// A gradient arc is drawn as a solid fill of its first color, fitted to the original
			// bounds.
			if (b != null)
			    if (b.GraphicsBackdropStyle == BackdropStyle.Gradient)
			    {
				    tb = new Backdrop(b.GraphicsColor1);
					tb.FitToRectangle(b.Bounds);
				}
		    RenderFilledArc(translator.Translate(a, PreserveColor2), translator.Translate(tb, PreserveColor2), c, d, e, f, g, h);
		}

	    internal void FillSector(Line a, Backdrop b, PointF c, float d, float e, float f, float g, float h, float i, bool j)
		{
			var tb = b;
			// The gradient check runs only when j is true; center and corner gradients are kept
			// and any other gradient becomes a solid fill.
			if (j)
			    if (b.GraphicsBackdropStyle == BackdropStyle.Gradient)
			    {
				    if (b.Gradient != GradientType.FromCenter && b.Gradient != GradientType.FromCorner)
					    tb = new Backdrop(b.GraphicsColor1);
			    }
		    RenderFilledSector(translator.Translate(a, PreserveColor2), translator.Translate(tb, PreserveColor2), c, d, e, f, g, h, i);
		}

	    internal void FillCurve(Line a, Backdrop b, float c, float d, PointF[] e)
	    {
		    RenderFilledCurve(translator.Translate(a, PreserveColor2), translator.Translate(b, PreserveColor2), c, d, e);
	    }

	    internal void DrawText(TextStyle a, PointF b, string c, Line d, Backdrop e, bool f = true)
		{
		    RenderText(translator.Translate(a, PreserveColor2), b, c, d, translator.Translate(e, PreserveColor2), f);
		}

        internal void FillPath(Backdrop a, Drawing.Drawing2D.GraphicsPath b)
	    {
		    RenderFilledPath(translator.Translate(a, PreserveColor2), b);
	    }

	    #endregion

	    #region  Viewport implementation

	    protected abstract void RenderCurve(Line line, float a, PointF[] b);
    	
	    protected abstract void RenderFilledPolygon(Line line, Backdrop backdrop, PointF[] a);

        protected abstract void RenderFilledArc(Line a, Backdrop b, PointF c, RectangleF d, float e, float f, float g, float h);

        protected abstract void RenderFilledSector(Line line, Backdrop backdrop, PointF a, float b, float c, float d, float e, float f, float g);

        protected abstract void RenderFilledCurve(Line line, Backdrop backdrop, float a, float b, PointF[] c);

	    protected abstract void RenderText(TextStyle f, PointF p, string s, Line b, Backdrop bk, bool viewRelativeUnits);

	    protected abstract void RenderFilledPath(Backdrop a, Drawing.Drawing2D.GraphicsPath b);

        #region Normals and occlusion

	    protected abstract Vector3d ComputeObserverPoint();
    	
		protected abstract bool IsVectorFacingObserver(Vector3d a);

		protected abstract bool IsPlaneFacingObserver(Vector3d a, Vector3d b, Vector3d c);

	    /// <summary>
	    /// Gets an observer point in the world XYZ space
	    /// </summary>
	    public Vector3d GetObserverPoint()
	    {
		    return ComputeObserverPoint();
	    }

	    /// <summary>
	    /// Determines whether vector orientaion is faced toward the observer
	    /// </summary>
	    /// <param name="planeNormal">Vector to check</param>
	    public bool IsVectorOrientedToObserver(Vector3d planeNormal)
	    {
		    EnsureValid();
		    return IsVectorFacingObserver(planeNormal);
	    }

	    /// <summary>
	    /// Determines whether 'vectorized' plane is faced toward the observer
	    /// </summary>
	    /// <param name="o">Origin of the vectorized plane</param>
	    public bool IsPlaneOrientedToObserver(Vector3d o, Vector3d v1, Vector3d v2)
	    {
		    EnsureValid();
		    // The result is flipped for a left-handed world, matching the swapped cross product in
		    // PlaneNormal.
		    return IsPlaneFacingObserver(o, v1, v2) ^ LeftHandWorld;
	    }

	    #endregion

	    protected abstract void DrawItems(ICollection items);
    	
	    protected abstract void RenderPolyline(Line line, PointF[] pts, bool isCloseFigure, bool isClipRegion, LineJoin lineJoin, bool viewRelativeUnits);

	    protected abstract void RenderLineSegment(Line line, PointF pt, float width, float height);

	    #region Transformations

	    internal abstract PointF[] TransformLabel(TextLabel label, bool preserveSegments = false);

	    internal abstract PointF[] TransformPoints(PointF[] points);

	    #endregion

	    #endregion

	    /// <summary>
	    /// A value type, so each push copies the whole camera, light and plane state and restoring
	    /// it cannot be undone by later changes.
	    /// </summary>
	    private struct ViewState
	    {
		    /// <summary>
		    /// Indicates whether the view settings are up to date
		    /// </summary>
		    public bool IsValid;

		    /// <summary>
		    /// Graph area
		    /// </summary>
		    public Rectangle OutputRegion;

		    /// <summary>
		    /// Graph world
		    /// </summary>
		    public Bar InputRegion;

		    #region Camera

		    /// <summary>
		    /// Rotation angle along OX-axes in radians
		    /// </summary>
		    public float RotationAngleX;

		    /// <summary>
		    /// Rotation angle along OY-axes in radians
		    /// </summary>
		    public float RotationAngleY;

		    /// <summary>
		    /// Orthographic camera offset along OX-axes
		    /// </summary>
		    public float OrthoDX;

		    /// <summary>
		    /// Orthographic camera offset along OY-axes
		    /// </summary>
		    public float OrthoDY;

		    /// <summary>
		    /// Ratio between the world projection plane and the observer (0-100)%
		    /// </summary>
		    public float PerspectiveRatio;

		    /// <summary>
		    /// 3d to 2d projection type
		    /// </summary>
		    public ProjectionType Projection;

		    /// <summary>
		    /// Indicates whether the plane for camera was set
		    /// </summary>
		    public bool IsPlaneSet;

		    /// <summary>
		    /// Last world OX vector
		    /// </summary>
		    public Vector3d LastPlaneOX;

		    /// <summary>
		    /// Last camera OY vector.
		    /// </summary>
		    public Vector3d LastPlaneOY;

		    /// <summary>
		    /// Last world origin
		    /// </summary>
		    public Vector3d LastPlaneOrigin;

		    /// <summary>
		    /// World coordinate system handness
		    /// </summary>
		    public bool IsLeftHandWorld;

		    #endregion

		    #region Lights

		    /// <summary>
		    /// Indicates whether source light is infinite
		    /// </summary>
		    public bool IsInfiniteLightSource;

		    /// <summary>
		    /// Ratio (0..1) for intensity of the light while goes through a surface
		    /// </summary>
		    public float DirectionalLightRatio;

		    /// <summary>
		    /// World position of the light source
		    /// </summary>
		    public Vector3d LightSource;

		    /// <summary>
		    /// Normalized light source vallue
		    /// </summary>
		    public Vector3d NormalizedLightSource;

		    #endregion

		    /// <summary>
		    /// Indicates whether colors should be translated
		    /// </summary>
		    public bool PreserveColor;

		    internal void ResetDefaults()
		    {
				Projection = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Identical;
				// PerspectiveRatio is a percentage from 0 to 100, and 50 places the observer
				// halfway between the two.
				PerspectiveRatio = 50;
				IsInfiniteLightSource = true;
				// The light starts on the +Z axis with a length of 1000, so its normalized form is
				// (0,0,1), matching the precomputed value.
				LightSource = new Vector3d(0, 0, 1000);
				NormalizedLightSource = new Vector3d(0,0,1);
		    }
	    }

	    /// <summary>
	    /// Automatically restores device matrices back
	    /// </summary>
	    internal sealed class StateScope : IDisposable
	    {
		    #region IDisposable Members

		    /// <summary>
		    /// Takes its snapshot at construction; disposing it restores that state, and disposing
		    /// it again does nothing.
		    /// </summary>
		    public StateScope(ProjectionRenderer device)
		    {
			    this.device = device;
			    savedState = device.SavedState;
		    }

		    public void Dispose()
		    {
			    if (device != null)
			    {
				    device.SavedState = savedState;
				    savedState = null;
				    device = null;
			    }
		    }

			private ProjectionRenderer device;
		    private object savedState;

		    #endregion
	    }

	    private IBackdropTranslator translator = IdentityGraphicsTranslator.Instance;

		protected ProjectionRenderer()
	    {
			state = new ViewState();
			state.ResetDefaults();
		}

		#region Device state

	    #region State stack
	    /// <summary>
		/// Complete set of matrices
		/// </summary>
		internal object SavedState
	    {
		    get
		    {
			    // Each read returns a new stack holding a copy of the state, so derived classes
			    // that override PushState can add their own matrices and PopState has to remove
			    // them in reverse order.
			    Stack matricesStack = new Stack();
			    PushState(matricesStack);
			    return matricesStack;
		    }
		    set
		    {
			    PopState((Stack) value);
		    }
		}

		internal virtual void PushState(Stack a)
		{
			a.Push(state);
		}

		internal virtual void PopState(Stack a)
		{
			state = (ProjectionRenderer.ViewState)a.Pop();
		}
	    #endregion

		private ProjectionRenderer.ViewState state;

	    #endregion

    }
}
