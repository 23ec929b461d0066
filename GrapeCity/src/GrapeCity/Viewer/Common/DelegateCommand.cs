/*
 * Adapts parameterless actions and predicates to the object-typed generic command by ignoring the
 * parameter. It also exposes a shared command that does nothing and a design-tool flag fixed at
 * false.
 */
using System;

namespace GrapeCity.Viewer.Common
{
  public sealed class DelegateCommand : DelegateCommand<object>
  {
    public DelegateCommand(Action executeAction, Func<bool> canExecute)
      : base(o => executeAction(), o1 => canExecute())
    {
    }

    public DelegateCommand(Action executeAction)
      : base(o => executeAction())
    {
    }

    public static readonly IDelegateCommand NullCommand = new NullDelegateCommand();
	}
}

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  internal static class DesignToolState
  {
    public static bool IsInDesignTool => false;

    public static bool NotInDesignTool => !IsInDesignTool;
  }
}
