/*
 * Wraps a typed execute action and an optional predicate as a command. Both receive the object
 * parameter cast to TParm. Listeners hear CanExecuteChanged only when RaiseCanExecuteChanged is
 * called.
 */
using System;

namespace GrapeCity.Viewer.Common
{
  public class DelegateCommand<TParm> : IDelegateCommand
  {
    private readonly Predicate<TParm> _canExecute;
    private readonly Action<TParm> _execute;

    public DelegateCommand(Action<TParm> executeAction, Predicate<TParm> canExecute)
    {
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

    public bool CanExecute(object parameter)
    {
      // With no predicate the command is always executable. A parameter that isn't a TParm makes
      // the cast throw, here and in Execute.
      return _canExecute == null || _canExecute((TParm)parameter);
    }

    public void Execute(object parameter)
    {
      _execute((TParm)parameter);
    }

    public event EventHandler CanExecuteChanged;

    protected virtual void OnCanExecuteChanged(EventArgs e)
    {
      var handler = CanExecuteChanged;
      handler?.Invoke(this, e);
    }

    public void RaiseCanExecuteChanged()
    {
      OnCanExecuteChanged(EventArgs.Empty);
    }
	}
}
