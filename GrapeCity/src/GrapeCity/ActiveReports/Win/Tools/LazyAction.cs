using System;
using System.Diagnostics.Contracts;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Win.Tools
{
    [ContractVerification(true)]
    public class LazyAction
    {
        private static readonly TimeSpan DefaultDelay = TimeSpan.FromSeconds(1);
        private CancellationTokenSource _cancellationToken;
        private Func<Task> _action;
        private TimeSpan _delay;

        /// <summary>
        /// LazyAction constructor.
        /// </summary>
        public LazyAction()
            : this(DefaultDelay)
        {}

        /// <summary>
        /// LazyAction constructor.
        /// </summary>
        /// <param name="delay">The delay before the action is executed.</param>
        public LazyAction(TimeSpan delay)
        {
            _delay = delay;
        }

        /// <summary>
        /// Executes the action delayed.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        public void Execute(Action action)
        {
            // The synchronous action is wrapped as a task, so both overloads share the same
            // debounce path.
            Execute(async () => action.Invoke());
        }

        /// <summary>
        /// Executes the action delayed.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        public void Execute(Func<Task> action)
        {
            // Each call replaces the pending action and cancels the previous timer, so only the
            // last call made within the delay runs.
            _action = action;

            _cancellationToken?.Cancel();

            _cancellationToken = new CancellationTokenSource();
            Task.Run(() => DoActionAsync(_cancellationToken.Token));
        }

        private async void DoActionAsync(CancellationToken token)
        {
            // The action runs on a thread-pool thread, not the caller's thread. Exceptions in this
            // async void method are not observed by Execute.
            await Task.Delay(_delay).ConfigureAwait(false);
            if (!token.IsCancellationRequested)
                if (_action != null)
                    await _action.Invoke().ConfigureAwait(false);
        }
    }
}
