/*
 * Keeps the annotation selection in step with mouse clicks. A press is hit-tested against the
 * page, mapped to a page point, and then hit-tested against the annotation layer. Only the move
 * area of an annotation counts as a clicked annotation. Resize, rotate and button handles leave
 * both the selection and the event untouched. Clicking empty page clears the selection. A plain
 * click on an unselected annotation selects only that annotation. With an exact Ctrl or Shift
 * modifier, a click adds the annotation, or a left click removes it if it is already selected.
 * Hovering over any annotation on the page shows the move cursor.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal class AnnotationSingleSelectionBehavior : BehaviorBase
	{
		private readonly Func<bool> _canActivate;
		private ViewerModel _viewerModel;
		private readonly BehavioralView _view;
		private readonly ViewTypeViewModel _vm;

		public AnnotationSingleSelectionBehavior(Func<bool> hitTestingEnabled, BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, ViewTypeViewModel vm)
		{
			if (getModels == null)
			{
				throw new ArgumentNullException("getModels");
			}
			_canActivate = hitTestingEnabled;
			_view = view;
			_vm = vm;
			// Stores the viewer model passed to the callback. The pane model is ignored.
			getModels(
				(viewerModel, _) =>
				{
					_viewerModel = viewerModel;
				});
		}

		public override void OnMouseDown(BehaviorMouseEventArgs args)
		{
			// Only left and right presses that no earlier behavior has handled are considered.
			if (args.Handled || !_canActivate() || (args.Button != MouseButtons.Left && args.Button != MouseButtons.Right))
			{
				return;
			}
			var hitInfo = _view.HitTest(args.X, args.Y);
			if (hitInfo.IsEmpty)
			{
				return;
			}

			var pointInDocument = PagePointFromView(hitInfo.Point);
			var handleHitInfo = _vm.AnnotationLayer.HitTest(pointInDocument.X, pointInDocument.Y);
			AnnotationItem annotationUnderMouse = null;
			// An empty layer hit leaves annotationUnderMouse null, so the code below clears the
			// selection.
			if (!handleHitInfo.IsEmpty)
			{
				switch (handleHitInfo.Handle)
				{
					case AdornerHandleType.Rotate:
					case AdornerHandleType.TopLeft:
					case AdornerHandleType.TopCenter:
					case AdornerHandleType.TopRight:
					case AdornerHandleType.MiddleLeft:
					case AdornerHandleType.MiddleRight:
					case AdornerHandleType.BottomLeft:
					case AdornerHandleType.BottomCenter:
					case AdornerHandleType.BottomRight:
					case AdornerHandleType.PropertiesButton:
					case AdornerHandleType.RemoveButton:
						// Returns without setting Handled, so the behaviors that own these handles
						// still receive the press.
						return;
					case AdornerHandleType.None:
						annotationUnderMouse = null;
						break;
					case AdornerHandleType.Move:
						annotationUnderMouse = handleHitInfo.Item;
						break;
				}
			}

			if (annotationUnderMouse == null)
			{
				// Clearing the selection does not mark the event handled.
				_viewerModel.Annotations.ClearSelection();
				return;
			}
			args.Handled = true;
			var contains = _viewerModel.Annotations.Selection.Items.Contains(annotationUnderMouse);
			// The whole ModifierKeys value must match one array entry, so Ctrl+Shift is not an
			// append key and behaves like a plain click.
			if (AppendKeys.Contains(args.ModifierKeys))
			{
				if (!contains)
				{
					// Union adds the item once. The selection's page becomes the clicked page.
					_viewerModel.Annotations.ReplaceSelection(hitInfo.PageIndex, _viewerModel.Annotations.Selection.Items.Union(new[] { annotationUnderMouse }));
				}
				else
				{
					// A right click on an item that is already selected, with an append key, keeps
					// the selection as it is.
					if (args.Button == MouseButtons.Left)
					{
						_viewerModel.Annotations.ReplaceSelection(hitInfo.PageIndex, _viewerModel.Annotations.Selection.Items.Where(a => !ReferenceEquals(a, annotationUnderMouse)).ToArray());
					}
				}
			}
			else
			{
				// An already selected item keeps the whole multi-selection, so a following drag
				// can move all the selected items.
				if (!contains)
				{
					_viewerModel.Annotations.ReplaceSelection(hitInfo.PageIndex, annotationUnderMouse);
				}
			}
		}

		public override void OnMouseMove(BehaviorMouseEventArgs args)
		{
			if (args.Handled || !_canActivate())
			{
				return;
			}
			var hitInfo = _view.HitTest(args.X, args.Y);
			if (hitInfo.IsEmpty)
			{
				return;
			}
			var pointInDocument = PagePointFromView(hitInfo.Point);
			// Tests item bounds directly instead of layer handles, so the cursor changes over any
			// annotation, selected or not.
			var handleHitInfo = _viewerModel.Annotations.GetPageSafe(hitInfo.PageIndex).Items
				.Where(a=>a.Bounds.Contains(pointInDocument.X, pointInDocument.Y));
			if (handleHitInfo != null && handleHitInfo.Count() > 0)
			{
				args.Handled = true;
				args.CursorUpdated = true;
				_view.Cursor = Cursors.SizeAll;
			}
		}

		private static readonly Keys[] AppendKeys = new [] { Keys.ControlKey, Keys.Control, Keys.ShiftKey, Keys.Shift };
	}
}
