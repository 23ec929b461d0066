/*
 * Runs the stored action on the stored argument when disposed, so a using block can pair a lock
 * acquire with its release or downgrade.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class ActionDisposable<TResource> : IDisposable
	{
		private readonly Action<TResource> _action;
		private readonly TResource _value;

		public ActionDisposable(Action<TResource> action, TResource parameter)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			_action = action;
			_value = parameter;
		}

		public void Dispose()
		{
			_action(_value);
		}
	}
}
