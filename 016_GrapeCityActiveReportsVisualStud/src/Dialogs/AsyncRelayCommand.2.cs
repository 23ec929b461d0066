/*
 * Wraps an async delegate as a WPF ICommand for dialogs. Execute starts the delegate through the
 * Visual Studio JoinableTaskFactory without waiting for it, so the caller returns at once, and
 * failures are written to the activity log instead of reaching the caller. An optional predicate
 * controls availability, and change notification goes through CommandManager.RequerySuggested,
 * which RaiseCanExecuteChanged triggers from the main thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects
    /// by invoking delegates. The default return value for the <see cref="CanExecute(object)"/> method is 'true'.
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
            _jtf = ThreadHelper.JoinableTaskFactory;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled; the command parameter is ignored
            // here and in Execute.
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            _jtf.RunAsync(async () =>
            {
                try
                {
                    await _execute();
                }
                catch (Exception e)
                {
                    // The switch to the main thread comes before the log call because the
                    // exception may surface on whatever thread the delegate resumed on.
                    await _jtf.SwitchToMainThreadAsync();
                    ActivityLog.LogError(nameof(AsyncRelayCommand), e.ToString());
                }
            }).FileAndForget("activereports/dialogs/asyncrelaycommand/execute");
        }

        public void RaiseCanExecuteChanged()
        {
            _jtf.RunAsync(async () =>
            {
                await _jtf.SwitchToMainThreadAsync();
                // Forces WPF to re-query every command, which raises CanExecuteChanged for
                // handlers attached above.
                CommandManager.InvalidateRequerySuggested();
            }).FileAndForget("activereports/dialogs/asyncrelaycommand/requery");
        }
    }
}
