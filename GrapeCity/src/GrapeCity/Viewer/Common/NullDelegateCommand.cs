/*
 * A command that does nothing, is never executable and drops every CanExecuteChanged subscription,
 * so the event never fires.
 */
using System;

namespace GrapeCity.Viewer.Common
{
  public sealed class NullDelegateCommand : IDelegateCommand
  {
    public void Execute(object parameter)
    {
    }

    public bool CanExecute(object parameter)
    {
      return false;
    }

    public event EventHandler CanExecuteChanged
    {
      add { }
      remove { }
    }

    public void RaiseCanExecuteChanged()
    {
    }
	}
}
