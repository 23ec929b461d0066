/*
 * Wraps an async delegate and a predicate as a command: Execute runs the delegate and brackets it
 * with StateChanged notifications, while ExecuteAsync returns the delegate's task directly without
 * them.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Viewer.Common
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AsyncCommand : IAsyncCommand
    {
        private readonly Func<object, Task> _executeAction;
        private readonly Func<object, bool> _canExecute;

        public AsyncCommand(Func<object, Task> executeAction, Func<object, bool> canExecute)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        /// <inheritdoc/>
        public async void Execute(object parameter)
        {
            // None is raised in finally, so listeners see the state reset even if the task faults;
            // the fault then escapes this async void method.
            StateChanged?.Invoke(this, CommandState.Executing);
            try
            {
                await ExecuteAsync(parameter);
            }
            finally
            {
                StateChanged?.Invoke(this, CommandState.None);
            }
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter)
        {
            return _canExecute.Invoke(parameter);
        }

        /// <inheritdoc/>
        public event EventHandler<CommandState> StateChanged;

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc/>
        public Task ExecuteAsync(object parameter)
        {
            return _executeAction.Invoke(parameter);
        }

        /// <inheritdoc/>
        public void RaiseCanExecuteChanged()
        {
            // Callers must invoke this themselves when the predicate's result may have changed;
            // nothing here raises it.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
