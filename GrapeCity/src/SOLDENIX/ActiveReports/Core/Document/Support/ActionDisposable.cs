/*
 * Runs a stored action with a stored argument when disposed, so a using block runs its cleanup on
 * exit. Each call to Dispose runs the action again.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
  internal sealed class ActionDisposable<T0> : IDisposable
  {
    private readonly Action<T0> _action;
    private readonly T0 _parameter;

    public ActionDisposable(Action<T0> action, T0 parameter)
    {
      if (action == null)
        throw new ArgumentNullException(nameof(action));

      _action = action;
      _parameter = parameter;
    }

    public void Dispose()
    {
      _action(_parameter);
    }
  }
}
