/*
 * Guards against re-entry: IsClosed is true while Execute runs an action and is reset in finally,
 * even when the action throws.
 */
using System;

namespace GrapeCity.ActiveReports
{
  public sealed class Latch
  {
    public bool IsClosed { get; private set; }

    public void Execute(Action action)
    {
      IsClosed = true;
      try
      {
        action();
      }
      finally
      {
        IsClosed = false;
      }
    }

    public void ExecuteIfOpen(Action action)
    {
      if (IsClosed)
        return;
      Execute(action);
    }
  }
}
