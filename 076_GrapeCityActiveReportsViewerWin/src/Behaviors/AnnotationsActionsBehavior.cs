/*
 * Base behavior that acts on the selected annotations through their Properties and Remove adorner
 * buttons, a right-click context menu and the Delete key. A left press on either button takes
 * capture through the host and records the handle. The matching release runs the action only if
 * the pointer is still over that same handle, and in every case it releases capture and clears the
 * record. While no press is active, hovering over those buttons forces an arrow cursor. Subclasses
 * supply the dialog and menu, and the annotation model is fetched through the getModels callback
 * on each use.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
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
        private readonly ViewTypeViewModel _vm;
        /// <summary>
        /// The handle pressed with the left button; None when no press is in progress. OnMouseDown
        /// sets it, and OnMouseUp reads it and then resets it.
        /// </summary>
        private AdornerHandleType _activeHandle;

        protected abstract void ShowDialog(AnnotationBook model, Control view);
        protected abstract void AttachContextMenu(Control view);
        protected abstract void DetachContextMenu(Control view);

        public AnnotationsActionsBehavior(BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, Func<bool> activatePredicate,  ViewTypeViewModel vm, IBehaviorsHost behavior)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            if (getModels == null) throw new ArgumentNullException(nameof(getModels));
            if (activatePredicate == null) throw new ArgumentNullException(nameof(activatePredicate));
            if (behavior == null) throw new ArgumentNullException(nameof(behavior));

            _view = view;
            _getModels = getModels;
            _canActivatePredicate = activatePredicate;
            _vm = vm;
            _behaviorHost = behavior;
        }

        public override void OnMouseDown(BehaviorMouseEventArgs e)
        {
            if (e.Handled || !_canActivatePredicate() || // make a chance others behaviors process this event for non-annotation actions
                e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
                return;

            // Both buttons need the hit: the left one to find the adorner buttons, the right one
            // to decide whether a menu applies.
            var hit = HitTest(e);
            if (e.Button == MouseButtons.Left) // only left button
            {
                if (hit.Handle == AdornerHandleType.PropertiesButton || hit.Handle == AdornerHandleType.RemoveButton)
                {
                    if (_behaviorHost.IsCaptured(null))
                        return;

                    e.Handled = true;
                    // Once this behavior holds capture, OnMouseMove marks every move as handled
                    // until OnMouseUp releases it.
                    _behaviorHost.Capture(this, true);
                    _activeHandle = hit.Handle;
                }
            }
            // Any adorner handle counts here, not only the two buttons; the menu is taken off
            // again in OnMouseUp on right release.
            if (e.Button == MouseButtons.Right && hit.Handle != AdornerHandleType.None)
            {
                AttachContextMenu(_view);
            }
        }



        public override void OnMouseMove(BehaviorMouseEventArgs e)
        {
            if (e.Handled)
                return;

            if (_behaviorHost.IsCaptured(this))
                e.Handled = true;

            // Cursor changes are skipped during an active press, so the hover feedback does not
            // fight the capture.
            if (_activeHandle == AdornerHandleType.None)
            {
                var hit = HitTest(e);
                if (hit.Handle == AdornerHandleType.PropertiesButton || hit.Handle == AdornerHandleType.RemoveButton)
                {
                    _view.Cursor = Cursors.Arrow;
                    e.CursorUpdated = true;
                    e.Handled = true;
                }
            }
        }

        public override void OnMouseUp(BehaviorMouseEventArgs e)
        {
            // Runs on every right release before any other check, whether or not a menu was
            // attached.
            if (e.Button == MouseButtons.Right)
                DetachContextMenu(_view);

            if (_activeHandle == AdornerHandleType.None || e.Button != MouseButtons.Left)
                return;

            var hit = HitTest(e);
            var model = GetModel();
            // Pressing one button and releasing over another does nothing, but still falls through
            // to release capture below.
            if (_activeHandle == hit.Handle && hit.Handle == AdornerHandleType.PropertiesButton)
            {
                ShowDialog(model, _view);
            }
            else if (_activeHandle == hit.Handle && hit.Handle == AdornerHandleType.RemoveButton)
            {
                RemoveSelectedItems(model);
            }

            e.Handled = true;
            _behaviorHost.Release(this);
            _activeHandle = AdornerHandleType.None;
        }

        /// <summary>
        /// Converts the view point to page coordinates and asks the annotation layer; a point that
        /// misses the view returns an empty hit instead.
        /// </summary>
        private AnnotationLayerViewModel.HitTestInfo HitTest(MouseEventArgs e)
        {
            var hit = _view.HitTest(e.X, e.Y);
            if (hit.IsEmpty)
                return AnnotationLayerViewModel.HitTestInfo.CreateEmpty();
            var point = PagePointFromView(hit.Point);
            return _vm.AnnotationLayer.HitTest(point.X, point.Y);
        }

        public override void ProcessCmdKey(BehaviorKeyboardEventArgs e)
        {
            if (e.Handled)
                return;

            var model = GetModel();
            // Delete is taken only when something is selected; otherwise the key is left for
            // others.
            if (model.Selection.Items.Any() && e.Keys == Keys.Delete)
            {
                RemoveSelectedItems(model);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the selection first, so the loop does not walk the selection while items leave
        /// the page. All removed items are looked up on the page given by Selection.PageIndex.
        /// </summary>
        protected static void RemoveSelectedItems(AnnotationBook model)
        {
            var selected = model.Selection.Items.ToArray();
            var items = model.Pages[model.Selection.PageIndex].Items;
            foreach (var item in selected)
            {
                items.Remove(item);
            }
            model.ClearSelection();
        }

        /// <returns>Not null value</returns>
        protected AnnotationBook GetModel()
        {
            // Stays NullInstance if the callback never runs the action, which is how the result is
            // never null.
            var model = AnnotationBook.NullInstance;
            _getModels.Invoke((viewer, _) => model = viewer.Annotations);
            return model;
        }
    }
}
