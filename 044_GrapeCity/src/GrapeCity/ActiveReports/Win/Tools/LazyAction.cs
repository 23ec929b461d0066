using System;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Win.Tools
{
    /// <summary>
    /// Represents a delayed action to be executed.
    /// </summary>
    public class LazyAction
    {
        private CancellationTokenSource _cancellationToken;
        private Func<Task> _action; 
        private static readonly TimeSpan DefaultDelay = TimeSpan.FromSeconds(1);
        private TimeSpan _delay;

        /// <summary>
        /// Initializes a new instance of the <see cref="LazyAction"/> class.
        /// </summary>
        public LazyAction() : this(DefaultDelay)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LazyAction"/> class.
        /// </summary>
        public LazyAction(TimeSpan delay)
        {
            _delay = delay;
        }

        /// <summary>
        /// Executes delayed action.
        /// </summary>
        public void Execute(Action action)
        {
            // The synchronous action runs inline on the worker thread, not on the caller's thread.
            Execute(async () =>
            {
                action();
                await Task.CompletedTask;
            });
        }

        /// <summary>
        /// Executes delayed action.
        /// </summary>
        public void Execute(Func<Task> action)
        {
            // Each call replaces the action and cancels the previous wait. A burst of calls
            // therefore runs only the last action, one delay after the last call.
            _action = action;

            _cancellationToken?.Cancel();

            _cancellationToken = new CancellationTokenSource();

            // LongRunning gives a dedicated thread, so the blocking sleep does not occupy a
            // thread-pool thread.
            Task.Factory.StartNew(
                () => { DoActionAsync(_cancellationToken.Token); },
                CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Current);
        }

        /// <summary>
        /// Because this method is async void, an exception from the action never reaches the caller
        /// of Execute.
        /// </summary>
        private async void DoActionAsync(CancellationToken token)
        {
            // The thread sleeps for the whole delay. Cancellation is checked only afterwards, so a
            // cancelled wait still holds its thread until the delay ends.
            Thread.Sleep(_delay);

            if (token.IsCancellationRequested)
            {
                return;
            }

            if (_action != null)
                await _action().ConfigureAwait(false);
        }
     }
}
