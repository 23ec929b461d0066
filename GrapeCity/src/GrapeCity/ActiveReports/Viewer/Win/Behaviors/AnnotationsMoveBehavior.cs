/*
 * Drags the selected annotations across the page. A press first goes to an inner single-selection
 * behavior so the click updates the selection. A left press on the move handle of a selected item
 * then builds one processor from three parts: an accidental-movement detector, a page-bounds clamp
 * and one offset reaction per item. The press also captures the host. Later moves pass page points
 * to that processor until release clears it and frees the capture. The move cursor shows while
 * dragging or while hovering a move handle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal class AnnotationsMoveBehavior : BehaviorBase
	{
		/// <summary>
		/// The pixel distance a press must travel before the drag counts. It is divided by
		/// GraphicsPageView.ScreenResolution.X to turn it into page distance.
		/// </summary>
		const int UserAccidentalMoveBarrier = 4; // pixels

		private readonly Func<bool> _canActivate;
		private readonly Func<IEnumerable<AnnotationItem>> _selectedAnnotationsProvider;
		private readonly BehavioralView _view;
		private readonly IBehaviorsHost _host;
		private readonly Func<AnnotationLayerViewModel> _annotationsLayer;
		/// <summary>
		/// Shares the activation predicate, view, models and view model, so selection and moving
		/// judge the same click alike.
		/// </summary>
		private readonly AnnotationSingleSelectionBehavior _selectionBehavior;
		private bool _activated;
		private Action<PointF> _mouseMoveProcessor;

		public AnnotationsMoveBehavior(Func<bool> canActivate, Func<AnnotationLayerViewModel> annotationLayerProvider, Func<IEnumerable<AnnotationItem>> selectedAnnotationsProvider, BehavioralView view, 
			Action<Action<ViewerModel, ReportPaneModel>> getModels, IBehaviorsHost host, ViewTypeViewModel vm)
		{
			if (canActivate == null)
			{
				throw new ArgumentNullException(nameof(canActivate));
			}
			if (selectedAnnotationsProvider == null)
			{
				throw new ArgumentNullException(nameof(selectedAnnotationsProvider));
			}
			if (view == null)
			{
				throw new ArgumentNullException(nameof(view));
			}
			if (host == null)
			{
				throw new ArgumentNullException(nameof(host));
			}
			if (annotationLayerProvider == null)
			{
				throw new ArgumentNullException(nameof(annotationLayerProvider));
			}
			_selectedAnnotationsProvider = selectedAnnotationsProvider;
			_annotationsLayer = annotationLayerProvider;
			_canActivate = canActivate;
			_view = view;
			_host = host;
			_selectionBehavior = new AnnotationSingleSelectionBehavior(_canActivate, view, getModels, vm);
		}

		public override void OnMouseDown(BehaviorMouseEventArgs args)
		{
			// Check if it's a move handle
			if (args.Handled || (args.Button != MouseButtons.Left && args.Button != MouseButtons.Right))
			{
				return;
			}
			
			if (_host.IsCaptured(null))
			{
				return;
			}

			// Runs before the move check, so a click on an unselected item can already be in the
			// selection when the provider is read below.
			_selectionBehavior.OnMouseDown(args);

			if (args.Button != MouseButtons.Left)
			{
				return;
			}

			var hitInfo = _view.HitTest(args.X, args.Y);
			var pointInDocument = PagePointFromView(hitInfo.Point);
			var handleHitInfo = _annotationsLayer().HitTest(pointInDocument.X, pointInDocument.Y);

			if (_canActivate() && handleHitInfo.Handle == AdornerHandleType.Move)
			{
				// A move was initiated for the given object
				// Build list of selected annotations
				var selected = _selectedAnnotationsProvider().ToList();
				// No drag starts if the grabbed item is not selected, for example after a Ctrl
				// click has just deselected it.
				if(!selected.Contains(handleHitInfo.Item))
				{
					return;
				}

				// We begin moving
				var startPoint = pointInDocument;

				// The detector, clamp and reactions are all built from the press point and the
				// item bounds at press time.
				Func<PointF, bool> isNonAccidentalMove = CreateAccidentalMovementDetector(startPoint);

				Func<PointF, PointF> pageBoundsGuardian = CreatePageBoundsGuardian(startPoint, selected, _view.PageSizeInInches);

				var reactions = CreateReactions(startPoint, selected);
				// Moves are ignored until the threshold is crossed. After that, each point is
				// clamped and then applied to every item.
				_mouseMoveProcessor = point =>
				{
					if(!isNonAccidentalMove(point))
					{
						return;
					}

					var guardedPoint = pageBoundsGuardian(point);
					reactions.ForEach(action => action(guardedPoint));
				};

				args.Handled = true;
				_activated = true;
				_host.Capture(this, true);
			}
		}

		/// <summary>
		/// Only a release that ends an active drag is handled. Other releases pass through
		/// untouched.
		/// </summary>
		public override void OnMouseUp(BehaviorMouseEventArgs args)
		{
			// We are no longer moving the selection
			if (!_activated)
			{
				return;
			}
			_activated = false;
			args.Handled = true;
			_mouseMoveProcessor = null;
			_view.Cursor = Cursors.Default;
			_host.Release(this);
		}

		public override void OnMouseMove(BehaviorMouseEventArgs args)
		{
			if (args.Handled)
			{
				return;
			}

			var hitInfo = _view.HitTest(args.X, args.Y);
			var pointInDocument = PagePointFromView(hitInfo.Point);
			var handleHitInfo = _annotationsLayer().HitTest(pointInDocument.X, pointInDocument.Y);

			// The cursor changes while dragging, or on hover over a move handle if no earlier
			// behavior has already set the cursor.
			if (_activated || (!args.CursorUpdated && handleHitInfo.Handle == AdornerHandleType.Move && _canActivate()))
			{
				_view.Cursor = Cursors.SizeAll;
				args.CursorUpdated = true;
			}

			if (_activated)
			{
				_mouseMoveProcessor(pointInDocument);
				args.Handled = true;
			}
		}

		/// <summary>
		/// Each item keeps its offset from the press point. Example: a press at (3,4) on an item at
		/// Left 2, Top 3 gives offsets (1,1). A move to (5,6) then places it at (4,5), size
		/// unchanged. ToList computes the offsets at once, from the bounds at press time. Bounds
		/// are assigned only when they change.
		/// </summary>
		private static List<Action<PointF>> CreateReactions(PointF startPoint, IEnumerable<AnnotationItem> selected)
		{
			var reactions = selected.Select(item =>
			{
				var xOffset = startPoint.X - item.Bounds.Left;
				var yOffset = startPoint.Y - item.Bounds.Top;
				return (Action<PointF>) (point =>
				{
					var newRect = new Rect(point.X - xOffset, point.Y - yOffset, item.Bounds.Width, item.Bounds.Height);
					if (!newRect.Equals(item.Bounds))
					{
						item.Bounds = newRect;
					}
				});
			}).ToList();
			return reactions;
		}

		/// <summary>
		/// The flag latches. Once the pointer has gone past the barrier, returning near the start
		/// still counts as a real move.
		/// </summary>
		private static Func<PointF, bool> CreateAccidentalMovementDetector(PointF startPoint)
		{
			// It's easy to move something by mistake by simple click.
			// We must protect user from doing that.
			var moveBarrier = UserAccidentalMoveBarrier/GraphicsPageView.ScreenResolution.X;
			var accidentalMovementBarrierBreached = false;
			return point =>
			{
				var deltaX = (point.X - startPoint.X);
				var deltaY = (point.Y - startPoint.Y);

				accidentalMovementBarrierBreached |= Math.Abs(deltaX) > moveBarrier || Math.Abs(deltaY) > moveBarrier;
				return accidentalMovementBarrierBreached;
			};
		}

		

		/// <summary>
		/// Clamps the pointer so the union of all the selected bounds stays on the page. Example:
		/// on a page 8.5 wide with the union from 1 to 7.5, both side limits are 1. A press at x 4
		/// and a pointer at x 6 (delta 2) gives px 5, so the group moves 1 to the right.
		/// </summary>
		private static Func<PointF, PointF> CreatePageBoundsGuardian(PointF startPoint, IEnumerable<AnnotationItem> selected, GrapeCity.Viewer.Common.Size size)
		{
			// Prevent dragging the selection out of the page. We must check this for every item in the selection then.
			var selectionBounds =
				selected.Select(item => item.Bounds).Aggregate(Rect.Empty, (rect, progress) => MyUnion(rect, progress));

			var maxLeftDelta = (float) selectionBounds.Left;
			var maxRightDelta = (float) (size.Width - selectionBounds.Right);
			var maxUpDelta = (float) selectionBounds.Top;
			var maxDownDelta = (float) (size.Height - selectionBounds.Bottom);

			return point =>
			{
				var deltaX = point.X - startPoint.X;
				var deltaY = point.Y - startPoint.Y;

				var px = point.X;
				var py = point.Y;

				if (deltaX < 0)
				{
					if (Math.Abs(deltaX) > maxLeftDelta)
					{
						px = startPoint.X - maxLeftDelta;
					}
				}
				else if (deltaX > maxRightDelta)
				{
					px = startPoint.X + maxRightDelta;
				}

				if (deltaY < 0)
				{
					if (Math.Abs(deltaY) > maxUpDelta)
					{
						py = startPoint.Y - maxUpDelta;
					}
				}
				else if (deltaY > maxDownDelta)
				{
					py = startPoint.Y + maxDownDelta;
				}
				return new PointF(px, py);
			};
		}

		/// <summary>
		/// If either rectangle is empty, the other one is returned unchanged, so empty rectangles
		/// never enter Rect.Union.
		/// </summary>
		private static Rect MyUnion(Rect rect, Rect progress)
		{
			if (rect.IsEmpty)
			{
				return progress;
			}
			if (progress.IsEmpty)
			{
				return rect;
			}
			return Rect.Union(rect, progress);
		}
	}
}
