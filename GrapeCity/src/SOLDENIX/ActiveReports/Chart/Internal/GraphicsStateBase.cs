/*
 * Holds the 3D view and drawing state for chart rendering in one struct and forwards drawing calls
 * to abstract hooks that a concrete renderer supplies. Setters of the state-backed properties,
 * other than UseMapper, mark the state uncommitted. The next call to SetVectors, CheckVisible or
 * CheckInsideVisible then validates the clip and bar sizes and calls CommitState once. Each draw
 * helper passes its styles through the current style applier, with the UseMapper flag, before
 * reaching its abstract counterpart. The whole state struct can be saved and restored through a
 * stack, which RenderScope wraps for use in a using block, and GeometryUtil adds static helpers
 * for averaging colors and measuring point bounds.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System;
	using System.Collections;
	using System.Drawing;

	using GrapeCity.ActiveReports.Chart.Graphics;
	using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

	internal abstract class GraphicsStateBase
	{
		#region Fields

		/// <summary>
		/// Held by value, so PushState stores a boxed copy and PopState swaps in a whole earlier
		/// snapshot, including IsCommitted and HasVectors.
		/// </summary>
		private StateData state;

		/// <summary>
		/// Kept outside StateData, so PushState, PopState and RenderScope neither save nor restore
		/// it.
		/// </summary>
		private IStyleApplier styleApplier = PassThroughMonochromeMapper.Instance;

		#endregion

		#region ctor

		/// <summary>
		/// state is a field, so Initialize changes the live struct rather than a copy.
		/// </summary>
		protected GraphicsStateBase()
		{
			this.state = new();
			state.Initialize();
		}

		#endregion

		#region Abstract members

		protected abstract void ApplyAntiAlias(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode p0);

		protected abstract void ClearAntiAlias();

		protected abstract void CommitState();

		internal abstract void SetClip(System.Drawing.RectangleF p0);

		internal abstract void ResetDrawing();

		internal abstract void EndDrawing();

		internal abstract void DrawMouseHandler(GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler p0);

		internal abstract void DrawMouseHandler(GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler p0, GrapeCity.ActiveReports.Chart.Graphics.DrawParams p1);

		internal abstract System.Drawing.PointF[] GetPolygon(TextLabel2 p0, bool p1 = false);

		protected abstract void RenderCollection(System.Collections.ICollection p0);

		protected abstract void DrawPolyline(GrapeCity.ActiveReports.Chart.Graphics.Line p0, System.Drawing.PointF[] p1, bool p2, bool p3, GrapeCity.ActiveReports.Drawing.LineJoin p4, bool p5);

		protected abstract void DrawMarker(GrapeCity.ActiveReports.Chart.Graphics.Line p0, System.Drawing.PointF p1, float p2, float p3);

		protected abstract void DrawStrokedPath(GrapeCity.ActiveReports.Chart.Graphics.Line p0, float p1, System.Drawing.PointF[] p2);

		protected abstract void DrawBackdropPolygon(GrapeCity.ActiveReports.Chart.Graphics.Line p0, GrapeCity.ActiveReports.Chart.Graphics.Backdrop p1, System.Drawing.PointF[] p2);

		protected abstract void DrawBackdropGradient(GrapeCity.ActiveReports.Chart.Graphics.Line p0, GrapeCity.ActiveReports.Chart.Graphics.Backdrop p1, System.Drawing.PointF p2, System.Drawing.RectangleF p3, float p4, float p5, float p6, float p7);

		protected abstract void DrawBackdropRadial(GrapeCity.ActiveReports.Chart.Graphics.Line p0, GrapeCity.ActiveReports.Chart.Graphics.Backdrop p1, System.Drawing.PointF p2, float p3, float p4, float p5, float p6, float p7, float p8);

		protected abstract void DrawBackdropPath(GrapeCity.ActiveReports.Chart.Graphics.Line p0, GrapeCity.ActiveReports.Chart.Graphics.Backdrop p1, float p2, float p3, System.Drawing.PointF[] p4);

		protected abstract void DrawTextLabel(GrapeCity.ActiveReports.Chart.Graphics.TextStyle p0, System.Drawing.PointF p1, string p2, GrapeCity.ActiveReports.Chart.Graphics.Line p3, GrapeCity.ActiveReports.Chart.Graphics.Backdrop p4, bool p5);

		protected abstract void FillBackdropPath(GrapeCity.ActiveReports.Chart.Graphics.Backdrop p0, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath p1);

		protected abstract Vector3 GetTransform();

		protected abstract bool IsVisible(Vector3 p0);

		protected abstract bool IsInside(Vector3 p0, Vector3 p1, Vector3 p2);

		internal abstract System.Drawing.PointF[] TransformPoints(System.Drawing.PointF[] p0);

		#endregion

		#region State

		/// <summary>
		/// Changing BarSize, like the view setters below, clears IsCommitted so the next
		/// EnsureCommitted revalidates and commits again.
		/// </summary>
		public GrapeCity.ActiveReports.Chart.Graphics.Bar BarSize { get => state.BarSize; set { state.IsCommitted = false; state.BarSize = value; } }

		public virtual Rectangle ClipBounds { get => state.ClipBounds; set { state.IsCommitted = false; state.ClipBounds = value; } }

		public float Pitch { get => state.Pitch; set { state.IsCommitted = false; state.Pitch = value; } }

		public float Yaw { get => state.Yaw; set { state.IsCommitted = false; state.Yaw = value; } }

		public float Roll { get => state.Roll; set { state.IsCommitted = false; state.Roll = value; } }

		public float Zoom { get => state.Zoom; set { state.IsCommitted = false; state.Zoom = value; } }

		public float Distance { get => state.Distance; set { state.IsCommitted = false; state.Distance = value; } }

		public ProjectionType Projection { get => state.Projection; set { state.Projection = value; state.IsCommitted = false; } }

		/// <summary>
		/// The vector getters throw InvalidOperationException until SetVectors has run; restoring
		/// an earlier snapshot can clear HasVectors again.
		/// </summary>
		internal Vector3 FirstVector { get { if (!state.HasVectors) throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(17573)); return state.FirstVector; } }

		internal Vector3 SecondVector { get { if (!state.HasVectors) throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(17483)); return state.SecondVector; } }

		internal Vector3 ThirdVector { get { if (!state.HasVectors) throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(17488)); return state.ThirdVector; } }

		internal Vector3 CrossVector
		{
			get
			{
				if (!state.HasVectors)
					throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(17510));

				// IsReversed swaps the operands of ^, the same flag that inverts
				// CheckInsideVisible, so both results that depend on orientation change together.
				var result = IsReversed ? state.ThirdVector ^ state.SecondVector : state.SecondVector ^ state.ThirdVector;
				return result;
			}
		}

		internal bool IsReversed { get => state.IsReversed; set { state.IsReversed = value;  state.IsCommitted = false; } }

		/// <summary>
		/// Accepts 0 to 1 inclusive; a value outside throws before IsCommitted or Opacity is
		/// touched, so setting 1.5 leaves the old opacity in place.
		/// </summary>
		public float Opacity { get => state.Opacity; set { if (value < 0f || value > 1f) throw new System.ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(17425), ResourceStringTable.GetResourceString(17467)); state.IsCommitted = false; state.Opacity = value;} }

		/// <summary>
		/// NormalizedDirection is recomputed on every set by dividing by the length, keeping the
		/// same relation as the pair Initialize sets, (0,0,1000) with (0,0,1).
		/// </summary>
		public Vector3 Direction2 { get => state.Direction;  set { state.IsCommitted = false; state.Direction = value; state.NormalizedDirection = state.Direction/state.Direction.Length; } }

		public Vector3 NormalizedDirection { get => state.NormalizedDirection; }

		public bool ShowFaces { get => state.ShowFaces; set { state.IsCommitted = false; state.ShowFaces = value; } }

		/// <summary>
		/// Unlike the other setters this leaves IsCommitted alone, because the flag only steers
		/// ApplyStyle in the draw helpers; it is still saved and restored with the state.
		/// </summary>
		internal bool UseMapper { get => state.UseMapper; set { state.UseMapper = value; } }

		internal IStyleApplier Mapper
		{
			get { return styleApplier; }

			// Null falls back to the pass-through instance, so styleApplier is never null and the
			// draw helpers call ApplyStyle without checks.
			set { this.styleApplier = (value == null) ? PassThroughMonochromeMapper.Instance : value; }
		}

		#endregion

		#region Draw

		/// <summary>
		/// Mode None skips the hook, so callers must pass the same mode to RestoreAntiAliasMode to
		/// keep ApplyAntiAlias and ClearAntiAlias paired.
		/// </summary>
		internal void ApplyAntiAliasMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode by)
		{
			if (by != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.None)
				ApplyAntiAlias(by);
		}

		internal void RestoreAntiAliasMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode by)
		{
			if (by != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.None)
				ClearAntiAlias();
		}

		/// <summary>
		/// Rejects an empty clip rectangle and a Bar whose three sizes are all zero, which is the
		/// state right after construction.
		/// </summary>
		private void ValidateSizes()
		{
			if (state.ClipBounds.IsEmpty)
				throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(17407));

			if (state.BarSize.IsEmpty)
				throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(17285));
		}

		/// <summary>
		/// The flag is set only after CommitState returns, so if validation or the commit throws,
		/// the next call tries again.
		/// </summary>
		private void EnsureCommitted()
		{
			if (!state.IsCommitted)
			{
				this.ValidateSizes();
				this.CommitState();
				this.state.IsCommitted = true;
			}
		}

		/// <summary>
		/// Commits pending view changes before storing the vectors; later setter calls do not clear
		/// HasVectors, so the vectors stay readable. Returns true here.
		/// </summary>
		public virtual bool SetVectors(Vector3 by, Vector3 cb, Vector3 cc)
		{
			this.EnsureCommitted();
			this.state.HasVectors = true;
			this.state.FirstVector = by;
			this.state.SecondVector = cb;
			this.state.ThirdVector = cc;

			return true;
		}

		/// <summary>
		/// Builds DrawParams with a null Context, so a handler drawn this way gets only the item
		/// index and no point transformer.
		/// </summary>
		internal void DrawHandlerItem(GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler by, int cb)
		{
			this.DrawMouseHandler(by, new GrapeCity.ActiveReports.Chart.Graphics.DrawParams(cb, null));
		}

		/// <summary>
		/// A null shape is ignored; otherwise it is wrapped in a one-element array so single shapes
		/// and collections reach RenderCollection the same way.
		/// </summary>
		internal void DrawObject(ShapeBase2 by)
		{
			if (by != null)
				DrawCollection(new ShapeBase2[] { by });
		}

		internal void DrawCollection(System.Collections.ICollection by)
		{
			this.RenderCollection(by);
		}

		/// <summary>
		/// DrawLine and DrawLineWithJoin pass true as the fourth flag; DrawRoundedLine then forces
		/// a round join and a true last flag, while DrawLineJoin keeps the caller's join and last
		/// flag.
		/// </summary>
		internal void DrawLine(GrapeCity.ActiveReports.Chart.Graphics.Line by, System.Drawing.PointF[] cb, bool cc) => DrawRoundedLine(by, cb, cc, true);

		internal void DrawLineWithJoin(
			GrapeCity.ActiveReports.Chart.Graphics.Line by, System.Drawing.PointF[] cb, bool cc,
			GrapeCity.ActiveReports.Drawing.LineJoin cd) => DrawLineJoin(by, cb, cc, true, cd);

		internal void DrawRoundedLine(
			GrapeCity.ActiveReports.Chart.Graphics.Line by, System.Drawing.PointF[] cb, bool cc,
			bool cd)
		{
			this.DrawPolyline(
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb, cc, cd,
				GrapeCity.ActiveReports.Drawing.LineJoin.Round,
				true);
		}

		internal void DrawLineJoin(
			GrapeCity.ActiveReports.Chart.Graphics.Line by, System.Drawing.PointF[] cb, bool cc,
			bool cd,
			GrapeCity.ActiveReports.Drawing.LineJoin ce,
			bool cg = true)
		{
			this.DrawPolyline(
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb, cc, cd, ce, cg);
		}

		internal void DrawMarkerAt(
			GrapeCity.ActiveReports.Chart.Graphics.Line by, System.Drawing.PointF cb,
			float cc, float cd)
		{
			this.DrawMarker(
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb, cc, cd);
		}

		internal void DrawStrokeWidth(
			GrapeCity.ActiveReports.Chart.Graphics.Line by, float cb,
			System.Drawing.PointF[] cc)
		{
			this.DrawStrokedPath(
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb, cc);
		}

		/// <summary>
		/// The outline carries no Line style: DrawBackdropPolygon gets null as its first argument
		/// and only the mapped backdrop.
		/// </summary>
		internal void DrawBackdropOutline(GrapeCity.ActiveReports.Chart.Graphics.Backdrop by, System.Drawing.PointF[] cb)
		{
			this.DrawBackdropPolygon(
				null,
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb);
		}

		internal void DrawBackdropGradientFill(
			GrapeCity.ActiveReports.Chart.Graphics.Line by,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop cb, System.Drawing.PointF cc, System.Drawing.RectangleF cd,
			float ce, float cg, float ch, float ci)
		{
			var cp = cb;
			// A gradient backdrop is replaced by a new solid backdrop of its first color, fitted
			// to the original's picture bounds; the caller's backdrop is left unchanged, and null
			// passes through as is.
			if (cb is not null && cb.GraphicsStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
			{
				cp = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(cb.GraphicsColor1);
				cp.FitToRectangle(cb.PictureBounds);
			}

			this.DrawBackdropGradient(
				styleApplier.ApplyStyle(by, this.UseMapper),
				styleApplier.ApplyStyle(cp, this.UseMapper),
				cc, cd, ce, cg, ch, ci);
		}

		internal void DrawBackdropRadialFill(
			GrapeCity.ActiveReports.Chart.Graphics.Line by,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop cb, System.Drawing.PointF cc, float cd,
			float ce, float cg, float ch, float ci,
			float cp, bool cr)
		{
			var cs = cb;
			// When cr is true, cb is read without a null test, so it must be non-null then; a
			// gradient other than FromCenter or FromCorner becomes a solid backdrop of its first
			// color, with no refit to bounds.
			if (cr
				&& cb.GraphicsStyle == BackdropStyle.Gradient
				&& cb.Gradient != GradientType.FromCenter
				&& cb.Gradient != GradientType.FromCorner)
			{
				cs = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(cb.GraphicsColor1);
			}

			this.DrawBackdropRadial(
				styleApplier.ApplyStyle(by, this.UseMapper),
				styleApplier.ApplyStyle(cs, this.UseMapper),
				cc, cd, ce, cg, ch, ci, cp);
		}

		internal void DrawBackdropPathFill(
			GrapeCity.ActiveReports.Chart.Graphics.Line by,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop cb, float cc, float cd,
			System.Drawing.PointF[] ce)
		{
			this.DrawBackdropPath(
				styleApplier.ApplyStyle(by, this.UseMapper),
				styleApplier.ApplyStyle(cb, this.UseMapper),
				cc, cd, ce);
		}

		/// <summary>
		/// The text style and backdrop are mapped, but the border Line cd is passed as given,
		/// unlike the helpers above that map their Line.
		/// </summary>
		internal void DrawLabel(
			GrapeCity.ActiveReports.Chart.Graphics.TextStyle by, System.Drawing.PointF cb, string cc,
			GrapeCity.ActiveReports.Chart.Graphics.Line cd, GrapeCity.ActiveReports.Chart.Graphics.Backdrop ce, bool cg = true)
		{
			this.DrawTextLabel(
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb, cc,
				cd,
				styleApplier.ApplyStyle(ce, this.UseMapper), cg);
		}

		internal void DrawBackdropClipPath(GrapeCity.ActiveReports.Chart.Graphics.Backdrop by, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath cb)
		{
			this.FillBackdropPath(
				styleApplier.ApplyStyle(by, this.UseMapper),
				cb);
		}

		#endregion

		#region HitTest

		/// <summary>
		/// Forwards to GetTransform without calling EnsureCommitted, unlike the two checks below.
		/// </summary>
		public Vector3 GetTransformMatrix()
		{
			return GetTransform();
		}

		public bool CheckVisible(Vector3 by)
		{
			this.EnsureCommitted();
			return IsVisible(by);
		}

		public bool CheckInsideVisible(Vector3 by, Vector3 cb, Vector3 cc)
		{
			this.EnsureCommitted();
			// XOR with IsReversed turns the hook's answer around when reversed: true becomes false
			// and false becomes true.
			return IsInside(by, cb, cc) ^ this.IsReversed;
		}

		#endregion

		#region Current state

		/// <summary>
		/// Each read builds a new Stack holding one snapshot, and assigning it back pops that
		/// snapshot, so each saved value restores only once.
		/// </summary>
		internal object SavedState
		{
			get
			{
				Stack stack = new Stack();
				this.PushState(stack);
				return stack;
			}

			set
			{
				this.PopState((Stack)value);
			}
		}

		/// <summary>
		/// Overrides must push and pop matching items in reverse order, because SavedState pairs
		/// one PushState with one PopState on the same stack.
		/// </summary>
		internal virtual void PushState(Stack by)
		{
			by.Push(state);
		}

		internal virtual void PopState(Stack by)
		{
			state = (StateData)by.Pop();
		}

		#endregion

		/// <summary>
		/// Takes a snapshot of the owner's state on construction and writes it back on Dispose,
		/// undoing property changes made in between; the owner is then nulled so a second Dispose
		/// does nothing.
		/// </summary>
		internal sealed class RenderScope : System.IDisposable
		{
			private GraphicsStateBase owner;
			private object savedState;

			public RenderScope(GraphicsStateBase by)
			{
				this.owner = by;
				this.savedState = by.SavedState;
			}

			public void Dispose()
			{
				if (this.owner != null)
				{
					this.owner.SavedState = this.savedState;
					this.savedState = null;
					this.owner = null;
				}
			}
		}

		/// <summary>
		/// Plain public data; only the property wrappers on GraphicsStateBase clear IsCommitted.
		/// </summary>
		private struct StateData
		{
			public bool IsCommitted;

			public Rectangle ClipBounds;

			public GrapeCity.ActiveReports.Chart.Graphics.Bar BarSize;

			public float Pitch;

			public float Yaw;

			public float Roll;

			public float Zoom;

			public float Distance;

			public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType Projection;

			public bool HasVectors;

			public Vector3 SecondVector;

			public Vector3 ThirdVector;

			public Vector3 FirstVector;

			public bool IsReversed;

			public bool ShowFaces;

			public float Opacity;

			public Vector3 Direction;

			public Vector3 NormalizedDirection;

			public bool UseMapper;

			/// <summary>
			/// Sets only the non-zero defaults; Zoom, Opacity, angles, ClipBounds and BarSize stay
			/// zero, so ValidateSizes fails until ClipBounds and BarSize are assigned.
			/// </summary>
			internal void Initialize()
			{
				this.Projection = default(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType);
				this.Distance = 50;
				this.ShowFaces = true;
				this.Direction = new Vector3(0, 0, 1000);
				this.NormalizedDirection = new Vector3(0, 0, 1);
			}
		}
	}

	/// <summary>
	/// Stateless static helpers over colors and point arrays.
	/// </summary>
	internal sealed class GeometryUtil
	{
		/// <summary>
		/// Each channel is summed as a float and divided by the count, truncating: R values 10 and
		/// 15 give 12. An empty array gives Color.Empty.
		/// </summary>
		public static Color AverageColor(Color[] by)
		{
			if (by.Length == 0)
				return Color.Empty;

			float cb = 0, cc = 0, cd = 0, ce = 0;
			foreach (var cg in by)
			{
				cb += cg.R;
				cc += cg.G;
				cd += cg.B;
				ce += cg.A;
			}
			return Color.FromArgb((int)(ce / by.Length), (int)(cb / by.Length), (int)(cc / by.Length), (int)(cd / by.Length));
		}

		#region C-Arrays

		/// <summary>
		/// Finds the min and max of X and Y in one pass: points (1,5) and (4,2) give x 1, y 2,
		/// width 3, height 3. A single point gives zero size, and null or empty input gives an
		/// empty rectangle.
		/// </summary>
		public static System.Drawing.RectangleF GetBounds(System.Drawing.PointF[] by)
		{
			if (by == null || by.Length == 0)
				return Rectangle.Empty;

			float cb = by[0].X, cc = by[0].X, cd = by[0].Y, ce = by[0].Y;
			foreach (var cg in by)
			{
				if (cg.X < cb)
					cb = cg.X;

				if (cg.X > cc)
					cc = cg.X;

				if (cg.Y < cd)
					cd = cg.Y;

				if (cg.Y > ce)
					ce = cg.Y;
			}
			return new RectangleF(cb, cd, cc - cb, ce - cd);
		}

		/// <summary>
		/// Requires exactly four points, otherwise it throws ArgumentException; the result matches
		/// what GetBounds gives for the same four points.
		/// </summary>
		public static System.Drawing.RectangleF GetQuadBounds(System.Drawing.PointF[] by)
		{
			if (by.Length != 4)
				throw new System.ArgumentException(ResourceStringTable.GetResourceString(17232));

			float cb = Math.Min(Math.Min(by[0].X, by[1].X), Math.Min(by[2].X, by[3].X));
			float cc = Math.Max(Math.Max(by[0].X, by[1].X), Math.Max(by[2].X, by[3].X));
			float cd = Math.Min(Math.Min(by[0].Y, by[1].Y), Math.Min(by[2].Y, by[3].Y));
			float ce = Math.Max(Math.Max(by[0].Y, by[1].Y), Math.Max(by[2].Y, by[3].Y));

			return new RectangleF(cb, cd, cc - cb, ce - cd);
		}

		#endregion  // C-Arrays
	}
}
