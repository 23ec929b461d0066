/*
 * Routes keyboard, mouse-wheel, mouse-button, double-click and Windows touch-gesture input from a
 * scrollable view to a group of behaviors. Each handler wraps the WinForms arguments in behavior
 * event args, hands them to the group first, and then calls the base handler unless a behavior
 * marked the event handled. Gesture messages are decoded through native calls into event args that
 * carry the first and previous gesture of the running sequence, kept in two fields. Subclasses
 * supply hit testing, the page size and the mouse mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    internal abstract class BehavioralView : ScrollableView, IBehaviorsHost
    {
        protected const int MinReasonablePageSize = 10;

        /// <summary>
        /// Windows sends WM_GESTURENOTIFY before a gesture begins, which gives the window a chance
        /// to configure which gestures it receives.
        /// </summary>
        private const int WmGestureNotify = 0x011A;

        /// <summary>
        /// Cursors are built from embedded resource bytes and are disposed of in Dispose along with
        /// the control.
        /// </summary>
        protected readonly Cursor Hand1 = new Cursor(new MemoryStream(Resources.Hand1));
        protected readonly Cursor Hand2 = new Cursor(new MemoryStream(Resources.Hand2));

        protected BehavioralView()
        {
            // The group gets this view as its host, so behaviors can call back into Capture and
            // Release below.
            Behavior = new BehaviorsGroup(this);
        }

        protected override void Dispose(bool disposing)
        {
            Hand1.Dispose();
            Hand2.Dispose();

            base.Dispose(disposing);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal BehaviorsGroup Behavior { get; private set; }

        /// <summary>
        /// Pan mode maps to the Hand1 cursor and zoom mode to the cross cursor; any other mode
        /// falls back to the default arrow.
        /// </summary>
        protected Cursor GetModeCursor(GrapeCity.Viewer.Common.Model.MouseMode mode)
        {
            switch(mode)
            {
                case GrapeCity.Viewer.Common.Model.MouseMode.PanMode:
                    return Hand1;
                case GrapeCity.Viewer.Common.Model.MouseMode.ZoomMode:
                    return Cursors.Cross;
                default:
                    return Cursors.Default;
            }
        }

        /// <summary>
        /// Behaviors see each command key before the base class does; if one sets Handled, the
        /// short-circuit skips base processing and true is returned.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var behaviorEventArgs = new BehaviorKeyboardEventArgs(keyData, msg);
            Behavior.ProcessCmdKey(behaviorEventArgs);

            return behaviorEventArgs.Handled || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A wheel event handled by a behavior never reaches the base scrolling logic.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            var behaviorEventArgs = new BehaviorMouseEventArgs(e, Control.ModifierKeys);
            Behavior.OnMouseWheel(behaviorEventArgs);
            if (behaviorEventArgs.Handled)
                return;

            base.OnMouseWheel(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            var behaviorEventArgs = new BehaviorMouseEventArgs(e, Control.ModifierKeys);
            // While the group reports a capture, a new press is delivered to behaviors as a
            // mouse-up, so it ends the captured interaction instead of starting another.
            if (Behavior.IsCaptured(null))
            {
                Behavior.OnMouseUp(behaviorEventArgs);
            }
            else
            {
                Behavior.OnMouseDown(behaviorEventArgs);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var behaviorEventArgs = new BehaviorMouseEventArgs(e, Control.ModifierKeys);
            Behavior.OnMouseMove(behaviorEventArgs);

            // If no behavior set a cursor during this move, the subclass gets a chance to restore
            // its own.
            if (!behaviorEventArgs.CursorUpdated)
                ResetMouseCursor();

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Hook for subclasses; here it does nothing, so the cursor stays as it was.
        /// </summary>
        protected virtual void ResetMouseCursor()
        {
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            var behaviorEventArgs = new BehaviorMouseEventArgs(e, Control.ModifierKeys);
            Behavior.OnMouseUp(behaviorEventArgs);

            base.OnMouseUp(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            Behavior.OnDoubleClick(new BehaviorMouseEventArgs((MouseEventArgs)e));

            base.OnDoubleClick(e);
        }

        /// <summary>
        /// The behavior argument is not consulted; only captureMouse decides whether mouse capture
        /// is taken.
        /// </summary>
        public void Capture(IBehavior behavior, bool captureMouse)
        {
            if (!captureMouse)
            {
                return;
            }

            base.Capture = true;
        }

        /// <summary>
        /// Any non-null behavior releases the mouse capture; a null one leaves the capture as it
        /// is.
        /// </summary>
        public void Release(IBehavior behavior)
        {
            if (behavior == null)
            {
                return;
            }

            base.Capture = false;
        }

        public bool IsCaptured(IBehavior behavior)
        {
            throw new NotSupportedException("IsCaptured not supported");
        }

        /// <summary>
        /// Translates native gesture IDs from GESTUREINFO.dwID into the managed gesture type.
        /// </summary>
        private static readonly Dictionary<uint, GestureType> _mapGestureId = new Dictionary<uint, GestureType>
        {
            { NativeMethods.GID_PAN, GestureType.Pan },
            { NativeMethods.GID_PRESSANDTAP, GestureType.PressAndTap },
            { NativeMethods.GID_ROTATE, GestureType.Rotate },
            { NativeMethods.GID_TWOFINGERTAP, GestureType.TwoFingerTap },
            { NativeMethods.GID_ZOOM, GestureType.Zoom },
            { NativeMethods.GID_BEGIN, GestureType.Begin },
            { NativeMethods.GID_END, GestureType.End }
        };

        /// <summary>
        /// Returns false when GetGestureInfo fails, so the caller passes the message on to the
        /// default handler without closing the info handle.
        /// </summary>
        private bool HandleGestureMessage(Message m)
        {
            var gestureInfo = new NativeMethods.GESTUREINFO { cbSize = (uint)Marshal.SizeOf(typeof(NativeMethods.GESTUREINFO)) };

            if (!NativeMethods.GetGestureInfo(m.LParam, ref gestureInfo))
                return false;

            // PointToClient is passed so the args can convert the screen coordinates of the
            // gesture into client coordinates.
            var gestureEventArgs = new GestureEventArgs(_mapGestureId[gestureInfo.dwID], _firstGestureEventArgs, _previousGestureEventArgs, PointToClient, gestureInfo);

            Behavior.OnGesture(gestureEventArgs);

            // Previous is updated only after dispatch, so behaviors compare the current gesture
            // against the one before it; Begin stores the sequence's first event and End clears
            // it.
            _previousGestureEventArgs = gestureEventArgs;

            if (gestureEventArgs.IsBegin)
                _firstGestureEventArgs = gestureEventArgs;
            else if (gestureEventArgs.IsEnd)
                _firstGestureEventArgs = null;

            return true;
        }

        private GestureEventArgs _firstGestureEventArgs;

        private GestureEventArgs _previousGestureEventArgs;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WmGestureNotify && IsHandleCreated)
            {
                NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfig, Handle);

                Behavior.OnGestureNotify(new EventArgs());
            }
            else if (m.Msg == NativeMethods.WM_GESTURE)
            {
                if (HandleGestureMessage(m))
                {
                    // Handled message to gesture, cleanup gesture info handle!
                    NativeMethods.CloseGestureInfoHandle(m.LParam);
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Simulates a single click at client coordinates with no modifier keys. The up event gets
        /// fresh args, so any Handled flag set during the down event does not carry over.
        /// </summary>
        internal void MouseClickInternal(MouseButtons buttons, int x, int y)
        {
            var eventArgs = new MouseEventArgs(buttons, 1, x, y, 0);
            var behaviorEventArgs = new BehaviorMouseEventArgs(eventArgs, Keys.None);
            Behavior.OnMouseDown(behaviorEventArgs);
            behaviorEventArgs = new BehaviorMouseEventArgs(eventArgs, Keys.None);
            Behavior.OnMouseUp(behaviorEventArgs);
        }

        /// <summary>
        /// Page index -1 marks a miss; IsEmpty treats any negative index as empty.
        /// </summary>
        internal struct HitTestInfo
        {
            public static readonly HitTestInfo Empty = new HitTestInfo(-1, Point.Empty);

            public HitTestInfo(int pageIndex, Point point) : this()
            {
                PageIndex = pageIndex;
                Point = point;
            }

            public bool IsEmpty
            {
                get { return PageIndex < 0; }
            }

            public int PageIndex { get; private set; }

            public Point Point { get; private set; }
        }

        public abstract HitTestInfo HitTest(int x, int y);

        internal abstract GrapeCity.Viewer.Common.Size PageSizeInInches { get; }

        internal abstract GrapeCity.Viewer.Common.Model.MouseMode MouseMode { get; }
    }
}
