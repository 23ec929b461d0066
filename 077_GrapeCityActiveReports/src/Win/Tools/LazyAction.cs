using System;
using System.Threading;
using System.Threading.Tasks;


namespace GrapeCity.ActiveReports.Win.Tools
{
	/// <summary>
	/// Lazy action class
	/// </summary>
	public class LazyAction
	{
		private CancellationTokenSource _cancellationToken;
		private Func<Task> _action;
		private TimeSpan _delay;

		private static readonly TimeSpan DefaultDelay = TimeSpan.FromSeconds(1);

		/// <summary>
		/// Initializes a new instance of the <see cref="LazyAction"/> class.
		/// </summary>
		public LazyAction() : this(DefaultDelay)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LazyAction"/> class.
		/// </summary>
		/// <param name="delay">The delay.</param>
		public LazyAction(TimeSpan delay)
		{
			_delay = delay;
		}

		/// <summary>
		/// Executes the specified action.
		/// </summary>
		/// <param name="action">The action.</param>
		public void Execute(Action action)
		{
			Execute(async () =>
			{
				action();
				await Task.CompletedTask;
			});
		}

		/// <summary>
		/// Executes the specified action.
		/// </summary>
		/// <param name="action">The action.</param>
		public void Execute(Func<Task> action)
		{
			// Only the latest action is kept; an earlier pending action is replaced even if its
			// delay has not finished.
			_action = action;

			if (_cancellationToken != null)
			{
				// Cancelling the previous token makes its delayed run return, so rapid calls
				// inside the delay collapse into one run of the last action.
				_cancellationToken.Cancel();
			}

			_cancellationToken = new CancellationTokenSource();

			// The token is captured before the lambda runs so each run checks its own token, not
			// the field reassigned by later calls.
			Task.Run(() => DoActionAsync(_cancellationToken.Token));
		}

		/// <summary>
		/// async void: an exception thrown by the action is not observed by any caller.
		/// </summary>
		private async void DoActionAsync(CancellationToken token)
		{
			await Task.Delay(_delay).ConfigureAwait(false);
			if (token.IsCancellationRequested) return;

			if (_action != null)
			{
				await _action().ConfigureAwait(false);
			}
		}
	}
}
