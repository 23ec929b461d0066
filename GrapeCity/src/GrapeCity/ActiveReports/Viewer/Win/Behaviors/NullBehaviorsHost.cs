/*
 * Single-slot capture host for behaviors built without a real host. Capture throws if any behavior
 * already holds the slot, and the exclusive flag is ignored. Release throws unless the caller
 * holds it.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class NullBehaviorsHost : IBehaviorsHost
	{
		private IBehavior _capture;
		public void Capture(IBehavior behavior, bool exclusive)
		{
			if (this._capture != null)
			{
				throw new Exception();
			}

			this._capture = behavior;
		}

		public void Release(IBehavior behavior)
		{
			if (!Equals(this._capture, behavior))
			{
				throw new Exception();
			}

			this._capture = null;
		}

		public bool IsCaptured(IBehavior b)
		{
			// A null argument asks whether any behavior holds the capture.
			return this._capture != null && (b == null || Equals(this._capture, b));
		}
	}
}
