using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
    /// <summary>
    /// WPF <see cref="ICommand"/> whose asynchronous handler runs on the joinable task factory.
    /// Exceptions are logged to the VS Activity Log and do not escape the gesture handler.
    /// </summary>
    internal sealed class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly JoinableTaskFactory _jtf;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            // Captured once at construction, and both Execute and RaiseCanExecuteChanged schedule
            // work on it.
            _jtf = ThreadHelper.JoinableTaskFactory;
        }

        /// <summary>
        /// RequerySuggested keeps only weak references to handlers, so a subscriber must keep its
        /// handler alive.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Without a predicate the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        /// <summary>
        /// Returns before the handler finishes, and nothing disables the command meanwhile, so a
        /// second gesture can start it again while it still runs. Failures of the outer task itself
        /// are reported through FileAndForget.
        /// </summary>
        public void Execute(object parameter) => _jtf.RunAsync(async () =>
        {
            try
            {
                await _execute();
            }
            catch (Exception ex)
            {
                // Logs from the main thread, whatever thread the handler failed on.
                await _jtf.SwitchToMainThreadAsync();
                ActivityLog.LogError(nameof(AsyncRelayCommand), ex.ToString());
            }
        }).FileAndForget("activereports/dialogs/asyncrelaycommand/execute");

        public void RaiseCanExecuteChanged()
        {
            // May be raised off the UI thread, but CommandManager.InvalidateRequerySuggested must be called on it.
            _jtf.RunAsync(async () =>
            {
                await _jtf.SwitchToMainThreadAsync();
                CommandManager.InvalidateRequerySuggested();
            }).FileAndForget("activereports/dialogs/asyncrelaycommand/requery");
        }
    }
}
