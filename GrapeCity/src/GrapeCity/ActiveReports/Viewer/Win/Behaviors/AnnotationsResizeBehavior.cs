/*
 * Resizes all selected annotations together when the user drags one of the eight edge or corner
 * handles on the annotation layer. Mouse down hit-tests the layer and records the page-space start
 * point and the handle. It also pairs each selected annotation with its bounds and captures the
 * host. Each later move measures the total delta from that start point and applies it again to the
 * recorded bounds. Mouse up clears this state and releases capture. All annotations share one
 * delta, shortened to what the most constrained one allows, so none collapses below zero size or
 * crosses a page edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal class AnnotationsResizeBehavior : BehaviorBase
	{
		/// <summary>
		/// Annotations being resized, each paired with its bounds at mouse down; filled in
		/// OnMouseDown and cleared in OnMouseUp.
		/// </summary>
		private readonly List<AnnotationBounds> _affectedControls = new List<AnnotationBounds>();
		private readonly Func<AnnotationLayerViewModel> _annotationsLayer;
		private readonly Func<bool> _canActivate;
		private readonly ViewerModel _viewer;

		private bool _active;
		private PointF _startPointInPage;
		private AdornerHandleType _activeHandle;

		private readonly BehavioralView _view;
		private readonly IBehaviorsHost _host;

		public AnnotationsResizeBehavior(Func<bool> canActivate,
			Func<AnnotationLayerViewModel> annotationLayerViewModel,
			Action<Action<ViewerModel, ReportPaneModel>> getModels,
			BehavioralView view, IBehaviorsHost host)
		{
			if (canActivate == null)
				throw new ArgumentNullException(nameof(canActivate));
			if (annotationLayerViewModel == null)
				throw new ArgumentNullException(nameof(annotationLayerViewModel));
			if (getModels == null)
				throw new ArgumentNullException(nameof(getModels));
			if (view == null)
				throw new ArgumentNullException(nameof(view));
			if (host == null)
				throw new ArgumentNullException(nameof(host));

			_canActivate = canActivate;
			_annotationsLayer = annotationLayerViewModel;
			_view = view;
			_host = host;

			ViewerModel rep = null;
			// Relies on getModels invoking the callback before it returns; if it does not, or
			// passes a null model, rep stays null and the constructor throws.
			getModels.Invoke((viewerModel, _) => rep = viewerModel);
			_viewer = rep;
			if (_viewer == null)
				throw new ArgumentNullException("viewerModel");
		}

		/// <summary>
		/// Starts a drag only for an unhandled left press on a resize handle while no behavior
		/// holds capture.
		/// </summary>
		public override void OnMouseDown(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;
			if (!_canActivate())
				return;
			if (e.Button != MouseButtons.Left)
				return;
			var hti = _view.HitTest(e.X, e.Y);
			if (hti.IsEmpty)
				return;
			// With a null argument BehaviorsGroup reports whether any behavior holds capture, so a
			// press during another drag is ignored.
			if (_host.IsCaptured(null))
				return;

			// The annotation layer is hit-tested in page coordinates, not view pixels.
			var p = PagePointFromView(hti.Point);
			var layer = _annotationsLayer();
			var layerHTI = layer.HitTest(p.X, p.Y);
			if (layerHTI.IsEmpty || !AdornerTypeAcceptable(layerHTI.Handle))
				return;

			_startPointInPage = p;
			_activeHandle = layerHTI.Handle;

			_affectedControls.Clear();
			_affectedControls.AddRange(_viewer.Annotations.Selection.Items.Select(item => new AnnotationBounds(item)));

			_active = true;
			e.Handled = true;
			e.CursorUpdated = true;
			_view.Cursor = GetCursor(_activeHandle);
			// Capturing pins this behavior in the host, so it sees later moves and the mouse up
			// before other behaviors.
			_host.Capture(this, true);
		}

		public override void OnMouseMove(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;

			// While dragging, the delta is measured from the mouse-down point, not from the
			// previous move, so moves do not pile up.
			if (_active)
			{
				// Setting CursorUpdated, like Handled, stops BehaviorsGroup from passing this move
				// on to later behaviors.
				e.CursorUpdated = true;
				var h = _view.HitTest(e.X, e.Y);
				if (!h.IsEmpty)
				{
					var p = PagePointFromView(h.Point);
					var delta = new Size(p.X - _startPointInPage.X, p.Y - _startPointInPage.Y);
					// Normalize drops the axis an edge handle does not control; e.g. MiddleRight
					// with a drag of (0.5, 0.3) resizes by (0.5, 0).
					DoResize(_affectedControls, Normalize(delta, _activeHandle), _view.PageSizeInInches, _activeHandle);
				}
				e.Handled = true;
			}
			else
			{
				// When no drag is in progress, this only updates the cursor while hovering over a
				// resize handle.
				if (!_canActivate())
					return;

				var h = _view.HitTest(e.X, e.Y);
				var p = PagePointFromView(h.Point);
				var layer = _annotationsLayer();
				var layerHTI = layer.HitTest(p.X, p.Y);

				if (AdornerTypeAcceptable(layerHTI.Handle))
				{
					_view.Cursor = GetCursor(layerHTI.Handle);
					e.CursorUpdated = true;
				}
			}
		}

		/// <summary>
		/// Ends the drag whatever Handled says, resetting all drag state and releasing capture;
		/// does nothing when no drag is in progress.
		/// </summary>
		public override void OnMouseUp(BehaviorMouseEventArgs e)
		{
			if (_active)
			{
				e.Handled = true;
				_active = false;
				_startPointInPage = PointF.Empty;
				_activeHandle = AdornerHandleType.None;
				_affectedControls.Clear();
				_host.Release(this);
				e.CursorUpdated = true;
			}
		}

		/// <summary>
		/// Each annotation's candidate bounds yield a clamped delta, and the aggregate keeps, per
		/// axis, the delta of smallest magnitude, starting from the requested one. That single
		/// delta is then applied to every recorded rectangle, so the group stays in step and the
		/// tightest annotation sets the limit. Example: if one annotation can grow 0.5 to the right
		/// and another 2, a requested width delta of 1 becomes 0.5 for both.
		/// </summary>
		private static void DoResize(List<AnnotationBounds> annotationBounds, Size delta, Size pageSize,
			AdornerHandleType resizeKind)
		{
			var effectiveDelta = annotationBounds.Select(item => item.Bounds)
				.Select(bounds => CalcDelta(CalcNewBounds(bounds, delta, resizeKind), delta, pageSize))
				.Aggregate(delta, (current, rect) => new Size(AbsMin(current.Width, rect.Width), AbsMin(current.Height, rect.Height)));

			annotationBounds.ForEach(item =>
				item.Annotation.Bounds = CalcNewBounds(item.Bounds, effectiveDelta, resizeKind));
		}

		/// <summary>
		/// Returns the value nearer zero with its sign; on equal magnitudes returns second.
		/// </summary>
		private static double AbsMin(double first, double second)
		{
			if (Math.Abs(first) < Math.Abs(second))
				return first;
			return second;
		}

		/// <summary>
		/// Takes the candidate bounds and returns a Rect whose Width and Height hold the allowed
		/// deltas, not a size. The delta is shortened by the overshoot for a collapsed size, then
		/// for an edge at or past the page's left or top, then for an edge at or past the right or
		/// bottom. Example: page width 8.5, X 7, width 1, BottomRight, delta 1 gives candidate
		/// right 9; the first two checks keep 1 and the last cuts it by 0.5 to 0.5.
		/// </summary>
		private static Rect CalcDelta(Rect curr, Size finalDelta, Size pageSize)
		{
			double right = AdjustDelta(curr.Width, 0, finalDelta.Width);
			double bottom = AdjustDelta(curr.Height, 0, finalDelta.Height);
			right = AdjustDelta(curr.Left, 0, right);
			bottom = AdjustDelta(curr.Top, 0, bottom);
			right = AdjustDelta(pageSize.Width, curr.Right, right);
			bottom = AdjustDelta(pageSize.Height, curr.Bottom, bottom);
			return new Rect(curr.X, curr.Y, right, bottom);
		}

		/// <summary>
		/// When bound is at or below current, shortens delta by the overshoot current - bound;
		/// otherwise returns delta unchanged.
		/// </summary>
		private static double AdjustDelta(double bound, double current, double delta)
		{
			if (bound <= current)
				return ReduceByAbs(delta, current - bound);
			return delta;
		}

		/// <summary>
		/// Moves value toward zero by amount and keeps its sign: (-3, 1) gives -2, (3, 1) gives 2,
		/// and zero stays zero.
		/// </summary>
		private static double ReduceByAbs(double value, double amount)
		{
			return value - Math.Sign(value) * amount;
		}

		/// <summary>
		/// Only the eight edge and corner handles start a resize; Move, Rotate and the buttons are
		/// rejected here, which keeps CalcNewBounds from reaching its throw.
		/// </summary>
		private static bool AdornerTypeAcceptable(AdornerHandleType type)
		{
			switch (type)
			{
				case AdornerHandleType.TopLeft:
				case AdornerHandleType.TopCenter:
				case AdornerHandleType.TopRight:
				case AdornerHandleType.MiddleLeft:
				case AdornerHandleType.MiddleRight:
				case AdornerHandleType.BottomLeft:
				case AdornerHandleType.BottomCenter:
				case AdornerHandleType.BottomRight:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Right and bottom handles add the delta to width and height. Left and top handles move
		/// that edge while the opposite edge stays put, so a positive delta there shrinks the box.
		/// TopRight and BottomLeft mix the two rules, and any other handle throws.
		/// </summary>
		private static Rect CalcNewBounds(Rect bounds, Size delta, AdornerHandleType resizeKind)
		{
			switch (resizeKind)
			{
				case AdornerHandleType.MiddleRight:
				case AdornerHandleType.BottomCenter:
				case AdornerHandleType.BottomRight:
					return new Rect(bounds.X, bounds.Y, bounds.Width + delta.Width, bounds.Height + delta.Height);

				case AdornerHandleType.TopLeft:
				case AdornerHandleType.TopCenter:
				case AdornerHandleType.MiddleLeft:
					return Rect.FromLTRB(bounds.X + delta.Width, bounds.Y + delta.Height, bounds.Right, bounds.Bottom);

				case AdornerHandleType.TopRight:
					return Rect.FromLTRB(bounds.X, bounds.Y + delta.Height, bounds.Right + delta.Width, bounds.Bottom);

				case AdornerHandleType.BottomLeft:
					return Rect.FromLTRB(bounds.X + delta.Width, bounds.Top, bounds.Right, bounds.Bottom + delta.Height);
			}
			throw new ArgumentOutOfRangeException($"no bounds calculation for {resizeKind}");
		}

		/// <summary>
		/// Edge-center handles resize along one axis: TopCenter and BottomCenter zero the width
		/// delta, MiddleLeft and MiddleRight zero the height delta, and corners keep both.
		/// </summary>
		private static Size Normalize(Size sz, AdornerHandleType handle)
		{
			var result = sz;
			switch (handle)
			{
				case AdornerHandleType.TopCenter:
				case AdornerHandleType.BottomCenter:
					result = new Size(0, sz.Height);
					break;
				case AdornerHandleType.MiddleLeft:
				case AdornerHandleType.MiddleRight:
					result = new Size(sz.Width, 0);
					break;
			}
			return result;
		}

		/// <summary>
		/// Throws for any handle value not listed.
		/// </summary>
		private static Cursor GetCursor(AdornerHandleType type)
		{
			switch (type)
			{
				case AdornerHandleType.None:
				case AdornerHandleType.Rotate:
				case AdornerHandleType.PropertiesButton:
				case AdornerHandleType.RemoveButton:
					return Cursors.Arrow;

				case AdornerHandleType.Move:
					return Cursors.SizeAll;
				case AdornerHandleType.TopLeft:
				case AdornerHandleType.BottomRight:
					return Cursors.SizeNWSE;
				case AdornerHandleType.TopCenter:
				case AdornerHandleType.BottomCenter:
					return Cursors.SizeNS;
				case AdornerHandleType.TopRight:
				case AdornerHandleType.BottomLeft:
					return Cursors.SizeNESW;
				case AdornerHandleType.MiddleLeft:
				case AdornerHandleType.MiddleRight:
					return Cursors.SizeWE;
			}
			throw new ArgumentOutOfRangeException("type");
		}

		/// <summary>
		/// DoResize treats Bounds as the pre-drag rectangle and adds the whole delta since mouse
		/// down to it.
		/// </summary>
		private class AnnotationBounds
		{
			public readonly AnnotationItem Annotation;
			public readonly Rect Bounds;

			public AnnotationBounds(AnnotationItem annot)
			{
				Annotation = annot;
				Bounds = annot.Bounds;
			}
		}
	}
}
