/*
 * Wraps delegates as a WPF ICommand. Execute casts the parameter to TParm and calls the stored
 * action, and CanExecute asks the optional predicate, treating a missing one as always enabled.
 * Nothing raises CanExecuteChanged on its own, so callers must call RaiseCanExecuteChanged for
 * bound controls to query CanExecute again. The non-generic form adapts parameterless delegates by
 * ignoring the object argument.
 */
using System;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.Framework.Commands
{
    internal class DelegateCommand<TParm> : IDelegateCommand
    {
        private readonly Predicate<TParm> _canExecute;
        private readonly Action<TParm> _execute;

        public DelegateCommand(Action<TParm> executeAction, Predicate<TParm> canExecute)
        {
            // Only the action is required; a null predicate is allowed and means the command is
            // always enabled.
            if (executeAction == null)
            {
                throw new ArgumentNullException("executeAction");
            }

            _execute = executeAction;
            _canExecute = canExecute;
        }

        public DelegateCommand(Action<TParm> executeAction)
            : this(executeAction, null)
        {
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a TParm throws InvalidCastException here and in Execute.
            return _canExecute == null || _canExecute((TParm)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((TParm)parameter);
        }

        public event EventHandler CanExecuteChanged;

        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between.
            var handler = CanExecuteChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged(EventArgs.Empty);
        }

        #endregion
    }

    internal class DelegateCommand : DelegateCommand<object>, IDelegateCommand
    {
        public DelegateCommand(Action executeAction, Func<bool> canExecute)
            : base(o => executeAction(), o1 => canExecute())
        {
        }

        /// <summary>
        /// Uses the base constructor without a predicate, so CanExecute returns true.
        /// </summary>
        public DelegateCommand(Action executeAction)
            : base(o => executeAction())
        {
        }
    }
}
