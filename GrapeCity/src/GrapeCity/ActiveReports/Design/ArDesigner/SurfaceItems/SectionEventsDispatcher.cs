/*
 * Routes designer input from the whole surface to the section item under the pointer. Screen
 * coordinates are converted into that item's local coordinates before the item's own behavior is
 * called. Mouse events go to the item under the point, unless a behavior has taken capture through
 * Capture, in which case that behavior receives them. Drag events track the current target in
 * _dragOpItem and send leave/enter pairs as the pointer crosses from one item to another. Key
 * events go to the captured item, then the dragged-over item, then the last mouse-moved item.
 * Capture and release are forwarded to the outer host with this dispatcher as the owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
    /// <summary>
    /// Implementation of IBehavior interface, used to catch input and redirect it to sections.
    /// </summary>
    internal class SectionEventsDispatcher : IBehavior, IBehaviorsHost
    {
        #region Members

        readonly DesignSurfaceView _designSurfaceView;
        readonly IBehaviorsHost _behaviorHost;
        /// <summary>
        /// Item currently receiving drag events; it is swapped only by ChangeCurrentSurfaceItem and
        /// is also the target for drag feedback.
        /// </summary>
        IDesignSurfaceItem _dragOpItem;
        /// <summary>
        /// Last item that took a mouse move; double-clicks and keys go to it, and it is cleared
        /// when a move finds no target.
        /// </summary>
        IDesignSurfaceItem _mouseOpItem;
        /// <summary>
        /// Behavior that asked for capture; while it is set, every dispatched mouse up or move goes
        /// to it.
        /// </summary>
        IBehavior _captureBehavior;
        /// <summary>
        /// Item whose local coordinates are used while a behavior holds capture; it is set only in
        /// OnMouseMove.
        /// </summary>
        IDesignSurfaceItem _captureItem;
        /// <summary>
        /// Item that got the last mouse down; OnMouseMove uses it to pin a capture to that item.
        /// </summary>
        IDesignSurfaceItem _mouseDownItem;

        #endregion

        #region Constructors

        public SectionEventsDispatcher(DesignSurfaceView surfaceView, IBehaviorsHost behaviorHost)
        {
            if (surfaceView == null)
                throw new ArgumentNullException("surfaceView");
            if (behaviorHost == null)
                throw new ArgumentNullException("behaviorHost");

            _designSurfaceView = surfaceView;
            _behaviorHost = behaviorHost;
        }

        #endregion

        #region Methods

        static BehaviorMouseEventArgs ConvertArgs(BehaviorMouseEventArgs args, Point newMousePosition)
        {
            // New args at the local position, copying button, clicks, delta and Handled, so the
            // item sees local coordinates while the caller's args keep their own.
            var result = new BehaviorMouseEventArgs(new MouseEventArgs(args.Button, args.Clicks, newMousePosition.X, newMousePosition.Y, args.Delta));
            result.Handled = args.Handled;
            return result;
        }

        static BehaviorDragEventArgs ConvertArgs(BehaviorDragEventArgs args, Point newMousePosition)
        {
            var result = new BehaviorDragEventArgs(new DragEventArgs(args.Data, args.KeyState, newMousePosition.X, newMousePosition.Y, args.AllowedEffect, args.Effect));
            result.Handled = args.Handled;
            return result;
        }

        static Point ToPoint(MouseEventArgs eventArgs) { return new Point(eventArgs.X, eventArgs.Y); }
        static Point ToPoint(DragEventArgs eventArgs) { return new Point(eventArgs.X, eventArgs.Y); }

        #endregion

        #region IBehavior implementation

        public void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
        {
            IDesignSurfaceItem containingItem;
            // Mouse down ignores capture and always hit-tests; the item is remembered so that a
            // later move with a button held can pin capture to it.
            var newMousePosition = _designSurfaceView.ScreenToLocal(ToPoint(e), out containingItem);
            if (containingItem != null)
            {
                _mouseDownItem = containingItem;
                var args = ConvertArgs(e, newMousePosition);
                containingItem.Behavior.OnMouseDown(null, args);
                e.Handled = args.Handled;
            }
        }

        public void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
        {
            DispatchEvent(e, (containingItem, behavior, args) => behavior.OnMouseUp(null, args));
        }

        public void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
        {
            // With a button held and the pressed item's behavior holding capture, coordinates stay
            // relative to that item even after the pointer leaves it.
            if (e.Button != 0 && _mouseDownItem != null && _captureBehavior == _mouseDownItem.Behavior)
                _captureItem = _mouseDownItem;

            if (!DispatchEvent(e, (containingItem, behavior, args) => {
                behavior.OnMouseMove(null, args);
                _mouseOpItem = containingItem;
            }))
            {
                // No capture and no item under the pointer, so the double-click and key target and
                // the pressed item are dropped.
                _mouseOpItem = null;
                _mouseDownItem = null;
            }
        }

        /// <summary>
        /// Returns false only when nothing is captured and no item lies under the pointer;
        /// otherwise it runs the consumer and copies Handled back. If a behavior holds capture but
        /// no item is pinned, the hit-tested item is passed on, and it can be null.
        /// </summary>
        bool DispatchEvent(BehaviorMouseEventArgs e, Action<IDesignSurfaceItem, IBehavior, BehaviorMouseEventArgs> consumer)
        {
            Point newMousePosition;
            IDesignSurfaceItem containingItem;
            if (_captureBehavior != null && _captureItem != null)
            {
                // The assignment sets containingItem to the captured item while passing it in, so
                // the point is mapped into that item rather than hit-tested.
                newMousePosition = _designSurfaceView.ScreenToLocal(ToPoint(e), containingItem = _captureItem);
            }
            else
            {
                newMousePosition = _designSurfaceView.ScreenToLocal(ToPoint(e), out containingItem);
            }
            var args = ConvertArgs(e, newMousePosition);

            if (_captureBehavior != null)
            {
                consumer(containingItem, _captureBehavior, args);
            }
            else if (containingItem != null)
            {
                consumer(containingItem, containingItem.Behavior, args);
            }
            else
            {
                return false;
            }
            e.Handled = args.Handled;
            return true;
        }

        public void OnDoubleClick(Glyph g, BehaviorEventArgs e)
        {
            // Double-clicks are not hit-tested; they go to the item of the last successful mouse
            // move.
            if (_mouseOpItem != null)
                _mouseOpItem.Behavior.OnDoubleClick(null, e);
        }

        public void OnDragEnter(BehaviorDragEventArgs e)
        {
            IDesignSurfaceItem containingItem;

            // Unlike the mouse handlers, drag handlers first convert the event point with
            // PointToClient before passing it to ScreenToLocal.
            var clientPoint = _designSurfaceView.PointToClient(ToPoint(e));
            var newMousePosition = _designSurfaceView.ScreenToLocal(clientPoint, out containingItem);
            var args = ConvertArgs(e, newMousePosition);
            // Effect starts at None, so the drop is refused unless the target sets another effect;
            // ChangeCurrentSurfaceItem calls OnDragEnter only when the target changes.
            args.Effect = DragDropEffects.None;
            ChangeCurrentSurfaceItem(containingItem, args);
            e.Effect = args.Effect;
            e.Handled = args.Handled;
        }

        public void OnDragOver(BehaviorDragEventArgs e)
        {
            IDesignSurfaceItem containingItem;

            var clientPoint = _designSurfaceView.PointToClient(ToPoint(e));
            var newMousePosition = _designSurfaceView.ScreenToLocal(clientPoint, out containingItem);
            var args = ConvertArgs(e, newMousePosition);
            args.Effect = DragDropEffects.None;
            // Crossing into another section sends OnDragLeave to the old item and OnDragEnter to
            // the new one before this OnDragOver.
            ChangeCurrentSurfaceItem(containingItem, args);
            if (containingItem != null)
            {
                containingItem.Behavior.OnDragOver(args);
            }
            e.Effect = args.Effect;
            e.Handled = args.Handled;
        }

        public void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
        {
            if (_dragOpItem != null)
            {
                _dragOpItem.Behavior.OnGiveFeedback(e);
            }
        }

        public void OnDragLeave(BehaviorEventArgs e)
        {
            ChangeCurrentSurfaceItem(null, null);
        }

        public void OnDragDrop(BehaviorDragEventArgs e)
        {
            IDesignSurfaceItem containingItem;
            var clientPoint = _designSurfaceView.PointToClient(ToPoint(e));
            var newMousePosition = _designSurfaceView.ScreenToLocal(clientPoint, out containingItem);

            var args = ConvertArgs(e, newMousePosition);
            if (containingItem != null)
            {
                containingItem.Behavior.OnDragDrop(args);
                e.Handled = args.Handled;
            }
            // After the drop, the last target gets OnDragLeave and the drag target is cleared.
            ChangeCurrentSurfaceItem(null, null);
        }

        /// <summary>
        /// Command keys are not forwarded to any item.
        /// </summary>
        public void OnCommandKey(BehaviorCommandKeyArgs e)
        {
        }

        public void OnKeyDown(KeyEventArgs e)
        {
            // Priority is captured item, then current drag target, then last mouse-moved item; the
            // first that is not null gets the key.
            var current = _captureItem ?? _dragOpItem ?? _mouseOpItem;
            if (current != null)
                current.Behavior.OnKeyDown(e);
        }

        public void OnKeyUp(KeyEventArgs e)
        {
            var current = _captureItem ?? _dragOpItem ?? _mouseOpItem;
            if (current != null)
                current.Behavior.OnKeyUp(e);
        }

        /// <summary>
        /// A null item with null args means leave only; a non-null item needs args for OnDragEnter.
        /// For example, moving from section A to section B sends A OnDragLeave, then B OnDragEnter;
        /// the same item twice does nothing.
        /// </summary>
        void ChangeCurrentSurfaceItem(IDesignSurfaceItem surfaceItem, BehaviorDragEventArgs e)
        {
            if (surfaceItem != null && e == null)
                throw new ArgumentNullException("drgevent");

            if (_dragOpItem == surfaceItem)
                return;
            if (_dragOpItem != null)
                _dragOpItem.Behavior.OnDragLeave(BehaviorEventArgs.Empty);
            _dragOpItem = surfaceItem;
            if (_dragOpItem != null)
                _dragOpItem.Behavior.OnDragEnter(e);
        }
        #endregion

        #region IBehaviorsHost implementation
        public void Capture(IBehavior behavior, bool capture)
        {
            // The host always captures this dispatcher rather than the caller, so input keeps
            // arriving here and is forwarded. Passing false keeps the stored behavior; only
            // Release clears it.
            _behaviorHost.Capture(this, capture);
            if (capture)
                _captureBehavior = behavior;
        }

        public void Release(IBehavior behavior)
        {
            // The host is released first, so a mismatched behavior throws after the outer capture
            // is already gone. Clearing _captureItem makes the next dispatch hit-test again.
            _behaviorHost.Release(this);
            if (_captureBehavior != null)
            {
                if (_captureBehavior != behavior)
                    throw new InvalidOperationException("behavior captured and released don't match");
                _captureBehavior = null;
                _captureItem = null;
            }
        }

        public bool IsCaptured(IBehavior behavior)
        {
            // Also true for a null behavior when nothing holds capture.
            return _captureBehavior == behavior;
        }
        #endregion
    }
}
