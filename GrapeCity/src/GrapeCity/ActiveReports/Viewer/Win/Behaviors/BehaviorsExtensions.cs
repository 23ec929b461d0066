/*
 * ActiveWhen wraps a behavior in a proxy that forwards each IBehavior event only while the
 * predicate returns true, checking it again on every event.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal static class BehaviorsExtensions
	{
		/// <summary>
		/// Returns a new wrapper and leaves the given behavior as it is, so it can still be used
		/// directly.
		/// </summary>
		public static IBehavior ActiveWhen(this IBehavior behavior, Func<bool> predicate)
		{
			return new Conditional(predicate, behavior);
		}

		/// <summary>
		/// Every event is gated, including mouse up, so the wrapped behavior sees nothing while the
		/// predicate is false, even in the middle of a drag it started.
		/// </summary>
		private class Conditional : IBehavior
		{
			private readonly Func<bool> _canActivate;
			private readonly IBehavior _mainBehavior;

			public Conditional(Func<bool> canActivate, IBehavior mainBehavior)
			{
				if (mainBehavior == null)
					throw new ArgumentNullException(nameof(mainBehavior));
				_canActivate = canActivate;
				_mainBehavior = mainBehavior;
			}

			public void OnMouseMove(BehaviorMouseEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnMouseMove(e);
			}

			public void OnMouseUp(BehaviorMouseEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnMouseUp(e);
			}

			public void OnMouseDown(BehaviorMouseEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnMouseDown(e);
			}

			public void OnMouseWheel(BehaviorMouseEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnMouseWheel(e);
			}

			public void OnDoubleClick(BehaviorMouseEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnDoubleClick(e);
			}

			public void ProcessCmdKey(BehaviorKeyboardEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.ProcessCmdKey(e);
			}

			public void OnGesture(GestureEventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnGesture(e);
			}

			public void OnGestureNotify(EventArgs e)
			{
				if (_canActivate())
					_mainBehavior.OnGestureNotify(e);
			}
		}
	}
}
