/*
 * Routes a scrollable view's keyboard, mouse and Windows touch-gesture input into a
 * BehaviorsGroup, which decides for each event whether the control's own handling still matters.
 * Key, wheel and mouse events are wrapped in behavior event args. For keys and the wheel, the base
 * handler is skipped once a behavior sets Handled. Gesture messages are decoded from native
 * GESTUREINFO and paired with the first and previous gesture of the sequence, so behaviors can
 * compare them. Derived views supply hit testing, page size and mouse mode, and pick cursors
 * through GetModeCursor and ResetMouseCursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Point = System.Drawing.Point;
using Size = GrapeCity.Viewer.Common.Size;
using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal abstract class BehavioralView : ScrollableView, IBehaviorsHost
	{
		protected const int MinReasonablePageSize = 10;
		/// <summary>
		/// The cursors are built from embedded resources and disposed in Dispose, so each view owns
		/// its own pair.
		/// </summary>
		protected readonly Cursor Hand1 = new(new System.IO.MemoryStream(Resources.Hand1));
		protected readonly Cursor Hand2 = new(new System.IO.MemoryStream(Resources.Hand2));
		/// <summary>
		/// Args of the gesture that began the current sequence; it is set on a Begin gesture and
		/// cleared on End, so it is null between sequences.
		/// </summary>
		private GestureEventArgs _firstGestureEventArgs;
		/// <summary>
		/// Args of the last dispatched gesture, handed to the next gesture so behaviors can measure
		/// the change between them.
		/// </summary>
		private GestureEventArgs _previousGestureEventArgs;
		/// <summary>
		/// Maps native gesture IDs from GESTUREINFO.dwID to the managed GestureType.
		/// </summary>
		private static readonly Dictionary<uint, GestureType> _mapGestureId = new()
		{
			{ NativeMethods.GID_PAN, GestureType.Pan },
			{ NativeMethods.GID_PRESSANDTAP, GestureType.PressAndTap },
			{ NativeMethods.GID_ROTATE, GestureType.Rotate },
			{ NativeMethods.GID_TWOFINGERTAP, GestureType.TwoFingerTap },
			{ NativeMethods.GID_ZOOM, GestureType.Zoom },
			{ NativeMethods.GID_BEGIN, GestureType.Begin },
			{ NativeMethods.GID_END, GestureType.End }
		};

		protected BehavioralView()
		{
			Behavior = new BehaviorsGroup(this);
		}

		protected override void Dispose(bool disposing)
		{
			Hand1.Dispose();
			Hand2.Dispose();
			base.Dispose(disposing);
		}

		internal BehaviorsGroup Behavior { get; private set; }

		internal struct HitTestInfo
		{
			/// <summary>
			/// Empty uses page index -1, and IsEmpty treats any negative index as no page hit.
			/// </summary>
			public static readonly HitTestInfo Empty = new(-1, Point.Empty);

			public bool IsEmpty
			{
				get { return PageIndex < 0; }
			}

			public HitTestInfo(int pageIndex, Point point)
				: this()
			{
				PageIndex = pageIndex;
				Point = point;
			}

			public int PageIndex { get; private set; }

			public Point Point { get; private set; }
		}

		public abstract HitTestInfo HitTest(int x, int y);

		internal abstract Size PageSizeInInches { get; }

		internal abstract MouseMode MouseMode { get; }

		protected Cursor GetModeCursor(MouseMode mode)
		{
			switch (mode)
			{
				case MouseMode.Pan:
					return Hand1;
				case MouseMode.Snapshot:
					return Cursors.Cross;
				default:
					return Cursors.Default;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			var ea = new BehaviorKeyboardEventArgs(keyData, msg);
			Behavior.ProcessCmdKey(ea);
			// Base processing runs only when no behavior marked the key handled, so a handled key
			// never reaches the standard command-key handling.
			return ea.Handled || base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			var ea = new BehaviorMouseEventArgs(e, ModifierKeys);
			Behavior.OnMouseWheel(ea);
			if (ea.Handled)
				return;
			base.OnMouseWheel(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			var ea = new BehaviorMouseEventArgs(e, ModifierKeys);
			// If a behavior already holds capture, a new press is delivered as a mouse-up, which
			// ends the captured interaction instead of starting another.
			if (Behavior.IsCaptured(null))
				Behavior.OnMouseUp(ea);
			else
				Behavior.OnMouseDown(ea);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			var ea = new BehaviorMouseEventArgs(e, ModifierKeys);
			Behavior.OnMouseMove(ea);
			// When no behavior set a cursor during the move, the derived view gets a chance to
			// restore its own cursor.
			if (!ea.CursorUpdated)
				ResetMouseCursor();
			base.OnMouseMove(e);
		}

		protected virtual void ResetMouseCursor()
		{
			// Use can modify cursor here depending on state
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			var ea = new BehaviorMouseEventArgs(e, ModifierKeys);
			Behavior.OnMouseUp(ea);
			base.OnMouseUp(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			Behavior.OnDoubleClick(new BehaviorMouseEventArgs((MouseEventArgs)(object)e));
			base.OnDoubleClick(e);
		}

		/// <summary>
		/// Capture is control-wide. A request with capture false does nothing; only Release turns
		/// capture off.
		/// </summary>
		public void Capture(IBehavior behavior, bool capture)
		{
			// No real separate capture for each behavior, all captured events go to the control
			// and then are routed to captured control (or first one that handles them).
			if (!capture)
				return;
			base.Capture = true;
		}

		/// <summary>
		/// A null behavior leaves capture as it is; any other behavior turns off control capture,
		/// whichever behavior took it.
		/// </summary>
		public void Release(IBehavior behavior)
		{
			if (behavior == null)
				return;
			base.Capture = false;
		}

		public bool IsCaptured(IBehavior behavior)
		{
			throw new NotSupportedException("IsCaptured not supported");
		}

		private bool HandleGestureMessage(Message m)
		{
			// cbSize must hold the structure size before GetGestureInfo fills the structure.
			var gestureInfo = new NativeMethods.GESTUREINFO { cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.GESTUREINFO)) };
			if (!NativeMethods.GetGestureInfo(m.LParam, ref gestureInfo))
			{
				return false; // Process gestures we cannot handle as regular messages
			}

			var gestureEventArgs = new GestureEventArgs(_mapGestureId[gestureInfo.dwID],
				_firstGestureEventArgs, _previousGestureEventArgs, PointToClient, gestureInfo);
			Behavior.OnGesture(gestureEventArgs);
			// The previous args are updated only after dispatch, so the current handler sees the
			// preceding gesture rather than itself.
			_previousGestureEventArgs = gestureEventArgs;
			if (gestureEventArgs.IsBegin)
				_firstGestureEventArgs = gestureEventArgs;
			else if (gestureEventArgs.IsEnd)
				_firstGestureEventArgs = null;
			return true;
		}

		protected override void WndProc(ref Message m)
		{
			// The gesture configuration is applied to the window before behaviors are notified;
			// the message still goes on to the base WndProc.
			if (m.Msg == NativeMethods.WM_GESTURENOTIFY && IsHandleCreated)
			{
				NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfig, Handle);
				Behavior.OnGestureNotify(new EventArgs());
			}
			else if (m.Msg == NativeMethods.WM_GESTURE && HandleGestureMessage(m))
			{
				// The gesture info handle is closed only for messages decoded and dispatched here;
				// the others fall through to the base WndProc.
				NativeMethods.CloseGestureInfoHandle(m.LParam);
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Simulates a click by sending fresh down and up args to the behaviors with no modifier
		/// keys, bypassing the control's own mouse handlers.
		/// </summary>
		internal void MouseClickInternal(MouseButtons button, int x, int y)
		{
			var e = new MouseEventArgs(button, 1, x, y, 0);
			var ea = new BehaviorMouseEventArgs(e, Keys.None);
			Behavior.OnMouseDown(ea);
			ea = new BehaviorMouseEventArgs(e, Keys.None);
			Behavior.OnMouseUp(ea);
		}
	}
}
