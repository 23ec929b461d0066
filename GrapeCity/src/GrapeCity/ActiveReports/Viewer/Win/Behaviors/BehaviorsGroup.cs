/*
 * Holds a list of behaviors, routes each input event to them and tracks which one holds capture.
 * While a behavior is pinned by Capture it gets every event first, then the rest follow in list
 * order; otherwise all run in list order. Mouse moves stop reaching later behaviors once one sets
 * Handled or CursorUpdated, while other events reach every behavior, each checking Handled itself.
 * Capture and Release are forwarded to the parent host, and only one behavior may hold capture at
 * a time.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	#region  Behavior group class
	/// <summary>
	/// Group of behaviors extends IBehavior interface
	/// </summary>
	internal sealed class BehaviorsGroup : IBehavior, IBehaviorsHost
	{
		private readonly List<IBehavior> _behaviors;
		private readonly IBehaviorsHost _parent;
		/// <summary>
		/// Index in _behaviors of the behavior holding capture, or -1 when none does.
		/// </summary>
		private int _pinnedBehaviorIdx = -1;

		public BehaviorsGroup(IBehaviorsHost parent)
		{
			if (parent == null)
				throw new ArgumentNullException(nameof(parent));
			_parent = parent;
			_behaviors = new List<IBehavior>();
		}

		/// <summary>
		/// Setting a behavior that is not in the list throws.
		/// </summary>
		IBehavior PinnedBehavior
		{
			get
			{
				if (_pinnedBehaviorIdx >= 0)
					return _behaviors[_pinnedBehaviorIdx];
				return null;
			}
			set
			{
				if (value == null)
				{
					_pinnedBehaviorIdx = -1;
					return;
				}
				
				_pinnedBehaviorIdx = _behaviors.IndexOf(value);
				if (_pinnedBehaviorIdx < 0)
					throw new ArgumentException("Behavior is not in the list");
			}
		}

		public void Add(IBehavior behavior)
		{
			if (behavior == null)
				throw new ArgumentNullException(nameof(behavior));
			// A behavior may appear only once, because pinning finds it with IndexOf.
			if (_behaviors.Contains(behavior))
				throw new ArgumentException("Controller already contains behavior");
			_behaviors.Add(behavior);
		}

		public void Insert(int index, IBehavior behavior)
		{
			if (behavior == null)
				throw new ArgumentNullException(nameof(behavior));
			if (_behaviors.Contains(behavior))
				throw new ArgumentException("Controller already contains behavior");
			_behaviors.Insert(index, behavior);
		}

		/// <summary>
		/// Assigning inserts at index and shifts later entries rather than replacing one; it throws
		/// if the behavior is already in the list.
		/// </summary>
		public IBehavior this[int index]
		{
			get =>_behaviors[index];
			set=>Insert(index, value);
		}

		public int Count => _behaviors.Count;

		#region  IBehavior Members

		public void OnMouseMove(BehaviorMouseEventArgs eventArgs)
		{
			var args = eventArgs;
			RouteEvent(behavior =>
			{
				// Handled and CursorUpdated only ever turn on, so once one is set every remaining
				// behavior is skipped for this move.
				if (args.Handled || args.CursorUpdated)
					return;
				behavior.OnMouseMove(args);
			});
		}

		public void OnMouseUp(BehaviorMouseEventArgs eventArgs)
		{
			var args = eventArgs;
			RouteEvent(behavior => behavior.OnMouseUp(args));
		}

		public void OnMouseDown(BehaviorMouseEventArgs eventArgs)
		{
			var args = eventArgs;
			RouteEvent(behavior => behavior.OnMouseDown(args));
		}

		public void OnMouseWheel(BehaviorMouseEventArgs eventArgs)
		{
			var e = eventArgs;
			RouteEvent(behavior => behavior.OnMouseWheel(e));
		}

		public void OnDoubleClick(BehaviorMouseEventArgs eventArgs)
		{
			var e = eventArgs;
			RouteEvent(behavior => behavior.OnDoubleClick(e));
		}

		public void ProcessCmdKey(BehaviorKeyboardEventArgs eventArgs)
		{
			var args = eventArgs;
			RouteEvent(behavior => behavior.ProcessCmdKey(args));
		}

		public void OnGesture(GestureEventArgs eventArgs)
		{
			var e = eventArgs;
			RouteEvent(behavior => behavior.OnGesture(e));
		}

		public void OnGestureNotify(EventArgs eventArgs)
		{
			var e = eventArgs;
			RouteEvent(behavior => behavior.OnGestureNotify(e));
		}

		#endregion

		#region IBehaviorsHost Members

		/// <summary>
		/// This method dispatches "Capture" call to Parent
		/// </summary>
		public void Capture(IBehavior behavior, bool captureMouse)
		{
			if (behavior == null)
				throw new ArgumentNullException(nameof(behavior));
			// Capturing again with the current holder does nothing.
			if (IsCaptured(behavior))
				return;
			if (_pinnedBehaviorIdx >= 0)
			{
				throw new InvalidOperationException("Another behavior is already active: " +
							  PinnedBehavior?.ToString());
			}

			// The parent is called before pinning, so if it throws nothing gets pinned.
			_parent.Capture(behavior, captureMouse);
			PinnedBehavior = behavior;
		}

		public bool IsCaptured(IBehavior behavior)
		{
			// A null argument asks whether any behavior holds capture.
			return _pinnedBehaviorIdx >= 0 && (behavior == null || PinnedBehavior == behavior);
		}

		/// <summary>
		/// This method dispatches "Release" call to Parent
		/// </summary>
		public void Release(IBehavior behavior)
		{
			if (behavior == null)
				throw new ArgumentNullException(nameof(behavior));
			// Releasing when nothing is pinned is allowed and is still forwarded to the parent.
			if (PinnedBehavior != null && PinnedBehavior != behavior)
				throw new InvalidOperationException("Behavior specified is not currently active");

			_parent.Release(behavior);
			PinnedBehavior = null;
		}
		#endregion

		private void RouteEvent(Action<IBehavior> action)
		{
			Action<IBehavior> handler = action;
			// The pinned behavior runs first and is skipped in the loop, so it is not called
			// twice.
			if (PinnedBehavior != null)
			{
				var pinned = PinnedBehavior;
				handler(pinned);

				_behaviors.ForEach(behavior =>
				{
					if (behavior != pinned)
						handler(behavior);
				});
				return;
			}
			_behaviors.ForEach(handler);
		}
	}
	#endregion
}
