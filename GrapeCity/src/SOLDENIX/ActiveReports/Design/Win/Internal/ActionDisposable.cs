using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Runs the action once with the stored value on the first Dispose; later calls do nothing. The
	/// parameterless instance never runs anything.
	/// </summary>
	internal sealed class ActionDisposable<T> : IDisposable
	{
		private Action<T> _action;
		private readonly T _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionDisposable{T}"/> class.
		/// </summary>
		public ActionDisposable()
		{
			_action = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionDisposable{T}"/> class.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="value">The value passed to the action.</param>
		/// <exception cref="System.ArgumentNullException">Thrown if <paramref name="action"/> is null.</exception>
		public ActionDisposable(Action<T> action, T value)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			_action = action;
			_value = value;
		}

		/// <summary>
		/// Performs application-defined tasks associated with
		/// freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			if (_action != null)
			{
				_action(_value);
				// The action is cleared after it runs, so each instance runs it at most once.
				_action = null;
			}
		}
	}
}
