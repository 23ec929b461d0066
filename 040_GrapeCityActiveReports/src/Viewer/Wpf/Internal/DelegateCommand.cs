using System;
using System.Windows.Input;
using GrapeCity.ActiveReports.Framework.Commands;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// ParameterizedDelegateCommand is a WPF command object that
    /// takes two delegates, one to control whether the command is enabled.
    /// This class implements the Microsoft Windows Presentation foundation
    /// ICommand interface which provides a mechanism for invoking
    /// functionality
    /// </summary>
    internal class ParameterizedDelegateCommand<T> : IDelegateCommand
    {
        readonly Predicate<T> _canExecute;
        readonly Action<T> _execute;

        public ParameterizedDelegateCommand(Action<T> executeAction, Predicate<T> canExecute)
        {
            if (executeAction == null)
            {
                throw new ArgumentNullException("executeAction");
            }

            _execute = executeAction;
            _canExecute = canExecute;
        }

        public ParameterizedDelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // A null predicate means always executable. The cast throws if the parameter is not a
            // T, and for a value-type T a null parameter fails too.
            return _canExecute == null || _canExecute((T)parameter);
        }

        /// <summary>
        /// Raised only by RaiseCanExecuteChanged, never automatically through CommandManager.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        #endregion // ICommand Memebers 
        #region Public Methods

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            var canExecuteChanged = CanExecuteChanged;
            if (canExecuteChanged != null)
            {
                canExecuteChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:CanExecuteChanged" /> event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged(EventArgs.Empty);
        }

        #endregion // Public Methods
    }

    internal class ActionCommand : ParameterizedDelegateCommand<object>
    {
        /// <summary>
        /// Adapts parameterless delegates; the command parameter is ignored.
        /// </summary>
        public ActionCommand(Action executeAction, Func<bool> canExecute)
            : base(o => executeAction.Invoke(), o1 => canExecute.Invoke())
        {
        }

        public ActionCommand(Action executeAction)
            : base(o => executeAction.Invoke())
        {

        }
    }
}
