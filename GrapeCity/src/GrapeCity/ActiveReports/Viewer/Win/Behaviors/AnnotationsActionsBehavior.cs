/*
 * Handles the annotation adorner's properties and remove buttons, the Delete key, and right-click
 * context menus. A left press on either button captures the behaviors host and records the handle
 * in `_activeHandle`. A left release over that same button runs the matching action, and any left
 * release then frees the capture and resets the handle. A right press on any handle attaches the
 * context menu, and every right release detaches it. Subclasses supply the dialog and the menu.
 * The model is fetched anew through GetModel for each action.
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
	internal abstract class AnnotationsActionsBehavior : BehaviorBase
	{
		private readonly BehavioralView _view;
		private readonly Action<Action<ViewerModel, ReportPaneModel>> _getModels;
		private readonly Func<bool> _canActivatePredicate;
		private readonly IBehaviorsHost _behaviorHost;
		/// <summary>
		/// Holds the button handle pressed with the left button. It is reset to None on left
		/// release. While it is not None, hovering does not change the cursor.
		/// </summary>
		private AdornerHandleType _activeHandle;
		private readonly ViewTypeViewModel _vm;


		public AnnotationsActionsBehavior(BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, Func<bool> canActivatePredicate, ViewTypeViewModel vm, IBehaviorsHost behavior)
		{
			if (view == null)
			{
				throw new ArgumentNullException(nameof(view));
			}

			if (getModels == null)
			{
				throw new ArgumentNullException(nameof(getModels));
			}

			if (canActivatePredicate == null)
			{
				throw new ArgumentNullException("activatePredicate");
			}

			if (behavior == null)
			{
				throw new ArgumentNullException(nameof(behavior));
			}

			_view = view;
			_getModels = getModels;
			_canActivatePredicate = canActivatePredicate;
			_vm = vm;
			_behaviorHost = behavior;
		}

		public override void OnMouseDown(BehaviorMouseEventArgs args)
		{
			// Handled events and buttons other than left and right are ignored.
			if (args.Handled || !_canActivatePredicate() || (args.Button != MouseButtons.Left && args.Button != MouseButtons.Right))
			{
				return;
			}

			var handleHitInfo = HitTest(args);
			if (args.Button == MouseButtons.Left)
			{
				if (handleHitInfo.Handle == AdornerHandleType.PropertiesButton || handleHitInfo.Handle == AdornerHandleType.RemoveButton)
				{
					// A press is ignored when some behavior already holds the capture.
					if (_behaviorHost.IsCaptured())
					{
						return;
					}
					args.Handled = true;
					_behaviorHost.Capture(this, true);
					_activeHandle = handleHitInfo.Handle;
				}
			}
			
			// Any handle qualifies here, including move and resize handles, not only the two
			// buttons.
			if (args.Button == MouseButtons.Right && handleHitInfo.Handle != AdornerHandleType.None)
			{
				AttachContextMenu(_view);
			}
		}

		public override void OnMouseMove(BehaviorMouseEventArgs args)
		{
			if (args.Handled)
			{
				return;
			}
			// While this behavior holds the capture, moves are marked handled, so behaviors that
			// check Handled first ignore them.
			if (_behaviorHost.IsCaptured(this))
			{
				args.Handled = true;
			}
			if (_activeHandle != AdornerHandleType.None)
			{
				return;
			}
			var handleHitInfo = HitTest(args);
			if (handleHitInfo.Handle == AdornerHandleType.PropertiesButton || handleHitInfo.Handle == AdornerHandleType.RemoveButton)
			{
				_view.Cursor = Cursors.Arrow;
				args.CursorUpdated = true;
				args.Handled = true;
			}
		}

		public override void OnMouseUp(BehaviorMouseEventArgs args)
		{
			// Detaching happens on every right release, before the active-handle check, so it runs
			// even when no button was pressed.
			if (args.Button == MouseButtons.Right)
			{
				DetachContextMenu(_view);
			}
			if (_activeHandle == AdornerHandleType.None || args.Button != MouseButtons.Left)
			{
				return;
			}

			var handleHitInfo = HitTest(args);
			var model = GetModel();
			// Both comparisons are required. Pressing one button and releasing over another, or
			// off the buttons, runs nothing.
			if (_activeHandle == handleHitInfo.Handle && handleHitInfo.Handle == AdornerHandleType.PropertiesButton)
			{
				ShowDialog(model, _view);
			}
			else if (_activeHandle == handleHitInfo.Handle && handleHitInfo.Handle == AdornerHandleType.RemoveButton)
			{
				RemoveSelectedItems(model);
			}

			// Capture is released and the state reset whether or not an action ran.
			args.Handled = true;
			_behaviorHost.Release(this);
			_activeHandle = AdornerHandleType.None;
		}

		/// <summary>
		/// Converts the view point to a page point. A point outside any page gives an empty hit
		/// without querying the layer.
		/// </summary>
		private AnnotationLayerViewModel.HitTestInfo HitTest(MouseEventArgs args)
		{
			var hitTestInfo = _view.HitTest(args.X, args.Y);
			if (hitTestInfo.IsEmpty)
			{
				return AnnotationLayerViewModel.HitTestInfo.CreateEmpty();
			}
			var pointInDocument = PagePointFromView(hitTestInfo.Point);
			return _vm.AnnotationLayer.HitTest(pointInDocument.X, pointInDocument.Y);
		}

		public override void ProcessCmdKey(BehaviorKeyboardEventArgs args)
		{
			if (args.Handled)
			{
				return;
			}
			var model = GetModel();
			// Delete is acted on only when something is selected. Otherwise the key passes through
			// unhandled.
			if (model.Selection.Items.Any())
			{
				if (args.Keys == Keys.Delete)
				{
					RemoveSelectedItems(model);
					args.Handled = true;
				}
			}
		}

		/// <summary>
		/// Copies the selection first, then removes each item from the page at Selection.PageIndex.
		/// This assumes every selected item lies on that one page. The selection is then cleared.
		/// </summary>
		protected static void RemoveSelectedItems(AnnotationBook model)
		{
			var selected = model.Selection.Items.ToArray();
			var pageItems = model.Pages[model.Selection.PageIndex].Items;
			foreach (var item in selected)
			{
				pageItems.Remove(item);
			}
			model.ClearSelection();
		}
		
		protected AnnotationBook GetModel()
		{
			// Starts from NullInstance, so callers get that object whenever the callback does not
			// supply a model.
			AnnotationBook model = AnnotationBook.NullInstance;
			_getModels((a, b) => model = a.Annotations);
			return model;
		}

		/// <summary>
		/// Subclasses show the properties UI for the current selection, owned by the given view.
		/// </summary>
		protected abstract void ShowDialog(AnnotationBook model, Control view);

		protected abstract void AttachContextMenu(Control view);
		protected abstract void DetachContextMenu(Control view);

		
	}
}
